/*
 * Validates a vertical alignment attribute against three exact, case-sensitive names after
 * trimming. Anything else is logged and leaves Value null, while the parameterless constructor
 * gives Center.
 */
using System;
using lcdButtonConfigParser.Xml.Elements;

namespace lcdButtonConfigParser.Xml.Attributes
{
    internal class VerticalAlignmentAttribute : AttributeXml
    {
        /* Supported Values */
        public const string Top = "Top";
        public const string Center = "Center";
        public const string Bottom = "Bottom";

        /// <summary>
        /// Inset that LabelElement adds below the button's top edge, or subtracts above its bottom
        /// edge, when placing a label.
        /// </summary>
        public const int Span = 5;

        public string Value { get; private set; }
        private string text;

        public VerticalAlignmentAttribute(XmlLogReader logReader)
        {
            text = logReader.Reader.Value;

            string value = text.Trim();

            if((value != Top) && (value != Center) && (value != Bottom))
            {
                logReader.addLogIncorrectAttributeValue();
                return;
            }

            this.Value = value;
        }

        public VerticalAlignmentAttribute()
        {
            text = "";
            this.Value = VerticalAlignmentAttribute.Center;
        }

        public string getText()
        {
            return text;
        }
    }
}
