/*
 * Reads one Number element's attributes from an XmlLogReader and substitutes defaults for any that
 * are absent. Absent margin, status, register and graphics name are reported through one
 * missing-attribute log entry. The graphics name is kept as text, and a numeric id must be
 * assigned through AttrGraphicstId before ToBytes packs the element into its fixed byte layout.
 * The constructor that takes a reader consumes the whole element, including any unexpected
 * children.
 */
using System;
using System.Collections.Generic;
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements {

    /// <summary>
    /// Numeric display field bound to a register and shown with a named graphics set.
    /// </summary>
    internal class NumberElement : Element {
        public MarginAttribute AttrMargin { get; private set; }

        /// <summary>
        /// Both limits are parsed against the full Int16 range, so ToBytes can always split them
        /// into two bytes.
        /// </summary>
        public NumberSignAttribute AttrMinimum { get; private set; }
        public NumberSignAttribute AttrMaximum { get; private set; }
        public MbRegisterAttribute AttrMbRegister { get; private set; }
        public NumberStatusAttribute AttrStatus { get; private set; }
        /// <summary>
        /// Raw graphics name from the markup, or an empty string when it is absent.
        /// </summary>
        public string AttrGraphics { get; private set; }
        /// <summary>
        /// Null until a graphics id is resolved from the AttrGraphics name; ToBytes writes whatever
        /// idToBytes makes of that.
        /// </summary>
        public object AttrGraphicstId
        {
            get
            {
                // A null result lets callers tell an id that was never assigned from a real id of
                // 0.
                if (beforIntegrity) return null;
                return graphicId;
            }
            set
            {
                beforIntegrity = false;
                // A value that is not a boxed int throws here, and beforIntegrity has already been
                // cleared by then.
                graphicId = (int)value;
            }
        }

        private int graphicId;
        private bool beforIntegrity = true;
        
        public NumberElement(XmlLogReader logReader) {
            buildObject(logReader);
        }

        /// <summary>
        /// Makes an element with no attributes set; ToBytes needs them filled in first.
        /// </summary>
        public NumberElement() {
            
        }

        /// <summary>
        /// Layout: margin, status, minimum and maximum as little-endian Int16, graphics id,
        /// register.
        /// </summary>
        public byte[] ToBytes()
        {
            List<byte> result = new List<byte>();
            result.AddRange(Utils.marginToBytes(AttrMargin));
            result.Add(AttrStatus.Value);
            // Each limit is written low byte first, so -2 (0xFFFE) becomes FE then FF.
            result.Add((byte)AttrMinimum.Value);
            result.Add((byte)(AttrMinimum.Value >> 8));
            result.Add((byte)(AttrMaximum.Value));
            result.Add((byte)(AttrMaximum.Value >> 8));
            result.AddRange(Utils.idToBytes(AttrGraphicstId));
            result.Add(AttrMbRegister.Value);
            return result.ToArray();
        }

        public override string ToString() {
            return NumberTag;
        }

        private void buildObject(XmlLogReader logReader) {
            // The depth of the element's own start tag bounds the loop that skips its children.
            int depth = logReader.Reader.Depth;

            readAttributes(logReader);

            // Read leaves the attribute list and moves to the first child, or to the next node
            // after an empty element.
            logReader.Reader.Read();
            // Each node deeper than the start tag is logged as unknown and skipped, without being
            // parsed.
            while (logReader.Reader.Depth > depth) {
                logReader.addLogUnknownElement();
                logReader.Reader.Read();
            }

            // For a non-empty element the loop stops on this element's end tag, which must also be
            // consumed.
            if (logReader.Reader.NodeType == System.Xml.XmlNodeType.EndElement
                && logReader.Reader.Name == NumberTag)
                logReader.Reader.Read();
        }

        private void readAttributes(XmlLogReader logReader) {
            List<string> missedAttrs = new List<string>();
            while (logReader.Reader.MoveToNextAttribute()) {
                switch (logReader.Reader.Name) {
                    // NumberGraphicsTag serves as the attribute name for the graphics reference.
                    case NumberGraphicsTag: AttrGraphics = logReader.Reader.Value; break;
                    case "Minimum": AttrMinimum = new NumberSignAttribute(logReader.getAttributeLogReader(), Int16.MinValue, Int16.MaxValue); break;
                    case "Maximum": AttrMaximum = new NumberSignAttribute(logReader.getAttributeLogReader(), Int16.MinValue, Int16.MaxValue); break;
                    case "Margin": AttrMargin = new MarginAttribute(logReader.getAttributeLogReader()); break;
                    case "Status": AttrStatus = new NumberStatusAttribute(logReader.getAttributeLogReader()); break;
                    case "MbRegister": AttrMbRegister = new MbRegisterAttribute(logReader.getAttributeLogReader()); break;

                    default:
                        logReader.addLogUnknownAttribute();
                        break;
                }
            }

            if(AttrMargin == null)
            {
                missedAttrs.Add("Margin");
                AttrMargin = new MarginAttribute();
            }
            if (AttrStatus == null)
            {
                missedAttrs.Add("Status");
                AttrStatus = new NumberStatusAttribute();
            }
            // Missing limits default to the full Int16 range and are not reported as missing.
            if (AttrMinimum == null)
                AttrMinimum = new NumberSignAttribute(Int16.MinValue);
            if (AttrMaximum == null)
                AttrMaximum = new NumberSignAttribute(Int16.MaxValue);
            if (AttrMbRegister == null)
            {
                missedAttrs.Add("MbRegister");
                AttrMbRegister = new MbRegisterAttribute();
            }
            if (AttrGraphics == null)
            {
                missedAttrs.Add(NumberGraphicsTag);
                AttrGraphics = "";
            }
            
            // All absent required names are reported together in a single log call.
            if (missedAttrs.Count > 0) logReader.addLogMissingAttribute(missedAttrs.ToArray());
        }
    }
}
