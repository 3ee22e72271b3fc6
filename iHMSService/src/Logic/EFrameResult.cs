/*
 * Outcome codes for frame handling. Negative values are errors named here, 0x79 to 0x7E and 0x81
 * to 0x84 are further named codes, and 0, 1 and 2 mark update done, job done and continue.
 */
namespace iHMSService.Logic
{
    public enum EFrameResult
    {
        FrameError = -1,
        CrcError = -2,
        WrongFunc = -3,
        QueueEmpty = -4,
        WrongJobID = -5,
        PageVerifyError = -6,
        FirmwareVerifyError = -7,

        IncompatBootldr = 0x79,
        NoInit = 0x7A,
        MacError = 0x7B,
        CryptoEngError = 0x7C,
        WrongAddress = 0x7D,
        WrongDataSize = 0x7E,

        MasterIdentificator = 0x81,
        ClameDownMaster = 0x82,
        MasterLoaderMode = 0x83,
        DoNothing = 0x84,


        Continue = 0x2,
        JobDone = 0x1,
        UpdateDone = 0x0
    }
}
