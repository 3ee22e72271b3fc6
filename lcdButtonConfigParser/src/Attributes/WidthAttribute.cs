/*
 * Parses a width attribute as a 16-bit number in decimal or 0x-prefixed hex and stores it as an
 * int. Text that fits neither form, including numbers above 65535, is logged through the reader
 * and leaves Value at 0, which is also the parameterless default. getText returns the raw text.
 */
using System;
using lcdButtonConfigParser.Xml.Elements;

namespace lcdButtonConfigParser.Xml.Attributes
{
    internal class WidthAttribute : AttributeXml
    {
        public int Value { get; private set; }
        private string text;

        public WidthAttribute(XmlLogReader logReader)
        {
            text = logReader.Reader.Value;

            string lower = text.Trim().ToLower();
            int value;

            try
            {
                // Example: "120" parses here directly, while "0x78" fails here and yields 120 from
                // the hex branch.
                value = Convert.ToUInt16(lower, 10);
            }
            catch (Exception exNumber)
            {
                try
                {
                    // Text without "0x" is not hex and is logged as incorrect.
                    if (lower.IndexOf("0x") < 0) throw new FormatException();
                    value = Convert.ToUInt16(lower.Substring(lower.IndexOf("0x") + 2), 16);
                }
                catch (Exception exHex)
                {
                    logReader.addLogIncorrectAttributeValue();
                    return;
                }
            }

            if (value < 0)
            {
                logReader.addLogIncorrectAttributeValue();
                return;
            }

            this.Value = value;
        }

        public WidthAttribute()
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
