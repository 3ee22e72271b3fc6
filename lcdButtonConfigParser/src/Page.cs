/*
 * Holds the fixed flash addresses at which each section of the configuration image begins.
 */
using lcdButtonConfigParser.Xml.Elements;
using lcdButtonConfigParser.Xml.Bitmaps;
using lcdButtonConfigParser.Xml.Attributes;
using System.Security.Cryptography;

namespace lcdButtonConfigParser.Xml {
    class Page {
        /// <summary>
        /// 0x1FFF0 leaves exactly 16 bytes before 0x20000, which is the size of an MD5 digest.
        /// </summary>
        public const uint MD5_ADDRESS = 0x0001FFF0;

        public const uint INFO_ADDRESS = 0x00000000;

        public const uint CONTROL_ADDRESS = 0x0000004F;

        public const uint GRAPH_ADDRESS = 0x00000a27;

        /// <summary>
        /// The eight language text areas are equally spaced, each starting 0x1B51 (6993) bytes
        /// after the previous one.
        /// </summary>
        public const uint TEXT_LANG0_ADDRESS = 0x000017ef;
        public const uint TEXT_LANG1_ADDRESS = 0x00003340;
        public const uint TEXT_LANG2_ADDRESS = 0x00004e91;
        public const uint TEXT_LANG3_ADDRESS = 0x000069e2;
        public const uint TEXT_LANG4_ADDRESS = 0x00008533;
        public const uint TEXT_LANG5_ADDRESS = 0x0000a084;
        public const uint TEXT_LANG6_ADDRESS = 0x0000bbd5;
        public const uint TEXT_LANG7_ADDRESS = 0x0000d726;
    }
}
