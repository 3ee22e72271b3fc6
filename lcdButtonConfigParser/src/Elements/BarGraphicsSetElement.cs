/*
 * Builds a set of bar graphics elements from the XML reader, which must be positioned on the set's
 * start tag. It accepts no attributes and collects child BarGraphics elements up to
 * Basic.ALL_BAR_ARRAY_MAX_SIZE. Other children are logged as unknown, and the set's end tag is
 * consumed when the reader stops on it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using lcdButtonConfigParser.Xml.Bitmaps;
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements
{
    class BarGraphicsSetElement : Element
    {
        public List<BarGraphicsElement> ElemGraphics { get; private set; }

        public BarGraphicsSetElement(XmlLogReader logReader)
        {
            buildObject(logReader);
        }
        /// <summary>
        /// Gives an empty set without touching a reader.
        /// </summary>
        public BarGraphicsSetElement()
        {
            this.ElemGraphics = new List<BarGraphicsElement>();
        }
        public override string ToString()
        {
            return BarGraphicsSetTag;
        }
        private void buildObject(XmlLogReader logReader)
        {
            // Depth of the start tag. Every node deeper than this belongs to the set, which is how
            // the loop below finds the set's end. For an empty element such as <BarGraphicsSet/>,
            // the first Read already returns to this depth, so no child is read.
            int depth = logReader.Reader.Depth;
            readAttributes(logReader);
            ElemGraphics = new List<BarGraphicsElement>();
            logReader.Reader.Read();
            while (logReader.Reader.Depth > depth) // подчиненные элементы
            {
                BarGraphicsElement barGraphicsElement;
                switch (logReader.Reader.Name)
                {
                    case BarGraphicsTag:
                        {
                            // This branch does not call Read, so progress depends on the
                            // BarGraphicsElement constructor moving the reader. The index passed
                            // is the position the element would take. Once the limit is reached,
                            // further elements are still constructed and then dropped with a log
                            // entry.
                            barGraphicsElement = new BarGraphicsElement(logReader.getElementLogReader(ElemGraphics.Count));
                            if (ElemGraphics.Count < Basic.ALL_BAR_ARRAY_MAX_SIZE)
                            {
                                ElemGraphics.Add(barGraphicsElement);
                            }
                            else
                            {
                                logReader.addLogTooManyElements(BarGraphicsSetTag, BarGraphicsTag, Basic.ALL_BAR_ARRAY_MAX_SIZE);
                            }
                        }
                        break;
                    default:
                        {
                            logReader.addLogUnknownElement();
                            // Skips one node per Read, so nodes nested inside an unknown element
                            // are examined and logged one by one.
                            logReader.Reader.Read();
                        }
                        break;
                }
            }
            if (logReader.Reader.NodeType == XmlNodeType.EndElement && logReader.Reader.Name == BarGraphicsSetTag)
            {
                logReader.Reader.Read();
            }
        }
        private void readAttributes(XmlLogReader logReader)
        {
            // Every attribute is reported as unknown. The Read that follows moves from the last
            // attribute on to the element's content.
            while (logReader.Reader.MoveToNextAttribute())
            {
                logReader.addLogUnknownAttribute();
            }
        }
    }
}
