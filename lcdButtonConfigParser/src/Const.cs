/*
 * Names integer values for command codes and for the start, four stop and four flash-save markers
 * of a frame. Start and FlashSave1 share 0xAA.
 */
namespace lcdButtonConfigParser.Xml
{
    public enum ECmd : int
    {
        PrintText = 0x98,
        SaveFlash = 0x90,
        DirectVideo = 0x72
    }
    public enum EFrameConst : int
    {
        Start = 0xAA,
        Stop0 = 0xCC,
        Stop1 = 0x33,
        Stop2 = 0xC3,
        Stop3 = 0x3C,
        
        FlashSave0 = 0x55,
        FlashSave1 = 0xAA,
        FlashSave2 = 0x5A,
        FlashSave3 = 0xA5
    }
}
