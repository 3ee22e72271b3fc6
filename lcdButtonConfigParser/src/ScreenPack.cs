/*
 * Decodes one screen record from a binary stream into a header and a list of decompressed pixel
 * blocks. readScreen first reads a little-endian header. For each block it then reads a length, a
 * 3-byte offset and a run count. It expands the run-length encoded pixels into a byte array
 * prefixed with the offset. Instances come only from readScreen, since the constructor is private.
 */
using System;
using System.Collections.Generic;
using System.IO;
using lcdButtonConfigParser.Xml.Bitmaps;

namespace lcdButtonConfigParser.Xml
{
    public class ScreenPack
    {

        public static ScreenPack readScreen(BinaryReader binReader)
        {
            ScreenPack screen = new ScreenPack();
            byte[] crc = new byte[2];
            byte[] blocks = new byte[2];
            byte[] background = new byte[2];
            byte[] scrId = new byte[1];

            binReader.Read(crc, 0, 2);
            binReader.Read(blocks, 0, 2);
            binReader.Read(background, 0, 2);
            binReader.Read(scrId, 0, 1);

            // Multi-byte fields are little-endian, so the bytes 0x02 0x01 give 0x0102 blocks.
            int blockCount = (blocks[1] << 8) + blocks[0];
            screen.ScreenCrc = (UInt16)((crc[1] << 8) | crc[0]);
            screen.Background = (UInt16)((background[1] << 8) | background[0]);
            screen.ScreenId = scrId[0];
            for (int i = 0; i < blockCount; i++)
            {
                byte[] blockLength = new byte[2];
                byte[] offset = new byte[3];
                byte[] runs = new byte[1];
                List<byte> data = null;

                binReader.Read(blockLength, 0, 2);
                binReader.Read(offset, 0, 3);
                binReader.Read(runs, 0, 1);

                int imageCodeLen = (blockLength[1] << 8) + blockLength[0];
                // The stored length counts the 3 offset bytes and the run-count byte already read,
                // so 4 is subtracted to get the length of the encoded pixel data.
                imageCodeLen -= 4;
                byte[] tmp = new byte[imageCodeLen];
                binReader.Read(tmp, 0, imageCodeLen);
                data = new List<byte>(tmp);
                // The count is one byte, so a block holds at most 255 runs.
                int count = runs[0];
                List<byte> resultArr = new List<byte>();
                // Each decoded block starts with the three offset bytes in reverse order.
                resultArr.Add(offset[2]);
                resultArr.Add(offset[1]);
                resultArr.Add(offset[0]);
                for (int k = 0; k < count; k++)
                {
                    byte runLength = data[0];
                    data.RemoveAt(0);
                    // With the high bit set, this is a literal run of (low 7 bits) two-byte
                    // pixels, each copied with its bytes swapped. For example, control byte 0x83
                    // consumes 6 data bytes and emits 3 pixels.
                    if ((runLength & (1 << 7)) != 0)
                    {
                        runLength &= 0x7F;
                        for (int j = 0; j < runLength; j++)
                        {
                            resultArr.Add(data[j * 2 + 1]);
                            resultArr.Add(data[j * 2 + 0]);
                        }
                        data.RemoveRange(0, runLength * 2);
                    }
                    else
                    {
                        // With the high bit clear, one two-byte color is repeated runLength times
                        // with its bytes swapped. For example, 0x05 followed by 0x34 0x12 emits
                        // 0x12 0x34 five times. A zero count still consumes the two color bytes.
                        byte[] color = data.GetRange(0, 2).ToArray();
                        data.RemoveRange(0, 2);

                        for (int j = 0; j < runLength; j++)
                        {
                            resultArr.Add(color[1]);
                            resultArr.Add(color[0]);
                        }
                    }
                }
                screen.Data.Add(resultArr.ToArray());
            }
            return screen;
        }

        public UInt16 ScreenCrc{get; private set;}
        public byte ScreenId {get; private set;}
        public UInt16 Background{get; private set;}
        public List<byte[]> Data{get; private set;}

        private ScreenPack()
        {
            Data = new List<byte[]>();
        }
    }
}
