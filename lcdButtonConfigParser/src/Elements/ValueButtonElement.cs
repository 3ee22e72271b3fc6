/*
 * Reads a ValueButton element that holds a register and a signed value, logging unknown attributes
 * and child elements. After parsing, both properties are non-null. A missing MbRegister is logged
 * and given a default, while a missing Value gets NumberSignAttribute(Int16.MinValue) without a
 * log entry.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements
{
    /// <summary>
    /// element: ValueButton
    /// przechowuje dane przycisku wartości
    /// </summary>
    class ValueButtonElement : Element
    {
        public MbRegisterAttribute AttrMbRegister { get; private set; }
        public NumberSignAttribute AttrValue { get; private set; }


        /// <summary>
        /// konstruktor na podstawie dokumentu
        /// </summary>
        /// <param name="logReader">reader i logi</param>
        public ValueButtonElement(XmlLogReader logReader)
        { buildObject(logReader); }


        /// <summary>
        /// zwraca tag elementu
        /// </summary>
        /// <returns>tag</returns>
        public override String ToString()
        { return ValueButtonTag; }

        /// <summary>
        /// odczytuje właściwości elementu
        /// </summary>
        /// <param name="logReader">log</param>
        private void buildObject(XmlLogReader logReader)
        {
            int current_depth = logReader.Reader.Depth;
            readAttributes(logReader);
            logReader.Reader.Read();
            // ValueButton takes no child elements, so each node is logged and skipped until the
            // reader comes back to the start tag's depth.
            while (logReader.Reader.Depth > current_depth)
            {
                logReader.addLogUnknownElement();
                logReader.Reader.Read();
            }
            // The end tag is consumed only when the loop stopped on it, so the caller's reader
            // ends up after the element.
            if (logReader.Reader.NodeType == XmlNodeType.EndElement && logReader.Reader.Name == ValueButtonTag)
                logReader.Reader.Read();
        }

        /// <summary>
        /// odczytuje zawartość tagu
        /// </summary>
        /// <param name="logReader">log</param>
        private void readAttributes(XmlLogReader logReader)
        {
            while (logReader.Reader.MoveToNextAttribute())
            {
                switch (logReader.Reader.Name)
                {
                    // Value is parsed as a signed number across the full Int16 range, from -32768
                    // to 32767.
                    case "Value": { AttrValue = new NumberSignAttribute(logReader.getAttributeLogReader(), Int16.MinValue, Int16.MaxValue); break; }
                    case "MbRegister": { AttrMbRegister = new MbRegisterAttribute(logReader.getAttributeLogReader()); break; }
                    default: { logReader.addLogUnknownAttribute(); break; }
                }
            }

            List<String> missingAttr = new List<string>();
            if (AttrMbRegister == null) { missingAttr.Add("MbRegister"); AttrMbRegister = new MbRegisterAttribute(); }
            // A missing Value is not added to missingAttr, so no log entry names it. It defaults
            // to Int16.MinValue, -32768.
            if (AttrValue == null) { AttrValue = new NumberSignAttribute(Int16.MinValue); }

            if (missingAttr.Count > 0) logReader.addLogMissingAttribute(missingAttr.ToArray());
        }
    }
}
