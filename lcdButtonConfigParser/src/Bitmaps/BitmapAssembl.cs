/*
 * Merges the .bmp files under a base directory into an IGF graphics file, building on an existing
 * IGF when one is found. margeImages copies the old file's bitmap data unchanged and reads its
 * index of images. It then packs only new or resized images into fresh FieldBitmap objects, with
 * ids above the old ones, and writes a new IGF to a temporary file. The comparison helpers decide
 * which images count as unchanged and how the index is ordered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace lcdButtonConfigParser.Xml.Bitmaps
{
    class BitmapAssembl
    {
        /// <summary>
        /// Service scene bitmaps take ids 201 to 255 and other bitmaps take ids 1 to 200. The check
        /// made before each new bitmap keeps the two ranges apart.
        /// </summary>
        private const byte SERVICE_SCREEN_ID = 201;

        /// <summary>
        /// Holds only the bitmaps created by the latest call; bitmaps from the old IGF are carried
        /// over as raw bytes and never appear here.
        /// </summary>
        public List<FieldBitmap> BitmapsList { get; private set; }
        /// <summary>
        /// Keys are relative .bmp paths, and values are the ImageField read from the old index or
        /// from disk. A resized file replaces its old entry.
        /// </summary>
        public Hashtable ImageFieldsDict { get; private set; }

        /// <summary>
        /// Returns the path of a new temporary IGF, or null when a new bitmap would need an id
        /// outside the allowed range. On null nothing has been written yet. Both public collections
        /// are rebuilt on every call.
        /// </summary>
        public string margeImages(bool serviceSceneFlag, string baseFilename, string inputGraphicIgfFilename, int screenWidth, int screenHeight, string screenBitmapsDirectory)
        {
            List<ImageField> tmpImageList = new List<ImageField>();
            List<ImageField> fillList = new List<ImageField>();
            BitmapsList = new List<FieldBitmap>();
            ImageFieldsDict = new Hashtable();
            UTF8Encoding utf8encoding = new UTF8Encoding();
            List<byte> headerStartBytes = new List<byte>(new byte[] { 0, 0, 0, 0, 0 });
            byte bitmapCount = 0;
            int firstId = 1;

            if (serviceSceneFlag)
                firstId = SERVICE_SCREEN_ID;

            BinaryReader reader;
            bool igfExist = false;
            // A file that exists but lacks the IGF mark is treated as absent, so every image is
            // packed anew from the first id.
            if (File.Exists(inputGraphicIgfFilename))
            {
                reader = new BinaryReader(new FileStream(inputGraphicIgfFilename, FileMode.Open));
                byte[] igf = reader.ReadBytes(3);
                if (igf.Length == 3 && igf[0] == 0x49 && igf[1] == 0x47 && igf[2] == 0x46)
                {
                    igfExist = true;
                }
                reader.Close();
            }

            if (igfExist)
            {
                reader = new BinaryReader(new FileStream(inputGraphicIgfFilename, FileMode.Open));
                reader.ReadBytes(3);// IGF
                reader.ReadBytes(1);// IGF-1
                long headerStartSize = reader.ReadUInt32();
                bitmapCount = reader.ReadByte();
                // The stored size counts its own 4-byte field and the count byte, hence the 5
                // subtracted. The rest of the old bitmap data is copied unchanged after the five
                // placeholder bytes.
                headerStartSize -= 5;
                while (headerStartSize > 0)
                {
                    if (headerStartSize > int.MaxValue)
                    {
                        headerStartBytes.AddRange(reader.ReadBytes(int.MaxValue));
                        headerStartSize -= int.MaxValue;
                    }
                    else
                    {
                        headerStartBytes.AddRange(reader.ReadBytes((int)headerStartSize));
                        headerStartSize = 0;
                    }
                }

                long headerSize = reader.ReadUInt32();
                reader.ReadUInt32(); // dataSize 
                // This size also counts its own field and the following 4-byte field, hence 8.
                // What remains is entries of 11 fixed bytes plus the UTF-8 file name.
                headerSize -= 8;
                while (headerSize > 0)
                {
                    byte bitmapIndex = reader.ReadByte();
                    // New bitmaps get ids above every id already in the file, for example an
                    // existing 7 makes the next id 8, and an existing 255 leaves no id.
                    if (bitmapIndex >= firstId)
                        firstId = bitmapIndex + 1;
                    ushort x = reader.ReadUInt16();
                    ushort y = reader.ReadUInt16();
                    ushort dx = reader.ReadUInt16();
                    ushort dy = reader.ReadUInt16();
                    ushort filenameLength = reader.ReadUInt16();
                    string s = utf8encoding.GetString(reader.ReadBytes(filenameLength));
                    ImageField field = new ImageField(s, x, y, dx, dy);
                    field.bitmapIndex = bitmapIndex;
                    tmpImageList.Add(field);
                    // Hashtable.Add throws ArgumentException if the same path appears twice in the
                    // old index.
                    ImageFieldsDict.Add(s, field);
                    headerSize -= (11 + filenameLength);
                }

                reader.Close();
            }

            string[] filenames = getFiles(baseFilename, baseFilename).ToArray();
            ImageField tmpField;
            bool isExist;
            foreach (string filename in filenames)
            {
                tmpField = new ImageField(baseFilename, filename);
                isExist = false;
                // Old entries whose file has disappeared are not removed and stay in the written
                // index.
                foreach (ImageField field in tmpImageList)
                {
                    if (ImageFieldsEquals(tmpField, field))
                    {
                        isExist = true;
                        break;
                    }
                }
                if (isExist == false)
                {
                    fillList.Add(tmpField);
                    // A file whose size changed since the old IGF replaces its old entry.
                    tmpImageList.RemoveAll(old => old.RelativeFilePath.Equals(filename));
                    ImageFieldsDict[filename] = tmpField;
                }
            }
            fillList.Sort();

            bool tmpAdded = false;
            int newFirstId = firstId;

            foreach (ImageField field in fillList)
            {
                // First fit: the image goes into the first new bitmap whose addImageField accepts
                // it. Bitmaps from the old file are never reopened.
                for (int i = 0; i < BitmapsList.Count; i++)
                {
                    tmpAdded = BitmapsList[i].addImageField(field);
                    if (tmpAdded) break;
                }

                if (tmpAdded == false)
                {
                    // Example: a normal scene whose old index ends at id 200 starts at 201. The
                    // first image that needs a new bitmap then makes the method return null.
                    if ((serviceSceneFlag && newFirstId <= 255) || (serviceSceneFlag == false && newFirstId < SERVICE_SCREEN_ID))
                    {
                        FieldBitmap newBitmap = new FieldBitmap((byte)newFirstId, screenWidth, screenHeight);
                        newBitmap.addImageField(field);
                        BitmapsList.Add(newBitmap);
                        newFirstId++;
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            // The caller receives and owns this temporary file. tmpIgfData is a scratch file used
            // twice, for new bitmap data and then for the index, and is deleted at the end.
            string tmpFilemane = Path.GetTempFileName();
            BinaryWriter igfWriter = new BinaryWriter(new FileStream(tmpFilemane, FileMode.Create));
            igfWriter.Write(new char[] { 'I', 'G', 'F' });  // IGF
            igfWriter.Write((byte)1);  // IGF-1
            string tmpIgfData = Path.GetTempFileName();
            BinaryWriter tmpIGF = new BinaryWriter(new FileStream(tmpIgfData, FileMode.Create));

            for (int i = 0; i < BitmapsList.Count; i++)
                BitmapsList[i].save(tmpIGF, screenWidth, screenHeight, screenBitmapsDirectory);

            tmpIGF.Close();
            headerStartBytes.AddRange(File.ReadAllBytes(tmpIgfData));
            // Patches the little-endian size of the whole first section. Example: 5 placeholder
            // bytes, 100 old and 300 new bytes give 405, written as 0x95, 0x01, 0x00, 0x00.
            headerStartBytes[0] = (byte)(((uint)headerStartBytes.Count) & 0x000000FF);
            headerStartBytes[1] = (byte)((((uint)headerStartBytes.Count) >> 8) & 0x000000FF);
            headerStartBytes[2] = (byte)((((uint)headerStartBytes.Count) >> 16) & 0x000000FF);
            headerStartBytes[3] = (byte)((((uint)headerStartBytes.Count) >> 24) & 0x000000FF);
            headerStartBytes[4] = (byte)(bitmapCount + BitmapsList.Count);//znaczy że plik przychodzi częściowo i na końcu trzeba dostawić ilość obrazków

            igfWriter.Write(headerStartBytes.ToArray());

            fillList.AddRange(tmpImageList);
            fillList.Sort(CompareImageFieldByFileName);

            tmpIGF = new BinaryWriter(new FileStream(tmpIgfData, FileMode.Create));
            tmpIGF.Write((uint)fillList.Count);
            foreach (ImageField field in fillList)
            {
                tmpIGF.Write(field.bitmapIndex);
                tmpIGF.Write((ushort)field.X);
                tmpIGF.Write((ushort)field.Y);
                // The index stores the right and bottom edges, which the old-file read passes back
                // as the second corner.
                tmpIGF.Write((ushort)(field.X + field.Dx));
                tmpIGF.Write((ushort)(field.Y + field.Dy));
                byte[] filenameBytes = utf8encoding.GetBytes(field.RelativeFilePath);
                tmpIGF.Write((ushort)filenameBytes.Length);
                tmpIGF.Write(filenameBytes);
            }
            tmpIGF.Close();

            byte[] tmpData = File.ReadAllBytes(tmpIgfData);
            File.Delete(tmpIgfData);
            // Adding 4 makes the stored size include this size field itself, which matches the 8
            // subtracted when reading.
            igfWriter.Write((uint)(tmpData.Length + 4/*uint zawierający ilość plików*/));
            igfWriter.Write(tmpData);
            igfWriter.Close();

            return tmpFilemane;
        }

        /// <summary>
        /// Walks dir recursively and makes each .bmp path relative by cutting basePath and one
        /// separator. For example, base C:\img and file C:\img\a\b.bmp give a\b.bmp. A missing
        /// directory yields an empty list.
        /// </summary>
        private List<string> getFiles(string basePath, string dir)
        {
            if (Directory.Exists(dir) == false) return new List<string>();
            List<string> tmpFiles = new List<string>(Directory.GetFiles(dir, "*.bmp"));
            for (int i = 0; i < tmpFiles.Count; i++)
            {
                if (tmpFiles[i].StartsWith(basePath))
                    tmpFiles[i] = tmpFiles[i].Remove(0, basePath.Length + 1);
            }
            string[] dirs = Directory.GetDirectories(dir);

            foreach (string d in dirs)
                tmpFiles.AddRange(getFiles(basePath, d));

            return tmpFiles;
        }

        public int CompareImageFieldByFileName(ImageField a, ImageField b)
        {
            return a.RelativeFilePath.CompareTo(b.RelativeFilePath);
        }

        /// <summary>
        /// Orders by path first, then by Area when the dimensions differ. Two images with the same
        /// path and different sizes but equal Area compare as 0.
        /// </summary>
        public int CompareImageFieldByFileNameAndSize(ImageField a, ImageField b)
        {
            int cmp = a.RelativeFilePath.CompareTo(b.RelativeFilePath);
            if (cmp != 0) return cmp;
            if (ImageFieldsEquals(a, b) == false)
                return a.Area.CompareTo(b.Area);
            return 0;
        }

        /// <summary>
        /// X and Y are ignored, so an image that moved but kept its path and size still counts as
        /// identical.
        /// </summary>
        public bool ImageFieldsEquals(ImageField a, ImageField b)
        {
            bool identical = true;
            if (a.Dx != b.Dx)
                identical = false;
            if (a.Dy != b.Dy)
                identical = false;
            if (a.RelativeFilePath.Equals(b.RelativeFilePath) == false)
                identical = false;
            return identical;
        }
    }
}
