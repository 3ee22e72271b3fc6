/*
 * Reads a pass-confirm button element and stores nothing from it: every attribute and every node
 * inside it is logged as unknown and skipped. buildObject saves the start depth, moves off the
 * start tag and reads node by node while deeper than that depth. It then consumes the matching end
 * tag, so the caller resumes on the next node.
 */
using System.Xml;


namespace lcdButtonConfigParser.Xml.Elements
{
    class PassConfirmElement : Element
    {
        public PassConfirmElement( XmlLogReader logReader )
        {
            buildObject( logReader );
        }


        public override string ToString()
        {
            return PassConfirmButtonTag;
        }


        private void buildObject( XmlLogReader logReader )
        {
            int depth = logReader.Reader.Depth;
            readAttributes( logReader );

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

            // For a self-closing element the reader already sits past it, so no extra Read
            // happens.
            if ( logReader.Reader.NodeType == XmlNodeType.EndElement &&
                 logReader.Reader.Name == PassConfirmButtonTag )
                logReader.Reader.Read();
        }


        private void readAttributes( XmlLogReader logReader )
        {
            while ( logReader.Reader.MoveToNextAttribute() )
            {
                switch ( logReader.Reader.Name )
                {
                    default:
                        logReader.addLogUnknownAttribute();
                        break;
                }
            }
        }
    }
}
