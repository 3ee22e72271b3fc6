/*
 * Parses a byte-sized register number from the reader's current attribute value, trying decimal
 * and then 0x-prefixed hex. Values above Basic.MAX_MB_REGISTER are rejected. Any rejection is
 * logged through the reader and leaves Value at 0, the same value the parameterless constructor
 * gives. getText returns the raw, untrimmed text.
 */
using lcdButtonConfigParser.Xml.Elements;
using System;

namespace lcdButtonConfigParser.Xml.Attributes
{
    internal class MbRegisterAttribute : AttributeXml
    {
        public byte Value { get; private set; }
        private string text;

        public MbRegisterAttribute(XmlLogReader logReader)
        {
            text = logReader.Reader.Value;

            string lower = text.Trim().ToLower();
            byte value;

            try
            {
                // Values over 255 overflow a byte and fall to the hex attempt. Example: " 0x10 "
                // fails here and parses as 16 in the second branch.
                value = Convert.ToByte(lower, 10);
            }
            catch (Exception exNumber)
            {
                try
                {
                    // Text with no "0x" is not hex and is logged as incorrect.
                    if (lower.IndexOf("0x") < 0) throw new FormatException();
                    value = Convert.ToByte(lower.Substring(lower.IndexOf("0x") + 2), 16);
                }
                catch (Exception exHex)
                {
                    logReader.addLogIncorrectAttributeValue();
                    return;
                }
            }

            // Runs after either parse succeeded, so the limit applies to decimal and hex input
            // alike.
            if (value > Basic.MAX_MB_REGISTER)
            {
                logReader.addLogIncorrectAttributeValue();
                return;
            }

            this.Value = value;
        }

        public MbRegisterAttribute()
        {
            text = "";
            this.Value = 0;
        }

        public string getText()
        {
            return text;
        }
    }
}
