/*
 * Collects NumberGraphics child elements into a list capped at Basic.ALL_NUM_ARRAY_MAX_SIZE and
 * logs attributes and any other children as unknown. Graphics past the cap are still parsed, so
 * the reader moves past them, but they are dropped with a log entry. The reader must sit on the
 * set's start tag, and it ends on the node after the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace lcdButtonConfigParser.Xml.Elements
{
    internal class NumberGraphicsSetElement : Element
    {
        /* ELEMENTS */
        public List<NumberGraphicsElement> ElemGraphics { get; private set; }

        public NumberGraphicsSetElement(XmlLogReader logReader)
        {
            /* ELEMENT */
            buildObject(logReader);
        }

        public NumberGraphicsSetElement()
        {
            ElemGraphics = new List<NumberGraphicsElement>();
        }

        public override string ToString()
        {
            return NumberGraphicsSetTag;
        }

        /* PRIVATE METHODS */
        private void buildObject(XmlLogReader logReader)
        {
            int mainDepth = logReader.Reader.Depth;

            readAttributes(logReader);

            // The list is created after the attributes are read, so it exists even when the set
            // has no children.
            ElemGraphics = new List<NumberGraphicsElement>();

            logReader.Reader.Read(); /* Go ready for next element/text */

            while (logReader.Reader.Depth > mainDepth)
            {
                switch (logReader.Reader.Name)
                {
                    case NumberGraphicsTag:
                        // Each child is built before the size check so that its subtree is
                        // consumed either way. It receives the current count as its index, which
                        // is its position in the list when it is kept.
                        NumberGraphicsElement gr = new NumberGraphicsElement(logReader.getElementLogReader(ElemGraphics.Count));
                        if (ElemGraphics.Count < Basic.ALL_NUM_ARRAY_MAX_SIZE)
                        {
                            ElemGraphics.Add(gr);
                        }
                        else
                        {
                            /* MAX OF 128 NUMBER GRAPHICS */
                            logReader.addLogTooManyElements(NumberGraphicsSetTag, NumberGraphicsTag, Basic.ALL_NUM_ARRAY_MAX_SIZE);
                        }
                        break;
                    default: /* UNKNOWN ELEMENT FOUND */
                        logReader.addLogUnknownElement();
                        // Advances by one node so the loop cannot stall on an unknown node.
                        logReader.Reader.Read();
                        break;
                }
            }

            /* CHECK FOR END ELEMENT TAG */
            if (logReader.Reader.NodeType == System.Xml.XmlNodeType.EndElement && logReader.Reader.Name == NumberGraphicsSetTag)
            {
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
