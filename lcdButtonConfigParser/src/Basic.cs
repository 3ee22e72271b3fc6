/*
 * Holds the fixed limits, page numbers, element weights and button code bytes that the parser
 * shares. It has no state or methods. The element classes read these values when they size arrays
 * and check counts, as NumberGraphicsElement and DictionaryElement do.
 */
namespace lcdButtonConfigParser.Xml
{
    class Basic
    {
        // UNIVERSAL CONST
        /// <summary>
        /// długość tekstu w tagu
        /// </summary>
        public const int TEXT_MAX_LENGTH = 51;
        public const int SCENES_ARRAY_MAX_SIZE = 64;
        public const int REG_VAL_ARRAY_MAX_SIZE = 16;
        public const int PIDS_ARRAY_MAX_SIZE = 4;

        // PAGE
        public const byte USER_SCENE_PAGE = 0;
        /// <summary>
        /// Page numbers are bytes. User scene pages start at 0 and the system pages take 235 to
        /// 238, so PAGE_MAX_COUNT of 239 is one past the last system page.
        /// </summary>
        public const byte USER_BAR_PAGE = 64;
        public const byte USER_STATE_PAGE = 74;
        public const byte USER_NUMBER_PAGE = 75;
        public const byte USER_PIDS_PAGE = 76;
        public const byte SYSTEM_SCENE_PAGE = 235;
        public const byte SYSTEM_BAR_PAGE = 236;
        public const byte SYSTEM_STATE_PAGE = 237;
        public const byte SYSTEM_NUMBER_PAGE = 238;
        public const byte PAGE_MAX_COUNT = 239;


        // elements weigth
        public const int SCENE_MAX_WEIGHT = 252;
        public const int BAR_WEIGHT = 4;
        public const int IMAGE_WEIGHT = 1;
        public const int LABEL_WEIGHT = 4;
        public const int BUTTON_WEIGHT = 4;
        public const int STATE_WEIGHT = 2;
        public const int NUMBER_WEIGHT = 4;


        /// <summary>
        /// maksymalna liczba języków
        /// </summary>
        public const int LANGS_MAX_COUNT = 8;

        // button board attributes
        public const byte MAX_MB_REGISTER = 255;
        /// <summary>
        /// A bit index of 0 to 15 is accepted, which gives 16 positions.
        /// </summary>
        public const byte MAX_MB_BIT = 15;

        // global array sizes
        public const int ALL_STATE_ARRAY_MAX_SIZE = 1024;
        public const int ALL_BAR_ARRAY_MAX_SIZE = 1000;
        public const int ALL_NUM_ARRAY_MAX_SIZE = 128;

        // sections
        public const int NUM_GRAPHICS_COUNT = 11;
        /// <summary>
        /// NumberGraphicsElement sizes its array as 11 + 2 = 13 slots. Digits 0–9 and Empty fill
        /// the first 11, and Minus and Plus fill the extra two; only the first 11 are reported when
        /// missing.
        /// </summary>
        public const int NUM_GRAPHICS_EXTRA_COUNT = 2;


        // button codes
        public const byte BUT_CODE_SCENE = 0xB0;
        public const byte BUT_CODE_PASS_NUM = 0xB1;
        public const byte BUT_CODE_PASS_CLR = 0xB2;
        public const byte BUT_CODE_PASS_SET = 0xB3;
        public const byte BUT_CODE_EMPTY = 0xB4;
        public const byte BUT_CODE_INDEP = 0xB5;
        public const byte BUT_CODE_INDEP_OFF = 0xB6;
        public const byte BUT_CODE_VALUE = 0xB7;
        public const byte BUT_CODE_BLIND = 0xB8;
        public const byte BUT_CODE_ROCKER = 0xBA;

    }
}
