/*
 * Parses a Dictionary element from an XmlLogReader into a list of LanguageElement children.
 * Unknown attributes, unknown child elements, repeated language names and too many languages are
 * logged instead of thrown. The document constructor runs buildObject, which reads the attributes,
 * walks every node deeper than the start tag and then steps past the matching end tag. The empty
 * constructor gives an element with no languages.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace lcdButtonConfigParser.Xml.Elements
{
    /// <summary>
    /// element: Dictionary
    /// zawiera zestawienie języków
    /// </summary>
    class DictionaryElement : Element
    {
        public List<LanguageElement> LangsList { get; private set; }


        /// <summary>
        /// konstruktor na podstawie dokumentu
        /// </summary>
        /// <param name="logReader">reader i logi</param>
        public DictionaryElement(XmlLogReader logReader)
        { buildObject(logReader); }

        /// <summary>
        /// konstruktor pusty
        /// </summary>
        public DictionaryElement()
        { LangsList = new List<LanguageElement>(); }


        /// <summary>
        /// zwraca tag elementu
        /// </summary>
        /// <returns>tag</returns>
        public override String ToString()
        { return DictionaryTag; }

        /// <summary>
        /// odczytuje właściwości elementu
        /// </summary>
        /// <param name="logReader">log</param>
        private void buildObject(XmlLogReader logReader)
        {
            LangsList = new List<LanguageElement>();

            // The loop ends when the reader comes back to this depth, which is at the end tag or
            // at a following sibling.
            int current_depth = logReader.Reader.Depth;
            readAttributes(logReader);
            // This moves off the attributes to the first node after the start tag; for a
            // self-closing Dictionary that node is not deeper, so the loop body never runs.
            logReader.Reader.Read();
            while (logReader.Reader.Depth > current_depth)
            {
                switch (logReader.Reader.Name)
                {
                    case LanguageTag:
                        {
                            // This branch does not call Read itself; it relies on LanguageElement
                            // to move the reader past the language element.
                            LanguageElement lang = new LanguageElement(logReader.getElementLogReader());
                            // The first language with a given AttrName is kept. A later one whose
                            // AttrName Equals it is dropped and only logged.
                            bool repeate = false;
                            foreach (LanguageElement l in LangsList)
                                if (l.AttrName.Equals(lang.AttrName))
                                    repeate = true;
                            if (!repeate) LangsList.Add(lang);
                            else logReader.addLogElementRepeate(lang.AttrName);

                            break;
                        }
                    // Any other node is logged and skipped by a single Read, so the nodes inside
                    // it are visited one by one by the loop.
                    default: { logReader.addLogUnknownElement(); logReader.Reader.Read(); break; }
                }
            }
            // The end tag is consumed only if the loop stopped on it, so a sibling element is left
            // for the caller.
            if (logReader.Reader.NodeType == XmlNodeType.EndElement && logReader.Reader.Name == DictionaryTag)
                logReader.Reader.Read();

            // The limit is checked after reading. With 9 distinct languages all 9 stay in
            // LangsList and one entry is logged.
            if (LangsList.Count > Basic.LANGS_MAX_COUNT) logReader.addLogToManyLangs();
        }

        /// <summary>
        /// odczytuje zawartość tagu
        /// </summary>
        /// <param name="logReader">log</param>
        private void readAttributes(XmlLogReader logReader)
        {
            // Dictionary takes no attributes, so each one found is logged as unknown.
            while (logReader.Reader.MoveToNextAttribute()) { logReader.addLogUnknownAttribute(); }
        }
    }
}
