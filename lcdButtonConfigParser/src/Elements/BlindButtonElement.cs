/*
 * Reads a blind button element from the shared XML reader. Each present attribute becomes an
 * attribute object, and each missing one is logged and replaced with a default. Every child node
 * is logged as unknown and skipped. On return the reader stands past the element.
 */
using System.Xml;
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements
{
    class BlindButtonElement : Element
    {
        // PRZECHOWYWANE DANE
        /// <summary>MbRegister sterujący roletą</summary>
        public MbRegisterAttribute AttrMbRegister { get; private set; }
        /// <summary>MbBit sterujący roletą</summary>
        public MbBitAttribute AttrMbBit { get; private set; }

        /// <summary>MbRegister sterujący potwierdzeniem roletą</summary>
        public MbRegisterAttribute AttrMbRegisterResp{ get; private set; }
        /// <summary>MbBit sterujący potwierdzeniem roletą</summary>
        public MbBitAttribute AttrMbBitResp { get; private set; }

        /// <summary>Czas przez jaki przycisk będzie uruchomiony</summary>
        public NumberAttribute AttrAutoOff { get; private set; }

        public BlindButtonElement(XmlLogReader logReader)
        {
            buildObject(logReader);
        }

        public override string ToString()
        {
            return BlindButtonTag;
        }

        private void buildObject(XmlLogReader logReader)
        {
            // Depth of the start tag; the loop below treats every deeper node as belonging to this
            // element.
            int depth = logReader.Reader.Depth;
            readAttributes(logReader);
            // na dalszym poziomie nie ma tekstu
            logReader.Reader.Read();
            while (logReader.Reader.Depth > depth)
            {
                // No child is accepted, so each deeper node, text included, is logged and stepped
                // over one node at a time.
                switch (logReader.Reader.Name)
                {
                    default:
                        logReader.addLogUnknownElement();
                        logReader.Reader.Read();
                        break;
                }
            }

            // Consumes the end tag only when the element has one.
            if (logReader.Reader.NodeType == XmlNodeType.EndElement && logReader.Reader.Name == BlindButtonTag)
                logReader.Reader.Read();
        }

        private void readAttributes(XmlLogReader logReader)
        {
            while (logReader.Reader.MoveToNextAttribute())
            {
                switch (logReader.Reader.Name)
                {
                    case "AutoOffTime":
                        // The NumberAttribute bounds limit AutoOffTime to 0 through 65535.
                        AttrAutoOff = new NumberAttribute(logReader.getAttributeLogReader(), 0, 65535);
                        break;

                    case "MbBit":
                        AttrMbBit = new MbBitAttribute(logReader.getAttributeLogReader());
                        break;
                    case "MbRegister":
                        AttrMbRegister = new MbRegisterAttribute(logReader.getAttributeLogReader());
                        break;

                    case "MbBitResp":
                        AttrMbBitResp = new MbBitAttribute(logReader.getAttributeLogReader());
                        break;
                    case "MbRegisterResp":
                        AttrMbRegisterResp = new MbRegisterAttribute(logReader.getAttributeLogReader());
                        break;

                    default:
                        logReader.addLogUnknownAttribute();
                        break;
                }
            }
            // An attribute that was present with a bad value is not null, so it is not logged
            // again here. Only absent attributes get default objects, which leaves every property
            // non-null after parsing.
            if (AttrAutoOff == null) { logReader.addLogMissingAttribute(new string[] { "AutoOffTime" }); AttrAutoOff = new NumberAttribute(); }
            if (AttrMbRegister == null) { logReader.addLogMissingAttribute(new string[] { "MbRegister" }); AttrMbRegister = new MbRegisterAttribute(); }
            if (AttrMbBit == null) { logReader.addLogMissingAttribute(new string[] { "MbBit" }); AttrMbBit = new MbBitAttribute(); }
            if (AttrMbRegisterResp == null) { logReader.addLogMissingAttribute(new string[] { "MbRegisterResp" }); AttrMbRegisterResp = new MbRegisterAttribute(); }
            if (AttrMbBitResp == null) { logReader.addLogMissingAttribute(new string[] { "MbBitResp" }); AttrMbBitResp = new MbBitAttribute(); }
        }
    }
}
