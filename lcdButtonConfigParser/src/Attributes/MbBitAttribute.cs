/*
 * Parses an MbBit attribute value as a decimal byte or as a hex byte after "0x", and keeps it only
 * up to Basic.MAX_MB_BIT. Anything else is logged against the attribute's path.
 */
using System;

namespace lcdButtonConfigParser.Xml.Attributes
{
    class MbBitAttribute : AttributeXml
    {
        public byte Value { get; private set; }
        string text = "";
        public MbBitAttribute(XmlLogReader logReader)
        {
            text = logReader.Reader.Value;
            string data = text.Trim().ToLower();
            byte number;
            try
            {
                // Convert.ToByte throws for negatives and for values above 255. So "300" falls
                // through to the hex attempt, has no "0x", and is logged.
                number = Convert.ToByte(data, 10);
            }
            catch
            {
                try
                {
                    // Text with no "0x", such as "f" or "1f", is logged as incorrect.
                    if (data.IndexOf("0x") < 0) throw new FormatException();
                    number = Convert.ToByte(data.Substring(data.IndexOf("0x") + 2), 16);
                }
                catch
                {
                    logReader.addLogIncorrectAttributeValue();
                    return;
                }
            }

            // After either rejection Value keeps 0, the same as the default constructor gives.
            if (number > Basic.MAX_MB_BIT)
            {
                logReader.addLogIncorrectAttributeValue();
                return;
            }

            Value = number;
        }

        public MbBitAttribute()
        {
            text = "";
            Value = 0x00;
        }

        public string getText()
        {
            return text;
        }
    }
}
