/*
 * Builds the byte frame for one job from its kind and optional extra bytes, and records whether a
 * response is expected. Most command kinds put their parameters between a leading 0xAA plus
 * command byte and the trailer CC 33 C3 3C. Font data, wait and sequence data store the caller's
 * bytes without framing. Data, WithRespFlag and Job are fixed at construction, so a job can be
 * built once and sent as is, as PortSelectWindow does with a single Handshake.
 */
using System.Collections.Generic;
using System.Linq;

namespace iHMSService.Logic
{
    public class JobUnit
    {
        public byte[] Data { get; private set; }
        /// <summary>
        /// True for handshake, font init, font data, figure display and sequence data; false for
        /// direct video, clear screen, palette, save image and wait.
        /// </summary>
        public bool WithRespFlag { get; private set; }
        public EJobUnit Job { get; private set; }

        /// <summary>
        /// Parameters of the wrong size fall back to a default rather than failing. A value outside
        /// the enum matches no case, which leaves Data null and WithRespFlag false.
        /// </summary>
        public JobUnit(EJobUnit job, byte[] extraData = null)
        {
            Job = job;

            switch (Job)
            {
                case EJobUnit.Handshake:
                    {
                        Data = new byte[] { 0xAA, 0x00, 0xCC, 0x33, 0xC3, 0x3C };
                        WithRespFlag = true;
                    }
                    break;

                case EJobUnit.DownloadFontInit:
                    {
                        // 0xFF is used unless exactly one id byte is given. Example: extraData {3}
                        // gives AA F2 F2 F2 5A A5 03 CC 33 C3 3C, with the id at index 6, where
                        // ToString reads it back.
                        byte fontID = 0xFF;
                        if (extraData != null && extraData.Length == 1)
                        {
                            fontID = extraData[0];
                        }

                        Data = new byte[] { 0xAA, 0xF2, 0xF2, 0xF2, 0x5A, 0xA5, fontID, 0xCC, 0x33, 0xC3, 0x3C };
                        WithRespFlag = true;
                    }
                    break;

                case EJobUnit.DownloadFontData:
                    {
                        // Null or empty extraData gives an empty frame. Otherwise the caller's
                        // array is stored without a copy, so later changes to it alter the job.
                        Data = new byte[0];
                        if (extraData != null && extraData.Length > 0)
                        {
                            Data = extraData;
                        }

                        WithRespFlag = true;
                    }
                    break;

                case EJobUnit.DirectVideo:
                    {
                        List<byte> datalist = new List<byte>();

                        datalist.AddRange(new byte[] { 0xAA, 0x72 });
                        // extraData is required here, because List.AddRange throws
                        // ArgumentNullException on null. Any length is framed; for example, {1, 2}
                        // gives AA 72 01 02 CC 33 C3 3C.
                        datalist.AddRange(extraData);
                        datalist.AddRange(new byte[] { 0xCC, 0x33, 0xC3, 0x3C });
                        Data = datalist.ToArray();

                        WithRespFlag = false;
                    }
                    break;

                case EJobUnit.ClearScreen:
                    {
                        Data = new byte[] { 0xAA, 0x52, 0xCC, 0x33, 0xC3, 0x3C };

                        WithRespFlag = false;
                    }
                    break;

                case EJobUnit.SetColorPalette:
                    {
                        List<byte> datalist = new List<byte>();

                        datalist.AddRange(new byte[] { 0xAA, 0x40 });
                        // Only exactly four bytes are taken. Null or any other length sends four
                        // zero bytes instead: AA 40 00 00 00 00 CC 33 C3 3C.
                        if (extraData != null && extraData.Length == 4)
                        {
                            datalist.AddRange(extraData);
                        }
                        else
                        {
                            datalist.AddRange(new byte[4]);
                        }
                        datalist.AddRange(new byte[] { 0xCC, 0x33, 0xC3, 0x3C });
                        Data = datalist.ToArray();

                        WithRespFlag = false;
                    }
                    break;

                case EJobUnit.SaveImage:
                    {
                        // The id goes into index 2 of the frame; it is 0 unless exactly one byte
                        // is given.
                        byte imageID = 0x00;
                        if (extraData != null && extraData.Length == 1)
                        {
                            imageID = extraData[0];
                        }

                        Data = new byte[] { 0xAA, 0xE2, 0x00, 0xCC, 0x33, 0xC3, 0x3C };
                        Data[2] = imageID;

                        WithRespFlag = false;
                    }
                    break;

                case EJobUnit.Wait:
                    {
                        // Stored as given, even when null, with no framing added.
                        Data = extraData;

                        WithRespFlag = false;
                    }
                    break;

                case EJobUnit.DisplayImageFigureUp:
                    {
                        List<byte> datalist = new List<byte>();
                        datalist.AddRange(new byte[] { 0xAA, 0x7B});

                        // One figure byte is expected; otherwise a zero byte takes its place,
                        // giving AA 7B 00 CC 33 C3 3C.
                        if (extraData != null && extraData.Length == 1)
                        {
                            datalist.AddRange(extraData);
                        }
                        else
                        {
                            datalist.AddRange(new byte[1]);
                        }

                        datalist.AddRange(new byte[] { 0xCC, 0x33, 0xC3, 0x3C });
                        Data = datalist.ToArray();

                        WithRespFlag = true;
                    }
                    break;

                case EJobUnit.WriteSequenceData:
                    if (extraData != null)
                    {
                        // Unlike font data, the sequence bytes are copied, so the job keeps its
                        // own array.
                        Data = (from d in extraData select d).ToArray();
                    }
                    else
                    {
                        Data = new byte[0];
                    }

                    WithRespFlag = true;
                    break;
            }
        }

        /// <summary>
        /// Only handshake and the two font kinds get a description; every other kind reads "Unknown
        /// job.".
        /// </summary>
        public override string ToString()
        {
            switch (Job)
            {
                case EJobUnit.Handshake:
                    return "Handshake";

                case EJobUnit.DownloadFontInit:
                    {
                        string ret = "<none>";
                        if (Data != null && Data.Length >= 7)
                        {
                            ret = Data[6].ToString();
                        }

                        return "DownloadFontInit, id = " + ret;
                    }

                case EJobUnit.DownloadFontData:
                    {
                        string ret = "<none>";
                        if (Data != null)
                        {
                            ret = Data.Length.ToString();
                        }

                        return "DownloadFontData, size = " + ret;
                    }

                default:
                    return "Unknown job.";
            }
        }
    }
}
