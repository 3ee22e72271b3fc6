/*
 * Turns one Button XML element into margin and size attributes, an optional label, On and Off
 * images and one button-type child, then packs it into a fixed-size byte record. buildObject calls
 * readAttributes first, then walks the child nodes deeper than the button's own depth, choosing
 * what to build by tag name; every child shares the same underlying reader and advances it. After
 * parsing, missing images and a missing type get default objects so that ToBytes can run without
 * null checks on them. ToBytes writes coordinate bytes from margin, width and height, then a type
 * code and nine content bytes, casting ElemButtonType to the class matched by its ToString tag.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements
{
    /// <summary>
    /// element: Button
    /// przechowuje dane pojedynczego przycisku
    /// </summary>
    class ButtonElement : Element
    {
        /// <summary>
        /// readAttributes assigns a default object when Margin is absent, so this is not null after
        /// construction; ToBytes reads Value[0] and Value[1] from it.
        /// </summary>
        public MarginAttribute AttrMargin { get; private set; }
        public HeightAttribute AttrHeight { get; private set; }
        public WidthAttribute AttrWidth { get; private set; }

        /// <summary>
        /// Stays null when neither a Label element nor bare text appears; unlike the images and
        /// type, no default is assigned.
        /// </summary>
        public LabelElement ElemLabel { get; private set; }
        public ImageElement ElemImageOn { get; private set; }
        public ImageElement ElemImageOff { get; private set; }
        /// <summary>
        /// Typed as the base Element; ToBytes relies on its ToString tag to pick the concrete cast,
        /// so each tag constant must map to the class built for it in buildObject.
        /// </summary>
        public Element ElemButtonType { get; private set; }


        /// <summary>
        /// konstruktor na podstawie dokumentu
        /// </summary>
        /// <param name="logReader">reader i logi</param>
        public ButtonElement(XmlLogReader logReader)
        { buildObject(logReader); }


        /// <summary>
        /// zwraca tablicę bajtów
        /// </summary>
        /// <returns>tablica bajtów</returns>
        public Byte[] ToBytes()
        {
            // Every type case emits one code byte plus exactly nine content bytes, padding with
            // zeros, so all records share one length; for example Indep writes 2 data bytes plus 7
            // zeros, and Blind writes 6 plus 3.
            List<Byte> list = new List<Byte>();
            //body
            // boundsRect, type, content[9]
            list.AddRange(Utils.coordToBytes((UInt16)AttrMargin.Value[0], (UInt16)AttrMargin.Value[1], (UInt16)AttrWidth.Value, (UInt16)AttrHeight.Value));

            // The case labels are the same tag constants used in buildObject, so adding a type
            // means adding it in both switches.
            switch (ElemButtonType.ToString())
            {
                // A missing or unrecognised type is written as an empty button.
                case EmptyButtonTag:
                default:
                        // Code followed by nine zero bytes, the same shape as the fallback for an
                        // unresolved scene.
                        list.Add(Basic.BUT_CODE_EMPTY);list.AddRange(new Byte[9]);
                        break;
                case IndepButtonTag:
                        // Register and bit take one content byte each, followed by seven zero
                        // bytes.
                        list.Add(Basic.BUT_CODE_INDEP);  list.Add(((IndepButtonElement)ElemButtonType).AttrMbRegister.Value);  list.Add(((IndepButtonElement)ElemButtonType).AttrMbBit.Value);  list.AddRange(new Byte[7]);
                        break;
                case IndepAutoOffButtonTag:
                        // 16-bit values are written low byte first: an AutoOff of 300 gives 0x2C,
                        // 0x01.
                        list.Add(Basic.BUT_CODE_INDEP_OFF);  list.Add(((IndepAutoOffButtonElement)ElemButtonType).AttrMbRegister.Value);  list.Add(((IndepAutoOffButtonElement)ElemButtonType).AttrMbBit.Value);  list.Add((Byte)((IndepAutoOffButtonElement)ElemButtonType).AttrAutoOff.Value);  list.Add((Byte)(((IndepAutoOffButtonElement)ElemButtonType).AttrAutoOff.Value >> 8)); list.AddRange(new Byte[5]);
                        break;
                case ValueButtonTag:
                        // Value is signed; -1 is written as 0xFF, 0xFF.
                        list.Add(Basic.BUT_CODE_VALUE);  list.Add(((ValueButtonElement)ElemButtonType).AttrMbRegister.Value);  list.Add((Byte)((ValueButtonElement)ElemButtonType).AttrValue.Value);  list.Add((Byte)(((ValueButtonElement)ElemButtonType).AttrValue.Value >> 8)); list.AddRange(new Byte[6]);
                        break;
                case BlindButtonTag:
                        // Content is register, bit, response register, response bit, then AutoOff
                        // low and high bytes: six bytes plus three zeros.
                        list.Add(Basic.BUT_CODE_BLIND);  list.Add(((BlindButtonElement)ElemButtonType).AttrMbRegister.Value);  list.Add(((BlindButtonElement)ElemButtonType).AttrMbBit.Value);  list.Add(((BlindButtonElement)ElemButtonType).AttrMbRegisterResp.Value);  list.Add(((BlindButtonElement)ElemButtonType).AttrMbBitResp.Value); list.Add((Byte)((BlindButtonElement)ElemButtonType).AttrAutoOff.Value);  list.Add((Byte)(((BlindButtonElement)ElemButtonType).AttrAutoOff.Value >> 8)); list.AddRange(new Byte[3]);
                        break;
                // Content is step, fast step, minimum low/high, maximum low/high, step time and
                // time-to-fast-step: 1+1+2+2+1+1+1 = 9 bytes; single-byte casts keep only the low
                // 8 bits in the default unchecked context, so a step of 300 would be written as
                // 44.
                case RockerButtonTag:
                        // The rocker uses all 9 content bytes, so no padding follows.
                        list.Add(Basic.BUT_CODE_ROCKER);  list.Add(((RockerButtonElement)ElemButtonType).AttrMbRegister.Value); list.Add((Byte)((RockerButtonElement)ElemButtonType).AttrStep.Value);  list.Add((Byte)((RockerButtonElement)ElemButtonType).AttrFastStep.Value);  list.Add((Byte)((RockerButtonElement)ElemButtonType).AttrMinimum.Value);  list.Add((Byte)(((RockerButtonElement)ElemButtonType).AttrMinimum.Value >> 8));  list.Add((Byte)((RockerButtonElement)ElemButtonType).AttrMaximum.Value);  list.Add((Byte)(((RockerButtonElement)ElemButtonType).AttrMaximum.Value >> 8));  list.Add((Byte)((RockerButtonElement)ElemButtonType).AttrStepTime.Value);  list.Add((Byte)((RockerButtonElement)ElemButtonType).AttrTimeToFastStep.Value);
                        break;
                case SceneButtonTag:
                    {
                        // AttrSceneTargetId is an Object; null means the id was never resolved,
                        // otherwise it is unboxed as int, which requires a boxed int exactly.
                        Object localId = ((SceneButtonElement)ElemButtonType).AttrSceneTargetId;
                        // A scene target without a resolved id is written as an empty button
                        // rather than a scene button.
                        if (localId != null)
                        {
                            // Only the low byte of the id is kept, so an id of 256 would be
                            // written as 0.
                            list.Add(Basic.BUT_CODE_SCENE);  list.Add((Byte)(int)localId); list.AddRange(new Byte[8]);
                        }
                        else
                        {
                            list.Add(Basic.BUT_CODE_EMPTY); list.AddRange(new Byte[9]);
                        }
                        break;
                    }
                case PassButtonTag:
                        // Content is one value byte, truncated to its low 8 bits, then eight
                        // zeros.
                        list.Add(Basic.BUT_CODE_PASS_NUM);  list.Add((Byte)((PassButtonElement)ElemButtonType).AttrValue.Value); list.AddRange(new Byte[8]);
                        break;
                case PassClearButtonTag:
                        // PassClear and PassConfirm carry no data, only their code and nine zero
                        // bytes.
                        list.Add(Basic.BUT_CODE_PASS_CLR); list.AddRange(new Byte[9]);
                        break;
                case PassConfirmButtonTag:
                        list.Add(Basic.BUT_CODE_PASS_SET); list.AddRange(new Byte[9]);
                        break;
            }

            return list.ToArray();
        }


        /// <summary>
        /// zwraca tag elementu
        /// </summary>
        /// <returns>tag</returns>
        public override String ToString()
        { return ButtonTag; }

        /// <summary>
        /// odczytuje właściwości elementu
        /// </summary>
        /// <param name="logReader">log</param>
        private void buildObject(XmlLogReader logReader)
        {
            // Children sit deeper than the Button start tag, so the loop ends on the Button end
            // tag or on any node at the same or a lower depth.
            int current_depth = logReader.Reader.Depth;
            // readAttributes leaves the reader on an attribute; the following Read moves it to the
            // first content node, or, for a self-closing Button, to the next sibling, so the loop
            // then runs zero times.
            readAttributes(logReader);
            logReader.Reader.Read();
            while (logReader.Reader.Depth > current_depth)
            {
                // Element cases never call Read themselves and depend on the child constructor to
                // advance the reader; only the default branch advances explicitly.
                switch (logReader.Reader.Name)
                {
                    #region type
                    case EmptyButtonTag:
                        {
                            Element button = new EmptyButtonElement(logReader.getElementLogReader());
                            // Only the first type element is kept; later ones are parsed, then
                            // logged as repeats.
                            if (ElemButtonType == null) ElemButtonType = button; else logReader.addLogElementRepeate(button);
                            break;
                        }
                    case SceneButtonTag:
                        {
                            Element button = new SceneButtonElement(logReader.getElementLogReader());
                            if (ElemButtonType == null) ElemButtonType = button; else logReader.addLogElementRepeate(button);
                            break;
                        }
                    case PassButtonTag:
                        {
                            Element button = new PassButtonElement(logReader.getElementLogReader());
                            if (ElemButtonType == null) ElemButtonType = button; else logReader.addLogElementRepeate(button);
                            break;
                        }
                    case PassClearButtonTag:
                        {
                            Element button = new PassClearButtonElement(logReader.getElementLogReader());
                            if (ElemButtonType == null) ElemButtonType = button; else logReader.addLogElementRepeate(button);
                            break;
                        }
                    case PassConfirmButtonTag:
                        {
                            Element button = new PassConfirmElement(logReader.getElementLogReader());
                            if (ElemButtonType == null) ElemButtonType = button; else logReader.addLogElementRepeate(button);
                            break;
                        }
                    case IndepButtonTag:
                        {
                            Element button = new IndepButtonElement(logReader.getElementLogReader());
                            if (ElemButtonType == null) ElemButtonType = button; else logReader.addLogElementRepeate(button);
                            break;
                        }
                    case IndepAutoOffButtonTag:
                        {
                            Element button = new IndepAutoOffButtonElement(logReader.getElementLogReader());
                            if (ElemButtonType == null) ElemButtonType = button; else logReader.addLogElementRepeate(button);
                            break;
                        }
                    case ValueButtonTag:
                        {
                           Element button = new ValueButtonElement(logReader.getElementLogReader());
                           if (ElemButtonType == null) ElemButtonType = button; else logReader.addLogElementRepeate(button);
                            break;
                        }
                    case BlindButtonTag:
                        {
                            Element button = new BlindButtonElement(logReader.getElementLogReader());
                            if (ElemButtonType == null) ElemButtonType = button; else logReader.addLogElementRepeate(button);
                            break;
                        }
                    case RockerButtonTag:
                        {
                            Element button = new RockerButtonElement(logReader.getElementLogReader());
                            if (ElemButtonType == null) ElemButtonType = button; else logReader.addLogElementRepeate(button);
                            break;
                        }
                    #endregion
                    #region label / image
                    case LabelTag:
                        {
                            // The label receives the owning button, unlike the bare-text label,
                            // which is built from plain text.
                            LabelElement label = new LabelElement(logReader.getElementLogReader(), this);
                            if (ElemLabel == null) ElemLabel = label; else logReader.addLogElementRepeate(label);
                            break;
                        }
                    case ImageTag:
                        {
                            // The image gets the button's margin, so attributes must be read
                            // before children.
                            ImageElement i = new ImageElement(logReader.getElementLogReader(), AttrMargin);
                            // Types other than "On" and "Off" are silently dropped.
                            switch (i.AttrType.Value)
                            { 
                                case "On": {
                                    // A second On or Off image is logged by its type name, not as
                                    // a repeated element.
                                    if (ElemImageOn == null) ElemImageOn = i; else logReader.addLogButtonImageRepeate("On");
                                    break;
                                }
                                case "Off":
                                {
                                    if (ElemImageOff == null) ElemImageOff = i; else logReader.addLogButtonImageRepeate("Off");
                                    break;
                                }
                            }
                            break;
                        }
                    default:
                        {
                            // Bare text inside the button acts as a label, competing with a Label
                            // element for the single slot.
                            if (logReader.Reader.NodeType == XmlNodeType.Text)
                            {
                                LabelElement label = new LabelElement(this, Utils.removeSpecialChars(logReader.Reader.Value));
                                if (ElemLabel == null) ElemLabel = label; else logReader.addLogElementRepeate(label);
                            }
                            else logReader.addLogUnknownElement();
                            // Read advances a single node, so an unknown element's children and
                            // its end tag are each visited and logged as unknown in turn.
                            logReader.Reader.Read();
                            break;
                        }
                    #endregion
                }
            }
            // The closing tag is consumed only when it is this Button's, leaving the reader on the
            // next sibling for the caller.
            if (logReader.Reader.NodeType == XmlNodeType.EndElement && logReader.Reader.Name == ButtonTag)
                logReader.Reader.Read();

            // Defaults make ToBytes and image handling safe when children are absent.
            if (ElemImageOff == null) ElemImageOff = new ImageElement();
            if (ElemImageOn == null) ElemImageOn = new ImageElement();
            // The default type makes ToBytes write an empty-button record when no type child was
            // given.
            if (ElemButtonType == null) ElemButtonType = new EmptyButtonElement();
        }

        /// <summary>
        /// odczytuje zawartość tagu
        /// </summary>
        /// <param name="logReader">log</param>
        private void readAttributes(XmlLogReader logReader)
        {
            // Each attribute is matched by name, and an unrecognised name adds its own
            // unknown-attribute log entry.
            while (logReader.Reader.MoveToNextAttribute())
            {
                switch (logReader.Reader.Name)
                {
                    case "Width": { AttrWidth = new WidthAttribute(logReader.getAttributeLogReader()); break; }
                    case "Height": { AttrHeight = new HeightAttribute(logReader.getAttributeLogReader()); break; }
                    case "Margin": { AttrMargin = new MarginAttribute(logReader.getAttributeLogReader()); break; }
                    default: { logReader.addLogUnknownAttribute(); break; }
                }
            }
            List<String> missingAttr = new List<string>();
            // Only Margin is required, and a default object is still created so ToBytes can index
            // it.
            if (AttrMargin == null) { missingAttr.Add("Margin"); AttrMargin = new MarginAttribute(); }
            // Width and Height are optional and, unlike Margin, are not logged when missing.
            if (AttrHeight == null) { AttrHeight = new HeightAttribute(); }
            if (AttrWidth == null) { AttrWidth = new WidthAttribute(); }

            // All missing names go into one log entry rather than one entry per attribute.
            if (missingAttr.Count > 0) logReader.addLogMissingAttribute(missingAttr.ToArray());
        }
    }
}
