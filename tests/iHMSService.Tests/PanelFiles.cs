using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using lcdButtonConfigParser;
using lcdButtonConfigParser.Xml;
using Xunit;

// XmlLogReader keeps the parse state in static fields, so compilations must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace iHMSService.Tests
{
    /// <summary>
    /// Writes a project (XML and bitmaps) for the compiler and reads its ICF and IGF output the
    /// way the send jobs of MainWindow read them.
    /// </summary>
    static class PanelFiles
    {
        public static string NewProject(string xml, params object[] bitmaps)
        {
            string dir = Path.Combine(Path.GetTempPath(), "ihms-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "gfx"));
            File.WriteAllText(Path.Combine(dir, "project.xml"), xml, Encoding.UTF8);
            // name, width, height, colour
            for (int i = 0; i < bitmaps.Length; i += 4)
                AddBitmap(dir, (string)bitmaps[i], (int)bitmaps[i + 1], (int)bitmaps[i + 2], (Color)bitmaps[i + 3]);
            return dir;
        }

        public static void AddBitmap(string dir, string name, int width, int height, Color color)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(color);
                bitmap.Save(Path.Combine(dir, "gfx", name), ImageFormat.Bmp);
            }
        }

        /// <summary>
        /// Page indices and records of an ICF file, read as configSend_button_Click reads them.
        /// </summary>
        public static List<byte[]> ReadIcf(string path, out byte[] header, out List<int> pages)
        {
            List<byte[]> records = new List<byte[]>();
            pages = new List<int>();
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                header = reader.ReadBytes(5);
                for (int j = 0; j < header[4]; j++)
                {
                    pages.Add(reader.ReadByte());
                    uint count = reader.ReadUInt32();
                    for (uint k = 0; k < count; k++)
                        records.Add(reader.ReadBytes(reader.ReadByte()));
                }
                Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
            }
            return records;
        }

        /// <summary>
        /// Compiles the project in dir as the compile job does and returns the flash its ICF writes.
        /// </summary>
        public static Dictionary<uint, byte> CompileToFlash(string dir)
        {
            string icf = Path.Combine(dir, "out.icf");
            ServiceParser parser = new ServiceParser(icf, Path.Combine(dir, "out.igf"), Path.Combine(dir, "project.xml"), 240, 320);
            Assert.Null(parser.ParseErrorMessage);
            byte[] header;
            List<int> pages;
            return Flash(ReadIcf(icf, out header, out pages));
        }

        /// <summary>
        /// The flash contents the records write: AA 90, marker, big-endian address, payload, trailer.
        /// </summary>
        public static Dictionary<uint, byte> Flash(List<byte[]> records)
        {
            Dictionary<uint, byte> flash = new Dictionary<uint, byte>();
            foreach (byte[] r in records)
            {
                Assert.Equal(new byte[] { 0xAA, 0x90, 0x55, 0xAA, 0x5A, 0xA5 }, Slice(r, 0, 6));
                Assert.Equal(new byte[] { 0xCC, 0x33, 0xC3, 0x3C }, Slice(r, r.Length - 4, 4));
                uint address = (uint)((r[6] << 24) | (r[7] << 16) | (r[8] << 8) | r[9]);
                for (int i = 10; i < r.Length - 4; i++)
                    flash[address++] = r[i];
            }
            return flash;
        }

        public static byte[] Read(Dictionary<uint, byte> flash, uint address, int length)
        {
            byte[] data = new byte[length];
            for (int i = 0; i < length; i++)
                data[i] = flash[address + (uint)i];
            return data;
        }

        /// <summary>
        /// Screens of an IGF file, read as graphicSend_button_Click reads them.
        /// </summary>
        public static List<ScreenPack> ReadIgf(string path)
        {
            List<ScreenPack> screens = new List<ScreenPack>();
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                Assert.Equal(new byte[] { (byte)'I', (byte)'G', (byte)'F', 1 }, reader.ReadBytes(4));
                reader.ReadBytes(4);
                int count = reader.ReadByte();
                for (int i = 0; i < count; i++)
                    screens.Add(ScreenPack.readScreen(reader));
            }
            return screens;
        }

        public static byte[] Slice(byte[] data, int start, int length)
        {
            byte[] part = new byte[length];
            Array.Copy(data, start, part, 0, length);
            return part;
        }

        public static byte Crc8(byte[] data)
        {
            byte crc = 0;
            foreach (byte b in data)
                for (int i = 7; i >= 0; i--)
                    crc = (byte)((((crc >> 7) ^ (b >> i)) & 1) != 0 ? (crc << 1) ^ 0x07 : crc << 1);
            return crc;
        }

        public static ushort Crc16Modbus(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in data)
                for (int i = 0; i < 8; i++)
                    crc = (ushort)((((crc ^ (b >> i)) & 1) != 0) ? (crc >> 1) ^ 0xA001 : crc >> 1);
            return crc;
        }
    }
}
