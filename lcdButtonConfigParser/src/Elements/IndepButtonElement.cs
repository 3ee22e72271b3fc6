/*
 * Parses an independent button element that has two attributes, MbRegister and MbBit, in the same
 * way as the auto-off variant but without the time value. Attributes are read first; then each
 * child node is logged as unknown and skipped one node at a time until the reader returns to the
 * element's depth.
 */
using System.Collections.Generic;
using System.Xml;
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements
{
    internal class IndepButtonElement : Element
    {
        public MbRegisterAttribute AttrMbRegister { get; private set; }
        public MbBitAttribute AttrMbBit { get; private set; }

        public IndepButtonElement(XmlLogReader logReader)
        {
            buildObject(logReader);
        }

        public override string ToString()
        {
            return IndepButtonTag;
        }

        private void buildObject(XmlLogReader logReader)
        {
            int depth = logReader.Reader.Depth;
            readAttributes(logReader);

            // Steps past the start tag. A self-closing tag leaves the reader on the following
            // sibling at the same depth, so the loop does not run.
            logReader.Reader.Read();
            while (logReader.Reader.Depth > depth)
            {
                switch (logReader.Reader.Name)
                {
		    // brak elementów potomnych
                    default: logReader.addLogUnknownElement(); logReader.Reader.Read(); break;
                }
            }

            if (logReader.Reader.NodeType == XmlNodeType.EndElement && logReader.Reader.Name == IndepButtonTag)
                logReader.Reader.Read();
        }

        private void readAttributes(XmlLogReader logReader)
        {
            while (logReader.Reader.MoveToNextAttribute())
            {
                switch (logReader.Reader.Name)
                {
                    case "MbBit": AttrMbBit = new MbBitAttribute(logReader.getAttributeLogReader()); break;
                    case "MbRegister": AttrMbRegister = new MbRegisterAttribute(logReader.getAttributeLogReader()); break;
                    default: logReader.addLogUnknownAttribute(); break;
                }
            }

            // Each absent attribute is named in this list and replaced by a default-constructed
            // object, so callers can read both properties without null checks. One log call
            // reports all missing names, MbRegister before MbBit.
            var lstMissAttr = new List<string>();

            if (AttrMbRegister == null)
            {
                lstMissAttr.Add("MbRegister");
                AttrMbRegister = new MbRegisterAttribute();
            }

            if (AttrMbBit == null)
            {
                lstMissAttr.Add("MbBit");
                AttrMbBit = new MbBitAttribute();
            }

            if (lstMissAttr.Count > 0)
                logReader.addLogMissingAttribute(lstMissAttr.ToArray());
        }
    }
}
