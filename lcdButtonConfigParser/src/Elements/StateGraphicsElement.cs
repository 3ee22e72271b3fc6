/*
 * Reads one StateGraphics XML element from the shared reader, keeping a name and two bitmap paths,
 * and turns those paths into bytes. The constructor reads the attributes, queues each given path
 * for the later file check, and logs missing ones with "" put in their place. It then consumes
 * every child node as unknown until the reader leaves the element. ToBytes looks each path up in
 * the image dictionary and emits one CRC-appended block per state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using lcdButtonConfigParser.Xml.Attributes;
using System.Collections;
using lcdButtonConfigParser.Xml.Bitmaps;

namespace lcdButtonConfigParser.Xml.Elements
{
    /// <summary>
    /// Names two bitmaps for state 0 and state 1, given by relative path.
    /// </summary>
    class StateGraphicsElement : Element
    {
        // PRZECHOWYWANE DANE
        public string AttrName { get; private set; }
        public string[] AttrGraphics { get; private set; }
        
        public StateGraphicsElement(XmlLogReader logReader)
        {
            // The array must exist before buildObject runs, since readAttributes writes its two
            // slots by index.
            AttrGraphics = new string[2];
            buildObject(logReader);
        }

        public byte[] ToBytes(Hashtable imagesDict, string graphicsBase)
        {
            List<byte> data = new List<byte>();

            // A path missing from the dictionary yields null, and that null is passed to
            // imageBlankToBytes.
            data.AddRange(Utils.appendCrc(Utils.imageBlankToBytes((ImageField)imagesDict[AttrGraphics[0]])));
            // Each state gets its own block with its own CRC, state 0 first, so the output is two
            // blocks back to back.
            data.AddRange(Utils.appendCrc(Utils.imageBlankToBytes((ImageField)imagesDict[AttrGraphics[1]])));

            return data.ToArray();
        }

        public override string ToString()
        {
            return StateGraphicsTag;
        }

        private void buildObject(XmlLogReader logReader)
        {
            // Depth of this start tag; child nodes are deeper, so the loop below stops at this
            // element's end tag or at the next sibling.
            int depth = logReader.Reader.Depth;

            readAttributes(logReader);
            //na dalszym poziomie nie ma tekstu
            logReader.Reader.Read();
            while (logReader.Reader.Depth > depth)
            {
                switch (logReader.Reader.Name)
                {
                    // No children are expected, so every inner node is logged as unknown and
                    // skipped one node at a time, which keeps the loop moving.
                    default:
                        logReader.addLogUnknownElement();
                        logReader.Reader.Read();
                        break;
                }
            }

            // Steps past the end tag only when the reader stands on it, so the caller resumes on
            // the next sibling.
            if (logReader.Reader.NodeType == XmlNodeType.EndElement && logReader.Reader.Name == StateGraphicsTag)
                logReader.Reader.Read();
        }

        private void readAttributes(XmlLogReader logReader)
        {
            while (logReader.Reader.MoveToNextAttribute())
            {
                switch (logReader.Reader.Name)
                {
                    case "Name":
                        AttrName = logReader.Reader.Value;
                        break;
                    case "State0":
                        AttrGraphics[0] = logReader.Reader.Value;
                        break;
                    case "State1":
                        AttrGraphics[1] = logReader.Reader.Value;
                        break;
                    default:
                        logReader.addLogUnknownAttribute();
                        break;
                }
            }
            List<string> miss = new List<string>();
            // Missing values are set to "" so ToBytes never looks up a null key in the Hashtable.
            if (AttrName == null) { miss.Add("Name"); AttrName = ""; }
            // Log names in step with AttrGraphics, so slot 0 is reported as State0.
            string[] tmpStr = { "State0", "State1" };
            for (int i = 0; i < tmpStr.Length; i++)
                if (AttrGraphics[i] == null) { miss.Add(tmpStr[i]); AttrGraphics[i] = ""; }
                else
                {
                    // Every given path is queued; checkGraficsIntegrity later logs only those with
                    // no image found.
                    logReader.addLogFileNotExists(AttrGraphics[i]);
                }

            // All missing attributes are reported in one log line.
            if (miss.Count > 0) logReader.addLogMissingAttribute(miss.ToArray());
        }
    }
}
