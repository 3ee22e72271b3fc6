/*
 * Parses a SceneButton XML element, keeping its SceneTarget text and a numeric scene id that is
 * assigned from outside. Construction reads the attributes, logs and skips any nested content, and
 * consumes the matching end tag.
 */
using System;
using System.Xml;
using lcdButtonConfigParser.Xml;
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements {
    internal class SceneButtonElement : Element {
        public string AttrSceneTarget { get; private set; }

        /// <summary>
        /// Returns null until the setter has run at least once, and the stored id after that. The
        /// setter unboxes to int, so assigning anything other than a boxed int throws
        /// InvalidCastException.
        /// </summary>
        public object AttrSceneTargetId
        {
            get
            {
                if (beforIntegrity) return null;
                return sceneId;
            }
            set
            {
                beforIntegrity = false;
                sceneId = (int)value;
            }
        }

        private int sceneId;
        /// <summary>
        /// True until AttrSceneTargetId is first assigned, and never set back afterwards.
        /// </summary>
        private bool beforIntegrity = true;

        public SceneButtonElement(XmlLogReader logReader) {
            buildObject(logReader);
        }

        public override string ToString() {
            return SceneButtonTag;
        }

        private void buildObject(XmlLogReader logReader) {
            int depth = logReader.Reader.Depth;

            readAttributes(logReader);

            logReader.Reader.Read();
            while (logReader.Reader.Depth > depth) {
                logReader.addLogUnknownElement();
                logReader.Reader.Read();
            }

            if (logReader.Reader.NodeType == XmlNodeType.EndElement
                && logReader.Reader.Name == SceneButtonTag)
                logReader.Reader.Read();
        }

        private void readAttributes(XmlLogReader logReader) {

            while (logReader.Reader.MoveToNextAttribute()) {
                switch (logReader.Reader.Name) {
                    case "SceneTarget":
                        AttrSceneTarget = logReader.Reader.Value;
                        break;
                    default:
                        logReader.addLogUnknownAttribute();
                        break;
                }
            }

            // A missing SceneTarget becomes an empty string without being logged as missing.
            if (AttrSceneTarget == null) AttrSceneTarget = "";
        }
    }
}
