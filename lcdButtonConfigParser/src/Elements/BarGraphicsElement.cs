/*
 * Parses a BarGraphics XML element into a name and 128 graphic slots, then turns those slots into
 * flash-write messages. The constructor sizes the slot array, and buildObject reads the attributes
 * and skips to the end of the element. Later, ToMessBytes looks up each slot's value in an image
 * table and appends a CRC. It groups consecutive images into runs, and SaveMessage.getObjects
 * splits each run into frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using lcdButtonConfigParser.Xml;
using lcdButtonConfigParser.Xml.Attributes;
using lcdButtonConfigParser.Xml.Bitmaps;

namespace lcdButtonConfigParser.Xml.Elements {
    internal class BarGraphicsElement : Element {
        /// <summary>
        /// Boundary of 131072 (0x20000) bytes. A slot that starts exactly on it is written even
        /// when its image data begins with zero.
        /// </summary>
        private const uint pageBufferSize = 131072;
        /// <summary>
        /// Each slot takes this many bytes of address space, so slot i sits at startAddress + 10*i.
        /// </summary>
        private const int graphBytesLength = 10;

        public string AttrName { get; private set; }
        public string[] AttrGraphics { get; private set; }

        public BarGraphicsElement(XmlLogReader logReader)
        {
            // Sized before buildObject runs, because readAttributes stores Value0..Value127 into
            // it by index.
            AttrGraphics = new string[128];
            buildObject(logReader);
        }

        public List<SaveMessage> ToMessBytes(Hashtable imagesDict, String graphicsBase, uint startAddress)
        {
            List<SaveMessage> retList = new List<SaveMessage>();
            uint startBuffer = startAddress;
            uint addr = startBuffer;
            List<byte> buffer = new List<byte>();
            for (int i = 0; i < 128; i++)
            {
            	byte[] imagebytes = Utils.appendCrc(Utils.imageBlankToBytes((ImageField)imagesDict[AttrGraphics[i]]));
                // A slot whose bytes begin with 0 is left out unless it starts on a page boundary,
                // and it ends the current run. Example with startAddress 0x100: slot 0 is
                // buffered, then slot 1 begins with 0. Slot 0 is sent at 0x100, and the next run
                // starts at 0x100 + 10*2 = 0x114.
                if (imagebytes[0] == 0 && (addr % pageBufferSize) != 0)
                {
                    if (buffer.Count > 0)
                    {
                        retList.AddRange(SaveMessage.getObjects(startBuffer, buffer.ToArray()));
                        buffer = new List<byte>();
                        startBuffer = (uint)(startAddress + (graphBytesLength * (i + 1)));
                    }
                    else
                    {
                        // Nothing is buffered yet, so the run start just moves past the skipped
                        // slot.
                        startBuffer += graphBytesLength;
                    }
                }
                else
                {
                    buffer.AddRange(imagebytes);
                }
                addr += graphBytesLength;
            }
            if (buffer.Count > 0)
            {
                // The last run is written like the runs inside the loop.
                retList.AddRange(SaveMessage.getObjects(startBuffer, buffer.ToArray()));
            }
            return retList;
        }

        public override string ToString() {
            return BarGraphicsTag;
        }

        private void buildObject(XmlLogReader logReader) {
            int depth = logReader.Reader.Depth;

            readAttributes(logReader);

            logReader.Reader.Read();
            // Anything nested deeper than the element is logged and skipped. For a self-closing
            // element, the first Read already lands at the same depth, so the loop does not run.
            while (logReader.Reader.Depth > depth) {
                logReader.addLogUnknownElement();
                logReader.Reader.Read();
            }

            // Only a matching end tag is consumed, which leaves the reader on the node after this
            // element.
            if (logReader.Reader.NodeType == XmlNodeType.EndElement
                && logReader.Reader.Name == BarGraphicsTag)
                logReader.Reader.Read();
        }

        private void readAttributes(XmlLogReader logReader) {
            UInt16 valueId;
            while (logReader.Reader.MoveToNextAttribute()) {
                if (logReader.Reader.Name.StartsWith("Value"))
                {
                    // The text after "Value" is read as a decimal index. A suffix that Convert
                    // rejects, or an index of 128 or more, is logged as an unknown attribute and
                    // dropped.
                    try{ valueId = Convert.ToUInt16(logReader.Reader.Name.Substring("Value".Length), 10);
                    if (valueId >= 128)
                    {
                        logReader.addLogUnknownAttribute();
                        continue;
                    }
                    }
                    catch
                    {
                        logReader.addLogUnknownAttribute();
                        continue;
                    }
                    AttrGraphics[valueId] = logReader.Reader.Value;
                }
                else if (logReader.Reader.Name.CompareTo("Name") == 0)
                    AttrName = logReader.Reader.Value;
                else
                {
                    logReader.addLogUnknownAttribute();
                }
            }
            List<string> missedAttrs = new List<string>();

            if (AttrName == null) {
                missedAttrs.Add("Name");
                AttrName = "";
            }
	       // Slots with no attribute become empty strings, and each slot that was given is passed
	       // with its value to addLogFileNotExists.
	       for (int i = 0; i < AttrGraphics.Length; i++)
            {
                if(AttrGraphics[i] == null) AttrGraphics[i] = "";
                else
                {
                    logReader.addLogFileNotExists(AttrGraphics[i]);
                }
            }

            if (missedAttrs.Count > 0) logReader.addLogMissingAttribute(missedAttrs.ToArray());
        }
    }
}
