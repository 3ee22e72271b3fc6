/*
 * Reads a rocker button element from the XML reader, which must start on the element's start tag;
 * seven numeric attributes are parsed into typed attribute objects, and nothing inside the element
 * is kept. MbRegister becomes a register attribute, while Minimum, Maximum, Step and FastStep get
 * the signed bounds -32768..32767. StepTime and TimeToFast get the unsigned bounds 0..65535. An
 * attribute with any other name is logged as unknown. After the attribute pass, each of the seven
 * that was absent is logged as missing and replaced by a default-constructed object, so no
 * property is null once the constructor returns.
 */
using System.Xml;
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements
{
    /// <summary>
    /// <!ELEMENT RockerButton (#PCDATA)?>
    /// <!ATTLIST RockerButton
    /// Name CDATA #REQUIRED
    /// Content CDATA #REQUIRED
    /// Background CDATA #IMPLIED
    /// GraphicsRoot CDATA #IMPLIED
    /// Status CDATA #IMPLIED
    /// SceneTarget CDATA #IMPLIED
    /// Minimum (-32768 - 32767) #IMPLIED
    /// Maximum (-32768 - 32767) #IMPLIED
    /// Step (-32768 - 32767) #IMPLIED
    /// FastStep (-32768 - 32767) #IMPLIED
    /// StepTime (0-65535) #IMPLIED
    /// TimeToFast (0-65535) #IMPLIED
    /// MbRegister CDATA #IMPLIED
    /// >
    /// </summary>
    class RockerButtonElement : Element
    {
        public MbRegisterAttribute AttrMbRegister { get; private set; }
        public NumberSignAttribute AttrMinimum { get; private set; }
        public NumberSignAttribute AttrMaximum { get; private set; }
        public NumberSignAttribute AttrStep { get; private set; }
        public NumberSignAttribute AttrFastStep { get; private set; }
        public NumberAttribute AttrStepTime { get; private set; }
        public NumberAttribute AttrTimeToFastStep { get; private set; }

        public RockerButtonElement(XmlLogReader logReader)
        {
            buildObject(logReader);
        }
        public override string ToString()
        {
            return RockerButtonTag;
        }
        private void buildObject(XmlLogReader logReader)
        {
            // Depth of the start tag; the loop below reads until the reader climbs back to this
            // depth.
            int depth = logReader.Reader.Depth;
            readAttributes(logReader);
            logReader.Reader.Read();
            // Every node inside the element, text included, is logged as unknown and skipped one
            // Read at a time. A self-closing element has no inner nodes, so the loop does not run.
            while (logReader.Reader.Depth > depth) // подчиненные элементы удаляем
            {
                logReader.addLogUnknownElement();
                logReader.Reader.Read();
            }
            // The closing tag is consumed only when the reader stands on it. For a self-closing
            // element the reader is already on the following node.
            if (logReader.Reader.NodeType == XmlNodeType.EndElement && logReader.Reader.Name == RockerButtonTag)
            {
                logReader.Reader.Read();
            }
        }
        private void readAttributes(XmlLogReader logReader)
        {
            while (logReader.Reader.MoveToNextAttribute())
            {
                // Names are compared exactly and case-sensitively. The literals equal the matching
                // AttributeXml constants; for example "TimeToFast" equals TimeToFastStepTag.
                switch (logReader.Reader.Name)
                {
                    case "MbRegister":
                        {
                            // Each attribute object is built while the reader is positioned on
                            // that attribute.
                            AttrMbRegister = new MbRegisterAttribute(logReader.getAttributeLogReader());
                        }
                        break;
                    case "Minimum":
                        {
                            // Signed attributes receive the bounds of a 16-bit signed value as
                            // arguments.
                            AttrMinimum = new NumberSignAttribute(logReader.getAttributeLogReader(), -32768, 32767);
                        }
                        break;
                    case "Maximum":
                        {
                            AttrMaximum = new NumberSignAttribute(logReader.getAttributeLogReader(), -32768, 32767);
                        }
                        break;
                    case "Step":
                        {
                            AttrStep = new NumberSignAttribute(logReader.getAttributeLogReader(), -32768, 32767);
                        }
                        break;
                    case "FastStep":
                        {
                            AttrFastStep = new NumberSignAttribute(logReader.getAttributeLogReader(), -32768, 32767);
                        }
                        break;
                    case "StepTime":
                        {
                            // Timing attributes receive the bounds of a 16-bit unsigned value as
                            // arguments.
                            AttrStepTime = new NumberAttribute(logReader.getAttributeLogReader(), 0, 65535);
                        }
                        break;
                    case "TimeToFast":
                        {
                            AttrTimeToFastStep = new NumberAttribute(logReader.getAttributeLogReader(), 0, 65535);
                        }
                        break;
                    default:
                        {
                            logReader.addLogUnknownAttribute();
                        }
                        break;
                }
            }
            // These checks run only after all attributes are read, so attribute order in the XML
            // does not matter. Each absent attribute gets its own log entry naming it, and a
            // default-constructed object takes its place so the property is not null.
            if (AttrMbRegister == null)
            {
                logReader.addLogMissingAttribute(new string[] { "MbRegister" });
                AttrMbRegister = new MbRegisterAttribute();
            }
            if (AttrMinimum == null)
            {
                logReader.addLogMissingAttribute(new string[] { "Minimum" });
                AttrMinimum = new NumberSignAttribute();
            }
            if (AttrMaximum == null)
            {
                logReader.addLogMissingAttribute(new string[] { "Maximum" });
                AttrMaximum = new NumberSignAttribute();
            }
            if (AttrStep == null)
            {
                logReader.addLogMissingAttribute(new string[] { "Step" });
                AttrStep = new NumberSignAttribute();
            }
            if (AttrFastStep == null)
            {
                logReader.addLogMissingAttribute(new string[] { "FastStep" });
                AttrFastStep = new NumberSignAttribute();
            }
            if (AttrStepTime == null)
            {
                logReader.addLogMissingAttribute(new string[] { "StepTime" });
                AttrStepTime = new NumberAttribute();
            }
            if (AttrTimeToFastStep == null)
            {
                logReader.addLogMissingAttribute(new string[] { "TimeToFast" });
                AttrTimeToFastStep = new NumberAttribute();
            }
        }
    }
}
