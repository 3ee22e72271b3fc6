/*
 * Builds one language's dictionary from its Text children. Each child becomes a TextElement, and
 * its name maps to its content in ElemTextLang, which SceneElement looks up by dictionary key when
 * it measures and encodes texts. The LangName attribute is stored as given, and no
 * missing-attribute log is made for it.
 */
using System.Xml;
using System.Collections;
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements
{
    internal class LanguageElement : Element
    {
        // nazwa języka
        public string AttrName { get; private set; }

        // elementy tekstów
        public Hashtable ElemTextLang { get; private set; }

        // konstruktor dla wczytywania logiem
        public LanguageElement(XmlLogReader logReader)
            : base()
        {
            buildObject(logReader);
        }

        // główny tag elementu
        public override string ToString()
        { return LanguageTag; }

        private void buildObject(XmlLogReader logReader)
        {
            // inicjalizaja list potomnych
            ElemTextLang = new Hashtable();

            // elementy potomne
            TextElement texEl = null;

            // głębokość aktualnego obiektu
            int depth = logReader.Reader.Depth;

            // wczytaj wartości atrybutów
            readAttributes(logReader);
            logReader.Reader.Read();

            // wczytuj dopóki nie powrócisz do pierwotnej głębokości - pole, oraz preklucz na podstawie nazwy elementu
            while (logReader.Reader.Depth > depth)
            {
                switch (logReader.Reader.Name)
                {
                    case TextTag:
                        texEl = new TextElement(logReader.getElementLogReader());
                        // A text without a name is skipped here, because its constructor has
                        // already logged the missing TextName.
                        if (texEl.name == null)
                            break;
                        // The first text with a given name wins; later duplicates are logged and
                        // dropped. A text with no Content attribute stores a null value, and the
                        // scene code treats that the same as a missing key.
                        if (!ElemTextLang.ContainsKey(texEl.name))
                            ElemTextLang.Add(texEl.name, texEl.content);
                        else
                            logReader.addLogElementRepeate(texEl);
                        break;
                    // Any other child is logged and the reader advances one node, so the loop
                    // keeps moving toward the end tag.
                    default: logReader.addLogUnknownElement(); logReader.Reader.Read(); break;
                }
            }

            if ((logReader.Reader.NodeType == XmlNodeType.EndElement) && (logReader.Reader.Name == LanguageTag))
                logReader.Reader.Read();
        }

        // wczytaj wartości atrybutów
        private void readAttributes(XmlLogReader logReader)
        {
            while (logReader.Reader.MoveToNextAttribute())
            {
                switch (logReader.Reader.Name)
                {
                    case "LangName": AttrName = logReader.Reader.Value; break;
                    default: logReader.addLogUnknownAttribute(); break;
                }
            }
        }
    }
}
