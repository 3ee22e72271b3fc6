/*
 * A PanelDmt panel sized 800 by 600. getName builds its name from those sizes, giving eco800x600.
 */
using iHMSService.Hardware;
using iHMSService.Logic;
using iHMSService.Properties;

namespace iHMSService.Devices
{
    public class Eco800_600 : PanelDmt
    {
        public Eco800_600()
            : base()
        {
            Height = 800;
            Width = 600;
        }

        public override string getName()
        {
            return string.Format("eco{0}x{1}", Height, Width);
        }
    }
}
