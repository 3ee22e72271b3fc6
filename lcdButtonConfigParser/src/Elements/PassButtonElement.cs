/*
 * Reads a digit button whose only allowed attribute is Value. Value is parsed as a number from 0
 * to 65535 and defaults to 0 when absent. A value above 9 adds an incorrect-value log entry. Child
 * nodes are logged as unknown and skipped, as in the other elements.
 */
using System;
using System.Xml;

using lcdButtonConfigParser.Xml.Attributes;


namespace lcdButtonConfigParser.Xml.Elements
{
    /// <summary>
    /// Digit button; Value defaults to 0 and a value above 9 is logged as incorrect.
    /// </summary>
    class PassButtonElement : Element
    {
        public NumberAttribute AttrValue { get; private set; }


        public PassButtonElement( XmlLogReader logReader )
        {
            buildObject( logReader );
        }


        public override string ToString()
        {
            return PassButtonTag;
        }


        private void buildObject( XmlLogReader logReader )
        {
            int depth = logReader.Reader.Depth;
            readAttributes( logReader );

            // Moves off the attributes. Deeper nodes are then logged one Read at a time, and the
            // button's own end tag is consumed.
            logReader.Reader.Read();
            while ( logReader.Reader.Depth > depth )
            {
                switch ( logReader.Reader.Name )
                {
                    default:
                        logReader.addLogUnknownElement();
                        logReader.Reader.Read();
                        break;
                }
            }

            if ( logReader.Reader.NodeType == XmlNodeType.EndElement &&
                 logReader.Reader.Name == PassButtonTag )
                logReader.Reader.Read();
        }


        private void readAttributes( XmlLogReader logReader )
        {
            while ( logReader.Reader.MoveToNextAttribute() )
            {
                switch ( logReader.Reader.Name )
                {
                    case "Value":
                        // Accepts the full 16-bit range here so that the digit limit is reported
                        // by the check below.
                        AttrValue = new NumberAttribute( logReader.getAttributeLogReader(), 0, UInt16.MaxValue);
                        break;

                    default:
                        logReader.addLogUnknownAttribute();
                        break;
                }
            }

            // An absent Value gives 0 without a missing-attribute log entry.
            if ( AttrValue == null )
            {
                AttrValue = new NumberAttribute( 0 );
            }

            // For Value="12" the parse succeeds within range and this check logs it, but AttrValue
            // is not reset here.
            if ( AttrValue.Value > 9 )
                logReader.addLogIncorrectAttributeValue();
        }
    }
}
