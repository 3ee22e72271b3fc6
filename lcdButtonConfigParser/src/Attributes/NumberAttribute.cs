using System;
using System.Xml;

namespace lcdButtonConfigParser.Xml.Attributes
{
    /// <summary>
    /// atribut: uint16
    /// stanowi bazę dla atrybutów liczbowych
    /// </summary>
    class NumberAttribute : AttributeXml
    {
        private string text;
        public UInt16 Value { get; private set; }


        /// <summary>
        /// konstruktor na podstawie dokumentu
        /// </summary>
        /// <param name="logReader">reader i logi</param>
        /// <param name="minimum">wartość dolna</param>
        /// <param name="maximum">wartość górna</param>
        public NumberAttribute(XmlLogReader logReader, UInt16 minimum = 0, UInt16 maximum = UInt16.MaxValue)
        {
            // The raw text is kept as written, so getText returns it untrimmed even when parsing
            // fails.
            text = logReader.Reader.Value;
            String value = text.Trim().ToLower();
            UInt16 temp;
            // Decimal is tried first; "12" is 12, while "0x1F" falls through to the hex branch and
            // gives 31.
            try { temp = Convert.ToUInt16(value, 10); }
            catch
            {
                try
                {
                    // Anything before "0x" is ignored; text with no "0x", such as "ff", is logged as
                    // incorrect.
                    if (value.IndexOf("0x") < 0) throw new FormatException();
                    temp = Convert.ToUInt16(value.Substring(value.IndexOf("0x") + 2), 16);
                }
                catch { logReader.addLogIncorrectAttributeValue(); return; }
            }

            // On a range or parse failure Value stays 0 and only a log entry is added, so callers
            // always get an object.
            if (temp > maximum) { logReader.addLogIncorrectAttributeValue(); return; }
            if (temp < minimum) { logReader.addLogIncorrectAttributeValue(); return; }

            Value = temp;
        }

        /// <summary>
        /// konstruktor z błędnym atrybutem
        /// </summary>
        public NumberAttribute()
        { text = ""; Value = 0; }


        /// <summary>
        /// konstruktor na podstawie wartości
        /// </summary>
        /// <param name="value">wartość</param>
        public NumberAttribute(UInt16 value)
        { text = value.ToString(); Value = value; }


        /// <summary>
        /// tekst
        /// </summary>
        /// <returns>zwraca tekst</returns>
        public String getText()
        { return text; }
    }
}
