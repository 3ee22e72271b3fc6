/*
 * A PanelDmt panel sized 640 by 480. getName builds its name from those sizes, giving eco640x480.
 */
using iHMSService.Hardware;
using iHMSService.Logic;
using iHMSService.Properties;

namespace iHMSService.Devices
{
    public class Eco640_480 : PanelDmt
    {
        public Eco640_480()
            : base()
        {
            Height = 640;
            Width = 480;
        }

        public override string getName()
        {
            return string.Format("eco{0}x{1}", Height, Width);
        }
    }
}
