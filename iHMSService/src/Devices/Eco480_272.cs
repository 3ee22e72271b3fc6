/*
 * Panel of Height 480 and Width 272 that reuses PanelDmt's frame checks and is named "eco480x272".
 */
using System;

namespace iHMSService.Devices
{
    public class Eco480_272 : PanelDmt
    {
        public Eco480_272()
            : base()
        {
            Height = 480;
            Width = 272;
        }

        public override string getName()
        {
            return String.Format("eco{0}x{1}", Height, Width);
        }
    }
}
