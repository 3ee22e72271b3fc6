/*
 * Reads an image-type attribute that must be On, Off or None and must also appear in the caller's
 * list of allowed values. The string constructor maps anything unknown to None without logging,
 * and the parameterless one defaults to None.
 */
using System;
using System.Linq;
using System.Xml;


namespace lcdButtonConfigParser.Xml.Attributes
{
    class ImageTypeAttribute : AttributeXml
    {
        public const string On = "On";
        public const string Off = "Off";
        public const string None = "None";

        public string Value { get; private set; }

        private string text;


        public ImageTypeAttribute( XmlLogReader logReader, string[] availableValues )
        {
            text = logReader.Reader.Value;

            string val = text.Trim();
            switch ( val )
            {
                case On:
                case Off:
                case None:
                    // A known value missing from availableValues is logged but still falls through
                    // to the assignment below, so Value keeps it.
                    if ( !availableValues.Contains( val ) )
                        logReader.addLogIncorrectAttributeValue();
                    break;

                default:
                    logReader.addLogIncorrectAttributeValue();
                    // Returning here skips the assignment, so Value stays null for text that is
                    // not On, Off or None.
                    return;
            }
            Value = val;
        }
        public ImageTypeAttribute( string type )
        {
            text = "";
            switch ( type )
            {
                case On:
                case Off:
                case None:
                    Value = type;
                    break;

                default:
                    Value = None;
                    break;

            }
        }
        public ImageTypeAttribute()
        {
            text = "";
            Value = None;
        }

        public string getText()
        {
            return text;
        }
    }
}
