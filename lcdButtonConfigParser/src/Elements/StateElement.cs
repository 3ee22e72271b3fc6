/*
 * Reads the margin, register, bit and graphics attributes of a State element and writes them as a
 * byte record. Missing attributes are logged and replaced by defaults, so the properties used by
 * ToBytes are set after parsing. The graphics name is kept as text until something assigns
 * AttrGraphicstId. Until then the getter returns null, and ToBytes passes that value straight to
 * Utils.idToBytes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements
{
    /// <summary>
    /// element: State
    /// przechowuje dane stanu przycisku
    /// </summary>
    class StateElement : Element
    {
        /// <summary>
        /// beforIntegrity stays true until the AttrGraphicstId setter runs. This lets the getter
        /// tell an id that was never assigned apart from an id of 0.
        /// </summary>
        private bool beforIntegrity = true;
        private int graphicId;
        public MarginAttribute AttrMargin { get; private set; }
        public MbRegisterAttribute AttrMbRegister { get; private set; }
        public MbBitAttribute AttrMbBit { get; private set; }
        public String AttrGraphics { get; private set; }
        public Object AttrGraphicstId
        {
            get { if (beforIntegrity) return null; return graphicId; }
            // The setter unboxes with (int), so the value must be a boxed int; null or any other
            // type, such as a long, throws at the cast.
            set { beforIntegrity = false; graphicId = (int)value; }
        }


        /// <summary>
        /// konstruktor na podstawie dokumentu
        /// </summary>
        /// <param name="logReader">reader i logi</param>
        public StateElement(XmlLogReader logReader)
        { buildObject(logReader); }

        /// <summary>
        /// konstruktor pusty
        /// </summary>
        public StateElement()
        { ; }


        /// <summary>
        /// zwraca bajty odpowiadające obiektowi
        /// </summary>
        /// <returns>bajty obiektu</returns>
        public Byte[] ToBytes()
        {
            // The record layout is the margin bytes, one zero byte, the id bytes, then the
            // register and the bit as one byte each. Utils decides how long the margin and id
            // parts are.
            List<Byte> list = new List<Byte>();
            list.AddRange(Utils.marginToBytes(AttrMargin));

            list.Add(0);
            list.AddRange(Utils.idToBytes(AttrGraphicstId));

            // Value is added directly to a byte list, so the register and bit take one byte each
            // in the record.
            list.Add(AttrMbRegister.Value);
            list.Add(AttrMbBit.Value);
            return list.ToArray();
        }


        /// <summary>
        /// zwraca tag elementu
        /// </summary>
        /// <returns>tag</returns>
        public override String ToString()
        { return StateTag; }

        /// <summary>
        /// odczytuje właściwości elementu
        /// </summary>
        /// <param name="logReader">log</param>
        private void buildObject(XmlLogReader logReader)
        {
            int current_depth = logReader.Reader.Depth;
            readAttributes(logReader);
            logReader.Reader.Read();
            // State takes no child elements, so each node inside is logged and skipped.
            while (logReader.Reader.Depth > current_depth)
            {
                logReader.addLogUnknownElement();
                logReader.Reader.Read();
            }
            if (logReader.Reader.NodeType == XmlNodeType.EndElement && logReader.Reader.Name == StateTag)
                logReader.Reader.Read();
        }

        /// <summary>
        /// odczytuje zawartość tagu
        /// </summary>
        /// <param name="logReader">log</param>
        private void readAttributes(XmlLogReader logReader)
        {
            while (logReader.Reader.MoveToNextAttribute())
            {
                switch (logReader.Reader.Name)
                {
                    // The graphics attribute is matched by the StateGraphicsTag constant, and the
                    // same name is used when it is reported missing.
                    case StateGraphicsTag: { AttrGraphics = logReader.Reader.Value; break; }
                    case "Margin": { AttrMargin = new MarginAttribute(logReader.getAttributeLogReader()); break; }
                    case "MbRegister": { AttrMbRegister = new MbRegisterAttribute(logReader.getAttributeLogReader()); break; }
                    case "MbBit": { AttrMbBit = new MbBitAttribute(logReader.getAttributeLogReader()); break; }
                    default: { logReader.addLogUnknownAttribute(); break; }
                }
            }
            List<String> missingAttr = new List<string>();
            // Defaults keep all four properties non-null for ToBytes, and every missing name is
            // collected into a single log call.
            if (AttrMargin == null) { missingAttr.Add("Margin"); AttrMargin = new MarginAttribute(); }
            if (AttrMbBit == null) { missingAttr.Add("MbBit"); AttrMbBit = new MbBitAttribute(); }
            if (AttrMbRegister == null) { missingAttr.Add("MbRegister"); AttrMbRegister = new MbRegisterAttribute(); }
            if (AttrGraphics == null) { missingAttr.Add(StateGraphicsTag); AttrGraphics = ""; }


            if (missingAttr.Count > 0) logReader.addLogMissingAttribute(missingAttr.ToArray());
        }
    }
}
