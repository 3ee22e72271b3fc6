/*
 * Describes serial display panels by name and size, and decides whether received bytes start or
 * complete a panel frame. PanelDmt holds the byte checks shared by its size variants. Each variant
 * only sets Height and Width in its constructor and builds its name from them. Callers can
 * therefore use Name and the frame tests on any device without knowing its size.
 */
using System;
using System.Linq;
using System.Text;

namespace iHMSService.Devices
{
    public abstract class DefaultDevice
    {
        public String Name { get { return getName(); } }
        public int Width { get; protected set; }
        public int Height { get; protected set; }

        protected DefaultDevice()
        {
        }

        public abstract String getName();
        public abstract Boolean isBeginFrameDetected(byte[] data);
        public abstract Boolean isFrameDetected(byte[] data);
    }

    public class PanelDmt : DefaultDevice
    {
        public override string getName()
        {
            // Returns the runtime type's full name, e.g. "iHMSService.Devices.PanelDmt" for a
            // plain PanelDmt.
            return this.GetType().ToString();
        }

        public override bool isBeginFrameDetected(byte[] data)
        {
            if(data != null && data.Length > 0)
            {
                if (data[0] == 0xAA)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts a binary frame, with 0xAA first and then the four trailer bytes. Failing that,
        /// it accepts a buffer whose bytes, read as text, contain one of the two font-download
        /// replies, so those text replies also count as complete frames.
        /// </summary>
        public override bool isFrameDetected(byte[] data)
        {
            if(data != null && data.Length > 4)
            {
			    int length = data.Length;
			    // A frame needs at least five bytes: header plus four-byte trailer.
			    if (data[0] == 0xAA && data[length - 4] == 0xCC && data[length - 3] == 0x33 && data[length - 2] == 0xC3 && data[length - 1] == 0x3C)
			    {
				    return true;
			    }
			    else
			    {
				    StringBuilder sb = new StringBuilder();

				    // Each byte becomes one char, so the text search matches byte for byte.
				    foreach (byte b in data)
					    sb.Append((char)b);

				    string str = sb.ToString();
                    if (str.Contains("Please Tx Text_Lib !") || str.Contains("One Text_Lib Saved OK !"))
				    {
					    return true;
				    }
			    }
            }

            return false;
        }
    }

    public class Eco800_480 : PanelDmt
    {
        public Eco800_480()
            : base()
        {
            Height = 800;
            Width = 480;
        }

        public override string getName()
        {
            // Puts Height first and then Width, giving "eco800x480".
            return String.Format("eco{0}x{1}", Height, Width);
        }
    }

    public class Eco320_240 : PanelDmt
    {
        public Eco320_240()
            : base()
        {
            Height = 320;
            Width = 240;
        }

        public override string getName()
        {
            return String.Format("eco{0}x{1}", Height, Width);
        }
    }
}
