using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using lcdButtonConfigParser.Xml.Attributes;
using lcdButtonConfigParser.Xml.Bitmaps;
using lcdButtonConfigParser.Xml.Elements;

namespace lcdButtonConfigParser.Xml
{
    /// <summary>
    /// Zamiana elementów na bajty zapisywane do pamięci flash; liczby 16-bitowe młodszym bajtem
    /// naprzód.
    /// </summary>
    static class Utils
    {
        /// <summary>
        /// Długość rekordu tekstu: pozycja, wyrównanie, czcionka, kolor, pogrubienie i 50 znaków
        /// UTF-16.
        /// </summary>
        private const int TEXT_DATA_LENGTH = 110;
        private const int TEXT_CHARS_COUNT = 50;

        /// <summary>
        /// Dane z jednym bajtem CRC-8 (wielomian 0x07, start 0x00) na końcu.
        /// </summary>
        public static byte[] appendCrc(byte[] data)
        {
            byte crc = 0;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (byte)(((crc & 0x80) != 0) ? ((crc << 1) ^ 0x07) : (crc << 1));
            }
            byte[] result = new byte[data.Length + 1];
            data.CopyTo(result, 0);
            result[data.Length] = crc;
            return result;
        }

        /// <summary>
        /// CRC-16/MODBUS: start 0xFFFF, odwrócony wielomian 0xA001.
        /// </summary>
        public static ushort crc16Modbus(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (ushort)(((crc & 1) != 0) ? ((crc >> 1) ^ 0xA001) : (crc >> 1));
            }
            return crc;
        }

        /// <summary>
        /// Kolor RGB565, młodszy bajt pierwszy.
        /// </summary>
        public static byte[] colorToByte2(Color c)
        {
            int value = ((c.R >> 3) << 11) | ((c.G >> 2) << 5) | (c.B >> 3);
            return new byte[] { (byte)value, (byte)(value >> 8) };
        }

        /// <summary>
        /// Wpis indeksu IGF: numer obrazu i rogi pola; brak obrazu daje same zera.
        /// </summary>
        public static byte[] imageBlankToBytes(ImageField f)
        {
            if (f == null)
                return new byte[9];
            List<byte> data = new List<byte>();
            data.Add(f.bitmapIndex);
            data.AddRange(coordToBytes((ushort)f.X, (ushort)f.Y, (ushort)(f.X + f.Dx), (ushort)(f.Y + f.Dy)));
            return data.ToArray();
        }

        public static byte[] imageFullToBytes(ImageField f, MarginAttribute m)
        {
            List<byte> data = new List<byte>(imageBlankToBytes(f));
            data.AddRange(marginToBytes(m));
            return data.ToArray();
        }

        public static byte[] marginToBytes(MarginAttribute m)
        {
            return new byte[] { (byte)m.Value[0], (byte)(m.Value[0] >> 8), (byte)m.Value[1], (byte)(m.Value[1] >> 8) };
        }

        public static byte[] coordToBytes(ushort x, ushort y, ushort w, ushort h)
        {
            return new byte[] { (byte)x, (byte)(x >> 8), (byte)y, (byte)(y >> 8), (byte)w, (byte)(w >> 8), (byte)h, (byte)(h >> 8) };
        }

        /// <summary>
        /// Nierozwiązany identyfikator (null) daje FF FF.
        /// </summary>
        public static byte[] idToBytes(object id)
        {
            if (id == null)
                return new byte[] { 0xFF, 0xFF };
            int value = (int)id;
            return new byte[] { (byte)value, (byte)(value >> 8) };
        }

        /// <summary>
        /// Każdy ciąg białych znaków staje się jedną spacją, pozostałe znaki sterujące są usuwane,
        /// a końce przycinane.
        /// </summary>
        public static string removeSpecialChars(string s)
        {
            StringBuilder sb = new StringBuilder();
            bool space = false;
            foreach (char c in s)
            {
                if (char.IsWhiteSpace(c))
                {
                    space = true;
                }
                else if (!char.IsControl(c))
                {
                    if (space && sb.Length > 0)
                        sb.Append(' ');
                    space = false;
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Rekord tekstu etykiety w danym języku; brak etykiety daje same zera.
        /// </summary>
        public static byte[] txtToData(LanguageElement lang, LabelElement label)
        {
            if (label == null)
                return new byte[TEXT_DATA_LENGTH];

            List<byte> data = new List<byte>(marginToBytes(label.AttrMargin));
            data.Add(alignmentToByte(label.AttrHorizontalAlignment.Value, HorizontalAlignmentAttribute.Right));
            data.Add(alignmentToByte(label.AttrVerticalAlignment.Value, VerticalAlignmentAttribute.Bottom));
            data.Add((byte)label.AttrFontSize.Value);
            data.Add((byte)label.AttrFontColor.Value);
            data.Add((byte)(label.AttrFontColor.Value >> 8));
            data.Add((byte)(label.AttrBold.Value ? 1 : 0));

            string text = label.ElemContent;
            if (label.AttrDictKey != null)
                text = (string)lang.ElemTextLang[label.AttrDictKey] ?? "";
            if (text.Length > TEXT_CHARS_COUNT)
                text = text.Substring(0, TEXT_CHARS_COUNT);
            byte[] chars = new byte[TEXT_CHARS_COUNT * 2];
            Encoding.Unicode.GetBytes(text, 0, text.Length, chars, 0);
            data.AddRange(chars);
            return data.ToArray();
        }

        /// <summary>
        /// Left/Top 0, Center 1, Right/Bottom 2.
        /// </summary>
        private static byte alignmentToByte(string value, string last)
        {
            if (value == HorizontalAlignmentAttribute.Center)
                return 1;
            if (value == last)
                return 2;
            return 0;
        }
    }
}
