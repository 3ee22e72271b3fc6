/*
 * Turns an XML attribute value into a bool, accepting only the exact strings "True" and "False"
 * once surrounding whitespace is trimmed. Any other text is logged as an incorrect value and
 * leaves Value false. The other constructors need no reader and keep empty text.
 */
using System;
using System.Xml;


namespace lcdButtonConfigParser.Xml.Attributes
{
    class BoolAttribute : AttributeXml
    {
        public const string True = "True";
        public const string False = "False";

        public bool Value { get; private set; }

        private string text;


        public BoolAttribute( XmlLogReader logReader )
        {
            text = logReader.Reader.Value;

            // Matching is case-sensitive, so "true" or "TRUE" goes to the default branch.
            switch ( text.Trim() )
            {
                case True:
                    Value = true;
                    break;

                case False:
                    Value = false;
                    break;

                default:
                    logReader.addLogIncorrectAttributeValue();
                    break;
            }
        }
        public BoolAttribute()
        {
            text = "";
            Value = false;
        }
        public BoolAttribute( bool value )
        {
            text = "";
            Value = value;
        }

        public string getText()
        {
            return text;
        }
    }
}
