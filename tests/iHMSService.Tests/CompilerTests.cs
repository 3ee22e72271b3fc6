/*
 * Compiles small projects through ServiceParser and Parser and checks the ICF and IGF bytes, using
 * PanelFiles to write the XML and bitmaps into a fresh temp directory and to read the output back.
 * Most tests turn the ICF records into an address-to-byte flash map and compare slices of it.
 * Error tests split ParseErrorMessage into its CRLF lines. The PanelFiles assembly attribute runs
 * these tests one at a time, since the compiler keeps static parse state.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using lcdButtonConfigParser;
using lcdButtonConfigParser.Xml;
using Xunit;

namespace iHMSService.Tests
{
    public class CompilerTests
    {
        /// <summary>
        /// Sample with two dictionary languages, one state graphics set, scene A holding a label,
        /// an image, a state and a button, and an empty scene B that the WakeUp targets.
        /// </summary>
        const string Project = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Project GraphicsRoot=""gfx"">
  <Dictionary>
    <Language LangName=""PL""><Text TextName=""t"" Content=""Tytuł"" /></Language>
    <Language LangName=""EN""><Text TextName=""t"" Content=""Title"" /></Language>
  </Dictionary>
  <StateGraphicsSet><StateGraphics Name=""lamp"" State0=""s0.bmp"" State1=""s1.bmp"" /></StateGraphicsSet>
  <Scene SceneName=""A"" Background=""bg.bmp"">
    <Label Text=""t"" Margin=""1,2"" />
    <Image Source=""logo.bmp"" Margin=""5,6"" />
    <State Margin=""7,8"" MbRegister=""3"" MbBit=""4"" StateGraphics=""lamp"" />
    <Button Margin=""10,20"" Width=""30"" Height=""20"">
      <IndepAutoOffButton MbRegister=""9"" MbBit=""2"" AutoOffTime=""300"" />
      <Image ImageType=""Off"" Source=""off.bmp"" />
      <Image ImageType=""On"" Source=""on.bmp"" />
      Włącz
    </Button>
  </Scene>
  <Scene SceneName=""B"" />
  <WakeUp SceneTarget=""B"" />
</Project>";

        /// <summary>
        /// Writes the sample and its six bitmaps and compiles it with a preview directory, leaving
        /// every check to the caller.
        /// </summary>
        static string CompileSample(out ServiceParser parser)
        {
            string dir = PanelFiles.NewProject(Project,
                "bg.bmp", 240, 40, Color.Red, "logo.bmp", 20, 20, Color.Blue,
                "on.bmp", 30, 20, Color.Lime, "off.bmp", 30, 20, Color.Gray,
                "s0.bmp", 10, 10, Color.Black, "s1.bmp", 10, 12, Color.Yellow);
            parser = new ServiceParser(Path.Combine(dir, "out.icf"), Path.Combine(dir, "out.igf"), Path.Combine(dir, "project.xml"), null, 240, 320, Path.Combine(dir, "preview"));
            return dir;
        }

        /// <summary>
        /// Shared with PanelCommunicationTests; it fails the test at once if the sample does not
        /// compile.
        /// </summary>
        public static string CompileSample()
        {
            ServiceParser parser;
            string dir = CompileSample(out parser);
            Assert.Null(parser.ParseErrorMessage);
            return dir;
        }

        [Fact]
        public void CompileWritesIcfPagesAsTheConfigurationSendReadsThem()
        {
            ServiceParser parser;
            string dir = CompileSample(out parser);
            Assert.Null(parser.ParseErrorMessage);
            Assert.False(parser.ServiceScene);

            byte[] header;
            List<int> pages;
            List<byte[]> records = PanelFiles.ReadIcf(Path.Combine(dir, "out.icf"), out header, out pages);
            // The fifth header byte is the page count, which ReadIcf uses as its loop bound, so it
            // must equal pages.Count.
            Assert.Equal(new byte[] { (byte)'I', (byte)'C', (byte)'F', 1, (byte)pages.Count }, header);
            Assert.Equal(Enumerable.Range(0, 64).Concat(new[] { 74, 75, 76 }), pages);

            // scene header: counts, background entry, 63 text lengths, CRC-8
            byte[] first = records[0];
            Assert.Equal(new byte[] { 0xAA, 0x90, 0x55, 0xAA, 0x5A, 0xA5, 0, 0, 0, 0 }, PanelFiles.Slice(first, 0, 10));
            // Drops the 10-byte prefix (marker and address) and the 4-byte trailer, so the length
            // is first.Length - 14.
            byte[] sceneHeader = PanelFiles.Slice(first, 10, first.Length - 14);
            // 6 count bytes + 9 background bytes + 63 text lengths + 1 CRC byte = 79.
            Assert.Equal(79, sceneHeader.Length);
            Assert.Equal(new byte[] { 1, 1, 0, 1, 0, 1 }, PanelFiles.Slice(sceneHeader, 0, 6));
            // Background entry as imageBlankToBytes builds it: bitmap index 1, then corners 0,0
            // and 0+240,0+40 for the 240x40 bg.bmp, each value low byte first.
            Assert.Equal(new byte[] { 1, 0, 0, 0, 0, 240, 0, 40, 0 }, PanelFiles.Slice(sceneHeader, 6, 9));
            // First text length: "Tytuł" and "Title" both have 5 characters.
            Assert.Equal(5, sceneHeader[15]);
            // The last byte is the CRC-8 of the 78 bytes before it, as appendCrc adds it.
            Assert.Equal(PanelFiles.Crc8(PanelFiles.Slice(sceneHeader, 0, 78)), sceneHeader[78]);

            // Later records overwrite earlier ones at the same address, since Flash writes each
            // byte at its own address.
            Dictionary<uint, byte> flash = PanelFiles.Flash(records);
            // state record (10 bytes with its CRC), then the button: bounds, 0xB6, register, bit, AutoOffTime
            Assert.Equal(new byte[] { 7, 0, 8, 0, 0, 0, 0, 3, 4 }, PanelFiles.Read(flash, 0x4F, 9));
            // The button starts 10 bytes later, after the state record's 9 bytes and its CRC;
            // AutoOffTime 300 is 0x012C, written as 0x2C, 0x01.
            Assert.Equal(new byte[] { 10, 0, 20, 0, 30, 0, 20, 0, 0xB6, 9, 2, 0x2C, 0x01 }, PanelFiles.Read(flash, 0x4F + 10, 13));
            // wake-up targets scene B
            Assert.Equal(new byte[] { (byte)'O', (byte)'K', 1, 0xFF, 0 }, PanelFiles.Read(flash, 76 * 0x20000, 5));
        }

        [Fact]
        public void CompileWritesIgfScreensAsTheGraphicsSendReadsThem()
        {
            string dir = CompileSample();

            List<ScreenPack> screens = PanelFiles.ReadIgf(Path.Combine(dir, "out.igf"));
            // Exactly one screen is expected, with id 1.
            ScreenPack screen = Assert.Single(screens);
            Assert.Equal(1, screen.ScreenId);

            List<byte> pixels = new List<byte>();
            foreach (byte[] frame in screen.Data)
            {
                // Each frame opens with a 3-byte big-endian offset counted in pixels, so after 100
                // data bytes the next offset is 50.
                Assert.Equal(pixels.Count / 2, (frame[0] << 16) | (frame[1] << 8) | frame[2]);
                pixels.AddRange(frame.Skip(3));
            }
            // 240 x 320 pixels at 2 bytes each is 153600 bytes.
            Assert.Equal(240 * 320 * 2, pixels.Count);
            // columns from the right, top down: the first pixel is the red background, high byte first
            Assert.Equal(new byte[] { 0xF8, 0x00 }, pixels.Take(2));
            // Frames carry each pixel high byte first, but ScreenCrc is checked over the pairs
            // swapped to low byte first, the order colorToByte2 produces.
            byte[] lowFirst = new byte[pixels.Count];
            for (int i = 0; i < pixels.Count; i += 2)
            {
                lowFirst[i] = pixels[i + 1];
                lowFirst[i + 1] = pixels[i];
            }
            Assert.Equal(PanelFiles.Crc16Modbus(lowFirst), screen.ScreenCrc);
            // The preview directory receives a bitmap for the screen.
            Assert.True(File.Exists(Path.Combine(dir, "preview", "screen01.bmp")));
        }

        [Fact]
        public void ErrorsAreCountedAndNumberedAndNoIcfIsWritten()
        {
            // Three errors are expected: the unknown Colour attribute, a missing Margin and the
            // missing brak.bmp.
            string dir = PanelFiles.NewProject(@"<Project GraphicsRoot=""gfx"">
  <Scene SceneName=""A"" Colour=""red"">
    <Image Source=""brak.bmp"" />
  </Scene>
</Project>");
            ServiceParser parser = new ServiceParser(Path.Combine(dir, "out.icf"), Path.Combine(dir, "out.igf"), Path.Combine(dir, "project.xml"), 240, 320);

            string[] lines = parser.ParseErrorMessage.Split(new[] { "\r\n" }, System.StringSplitOptions.None);
            Assert.Equal("Kompilacja zakończone NIEPOWODZENIEM!", lines[0]);
            Assert.Equal("\nIlość błędów: 3", lines[1]);
            Assert.StartsWith("1. \\Project\\Scene[0]: Nieznany atrybut: Colour=\"red\"", lines[2]);
            Assert.Contains("Brak atrybutu: Margin", lines[3]);
            Assert.StartsWith("3. \\Project\\Scene[0]\\Image[0]: Nie znaleziono pliku", lines[4]);
            Assert.EndsWith("brak.bmp\"", lines[4]);
            // A failed compile leaves no ICF behind.
            Assert.False(File.Exists(Path.Combine(dir, "out.icf")));
        }

        [Fact]
        public void ServiceSceneUsesSystemPagesAndIdsAndAnInputIgfKeepsItsIds()
        {
            // A scene named iHMS makes the compile a service scene.
            const string xml = @"<Project GraphicsRoot=""gfx""><Scene SceneName=""iHMS"" Background=""a.bmp"" /></Project>";
            string dir = PanelFiles.NewProject(xml, "a.bmp", 240, 320, Color.Red);
            string icf = Path.Combine(dir, "out.icf"), igf = Path.Combine(dir, "out.igf"), input = Path.Combine(dir, "project.xml");

            ServiceParser service = new ServiceParser(icf, igf, input, 240, 320);
            Assert.Null(service.ParseErrorMessage);
            Assert.True(service.ServiceScene);
            // The service scene gets screen id 201 and pages 235, 237 and 238 instead of the
            // ordinary ones.
            Assert.Equal(201, Assert.Single(PanelFiles.ReadIgf(igf)).ScreenId);
            byte[] header;
            List<int> pages;
            PanelFiles.ReadIcf(icf, out header, out pages);
            Assert.Equal(new[] { 235, 237, 238 }, pages);

            // Parser compiles the same project; its IGF is kept as earlier.igf and passed as the
            // input IGF of the next run.
            Parser first = new Parser(icf, igf, input, 240, 320);
            Assert.Null(first.ParseErrorMessage);
            string earlier = Path.Combine(dir, "earlier.igf");
            File.Move(igf, earlier);
            PanelFiles.AddBitmap(dir, "b.bmp", 240, 320, Color.Blue);
            // With earlier.igf as input and b.bmp added, the output holds ids 1 and 2.
            Parser next = new Parser(icf, igf, input, earlier, 240, 320);
            Assert.Null(next.ParseErrorMessage);
            Assert.Equal(new byte[] { 1, 2 }, PanelFiles.ReadIgf(igf).Select(s => s.ScreenId));

            // a bitmap whose size changed is packed again, and the file written can be merged again
            PanelFiles.AddBitmap(dir, "a.bmp", 100, 100, Color.Lime);
            // a.bmp now has a new size, so a third screen is added after ids 1 and 2 instead of
            // reusing id 1.
            Assert.Null(new Parser(icf, igf, input, earlier, 240, 320).ParseErrorMessage);
            Assert.Equal(new byte[] { 1, 2, 3 }, PanelFiles.ReadIgf(igf).Select(s => s.ScreenId));
            File.Copy(igf, earlier, true);
            // Merging the file just written, used as input, must also succeed.
            Assert.Null(new Parser(icf, igf, input, earlier, 240, 320).ParseErrorMessage);
        }

        [Fact]
        public void PrefixedValuesAreReadAndBarGraphicsRecordsKeepTheirSlots()
        {
            // The number graphics use one bitmap for every digit; the bar graphics set gives only
            // Value127.
            string dir = PanelFiles.NewProject(@"<Project GraphicsRoot=""gfx"">
  <NumberGraphicsSet>
    <NumberGraphics Name=""n"" Digit0=""d.bmp"" Digit1=""d.bmp"" Digit2=""d.bmp"" Digit3=""d.bmp"" Digit4=""d.bmp"" Digit5=""d.bmp""
                    Digit6=""d.bmp"" Digit7=""d.bmp"" Digit8=""d.bmp"" Digit9=""d.bmp"" Empty=""d.bmp"" />
  </NumberGraphicsSet>
  <BarGraphicsSet><BarGraphics Name=""b"" Value127=""bar.bmp"" /></BarGraphicsSet>
  <Scene SceneName=""A"">
    <Image ImageType=""None"" Source=""bar.bmp"" Margin=""1,2"" />
    <Number Margin=""1,2"" Status=""0b1"" MbRegister=""2"" NumberGraphics=""n"" />
  </Scene>
</Project>", "bar.bmp", 10, 10, Color.Blue, "d.bmp", 8, 12, Color.Red);
            // CompileToFlash fails the test on any compile error.
            Dictionary<uint, byte> flash = PanelFiles.CompileToFlash(dir);

            // number record: margin, then the binary status 1
            Assert.Equal(new byte[] { 1, 0, 2, 0, 1 }, PanelFiles.Read(flash, 0x4F, 5));
            // the last of the 128 ten-byte records ends the bar graphics' 1280 bytes
            byte[] last = PanelFiles.Read(flash, 0x800000 + 1270, 10);
            Assert.Equal(1, last[0]);
            Assert.Equal(PanelFiles.Crc8(PanelFiles.Slice(last, 0, 9)), last[9]);
            // 128 records of 10 bytes fill 1280 bytes, so nothing is written at that offset.
            Assert.False(flash.ContainsKey(0x800000 + 1280));
        }

        [Fact]
        public void UnprefixedHexAndButtonImageTypesOutsideAButtonAreIncorrectValues()
        {
            // Two errors are expected: "ffff" has no hex prefix (0x1234 and 0b1 pass elsewhere),
            // and ImageType On is rejected outside a Button.
            string dir = PanelFiles.NewProject(@"<Project GraphicsRoot=""gfx"">
  <Scene SceneName=""A"">
    <Label Margin=""1,2"" FontColor=""ffff"">x</Label>
    <Image ImageType=""On"" Source=""a.bmp"" Margin=""1,2"" />
  </Scene>
</Project>", "a.bmp", 10, 10, Color.Blue);
            ServiceParser parser = new ServiceParser(Path.Combine(dir, "out.icf"), Path.Combine(dir, "out.igf"), Path.Combine(dir, "project.xml"), 240, 320);

            string[] lines = parser.ParseErrorMessage.Split(new[] { "\r\n" }, System.StringSplitOptions.None);
            Assert.Equal("\nIlość błędów: 2", lines[1]);
            Assert.EndsWith("Niepoprawna wartość atrybutu: \"ffff\"", lines[2]);
            Assert.EndsWith("Niepoprawna wartość atrybutu: \"On\"", lines[3]);
        }

        [Fact]
        public void TextRecordsTakeDictionaryOrInlineTextCutAtFiftyCharacters()
        {
            // 55 characters; the record keeps 50, that is 45 x's and "01234".
            string longText = new string('x', 45) + "0123456789";
            string dir = PanelFiles.NewProject(@"<Project GraphicsRoot=""gfx"">
  <Dictionary>
    <Language LangName=""PL""><Text TextName=""a"" Content=""Ala"" /><Text TextName=""long"" Content=""" + longText + @""" /></Language>
    <Language LangName=""EN""><Text TextName=""a"" Content=""Ann"" /></Language>
  </Dictionary>
  <Scene SceneName=""A"">
    <Label Text=""a"" Margin=""3,4"" HorizontalAlignment=""Right"" VerticalAlignment=""Bottom"" FontSize=""16"" FontColor=""0x1234"" Bold=""True"" />
    <Label Margin=""5,6"">
      Tekst	 w
      linii
    </Label>
    <Label Text=""long"" Margin=""7,8"" />
  </Scene>
</Project>");
            Dictionary<uint, byte> flash = PanelFiles.CompileToFlash(dir);

            // lengths of the labels' dictionary texts, the longest language, at most 50
            Assert.Equal(new byte[] { 3, 0, 50, 0 }, PanelFiles.Read(flash, 15, 4));

            // Text records follow each other every 111 bytes: 110 data bytes plus the CRC-8.
            uint[] langs = { 0x17EF, 0x3340 };
            // Inline text has its whitespace runs collapsed by removeSpecialChars; EN has no
            // "long" entry, so its record is all zero text.
            string[,] texts = { { "Ala", "Tekst w linii", longText.Substring(0, 50) }, { "Ann", "Tekst w linii", "" } };
            for (int lang = 0; lang < 2; lang++)
            {
                for (int label = 0; label < 3; label++)
                {
                    byte[] record = PanelFiles.Read(flash, langs[lang] + (uint)(111 * label), 111);
                    byte[] text = new byte[100];
                    Encoding.Unicode.GetBytes(texts[lang, label]).CopyTo(text, 0);
                    // The text starts after 4 margin bytes and 6 attribute bytes, in 100 bytes
                    // that hold 50 UTF-16 characters padded with zeros.
                    Assert.Equal(text, PanelFiles.Slice(record, 10, 100));
                    Assert.Equal(PanelFiles.Crc8(PanelFiles.Slice(record, 0, 110)), record[110]);
                }
                // Margin 3,4; Right and Bottom both map to 2; font 16; colour 0x1234 low byte
                // first; bold 1.
                Assert.Equal(new byte[] { 3, 0, 4, 0, 2, 2, 16, 0x34, 0x12, 1 }, PanelFiles.Read(flash, langs[lang], 10));
                // Without attributes the label gets alignments 1,1, font 8, colour 0xFFFF and bold
                // 0.
                Assert.Equal(new byte[] { 5, 0, 6, 0, 1, 1, 8, 0xFF, 0xFF, 0 }, PanelFiles.Read(flash, langs[lang] + 111, 10));
            }
        }
    }
}
