/*
 * Builds a label either from XML or directly from code, holding position, alignment, font and bold
 * settings plus either literal text or a dictionary key. After XML parsing exactly one of
 * ElemContent and AttrDictKey is non-null: a key from the text attribute suppresses element text,
 * and with neither present the content becomes empty. Missing optional attributes get defaults. A
 * missing margin is derived from the parent button's box and the label's alignments, or is
 * defaulted and logged when no button is given. Attributes are read before content, and alignments
 * before the margin, because each later step depends on the earlier one.
 */
using lcdButtonConfigParser.Xml.Attributes;

namespace lcdButtonConfigParser.Xml.Elements
{
    internal class LabelElement : Element
    {
        /* ATTRIBUTES */
        public MarginAttribute AttrMargin { get; private set; }
        public HorizontalAlignmentAttribute AttrHorizontalAlignment { get; private set; }
        public VerticalAlignmentAttribute AttrVerticalAlignment { get; private set; }
        public FontSizeAttribute AttrFontSize { get; private set; }
        public FontColorAttribute AttrFontColor { get; private set; }
        public BoolAttribute AttrBold { get; private set; }
        /// <summary>
        /// Holds the raw TextTag attribute value. Once it is set, any text inside the element is
        /// logged and ignored.
        /// </summary>
        public string AttrDictKey { get; private set; }

        /* ELEMENTS */
        public string ElemContent { get; private set; }

        /*  CONSTRUCTORS  */
        public LabelElement(XmlLogReader logReader)
        {
            // With no button, a missing Margin cannot be derived and is logged as missing.
            buildObject(logReader, null);
        }

        public LabelElement(XmlLogReader logReader, ButtonElement button)
        {
            buildObject(logReader, button);
        }

        /// <summary>
        /// Empty label with every default; AttrDictKey stays null.
        /// </summary>
        public LabelElement()
        {
            this.AttrMargin = new MarginAttribute();
            this.AttrHorizontalAlignment = new HorizontalAlignmentAttribute();
            this.AttrVerticalAlignment = new VerticalAlignmentAttribute();
            this.AttrFontSize = new FontSizeAttribute();
            this.AttrFontColor = new FontColorAttribute();
            this.AttrBold = new BoolAttribute();
            this.ElemContent = "";
        }

        public LabelElement(ButtonElement button, string content)
        {
            this.AttrHorizontalAlignment = new HorizontalAlignmentAttribute();
            this.AttrVerticalAlignment = new VerticalAlignmentAttribute();
            this.AttrFontSize = new FontSizeAttribute();
            this.AttrFontColor = new FontColorAttribute();
            this.AttrBold = new BoolAttribute();
            // The alignments must be created before this call because createMarginFromButton reads
            // their values. With the default vertical Center, the label sits at mid-height of the
            // button.
            createMarginFromButton(button);
            this.ElemContent = content;
        }

        public override string ToString()
        {
            return LabelTag;
        }

        /* PRIVATE METHODS */
        private void buildObject(XmlLogReader logReader, ButtonElement button)
        {
            int mainDepth = logReader.Reader.Depth;

            // Attributes come first so that AttrDictKey is known before any text node is seen.
            readAttributes(logReader, button);

            logReader.Reader.Read(); /* Go ready for next element/text */

            while (logReader.Reader.Depth > mainDepth)
            {
                // Only text nodes count as content. The first one is cleaned by
                // Utils.removeSpecialChars and kept, and later ones are logged as repeats. Every
                // other node, including child elements, is logged as unknown and skipped one node
                // at a time.
                if (logReader.Reader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    if (this.AttrDictKey == null)
                    {
                        if (this.ElemContent == null)
                        {
                            this.ElemContent = Utils.removeSpecialChars(logReader.Reader.Value);
                        }
                        else
                        {
                            /* PREVIOUSLY STORED TEXT - ERROR CAUSED BY USER */
                            logReader.addLogElementRepeate();
                        }
                    }
                    else
                    {
                        /* DICTIONARY KEY ALREADY FOUND IN ATTRIBUTE. FOUND TEXT IGNORED */
                        logReader.addLogDictKeyFirst();
                    }
                }
                else
                {
                    logReader.addLogUnknownElement();
                }

                logReader.Reader.Read(); /* Go ready for next element/text */
            }

            /* CHECK FOR END ELEMENT TAG */
            if (logReader.Reader.NodeType == System.Xml.XmlNodeType.EndElement && logReader.Reader.Name == LabelTag)
            {
                logReader.Reader.Read(); /* Go ready for next element/text */
            }

            // Ensures content is non-null when no dictionary key was given, so an element with
            // neither text nor key yields "" rather than null.
            if ((this.ElemContent == null) && (this.AttrDictKey == null))
            {
                this.ElemContent = "";
            }

        }

