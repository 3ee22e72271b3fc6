/*
 * Extends Field with a bitmap loaded from disk and takes the size from the image. The corner-based
 * constructor instead takes the size from two coordinate pairs and loads no image. Comparison
 * orders by area in reverse, so sorting a list of these puts the largest field first.
 */
using System;
using System.Drawing;
using System.IO;

namespace lcdButtonConfigParser.Xml.Bitmaps
{
    internal class ImageField : Field, IComparable
    {
        public Bitmap Image { get; private set; }
        public string BasePath { get; private set; }
        public string RelativeFilePath { get; private set; }
        public byte bitmapIndex { get; set; }
        public Color mainColor { get; private set; }

        public ImageField(string basePath, string relativeFilePath)
        {
            this.X = 0;
            this.Y = 0;

            // Path.Combine returns relativeFilePath unchanged when it is rooted. The Bitmap
            // constructor throws when the file cannot be loaded as an image.
            this.Image = new Bitmap(Path.Combine(basePath, relativeFilePath));
            this.Dx = Image.Width;
            this.Dy = Image.Height;
            this.Area = this.Dx * this.Dy;
            this.BasePath = basePath;
            this.RelativeFilePath = relativeFilePath;
        }

        public ImageField(string basePath, string relativeFilePath, int x, int y)
        {
            this.X = x;
            this.Y = y;

            this.Image = new Bitmap(Path.Combine(basePath, relativeFilePath));
            this.Dx = Image.Width;
            this.Dy = Image.Height;
            this.Area = this.Dx * this.Dy;
            this.BasePath = basePath;
            this.RelativeFilePath = relativeFilePath;
        }

        /// <summary>
        /// Size comes from the corner difference. Example: (10,20) to (30,25) gives Dx 20, Dy 5 and
        /// Area 100. Image and BasePath stay null here.
        /// </summary>
        public ImageField(string relativeFilePath, int xLGR, int yLGR, int xPDR, int yPDR)
        {
            this.X = xLGR;
            this.Y = yLGR;
            this.Dx = xPDR - xLGR;
            this.Dy = yPDR - yLGR;
            this.Area = this.Dx * this.Dy;
            this.RelativeFilePath = relativeFilePath;
        }

        /// <summary>
        /// Takes a full path, so BasePath is empty and RelativeFilePath holds the whole path.
        /// </summary>
        public ImageField(string path)
        {
            this.X = 0;
            this.Y = 0;

            this.Image = new Bitmap(path);
            this.Dx = Image.Width;
            this.Dy = Image.Height;
            this.Area = this.Dx * this.Dy;
            this.BasePath = "";
            this.RelativeFilePath = path;
        }

        /// <summary>
        /// The comparison is reversed: a field of area 1000 compared with one of area 400 returns a
        /// negative number, which ranks it first. An argument of any other type throws on the cast.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            ImageField other = (ImageField)obj;
            return other.Area.CompareTo(this.Area);
        }
    }
}
