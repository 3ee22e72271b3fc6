/*
 * Parses a byte from the reader's current attribute value by trying decimal, then 0x-prefixed hex,
 * then 0b-prefixed binary, with each failure falling into the next catch. The value is logged as
 * incorrect, leaving Value at 0, only when all three fail. No range check follows because every
 * successful path already yields a byte.
 */
using System;
using lcdButtonConfigParser.Xml.Elements;

namespace lcdButtonConfigParser.Xml.Attributes
{
    internal class NumberStatusAttribute : AttributeXml
    {
        public Byte Value { get; private set; }
        private string text;

        public NumberStatusAttribute(XmlLogReader logReader)
        {
            text = logReader.Reader.Value;

            string lower = text.Trim().ToLower();
            Byte value;

            try
            {
                value = Convert.ToByte(lower, 10);
            }
            catch (Exception exNumber)
            {
                try
                {
                    if (lower.IndexOf("0x") < 0) throw new FormatException();
                    value = Convert.ToByte(lower.Substring(lower.IndexOf("0x") + 2), 16);
                }
                catch (Exception exHex)
                {
                    try
                    {
                        // Example: "0b101" fails decimal, has no "0x", and parses here as 5.
                        // "0b100000000" overflows a byte and is logged as incorrect.
                        if (lower.IndexOf("0b") < 0) throw new FormatException();
                        value = Convert.ToByte(lower.Substring(lower.IndexOf("0b") + 2), 2);
                    }
                    catch(Exception exBinary)
                    {
                        logReader.addLogIncorrectAttributeValue();
                        return;
                    }
                }
            }

            this.Value = value;
        }

        public NumberStatusAttribute()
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
