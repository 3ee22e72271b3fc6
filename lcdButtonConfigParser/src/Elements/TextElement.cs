/*
 * Reads a single Text element and keeps its TextName and Content attributes in two public fields.
 * Child nodes are logged and skipped, and a missing name is logged after the whole element has
 * been consumed.
 */
using System.Xml;
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements
{
    internal class TextElement : Element
    {

        // nazwa elementu
        public string name;

        // wartość elementu
        public string content;

        // konstruktor dla wczytywania logiem
        public TextElement(XmlLogReader logReader)
            : base()
        {
            int depth = logReader.Reader.Depth;

            readAttributes(logReader);

            // Leaves the attribute list and the start tag.
            logReader.Reader.Read();
            while (logReader.Reader.Depth > depth)
            {
                switch (logReader.Reader.Name)
                {
		    // brak elementów potomnych
                    default: logReader.addLogUnknownElement(); logReader.Reader.Read(); break;
                }
            }

            if (logReader.Reader.NodeType == XmlNodeType.EndElement && logReader.Reader.Name == TextTag)
                logReader.Reader.Read();

            // This is logged last, when the reader is already past the element. The name stays
            // null, which LanguageElement uses to skip this text, while a missing Content leaves
            // content null without any log.
            if (name == null)
                logReader.addLogMissingAttribute("TextName");
        }

        // główny tag elementu
        public override string ToString()
        { return TextTag; }

        // wczytaj wartości atrybutów
        private void readAttributes(XmlLogReader logReader)
        {
            while (logReader.Reader.MoveToNextAttribute())
            {
                switch (logReader.Reader.Name)
                {
                    case "TextName": name = logReader.Reader.Value; break;
                    case "Content": content = logReader.Reader.Value; break;
                    default: logReader.addLogUnknownAttribute(); break;
                }
            }
        }
    }
}
