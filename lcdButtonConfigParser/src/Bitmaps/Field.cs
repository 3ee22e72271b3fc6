/*
 * Describes an axis-aligned rectangle by position and size, with Area computed as Dx times Dy when
 * constructed. Example: Field(4, 3) sits at 0,0 with Area 12. Position can be changed afterwards,
 * but size only by subclasses.
 */
namespace lcdButtonConfigParser.Xml.Bitmaps
{
    internal class Field
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Dx { get; protected set; }
        public int Dy { get; protected set; }
        public int Area { get; protected set; }

        /// <summary>
        /// Lets subclasses such as ImageField set the size and Area themselves.
        /// </summary>
        protected Field() {
        }

        public Field(int dx, int dy)
        {
            this.X = 0;
            this.Y = 0;
            this.Dx = dx;
            this.Dy = dy;
            this.Area = this.Dx * this.Dy;
        }

        public Field(int xx, int yy, int dx, int dy)
        {
            this.X = xx;
            this.Y = yy;
            this.Dx = dx;
            this.Dy = dy;
            this.Area = this.Dx * this.Dy;
        }
    }
}
