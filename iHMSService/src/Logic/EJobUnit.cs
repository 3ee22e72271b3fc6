/*
 * Names the job kinds JobUnit can build; the explicit numbers fix each kind's value from 0 to 9.
 */
namespace iHMSService.Logic
{
    public enum EJobUnit
    {
        Handshake = 0,
        DownloadFontInit = 1,
        DownloadFontData = 2,
        DirectVideo = 3,
        ClearScreen = 4,
        SetColorPalette = 5,
        SaveImage = 6,
        Wait = 7,
        DisplayImageFigureUp = 8,
        WriteSequenceData = 9
    }
}
