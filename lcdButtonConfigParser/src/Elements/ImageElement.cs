/*
 * Builds an image from the reader's current node. Attributes are read first, any child nodes are
 * logged as unknown and skipped, and the reader is left past the element. The accepted ImageType
 * values depend on whether the image sits in a button. A margin handed in by the button is copied
 * before the attributes are read, so an image Margin overwrites it. Absent attributes get
 * defaults, and only a missing margin is reported as missing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using lcdButtonConfigParser.Xml.Attributes;


namespace lcdButtonConfigParser.Xml.Elements
{
    /// <summary>
    /// Image inside a button may be On or Off; elsewhere only None is accepted.
    /// </summary>
    class ImageElement : Element
    {
        public MarginAttribute AttrMargin { get; private set; }
        public ImageTypeAttribute AttrType { get; private set; }
        public string AttrSource { get; private set; }


        public ImageElement( XmlLogReader logReader )
        {
            buildObject( logReader, false );
        }
        /// <summary>
        /// The button's margin is a fallback; a Margin attribute on the image replaces it.
        /// </summary>
        public ImageElement( XmlLogReader logReader, MarginAttribute buttonMargin )
        {
            // A null button margin leaves AttrMargin unset, so the image must supply its own
            // Margin or it is logged as missing.
            if(buttonMargin!=null)
                AttrMargin = new Attributes.MarginAttribute( buttonMargin.Value );

            buildObject( logReader, true );
        }
        /// <summary>
        /// Gives default values without a reader and without any logging.
        /// </summary>
        public ImageElement()
        {
            AttrMargin = new Attributes.MarginAttribute();
            AttrType = new Attributes.ImageTypeAttribute();
            AttrSource = "";
        }


        public override string ToString()
        {
            return ImageTag;
        }


        private void buildObject( XmlLogReader logReader, bool inButton )
        {
            // The start depth identifies this element; every node deeper than it belongs to the
            // image.
            int depth = logReader.Reader.Depth;
            readAttributes( logReader, inButton );

            // Read leaves the attributes and moves to the first node after the start tag. For an
            // empty element that is already the next sibling, so the loop below does not run.
            logReader.Reader.Read();
            // Images allow no children, so each deeper node is logged as unknown and passed with a
            // single Read until the depth drops back.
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

            // Only this image's own end tag is consumed, so the caller resumes at the next
            // sibling.
            if ( logReader.Reader.NodeType == XmlNodeType.EndElement &&
                 logReader.Reader.Name == ImageTag )
                logReader.Reader.Read();
        }


        private void readAttributes( XmlLogReader logReader, bool inButton )
        {
            List<string> missAttrStringList;
            while ( logReader.Reader.MoveToNextAttribute() )
            {
                switch ( logReader.Reader.Name )
                {
                    case "Margin":
                        AttrMargin = new Attributes.MarginAttribute( logReader.getAttributeLogReader() );
                        break;
                    case "Source":
                        AttrSource = logReader.Reader.Value;
                        break;
                    case "ImageType":
                        if ( inButton )
                        {
                            AttrType = new Attributes.ImageTypeAttribute( logReader.getAttributeLogReader(),
                                                                          new string[] { Attributes.ImageTypeAttribute.On, 
                                                                                         Attributes.ImageTypeAttribute.Off } );
                        }
                        else
                        {
                            AttrType = new Attributes.ImageTypeAttribute( logReader.getAttributeLogReader(),
                                                                          new string[] { Attributes.ImageTypeAttribute.None } );
                        }
                        break;

                    default:
                        logReader.addLogUnknownAttribute();
                        break;
                }
            }

            missAttrStringList = new List<string>();

            // A fallback margin from the button counts as present and is not reported missing.
            if ( AttrMargin == null )
            {
                missAttrStringList.Add( "Margin" );
                AttrMargin = new Attributes.MarginAttribute();
            }
            // An absent ImageType gets the default without a missing-attribute log entry.
            if ( AttrType == null )
            {
                AttrType = new Attributes.ImageTypeAttribute();
            }
            if ( AttrSource == null )
            {
                AttrSource = "";
            }
            else
            {
                // Every given Source is passed to the file-existence check; an absent Source
                // becomes an empty string.
                logReader.addLogFileNotExists(AttrSource);
            }

            // All missing attribute names go into a single log call.
            if ( missAttrStringList.Count > 0 )
                logReader.addLogMissingAttribute( missAttrStringList.ToArray() );
        }
    }
}
