/*
 * Packs rectangular images into one screen-sized bitmap and serializes that bitmap as run-length
 * encoded frames. addImageField places each image into the smallest free rectangle that holds it,
 * splits what is left, and records the placement in FullFields. save then draws every placed image
 * onto a white canvas and runs bitmapConvert2 to get a CRC and the frame list. It writes a header
 * followed by the frames and can also dump the canvas as a BMP. Encoding scans pixels column by
 * column from the right edge, top to bottom, and groups them into literal and repeat runs built
 * from the ConvertEntity classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Drawing.Imaging;

namespace lcdButtonConfigParser.Xml.Bitmaps
{
    /// <summary>
    /// Each instance is one target bitmap. EmptyFields lists free rectangles and FullFields lists
    /// placed images; as long as fields change only through addImageField, the two cover the bitmap
    /// area without overlapping.
    /// </summary>
    internal class FieldBitmap
    {
        public List<Field> EmptyFields { get; private set; }
        public List<ImageField> FullFields { get; private set; }
        /// <summary>
        /// Stamped into every image offered to addImageField, written into the save header, and
        /// used in the BMP dump file name.
        /// </summary>
        public byte bitmapIndex { get; set; }
        /// <summary>
        /// Colour whose encoded bytes save writes into the header right after the frame count.
        /// </summary>
        Color mainColor;

        /// <summary>
        /// States of the run-length encoder: single mode gathers differing pixels into a literal
        /// run, and repeat mode extends a run of one colour.
        /// </summary>
        private enum EPixelsConvertState
        {
            PixelsSingleMode,
            PixelsRepeateMode
        }
        
        /// <summary>
        /// Starts with a single free field the size of the whole bitmap, so the first image is
        /// placed into it whenever its width and height fit.
        /// </summary>
        public FieldBitmap(byte bitmapIndex, int width, int height)
        {
            EmptyFields = new List<Field>();
            FullFields = new List<ImageField>();
            Field newField = new Field(width, height);
            EmptyFields.Add(newField);
            this.bitmapIndex = bitmapIndex;
        }

        /// <summary>
        /// Returns false, leaving both lists unchanged, when no free rectangle is at least as wide
        /// and as tall as the image. The image's bitmapIndex is set to this bitmap even in that
        /// case.
        /// </summary>
        public bool addImageField(ImageField imageField)
        {
            imageField.bitmapIndex = this.bitmapIndex;
            Field bestField = null;
            foreach (Field foundField in EmptyFields)
            {
                // Best fit: among the fields that hold the image in both directions, the one with
                // the smallest area wins. Because the comparison is strict, the first field in
                // list order is kept when areas are equal.
                if (foundField.Dx >= imageField.Dx && foundField.Dy >= imageField.Dy)
                {
                    if (bestField == null || bestField.Area > foundField.Area)
                    {
                        bestField = foundField;
                    }
                } 
            }
            if (bestField != null)
            {
                // The chosen field is replaced by the image at its top-left corner plus up to
                // three leftover pieces. Leftovers are never merged, so a later image must fit
                // inside a single piece.
                EmptyFields.Remove(bestField);
                imageField.X = bestField.X;
                imageField.Y = bestField.Y;
                imageField.bitmapIndex = this.bitmapIndex;
                FullFields.Add(imageField);
                // Same width: only a strip below the image remains, or nothing at all when the
                // heights match too.
                if (imageField.Dx == bestField.Dx)
                {
                    //  11
                    if (imageField.Dy != bestField.Dy)
                    {
                        // 11
                        // 22
                        Field fieldDown = new Field(bestField.X, bestField.Y + imageField.Dy, bestField.Dx, bestField.Dy - imageField.Dy);
                        EmptyFields.Add(fieldDown);
                    }
                }
                else if (imageField.Dy == bestField.Dy)
                {
                    // 11 -> 11
                    //       22
                    Field fieldRight = new Field(bestField.X + imageField.Dx, bestField.Y, bestField.Dx - imageField.Dx, bestField.Dy);
                    // Same height but narrower: the strip to the right of the image keeps the full
                    // field height.
                    EmptyFields.Add(fieldRight);
                }
                else
                {
                    // 111
                    // 111
                    // 111
                    //  V
                    // 111 -> 111 ->111
                    // 111    111   22
                    // 222    22
                    Field fieldDown = new Field(bestField.X, bestField.Y + imageField.Dy, imageField.Dx, bestField.Dy - imageField.Dy);
                    // Together with the piece below, these cover the rest of the field. For a
                    // 100x50 field at (0,0) and a 30x20 image, the pieces are 30x30 at (0,20),
                    // 70x20 at (30,0) and 70x30 at (30,20); adding the image's 600 pixels gives
                    // 5000 again.
                    Field fieldRight = new Field(bestField.X + imageField.Dx, bestField.Y, bestField.Dx - imageField.Dx, imageField.Dy);
                    Field fieldRightDown = new Field(bestField.X + imageField.Dx, bestField.Y + imageField.Dy, bestField.Dx - imageField.Dx, bestField.Dy - imageField.Dy);
                    EmptyFields.Add(fieldDown);
                    EmptyFields.Add(fieldRight);
                    EmptyFields.Add(fieldRightDown);
                }

                return true;
            }
            return false; // не удалось вписать в поля
        }

        /// <summary>
        /// Cap on pixels per frame. Keeping it below 128 leaves the top bit of each entity header
        /// byte free for the literal flag 0x80, and it also keeps the per-frame entity count within
        /// one byte.
        /// </summary>
        const int PIXELS_IN_FRAME = 60;
        /// <summary>
        /// Output layout, little-endian as BinaryWriter writes it: CRC (2 bytes), frame count (2
        /// bytes), the bytes colorToByte2 gives for mainColor, bitmapIndex (1 byte), then each
        /// frame as a 2-byte length followed by its bytes.
        /// </summary>
        public void save(BinaryWriter f, int widthPxl, int heightPxl, string screenBitmapsDirectory)
        {
            // The canvas size comes from the arguments, not from the size given to the
            // constructor.
            Bitmap bitmapForConvert = new Bitmap(widthPxl, heightPxl);
            using (Graphics gFrame = Graphics.FromImage(bitmapForConvert))
            {
                gFrame.Clear(Color.White);
                foreach (ImageField field in FullFields)
                {
                    // Each image is scaled into its placed rectangle, Dx by Dy starting at X,Y.
                    // Areas that no image covers stay white.
                    gFrame.DrawImage(field.Image, new Rectangle(field.X, field.Y, field.Dx, field.Dy));
                }
            }
            List<List<byte>> dataToWrite = new List<List<byte>>();
            ushort crc = bitmapConvert2(bitmapForConvert, dataToWrite);
            f.Write(crc);
            // The frame count is stored in 16 bits, so it wraps above 65535 frames.
            UInt16 count = (UInt16)dataToWrite.Count;
            f.Write(count);
            f.Write(Utils.colorToByte2(mainColor));
            f.Write(bitmapIndex);
            foreach (List<byte> arr in dataToWrite)
            {
                UInt16 sz = (UInt16)arr.Count;
                f.Write(sz);
                f.Write(arr.ToArray());
            }
            
            // Passing null skips the BMP dump entirely.
            if (screenBitmapsDirectory != null)
            {
                
                if (!Directory.Exists(screenBitmapsDirectory))
                {
                    Directory.CreateDirectory(screenBitmapsDirectory);
                }
                try
                {
                    // The name uses two digits of bitmapIndex, so index 3 gives screen03.bmp.
                    // Errors while saving the image are swallowed, but a failure to create the
                    // folder above is not caught.
                    String outputFilepath = Path.Combine(screenBitmapsDirectory, String.Format("screen{0:d2}.bmp", bitmapIndex));
                    bitmapForConvert.Save(outputFilepath, ImageFormat.Bmp);
                }
                catch { }
            }
            bitmapForConvert.Dispose();
        }
        /// <summary>
        /// Produces the CRC and the frame list for save. Every pixel is read twice: first to feed
        /// the CRC, then through a run-length state machine that builds ConvertEntity runs. Those
        /// runs are finally cut into frames of at most PIXELS_IN_FRAME pixels, and the result
        /// replaces the contents of dataToWrite.
        /// </summary>
        private ushort bitmapConvert2(Bitmap bitmap, List<List<byte>> dataToWrite)
        {
            Color c;
            // Length of the pending run of prevColor, counting prevColor itself.
            int textColorRepeat = 1;
            List<byte> dataToCrc = new List<byte>();
            byte[] cd;
            // Scan order used throughout: rightmost column first, each column top to bottom. Frame
            // offsets count pixels in this same order.
            for (int i = bitmap.Width - 1; i >= 0; --i)
            {
                for (int j = 0; j < bitmap.Height; ++j)
                {
                    // Only the first two bytes of each pixel's colour encoding enter the CRC.
                    cd = Utils.colorToByte2(bitmap.GetPixel(i, j));
                    dataToCrc.Add(cd[0]);
                    dataToCrc.Add(cd[1]);
                }
            }
            // The first pixel seeds prevColor as a pending run of 1 and is skipped in the loop
            // below. It is emitted later, when a differing pixel or the end of the scan flushes
            // it.
            Color prevColor = bitmap.GetPixel(bitmap.Width - 1, 0);
            List<ConvertEntity> convertData = new List<ConvertEntity>();
            List<Color> s0SinleModeData = new List<Color>();
            textColorRepeat = 1;
            EPixelsConvertState spState = EPixelsConvertState.PixelsSingleMode;
            for (int i = bitmap.Width - 1; i >= 0; --i)
            {
                for(int j = 0; j < bitmap.Height; ++j)
                {
                    if (i == bitmap.Width - 1 && j == 0)
                    {
                        continue;
                    }
                    c = bitmap.GetPixel(i, j);
                    // Trace for A A A B C C D. The third A switches to repeat mode, and B emits a
                    // repeat run of 3 A. The first C adds B to the literal list, and the second C
                    // makes the count 2. D adds both C, and the end flush adds D, giving a literal
                    // run B C C D.
                    if (spState == EPixelsConvertState.PixelsSingleMode)
                    {
                        if (c.Equals(prevColor))
                        {
                            ++textColorRepeat;
                            // Three equal pixels in a row start a repeat run, and the literals
                            // gathered so far are flushed first. A pair of equal pixels therefore
                            // stays inside a literal run.
                            if (textColorRepeat >= 3)
                            {
                                spState = EPixelsConvertState.PixelsRepeateMode;
                                if (s0SinleModeData.Count > 0)
                                {
                                    convertData.Add(new SingleConvertEntity(s0SinleModeData.Count, s0SinleModeData));
                                    s0SinleModeData = new List<Color>();
                                }
                            }
                        }
                        else
                        {
                            // In single mode the count can only be 2 here, since reaching 3
                            // switches mode; both copies of prevColor go to the literal list.
                            if (textColorRepeat > 1)
                            {
                                for (int k = 0; k < textColorRepeat; k++)
                                {
                                    s0SinleModeData.Add(prevColor);
                                }
                                textColorRepeat = 1;
                            }
                            else
                            {
                                s0SinleModeData.Add(prevColor);
                            }
                        }
                    }
                    
                    else
                    {
                        if (c.Equals(prevColor))
                        {
                            ++textColorRepeat;
                        }
                        else
                        {
                            // A differing pixel ends the repeat run with its full length,
                            // including the two pixels counted before the switch. The new pixel
                            // becomes the pending run of 1.
                            convertData.Add(new RepeatConvertEntity(textColorRepeat, prevColor));
                            textColorRepeat = 1;
                            spState = EPixelsConvertState.PixelsSingleMode;
                        }
                    }
                    prevColor = c;
                }
            }
            // Flushes the run still pending after the last pixel in the same way. A 1x1 bitmap
            // ends up as one literal run of one pixel.
            if (spState == EPixelsConvertState.PixelsSingleMode)
            {
                if (textColorRepeat > 1)
                {
                    for (int k = 0; k < textColorRepeat; k++)
                    {
                        s0SinleModeData.Add(prevColor);
                    }
                    textColorRepeat = 1;
                }
                else
                {
                    s0SinleModeData.Add(prevColor);
                }
                convertData.Add(new SingleConvertEntity(s0SinleModeData.Count, s0SinleModeData));
            }
            else
            {
                convertData.Add(new RepeatConvertEntity(textColorRepeat, prevColor));
            }
            List<List<byte>> dataToWrite2 = new List<List<byte>>();
            int pixelsInFrame = 0;
            uint pixelsTotal = 0;
            List<byte> frame = new List<byte>();
            int entitiesInFrame = 0;
            int entityIndex = 0;
            // Cuts the runs into frames. Each frame starts with a 3-byte little-endian offset,
            // equal to the pixel count of all earlier frames. A placeholder byte at index 3 is
            // later overwritten with the number of entities in the frame.
            while (entityIndex < convertData.Count)
            {
                if (frame.Count == 0)
                {
                    // PixelFrame:: Offset
                    frame.Add((byte)pixelsTotal);
                    frame.Add((byte)(pixelsTotal >> 8));
                    frame.Add((byte)(pixelsTotal >> 16));
                    // PixelFrame:: PixelCount
                    frame.Add(0);
                    entitiesInFrame = 0;
                }
                ConvertEntity entity = convertData[entityIndex];
                int currentCount = entity.Count;
                // A run that does not fit in the room left is split. Only the remaining pixels go
                // into this frame, the entity's Count is reduced, and for literals the used
                // colours are removed from the front; entityIndex advances only once Count reaches
                // 0. For example, a 100-pixel repeat run at the start yields a 60-pixel entity in
                // the frame at offset 0 and a 40-pixel entity in the frame at offset 60.
                if (pixelsInFrame + currentCount > PIXELS_IN_FRAME)
                {
                    currentCount = PIXELS_IN_FRAME - pixelsInFrame;
                }
                pixelsInFrame += currentCount;
                // PixelFrame:: Pixel N
                if (entity is SingleConvertEntity)
                {
                    // Literal header: the pixel count with bit 0x80 set, followed by the colour
                    // bytes of each pixel. A repeat header has the bit clear and is followed by a
                    // single colour.
                    frame.Add((byte)(currentCount | 0x80));
                    for (int k = 0; k < currentCount; k++)
                    {
                        frame.AddRange(Utils.colorToByte2(entity.Data[k]));
                    }
                    entity.Data.RemoveRange(0, currentCount);
                }
                else
                {
                    frame.Add((byte)currentCount);
                    frame.AddRange(Utils.colorToByte2(entity.Data[0]));
                }
                entitiesInFrame++;
                entity.Count -= currentCount;
                if (entity.Count <= 0)
                {
                    entityIndex++;
                }
                // A full frame is closed and the offset for the next one advances by 60. The
                // offset field holds 24 bits, so it wraps past 16777215 pixels.
                if (pixelsInFrame >= PIXELS_IN_FRAME)
                {
                    frame[3] = (byte)entitiesInFrame;
                    dataToWrite2.Add(frame);
                    frame = new List<byte>();
                    entitiesInFrame = 0;
                    pixelsTotal += (UInt32)pixelsInFrame;
                    pixelsInFrame = 0;
                }
            }
            // The last, partly filled frame is kept too; its offset was written when it was
            // started.
            if (frame.Count > 0)
            {
                frame[3] = (byte)entitiesInFrame;
                dataToWrite2.Add(frame);
            }
            // dataToWrite is the output, and any earlier contents are discarded.
            dataToWrite.Clear();
            dataToWrite.AddRange(dataToWrite2);
            return Utils.crc16Modbus(dataToCrc.ToArray());
        }
        private ushort bitmapConvert(Bitmap bitmap, List<List<byte>> dataToWrite)
        {
            mainColor = Color.White;
            Color prevColor, c;
            int textColorRepeat = 0;
            List<byte> dataToCrc = new List<byte>();
            Dictionary<Color, int> colorsMap = new Dictionary<Color, int>();
            prevColor = bitmap.GetPixel(bitmap.Width - 1, 0);
            textColorRepeat = 0;
            for (int i = bitmap.Width - 1; i >= 0; --i)
            {
                for (int j = 0; j < bitmap.Height; ++j)
                {
                    c = bitmap.GetPixel(i, j);
                    byte[] cd = Utils.colorToByte2(c);
                    dataToCrc.Add(cd[0]);
                    dataToCrc.Add(cd[1]);
                    if (c.Equals(prevColor))
                        textColorRepeat++;
                    else
                    {
                        if (textColorRepeat >= 6)
                        {
                            if (colorsMap.ContainsKey(prevColor))
                                colorsMap[prevColor] = colorsMap[prevColor] + textColorRepeat;
                            else
                                colorsMap[prevColor] = textColorRepeat;
                        }
                        textColorRepeat = 1;
                    }
                    prevColor = c;
                }
            }
            if (colorsMap.Count == 0)
                mainColor = prevColor;
            else
            {
                int rMax = colorsMap.Max(record => record.Value);
                foreach (Color k in colorsMap.Keys)
                {
                    if (colorsMap[k] == rMax)
                    {
                        mainColor = k;
                        break;
                    }
                }
            }
            List<ConvertEntity> convertData = new List<ConvertEntity>();
            List<Color> s0SinleModeData = new List<Color>();
            textColorRepeat = 0;
            EPixelsConvertState spState = EPixelsConvertState.PixelsSingleMode;
            for (int i = bitmap.Width - 1; i >= 0; --i)
                for (int j = 0; j < bitmap.Height; ++j)
                {
                    c = bitmap.GetPixel(i, j);
                    if (i == bitmap.Width - 1 && j == 0)
                    {
                        prevColor = c;
                        continue;
                    }
                    if (spState == EPixelsConvertState.PixelsSingleMode)
                    {
                        if (!c.Equals(prevColor))
                        {
                            s0SinleModeData.Add(prevColor);
                        }
                        else
                        {
                            spState = EPixelsConvertState.PixelsRepeateMode;
                            textColorRepeat = 2;
                            if (s0SinleModeData.Count > 0)
                            {
                                convertData.Add(new SingleConvertEntity(s0SinleModeData.Count, s0SinleModeData));
                                s0SinleModeData = new List<Color>();
                            }
                        }
                    }

                    else
                    {
                        if (c.Equals(prevColor))
                        {
                            ++textColorRepeat;
                        }
                        else
                        {
                            convertData.Add(new RepeatConvertEntity(textColorRepeat, prevColor));
                            textColorRepeat = 0;
                            spState = EPixelsConvertState.PixelsSingleMode;
                        }
                    }
                    prevColor = c;
                }
            if (s0SinleModeData.Count > 0)
            {
                convertData.Add(new SingleConvertEntity(s0SinleModeData.Count, s0SinleModeData));
            }
            else if (textColorRepeat > 0)
            {
                convertData.Add(new RepeatConvertEntity(textColorRepeat, prevColor));
            }
            List<List<ConvertEntity>> dataForOneFrame = new List<List<ConvertEntity>>();
            List<UInt32> offsets = new List<UInt32>();
            int pixelsInFrame = 0;
            int currentCount = 0;
            bool pixelsOverflow = false;
            List<ConvertEntity> oneFrameData = new List<ConvertEntity>();
            UInt32 frameOffset = 0;
            UInt32 pixelsTotal = 0;
            while (convertData.Count > 0)
            {
                if ((pixelsInFrame + 1 + convertData[0].Count) <= 120)
                {
                    if (!pixelsOverflow)
                    {
                        // осталась одна запись
                        currentCount = convertData[0].Count;
                        oneFrameData.Add(convertData[0]);
                    }
                    else
                    {
                        currentCount = convertData[0].Count;
                    }
                    convertData.RemoveAt(0);
                }
                else
                {
                    // обрезать данные под остаток во фрейме
                    currentCount = 120 - pixelsInFrame - 1;
                    if (convertData[0].GetType().Equals(new RepeatConvertEntity().GetType()))
                    {
                        if (convertData[0].Data[0].Equals(mainColor) && convertData[0].Count >= 6)
                        {
                            pixelsOverflow = true;
                        }
                        if (!pixelsOverflow)
                        {
                            oneFrameData.Add(new RepeatConvertEntity(currentCount, convertData[0].Data));
                        }
                    }
                    else
                    {
                        oneFrameData.Add(new SingleConvertEntity(currentCount, convertData[0].Data.GetRange(0, currentCount)));
                        convertData[0].Data.RemoveRange(0, currentCount);
                    }
                    if (pixelsOverflow)
                    {
                        currentCount = convertData[0].Count;
                        convertData.RemoveAt(0);
                    }
                    else
                    {
                        convertData[0].Count -= currentCount;
                        if (convertData[0].Count == 0)
                        {
                            convertData.RemoveAt(0);
                        }
                    }
                }
                pixelsInFrame += (1 + currentCount);
                pixelsTotal += (UInt32)(currentCount);
                if (pixelsInFrame >= 119 || pixelsOverflow) // c учетом еще 1 байта для конца фрейма
                {
                    if (oneFrameData.Count > 0)
                    {
                        dataForOneFrame.Add(oneFrameData);
                        offsets.Add(frameOffset);
                    }
                    frameOffset += pixelsTotal;
                    pixelsInFrame = 0;
                    pixelsTotal = 0;
                    oneFrameData = new List<ConvertEntity>();
                }
                pixelsOverflow = false;
            }
            if (oneFrameData.Count > 0)
            {
                dataForOneFrame.Add(oneFrameData);
                offsets.Add(frameOffset);
            }
            List<List<byte>> dataToWrite2 = new List<List<byte>>();
            List<byte> frame = null;
            if (offsets.Count == dataForOneFrame.Count)
            {
                for (int i = 0; i < dataForOneFrame.Count; ++i)
                {
                    frame = new List<byte>();
                    frame.Add((byte)offsets[i]);
                    frame.Add((byte)((offsets[i] >> 8)));
                    frame.Add((byte)((offsets[i] >> 16)));
                    frame.Add((byte)(dataForOneFrame[i].Count));
                    foreach (ConvertEntity entity in dataForOneFrame[i])
                    {
                        if (entity.GetType().Equals(new SingleConvertEntity().GetType()))
                        {
                            frame.Add((byte)(entity.Count | 0x80));
                            foreach (Color c2 in entity.Data)
                            {
                                frame.AddRange(Utils.colorToByte2(c2));
                            }
                        }
                        else
                        {
                            frame.Add((byte)(entity.Count));
                            frame.AddRange(Utils.colorToByte2(entity.Data[0]));
                        }
                    }
                    dataToWrite2.Add(frame);
                }
            }
            dataToWrite.Clear();
            dataToWrite.AddRange(dataToWrite2);
            return Utils.crc16Modbus(dataToCrc.ToArray());
        }
    }
    /// <summary>
    /// The protected constructor means only the literal and repeat kinds are created. The framing
    /// loop in bitmapConvert2 decreases Count in place as a run is split across frames.
    /// </summary>
    class ConvertEntity
    {
        /// <summary>
        /// количество собственно точек
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// цвета точек
        /// </summary>
        public List<Color> Data { get; set; }

        protected ConvertEntity() { }
    }
    /// <summary>
    /// Literal run: Data holds one colour per pixel in scan order. The list passed in is stored by
    /// reference, and the framing loop removes colours from its front.
    /// </summary>
    class SingleConvertEntity : ConvertEntity
    {
        public SingleConvertEntity() { }
        public SingleConvertEntity(int count, List<Color> data)
        {
            this.Count = count;
            this.Data = data;
        }
    }
    /// <summary>
    /// Repeat run: both parameterised constructors store exactly one colour, whatever Count is.
    /// </summary>
    class RepeatConvertEntity : ConvertEntity
    {
        public RepeatConvertEntity() { }
        public RepeatConvertEntity(int count, List<Color> data)
        {
            this.Count = count;
            // Only the first colour of the list is kept, and an empty list makes the indexer throw
            // ArgumentOutOfRangeException.
            this.Data = new List<Color>() { data[0] };
        }
        public RepeatConvertEntity(int count, Color color)
        {
            this.Count = count;
            this.Data = new List<Color>() { color };
        }
    }
}
