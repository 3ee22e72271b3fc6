using System;

namespace lcdButtonConfigParser.Xml.Attributes
{
    internal class MarginAttribute : AttributeXml
    {
        // tekst
        // składowa nieobsługiwana w klasach pochodnych ze względu na mnogość typów wartości
        string text;

        // wartość atrybutu
        // składowa nieobsługiwana w klasach pochodnych ze względu na mnogość typów wartości
        public int[] Value { get; private set; }

        // konstruktor dla atrybutu wczytywanego czytnikiem logowania
        public MarginAttribute(XmlLogReader logReader)
            : base()
        {
            // The raw text is kept so getText can return it even when parsing fails.
            text = logReader.Reader.Value;

            string[] parts = text.Split(',');

            int[] values = new int[2];

            // Exactly two comma-separated parts are required; any other count logs one error and
            // gives 0,0.
            if (parts.Length != 2)
            {
                logReader.addLogIncorrectAttributeValue();
                values[0] = 0;
                values[1] = 0;
            }
            else
            {
                parts[0] = parts[0].Trim();
                parts[1] = parts[1].Trim();

                // Decimal is tried first; on failure the text after "0x" is read as hex. A part
                // with no "0x", such as "1A", is logged as incorrect.
                try
                {
                    values[0] = Convert.ToUInt16(parts[0].Trim(), 10);
                }
                catch
                {
                    // w przypadku gdy wpisali ręcznie hexa
                    try
                    {
                        if (parts[0].IndexOf("0x") < 0) throw new FormatException();
                        values[0] = Convert.ToUInt16(parts[0].Substring(parts[0].IndexOf("0x") + 2), 16);
                    }
                    catch
                    { 
                        logReader.addLogIncorrectAttributeValue();
                        values[0] = 0;
                    }
                }

                // Each part accepts only 0 to 65535, since it goes through ToUInt16.
                try
                {
                    values[1] = Convert.ToUInt16(parts[1], 10);
                }
                catch
                {
                    // w przypadku gdy wpisali ręcznie hexa
                    try
                    {
                        if (parts[1].IndexOf("0x") < 0) throw new FormatException();
                        values[1] = Convert.ToUInt16(parts[1].Substring(parts[1].IndexOf("0x") + 2), 16);
                    }
                    catch
                    {
                        logReader.addLogIncorrectAttributeValue();
                        values[1] = 0;
                    }
                }
            }

            // Value is always a fresh two-element array, so it stays separate from the local
            // buffer.
            Value = new int[2];
            Value[0] = values[0];
            Value[1] = values[1];
        }

        // konstruktor kopiujący
        public MarginAttribute(int[] values)
        {
            text = "";
            Value = new int[2];
            Value[0] = values[0];
            Value[1] = values[1];
        }

        // konstruktor domyślny
        public MarginAttribute()
        {
            text = "";
            Value = new int[2];
            Value[0] = 0;
            Value[1] = 0;
        }

        // getter tekstu
        public string getText()
        { return text; }
    }
}
