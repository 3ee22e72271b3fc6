/*
 * Parses a font colour attribute from the reader's current attribute value as a 16-bit number, in
 * decimal or 0x-prefixed hex. Text that fits neither form is logged through the reader and leaves
 * Value at 0, while the parameterless constructor gives 65535. The raw, untrimmed text is kept for
 * getText.
 */
using System;
using lcdButtonConfigParser.Xml.Elements;

namespace lcdButtonConfigParser.Xml.Attributes
{
    internal class FontColorAttribute : AttributeXml
    {
        public int Value { get; private set; }
        private string text;

        public FontColorAttribute(XmlLogReader logReader)
        {
            text = logReader.Reader.Value;

            string lower = text.Trim().ToLower();
            int value;

            try
            {
                // Decimal is tried first. Text that is not a decimal number, or is one too large
                // for 16 bits such as "70000", throws here and falls to the hex attempt. Example:
                // " 0x1F " is trimmed and lowered to "0x1f", fails here, and parses as 31 in the
                // hex branch.
                value = Convert.ToUInt16(lower, 10);
            }
            catch (Exception exNumber)
            {
                try
                {
                    // Hex needs the "0x" prefix; text without one is logged as incorrect.
                    if (lower.IndexOf("0x") < 0) throw new FormatException();
                    value = Convert.ToUInt16(lower.Substring(lower.IndexOf("0x") + 2), 16);
                }
                catch (Exception exHex)
                {
                    logReader.addLogIncorrectAttributeValue();
                    return;
                }
            }

            if((value > 65535) || (value < 0))
            {
                logReader.addLogIncorrectAttributeValue();
                return;
            }

            this.Value = value;
        }

        public FontColorAttribute()
        {
            text = "";
            this.Value = 65535;
        }

        public string getText()
        {
            return text;
        }
    }
}
