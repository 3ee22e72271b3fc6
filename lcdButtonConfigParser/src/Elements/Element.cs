/*
 * Shared base for parsed XML elements, holding the tag names that identify each element and a
 * static graphics base path. Each concrete element must supply ToString. The subclasses shown
 * return their own tag constant from it and compare end-tag names against these constants in
 * buildObject.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using lcdButtonConfigParser.Xml;
using lcdButtonConfigParser.Xml.Attributes;
using lcdButtonConfigParser.Xml.Bitmaps;

namespace lcdButtonConfigParser.Xml.Elements {
    internal abstract class Element {
        /// <summary>
        /// Static, so one value is shared by every element instance and every subclass.
        /// </summary>
        public static string GraphBasepath { get; set; }
        #region tags
        /// <summary>
        /// The string values are the exact XML element names, compared with == against Reader.Name,
        /// so the match is case-sensitive.
        /// </summary>
        public const string LabelTag = "Label";
        public const string ProjectTag = "Project";
        public const string SceneTag = "Scene";
        public const string ImageTag = "Image";
        public const string NumberTag = "Number";
        public const string NumberGraphicsSetTag = "NumberGraphicsSet";
        public const string NumberGraphicsTag = "NumberGraphics";
        public const string StateTag = "State";
        public const string StateGraphicsSetTag = "StateGraphicsSet";
        public const string StateGraphicsTag = "StateGraphics";
        public const string BarTag = "Bar";
        public const string BarGraphicsSetTag = "BarGraphicsSet";
        public const string BarGraphicsTag = "BarGraphics";
        public const string DictionaryTag = "Dictionary";
        public const string LanguageTag = "Language";
        public const string TextTag = "Text";
        public const string ButtonTag = "Button";
        public const string EmptyButtonTag = "EmptyButton";
        public const string SceneButtonTag = "SceneButton";
        public const string PassButtonTag = "PassButton";
        public const string PassClearButtonTag = "PassClearButton";
        public const string PassConfirmButtonTag = "PassConfirmButton";
        public const string IndepButtonTag = "IndepButton";
        public const string IndepAutoOffButtonTag = "IndepAutoOffButton";
        public const string ValueButtonTag = "ValueButton";
        public const string BlindButtonTag = "BlindButton";
        public const string RockerButtonTag = "RockerButton";
        public const string PidControllerTag = "PidController";
        public const string RegisterValueTag = "RegisterValue";
        public const string WakeUpTag = "WakeUp";
        #endregion
        /// <summary>
        /// Declared abstract so that every subclass has to override object.ToString.
        /// </summary>
        public abstract override String ToString();

    }
}
