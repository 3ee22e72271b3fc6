/*
 * Consumes an empty-button element from the shared reader and logs every attribute and every node
 * inside it as unknown. The constructor must be called with the reader on the start tag, and it
 * leaves the reader on the node after the element.
 */
namespace lcdButtonConfigParser.Xml.Elements
{
    internal class EmptyButtonElement : Element
    {
        public EmptyButtonElement(XmlLogReader logReader)
        {
            buildObject(logReader);
        }

        public EmptyButtonElement()
        {
        }

        public override string ToString()
        {
            return EmptyButtonTag;
        }

        private void buildObject(XmlLogReader logReader)
        {
            // This is the depth of the start tag. The loop below stops when reading returns to
            // this depth, either at the closing tag or, for a self-closing element, at the next
            // node.
            int mainDepth = logReader.Reader.Depth;

            readAttributes(logReader);

            logReader.Reader.Read(); /* Go ready for next element/text */

            while (logReader.Reader.Depth > mainDepth)
            {
                switch (logReader.Reader.Name)
                {
                    default: /* UNKNOWN ELEMENT FOUND */
                        logReader.addLogUnknownElement();
                        // Reads one node at a time, so each node of an unknown subtree is logged
                        // separately.
                        logReader.Reader.Read();
                        break;
                }
            }

            /* CHECK FOR END ELEMENT TAG */
            if (logReader.Reader.NodeType == System.Xml.XmlNodeType.EndElement && logReader.Reader.Name == EmptyButtonTag)
            {
                // The reader is advanced only past this element's own closing tag, so after a
                // self-closing element it is left on the following node.
                logReader.Reader.Read(); /* Go ready for next element/text */
            }
        }

        private void readAttributes(XmlLogReader logReader)
        {
            while (logReader.Reader.MoveToNextAttribute())
            {
                switch (logReader.Reader.Name)
                {
                    default:
                        logReader.addLogUnknownAttribute();
                        break;
                }
            }
        }

    }
}