        private void readAttributes(XmlLogReader logReader, ButtonElement button)
        {
            while (logReader.Reader.MoveToNextAttribute())
            {
                // Names match case-sensitively, and a repeated attribute replaces the earlier
                // object.
                switch (logReader.Reader.Name)
                {
                    case TextTag:
                        this.AttrDictKey = logReader.Reader.Value;
                        break;
                    case "Margin":
                        this.AttrMargin = new MarginAttribute(logReader.getAttributeLogReader());
                        break;
                    case "HorizontalAlignment":
                        this.AttrHorizontalAlignment = new HorizontalAlignmentAttribute(logReader.getAttributeLogReader());
                        break;
                    case "VerticalAlignment":
                        this.AttrVerticalAlignment = new VerticalAlignmentAttribute(logReader.getAttributeLogReader());
                        break;
                    case "FontSize":
                        this.AttrFontSize = new FontSizeAttribute(logReader.getAttributeLogReader());
                        break;
                    case "FontColor":
                        this.AttrFontColor = new FontColorAttribute(logReader.getAttributeLogReader());
                        break;
                    case "Bold":
                        this.AttrBold = new BoolAttribute(logReader.getAttributeLogReader());
                        break;
                    default:
                        logReader.addLogUnknownAttribute();
                        break;
                }
            }

            /* Optional Attributes. Default values if not specified */
            if (this.AttrHorizontalAlignment == null)
            {
                // Defaults are filled before the margin step below because createMarginFromButton
                // switches on both alignment values.
                this.AttrHorizontalAlignment = new HorizontalAlignmentAttribute();
            }

            if (this.AttrVerticalAlignment == null)
            {
                this.AttrVerticalAlignment = new VerticalAlignmentAttribute();
            }

            if (this.AttrFontSize == null)
            {
                this.AttrFontSize = new FontSizeAttribute();
            }

            if (this.AttrFontColor == null)
            {
                this.AttrFontColor = new FontColorAttribute();
            }

            if (this.AttrBold == null)
            {
                this.AttrBold = new BoolAttribute();
            }

            /* New Label - not defined in main xml file */
            if (this.AttrMargin == null)
            {
                // A margin derived from the button is not logged as missing; only the no-button
                // case is.
                if (button != null)
                {
                    /* Partially automatic generation: Relative to button + dependency w/ the other attributes */
                    createMarginFromButton(button);
                }
                else
                {
                    /* Completely automatic generation - default margin */
                    logReader.addLogMissingAttribute(new string[] { "Margin" });
                    this.AttrMargin = new MarginAttribute();
                }
            }
        }

        /// <summary>
        /// Computes the label anchor from the button's margin (x at index 0, y at index 1), width
        /// and height, using integer division. Example with margin (10,20), width 100 and height
        /// 40: horizontal Center gives x 60, and vertical Top gives y 25, Center 40, Bottom
        /// 20+(40-1-5)=54. An alignment value that matches no case, such as null after a rejected
        /// attribute, leaves that coordinate at 0.
        /// </summary>
        private void createMarginFromButton(ButtonElement button)
        {
            if (button != null)
            {
                int xx, yy;

                xx = 0;
                yy = 0;

                // Horizontal values are matched as literal strings, while vertical values use the
                // constants of VerticalAlignmentAttribute.
                switch (this.AttrHorizontalAlignment.Value)
                {
                    case "Left":
                        xx = button.AttrMargin.Value[0] + HorizontalAlignmentAttribute.Span;
                        break;
                    case "Center":
                        xx = button.AttrMargin.Value[0] + button.AttrWidth.Value / 2;
                        break;
                    case "Right":
                        xx = button.AttrMargin.Value[0] + (button.AttrWidth.Value - 1 - HorizontalAlignmentAttribute.Span);
                        break;
                }

                switch (this.AttrVerticalAlignment.Value)
                {
                    case VerticalAlignmentAttribute.Top:
                        yy = button.AttrMargin.Value[1] + VerticalAlignmentAttribute.Span;
                        break;
                    case VerticalAlignmentAttribute.Center:
                        yy = button.AttrMargin.Value[1] + button.AttrHeight.Value / 2;
                        break;
                    case VerticalAlignmentAttribute.Bottom:
                        yy = button.AttrMargin.Value[1] + (button.AttrHeight.Value - 1 - VerticalAlignmentAttribute.Span);
                        break;
                }

                this.AttrMargin = new MarginAttribute(new int[] { xx, yy });
            }
            else
            {
                this.AttrMargin = new MarginAttribute();
            }
        }
    }
}
