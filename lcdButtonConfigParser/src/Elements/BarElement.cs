/*
 * Parses one bar element from an XmlLogReader and turns it into a flash record. The constructor
 * reads the attributes and logs unknown ones. It then fills in defaults for missing attributes,
 * logging those that must be present, and skips any child nodes. The graphic named in AttrGraphics
 * is turned into an id elsewhere and stored through AttrGraphicstId. ToBytes writes FF FF for the
 * id until that happens.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using lcdButtonConfigParser.Xml.Attributes;


namespace lcdButtonConfigParser.Xml.Elements
{
    /// <summary>
    /// Bar on a scene; its range must span at most 127 and its graphic id is set later.
    /// </summary>
    class BarElement : Element
    {
        public MarginAttribute AttrMargin { get; private set; }
        public NumberSignAttribute AttrMinimum { get; private set; }
        public NumberSignAttribute AttrMaximum { get; private set; }
        public MbRegisterAttribute AttrMbRegister { get; private set; }
        public string AttrGraphics { get; private set; }
        /// <summary>
        /// Returns null until a value is assigned, so an unresolved graphic can be told from id 0.
        /// </summary>
        public object AttrGraphicstId
        {
            get
            {
                // The flag stays true until the setter first runs, so a stored 0 still comes back
                // as 0 and not null.
                if ( beforIntegrity )
                    return null;
                return graphicId;
            }
            set
            {
                beforIntegrity = false;
                // The value must be a boxed int; any other type, or null, fails the cast.
                graphicId = (int)value;
            }
        }
        private int graphicId;
        private bool beforIntegrity = true;


        public BarElement( XmlLogReader logReader )
        {
            // The reader must be on the bar's start tag; parsing happens here.
            buildObject( logReader );
        }
        public BarElement()
        {
        }


        /// <summary>
        /// Layout: margin bytes, a zero byte, minimum and maximum as little-endian 16-bit values,
        /// graphic id, then the register byte.
        /// </summary>
        public byte[] ToBytes()
        {
            List<byte> barData = new List<byte>();
            barData.AddRange( Utils.marginToBytes( AttrMargin ) );
            barData.Add( 0 );
            // For example, a minimum of -5 is written as FB FF: the cast keeps the low byte, and
            // the shift keeps the sign bits.
            barData.Add( (byte)AttrMinimum.Value );
            barData.Add( (byte)( AttrMinimum.Value >> 8 ) );
            barData.Add( (byte)AttrMaximum.Value );
            barData.Add( (byte)( AttrMaximum.Value >> 8 ) );
            // An id that was never assigned gives FF FF.
            barData.AddRange( Utils.idToBytes( AttrGraphicstId ) );
            barData.Add( AttrMbRegister.Value );

            return barData.ToArray();
        }


        public override string ToString()
        {
            return BarTag;
        }


        private void buildObject( XmlLogReader logReader )
        {
            // The depth of the start tag marks where the bar ends, so the loop stops at its end
            // tag or at the next sibling.
            int depth = logReader.Reader.Depth;
            readAttributes( logReader );

            // This moves off the attributes to the first child, or past a self-closing bar.
            logReader.Reader.Read();
            // Each node inside the bar is logged as unknown and skipped one node at a time.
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

            // A self-closing bar has no end tag, so only a real end tag is consumed here.
            if ( logReader.Reader.NodeType == XmlNodeType.EndElement &&
                 logReader.Reader.Name == BarTag )
                logReader.Reader.Read();
        }


        private void readAttributes( XmlLogReader logReader )
        {
            List<string> missAttrStringList;
            // A repeated attribute replaces the earlier value.
            while ( logReader.Reader.MoveToNextAttribute() )
            {
                switch ( logReader.Reader.Name )
                {
                    case BarGraphicsTag:
                        AttrGraphics = logReader.Reader.Value;
                        break;

                    case "Minimum":
                        // These limits match the signed 16-bit values that ToBytes writes.
                        AttrMinimum = new Attributes.NumberSignAttribute( logReader.getAttributeLogReader(), -32768, 32767 );
                        break;
                    case "Maximum":
                        AttrMaximum = new Attributes.NumberSignAttribute( logReader.getAttributeLogReader(), -32768, 32767 );
                        break;

                    case "Margin":
                        AttrMargin = new Attributes.MarginAttribute( logReader.getAttributeLogReader() );
                        break;
                    case "MbRegister":
                        AttrMbRegister = new Attributes.MbRegisterAttribute( logReader.getAttributeLogReader() );
                        break;

                    default:
                        logReader.addLogUnknownAttribute();
                        break;
                }
            }

            missAttrStringList = new List<string>();

            if ( AttrMargin == null )
            {
                missAttrStringList.Add( "Margin" );
                AttrMargin = new Attributes.MarginAttribute();
            }
            // A missing minimum or maximum gets a default of 0 or 127 and is not reported as
            // missing.
            if ( AttrMinimum == null )
                AttrMinimum = new Attributes.NumberSignAttribute( 0 );
            if ( AttrMaximum == null )
                AttrMaximum = new Attributes.NumberSignAttribute( 127 );

            // Maximum 100 and minimum -50 give 150 and are logged; the values are still kept.
            if ( ( AttrMaximum.Value - AttrMinimum.Value ) > 127 )
                logReader.addLogBarRangeError( AttrMaximum.Value - AttrMinimum.Value );

            if ( AttrMbRegister == null )
            {
                missAttrStringList.Add( "MbRegister" );
                AttrMbRegister = new Attributes.MbRegisterAttribute();
            }

            if ( AttrGraphics == null )
            {
                missAttrStringList.Add( BarGraphicsTag );
                // The empty name is still kept, after being logged as missing.
                AttrGraphics = "";
            }

            if ( missAttrStringList.Count > 0 )
                logReader.addLogMissingAttribute( missAttrStringList.ToArray() );
        }
    }
}
