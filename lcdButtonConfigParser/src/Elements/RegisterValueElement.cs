/*
 * Reads a register number and value pair from its attributes and turns it into bytes with ToBytes.
 * Missing attributes are replaced by defaults and reported together in a single log entry, so
 * ToBytes can always read both. Any child nodes are logged as unknown and skipped.
 */
using System;
using System.Collections.Generic;
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements
{
    internal class RegisterValueElement : Element
    {
        /* ATTRIBUTES */
        public MbRegisterAttribute AttrMbRegister { get; private set; }
        public NumberAttribute AttrValue { get; private set; }

        public RegisterValueElement(XmlLogReader logReader)
        {
            buildObject(logReader);
        }

        /* AUXILIAR METHODS */
        public byte[] ToBytes()
        {
            // The layout is one register byte followed by BitConverter.GetBytes of the value,
            // which uses the machine's byte order (BitConverter.IsLittleEndian). Register 3
            // produces a leading 0x03.
            List<byte> bytes = new List<byte>();

            bytes.Add(AttrMbRegister.Value);
            bytes.AddRange(BitConverter.GetBytes(AttrValue.Value));

            return bytes.ToArray();
        }

        public override string ToString()
        {
            return RegisterValueElement.RegisterValueTag;
        }

        /* PRIVATE METHODS */
        private void buildObject(XmlLogReader logReader)
        {
            // The reader must be on the start tag, and afterwards it sits on the node after the
            // element.
            int mainDepth = logReader.Reader.Depth;

            readAttributes(logReader);

            logReader.Reader.Read(); /* Go ready for next element/text */

            while (logReader.Reader.Depth > mainDepth)
            {
                switch (logReader.Reader.Name)
                {
                    default: /* UNKNOWN ELEMENT FOUND */
                        logReader.addLogUnknownElement();
                        logReader.Reader.Read();
                        break;
                }
            }

            /* CHECK FOR END ELEMENT TAG */
            if (logReader.Reader.NodeType == System.Xml.XmlNodeType.EndElement && logReader.Reader.Name == RegisterValueTag)
            {
                logReader.Reader.Read(); /* Go ready for next element/text */
            }
        }

        private void readAttributes(XmlLogReader logReader)
        {
            while (logReader.Reader.MoveToNextAttribute())
            {
                switch (logReader.Reader.Name)
                {
                    case "MbRegister":
                        AttrMbRegister = new MbRegisterAttribute(logReader.getAttributeLogReader());
                        break;
                    case "Value":
                        AttrValue = new NumberAttribute(logReader.getAttributeLogReader(), 0, 65535);
                        break;
                    default:
                        logReader.addLogUnknownAttribute();
                        break;
                }
            }

            /* CHECK FOR MISSING ATTRIBUTES */
            List<string> missing = new List<string>();
            // Names are gathered into one list, so when both attributes are missing a single entry
            // lists "MbRegister" and "Value". The MbRegister default is 0.
            if (AttrMbRegister == null)
            {
                missing.Add("MbRegister");
                AttrMbRegister = new MbRegisterAttribute();
            }
            if (AttrValue == null)
            {
                missing.Add("Value");
                AttrValue = new NumberAttribute();
            }
            if (missing.Count > 0)
            {
                logReader.addLogMissingAttribute(missing.ToArray());
            }
        }
    }
}
