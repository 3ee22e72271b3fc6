/*
 * Reads a state graphics set element, collecting StateGraphics children into a list of at most
 * Basic.ALL_STATE_ARRAY_MAX_SIZE entries. Attributes and other children are logged as unknown. The
 * parameterless constructor gives an empty, non-null list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements
{
    class StateGraphicsSetElement : Element
    {
        // PRZECHOWYWANE DANE
        public List<StateGraphicsElement> ElemGraphics { get; private set; }
        

        public StateGraphicsSetElement(XmlLogReader logReader)
        {
            buildObject(logReader);
        }

        public StateGraphicsSetElement()
        {
            ElemGraphics = new List<StateGraphicsElement>();
        }

        public override string ToString()
        {
            return StateGraphicsSetTag;
        }

        private void buildObject(XmlLogReader logReader)
        {
            int depth = logReader.Reader.Depth;

            readAttributes(logReader);
            //na dalszym poziomie nie ma tekstu
            
            ElemGraphics = new List<StateGraphicsElement>();

            // Moves from the attributes to the first node inside the element, or past it when the
            // element is empty.
            logReader.Reader.Read();
            while (logReader.Reader.Depth > depth)
            {
                string name = logReader.Reader.Name;
                if (name != null && name == StateGraphicsTag)
                {
                    // The child is parsed even past the limit, so its nodes are consumed. Its
                    // constructor must move the reader past it, because this branch never calls
                    // Read. Every surplus child gets the limit as its index in the log path.
                    StateGraphicsElement stateGraphics = new StateGraphicsElement(logReader.getElementLogReader(ElemGraphics.Count));
                    if (ElemGraphics.Count < Basic.ALL_STATE_ARRAY_MAX_SIZE)
                        ElemGraphics.Add(stateGraphics);
                    else
                        logReader.addLogTooManyElements(StateGraphicsSetTag, StateGraphicsTag, Basic.ALL_STATE_ARRAY_MAX_SIZE);
                }
                else
                {
                    logReader.addLogUnknownElement();
                    logReader.Reader.Read();
                }
            }

            if (logReader.Reader.NodeType == XmlNodeType.EndElement && logReader.Reader.Name == StateGraphicsSetTag)
                logReader.Reader.Read();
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
