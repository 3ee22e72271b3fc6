/*
 * Exposes the parser to callers. Each constructor runs one full XmlParser.read with the service
 * flag set, then stores the returned message and the system-scene result in properties.
 * ParseErrorMessage is null when compilation and both file writes succeed; otherwise it holds the
 * error summary or the last write error.
 */
using System.Xml;

namespace lcdButtonConfigParser
{
    /// <summary>
    /// Klasa kompilatora. Udostępnia funkcje wywoływane przez moduł zewnętrzny
    /// </summary>
    public class ServiceParser
    {
        /// <summary>
        /// Komunikat kompilacji
        /// </summary>
        public string ParseErrorMessage { get; protected set; }
        /// <summary>
        /// Flaga konfiuracji systemowej
        /// </summary>
        public bool ServiceScene { get; protected set; }

        /// <summary>
        /// Nadpisanie obrazów modułu
        /// </summary>
        public ServiceParser(string configOutputPath,
                                    string graphicOutputPath,
                                    string configInputPath,
                                    int screenWidth,
                                    int screenHeight,
                                    string previewDirectory = null)
        {
            initData();
            Xml.XmlParser xmlParser = new Xml.XmlParser();
            // The graphic input path is null in this overload, while the other constructor passes
            // the caller's PNG or IGF path.
            ParseErrorMessage = xmlParser.read(true, configInputPath, null, configOutputPath, graphicOutputPath, screenWidth, screenHeight, previewDirectory);
            ServiceScene = xmlParser.isSystemScene;
        }

        /// <summary>
        /// Regularne nadpisanie
        /// </summary>
        public ServiceParser(string configOutputPath,
                                    string graphicOutputPath,
                                    string configInputPath,
                                    string graphicInputPath,    // zawsze IGF lub PNG. 
                                    int screenWidth,
                                    int screenHeight,
                                    string previewDirectory = null)
        {
            initData();
            Xml.XmlParser xmlParser = new Xml.XmlParser();
            ParseErrorMessage = xmlParser.read(true, configInputPath, graphicInputPath, configOutputPath, graphicOutputPath, screenWidth, screenHeight, previewDirectory);
            // ServiceScene is copied after read returns, because read resets isSystemScene at its
            // start and sets it only once the project has been parsed.
            ServiceScene = xmlParser.isSystemScene;
        }

        protected void initData()
        {
            ParseErrorMessage = null;
        }
    }
}
