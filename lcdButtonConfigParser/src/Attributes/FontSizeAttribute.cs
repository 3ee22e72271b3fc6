/*
 * Parses a font size attribute from the current reader value, as plain decimal or as hex after
 * "0x", and keeps it only if it is one of the listed sizes. Any other text is logged against the
 * attribute's path.
 */
using System;
using System.Linq;

namespace lcdButtonConfigParser.Xml.Attributes
{
    class FontSizeAttribute : AttributeXml
    {
        public int[] FontSizes = {6,8,12,16,24,32};
        public int Value { get; private set; }
        string text = "";
        public FontSizeAttribute(XmlLogReader logReader)
        {
            text = logReader.Reader.Value;
            string data = text.Trim().ToLower();
            int number;
            try
            {
                number = Convert.ToUInt16(data, 10);
            }
            catch
            {
                try
                {
                    if (data.IndexOf("0x") < 0) throw new FormatException();
                    number = Convert.ToUInt16(data.Substring(data.IndexOf("0x") + 2), 16);
                }
                catch
                {
                    logReader.addLogIncorrectAttributeValue();
                    return;
                }
            }

            // Example: "0x10" fails as decimal, its hex part "10" gives 16, a listed size. "20"
            // parses but is logged, and after any logged error Value stays 0, not the default
            // constructor's 8.
            if (FontSizes.Contains(number) == false)
            {
                logReader.addLogIncorrectAttributeValue();
                return;
            }

            Value = number;
        }

        public FontSizeAttribute()
        {
            text = "";
            Value = 8;
        }

        public string getText()
        {
            return text;
        }
    }
}
