/*
 * Holds the attribute and element names that the XML configuration parser compares against, as
 * string constants. Derived classes such as HeightAttribute inherit them, so parser code can use
 * them without qualification. RockerButtonElement switches on literal strings equal to several of
 * these values. Nothing here holds state or runs code.
 */
namespace lcdButtonConfigParser.Xml.Attributes
{
    /// <summary>
    /// Has only constants and no instance members; derived attribute classes add the parsing and
    /// the parsed state.
    /// </summary>
    class AttributeXml
    {
        /// <summary>
        /// The values are compared with reader names by exact, case-sensitive string matching, so
        /// changing one changes the text a configuration file must contain.
        /// </summary>
        public const string TextTag = "Text";
        public const string MarginTag = "Margin";
        public const string HorizontalAlignmentTag = "HorizontalAlignment";
        public const string VerticalAlignmentTag = "VerticalAlignment";
        public const string FontSizeTag = "FontSize";
        public const string FontColorTag = "FontColor";
        public const string BoldTag = "Bold";
        public const string WidthTag = "Width";
        public const string HeightTag = "Height";
        public const string ImageTypeTag = "ImageType";
        public const string SourceTag = "Source";
        public const string SceneNameTag = "SceneName";
        public const string LangNameTag = "LangName";
        public const string TextNameTag = "TextName";
        public const string NameTag = "Name";
        public const string ContentTag = "Content";
        public const string BackgroundTag = "Background";
        public const string GraphicsRootTag = "GraphicsRoot";
        public const string StatusTag = "Status";
        public const string SceneTargetTag = "SceneTarget";
        public const string FastStepTag = "FastStep";
        public const string StepTag = "Step";
        public const string MinimumTag = "Minimum";
        public const string MaximumTag = "Maximum";
        public const string StepTimeTag = "StepTime";
        /// <summary>
        /// The constant name and its value differ: "TimeToFast" is the text that appears in the
        /// XML, and it is the same literal RockerButtonElement switches on.
        /// </summary>
        public const string TimeToFastStepTag = "TimeToFast";
        public const string AutoOffTimeTag = "AutoOffTime";
        public const string MbRegisterTag = "MbRegister";
        public const string MbBitTag = "MbBit";
        public const string MbRegisterRespTag = "MbRegisterResp";
        public const string MbBitRespTag = "MbBitResp";
        public const string NumberGraphicsTag = "NumberGraphics";
        public const string StateGraphicsTag = "StateGraphics";
        public const string BarGraphicsTag = "BarGraphics";
        /// <summary>
        /// Digit0 through Digit9, together with Empty, Minus and Plus, make up thirteen related
        /// names that sit beside the NumberGraphics tag.
        /// </summary>
        public const string NumDigit0Tag = "Digit0";
        public const string NumDigit1Tag = "Digit1";
        public const string NumDigit2Tag = "Digit2";
        public const string NumDigit3Tag = "Digit3";
        public const string NumDigit4Tag = "Digit4";
        public const string NumDigit5Tag = "Digit5";
        public const string NumDigit6Tag = "Digit6";
        public const string NumDigit7Tag = "Digit7";
        public const string NumDigit8Tag = "Digit8";
        public const string NumDigit9Tag = "Digit9";
        public const string NumEmptyTag = "Empty";
        public const string NumMinusTag = "Minus";
        public const string NumPlusTag = "Plus";
        /// <summary>
        /// Only two state names are defined, State0 and State1.
        /// </summary>
        public const string State0Tag = "State0";
        public const string State1Tag = "State1";
        public const string ValueTag = "Value";
        public const string KpValueTag = "KpValue";
        public const string KpRegisterTag = "KpRegister";
        public const string TiValueTag = "TiValue";
        public const string TiRegisterTag = "TiRegister";
        public const string TdValueTag = "TdValue";
        public const string TdRegisterTag = "TdRegister";
        public const string SetpointValueTag = "SetpointValue";
        public const string SetpointRegisterTag = "SetpointRegister";
        public const string InputRegisterTag = "InputRegister";
        public const string AlwaysOnTag = "AlwaysOn";
        public const string ActivatorRegisterTag = "ActivatorRegister";
        public const string ActivatorBitNumberTag = "ActivatorBitNumber";
        public const string ActivatorBitValueTag = "ActivatorBitValue";
        public const string HeatingModeTag = "HeatingMode";
        public const string LightSceneTag = "LightScene";
    }
}
