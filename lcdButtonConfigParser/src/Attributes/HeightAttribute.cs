/*
 * Parses an attribute's text as an unsigned 16-bit number, trying decimal first and then
 * hexadecimal after a "0x" marker, and logs through the reader when neither parse succeeds.
 */
using System;
using System.Xml;

namespace lcdButtonConfigParser.Xml.Attributes
{
    class HeightAttribute : AttributeXml
    {
        private string text;
        public int Value { get; private set; }
        public HeightAttribute(XmlLogReader logReader)
        {
            // The raw text is kept untrimmed for getText. Only the parsed copy is trimmed and
            // lowercased, so "0X1F" is accepted as hex too.
            text = logReader.Reader.Value;
            string str = text.Trim().ToLower();
            int val;
            try // десятичка
            {
                val = Convert.ToUInt16(str, 10);
            }
            catch
            {
                try // hex
                {
                    // Text without "0x" is not hex and is logged as incorrect.
                    if (str.IndexOf("0x") < 0) throw new FormatException();
                    // For "0x1f" the decimal parse throws, "0x" is found at index 0, and "1f"
                    // parses to 31. Values above 65535 overflow here and are logged.
                    val = Convert.ToUInt16(str.Substring((str.IndexOf("0x") + 2)), 16);
                }
                catch
                {
                    logReader.addLogIncorrectAttributeValue();
                    // On failure Value keeps its default of 0.
                    return;
                }
            }
            if (val < 0)
            {
                logReader.addLogIncorrectAttributeValue();
                return;
            }
            Value = val;
        }
        public HeightAttribute()
        {
            text = "";
            Value = 0;
        }
        public string getText()
        {
            return text;
        }
    }
}
