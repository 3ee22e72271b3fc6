/*
 * Parses a signed 16-bit attribute value, first as decimal and then as hexadecimal after a "0x"
 * prefix, and checks it against inclusive minimum and maximum bounds. Any parse failure or
 * out-of-range number is logged and leaves Value at 0. getText returns the untrimmed attribute
 * text.
 */
using System;


namespace lcdButtonConfigParser.Xml.Attributes
{
    class NumberSignAttribute : AttributeXml
    {
        public short Value { get; private set; }

        private string text;


        public NumberSignAttribute( XmlLogReader logReader, short minimum = -32768, short maximum = 32767 )
        {
            text = logReader.Reader.Value;

            // Lowercasing lets an upper-case "0X1F" match the "0x" search below.
            string val = text.Trim().ToLower();
            short number;
            try
            {
                number = Convert.ToInt16( val, 10 );
            }
            catch
            {
                try
                {
                    // Hex fallback reads text after "0x"; text without it, such as "7f", is logged
                    // as incorrect.
                    if (val.IndexOf("0x") < 0) throw new FormatException();
                    // Base-16 parsing reads the digits as a 16-bit two's-complement pattern, so
                    // "0x7fff" gives 32767 while "0xffff" gives -1.
                    number = Convert.ToInt16(val.Substring(val.IndexOf("0x") + 2), 16);
                }
                catch
                {
                    logReader.addLogIncorrectAttributeValue();
                    return;
                }
            }
            // Both bounds are inclusive; with maximum 100, "100" is accepted and "101" is logged.
            if ( number > maximum )
            {
                logReader.addLogIncorrectAttributeValue();
                return;
            }
            if ( number < minimum )
            {
                logReader.addLogIncorrectAttributeValue();
                return;
            }
            Value = number;
        }
        public NumberSignAttribute()
        {
            text = "";
            Value = 0;
        }
        public NumberSignAttribute( short value )
        {
            text = value.ToString();
            Value = value;
        }

        public string getText()
        {
            return text;
        }
    }
}
