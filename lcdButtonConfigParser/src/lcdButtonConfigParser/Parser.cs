/*
 * Runs one XML parse at construction and keeps the returned message in ParseErrorMessage. Both
 * constructors clear the message, create an XmlParser and call read with false as its first
 * argument. They differ only in whether a graphic input path or null is passed.
 */
using lcdButtonConfigParser.Xml;


namespace lcdButtonConfigParser
{
    public class Parser
    {
        public string ParseErrorMessage { get; protected set; }

        public Parser( string configOutputPath, string graphicOutputPath, string configInputPath, int screenWidth, int screenHeight, string previewDirectory = null )
        {
            initData();

            XmlParser parser = new XmlParser();
            this.ParseErrorMessage = parser.read( false, configInputPath, null, configOutputPath, graphicOutputPath, screenWidth, screenHeight, previewDirectory );
        }

        public Parser( string configOutputPath, string graphicOutputPath, string configInputPath, string graphicInputPath, int screenWidth, int screenHeight, string previewDirectory = null )
        {
            initData();

            XmlParser parser = new XmlParser();
            this.ParseErrorMessage = parser.read( false, configInputPath, graphicInputPath, configOutputPath, graphicOutputPath, screenWidth, screenHeight, previewDirectory );
        }


        /// <summary>
        /// Resets the message before the parse, so ParseErrorMessage holds only what read returns.
        /// </summary>
        protected void initData()
        {
            ParseErrorMessage = null;
        }
    }
}
