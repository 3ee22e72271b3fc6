using System;

namespace lcdButtonConfigParser.Xml.Attributes
{
    /// <summary>
    /// Text attribute whose trimmed value must be exactly Left, Center or Right, case-sensitive.
    /// </summary>
    internal class HorizontalAlignmentAttribute : AttributeXml
    {
        // stałe wartości atrybutu
        public const string Left = "Left";
        public const string Center = "Center";
        public const string Right = "Right";

        // minium 5 pozycji na atrybut
        public const int Span = 5;

        // tekst
        // składowa nieobsługiwana w klasach pochodnych ze względu na mnogość typów wartości
        string text;

        // wartość atrybutu
        // składowa nieobsługiwana w klasach pochodnych ze względu na mnogość typów wartości
        public string Value { get; private set; }

        // konstruktor dla atrybutu wczytywanego czytnikiem logowania
        public HorizontalAlignmentAttribute(XmlLogReader logReader)
            : base()
        {
            text = logReader.Reader.Value;

            string value = text.Trim();
            // On an invalid value Value stays null rather than falling back to Center, so callers
            // must allow for null.
            if (value != Left && value != Center && value != Right)
            {
                logReader.addLogIncorrectAttributeValue();
                return;
            }

            Value = value;
        }

        // konstruktor domyślny
        public HorizontalAlignmentAttribute()
        {
            // The default constructor is the only path that sets Center.
            text = "";
            Value = Center;
        }

        // getter tekstu
        public string getText()
        { return text; }
    }
}
