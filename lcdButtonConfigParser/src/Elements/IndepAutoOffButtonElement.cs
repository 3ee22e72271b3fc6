/*
 * Reads one independent auto-off button element from the XML log reader. The constructor records
 * the element's depth, reads its three attributes, then logs and skips any child nodes until the
 * reader leaves the element. Missing attributes are replaced by default-constructed objects and
 * reported together in one log entry, so after construction none of the three properties is null.
 */
using System.Collections.Generic;
using System.Xml;
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements
{
    internal class IndepAutoOffButtonElement : Element
    {
        public MbRegisterAttribute AttrMbRegister { get; private set; }
        public MbBitAttribute AttrMbBit { get; private set; }
        public NumberAttribute AttrAutoOff { get; private set; }

        public IndepAutoOffButtonElement(XmlLogReader logReader)
        {
            buildObject(logReader);
        }

        public override string ToString()
        {
            return IndepAutoOffButtonTag;
        }

        private void buildObject(XmlLogReader logReader)
        {
            // Depth is taken while the reader is still on the start tag. Nested nodes sit deeper,
            // so the loop below stops on the matching end tag or, for a self-closing tag, on the
            // next sibling reached by the first Read.
            int depth = logReader.Reader.Depth;
            readAttributes(logReader);

            logReader.Reader.Read();
            while (logReader.Reader.Depth > depth)
            {
                switch (logReader.Reader.Name)
                {
		    // brak elementów potomnych
                    default: logReader.addLogUnknownElement(); logReader.Reader.Read(); break;
                }
            }

            // Only a matching end tag is consumed here. For a self-closing element the reader is
            // already on the following node and is left there for the caller.
            if (logReader.Reader.NodeType == XmlNodeType.EndElement && logReader.Reader.Name == IndepAutoOffButtonTag)
                logReader.Reader.Read();
        }

        private void readAttributes(XmlLogReader logReader)
        {
            while (logReader.Reader.MoveToNextAttribute())
            {
                switch (logReader.Reader.Name)
                {
                    case "AutoOffTime": AttrAutoOff = new NumberAttribute(logReader.getAttributeLogReader(), 0, 65535); break;
                    case "MbBit": AttrMbBit = new MbBitAttribute(logReader.getAttributeLogReader()); break;
                    case "MbRegister": AttrMbRegister = new MbRegisterAttribute(logReader.getAttributeLogReader()); break;
                    default: logReader.addLogUnknownAttribute(); break;
                }
            }

            var lstMissAttr = new List<string>();

            if (AttrAutoOff == null)
            {
                lstMissAttr.Add("AutoOffTime");
                AttrAutoOff = new NumberAttribute();
            }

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
