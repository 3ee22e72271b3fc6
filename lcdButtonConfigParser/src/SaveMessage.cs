/*
 * Packs bytes bound for a flash address into SaveFlash command frames. getObjects cuts the data
 * into chunks of at most 110 bytes and gives each chunk its own target address. packToFrame then
 * wraps each chunk in start and stop markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace lcdButtonConfigParser.Xml
{
    class SaveMessage
    {
        private const int DATA_MAX_LENGTH = 110;

        public byte[] Data {get; private set;}

        private SaveMessage(byte[] data)
        {
            Data = data;
        }

        /// <summary>
        /// Each chunk's address is the previous address plus the previous chunk's length. For
        /// example, 250 bytes at 0x1000 give frames for 110 bytes at 0x1000, 110 at 0x106E and 30
        /// at 0x10DC. Empty data yields an empty list.
        /// </summary>
        public static List<SaveMessage> getObjects(uint startAddress, byte[] data)
        {
            List<SaveMessage> retList = new List<SaveMessage>();
            List<byte> bufferLeft = new List<byte>(data);
            while (bufferLeft.Count > 0)
            {
                int maxlength;
                if (bufferLeft.Count > DATA_MAX_LENGTH)
                    maxlength = DATA_MAX_LENGTH;
                else
                    maxlength = bufferLeft.Count;
                List<byte> saveFlash = new List<byte>();
                saveFlash.Add((byte)EFrameConst.FlashSave0);
                saveFlash.Add((byte)EFrameConst.FlashSave1);
                saveFlash.Add((byte)EFrameConst.FlashSave2);
                saveFlash.Add((byte)EFrameConst.FlashSave3);
                // The address is written most significant byte first.
                saveFlash.Add((byte)(startAddress>>24));
                saveFlash.Add((byte)(startAddress>>16));
                saveFlash.Add((byte)(startAddress>>8));
                saveFlash.Add((byte)(startAddress>>0));
                saveFlash.AddRange(bufferLeft.GetRange(0, maxlength));
                bufferLeft.RemoveRange(0, maxlength);
                startAddress += (UInt32)maxlength;
                
                retList.Add(new SaveMessage(packToFrame(ECmd.SaveFlash, saveFlash.ToArray())));
            }
            return retList;
        }

        /// <summary>
        /// Layout is a start byte, the command byte, the payload, then four stop bytes. With the
        /// marker and address bytes added by getObjects, each flash frame is 14 bytes longer than
        /// its chunk, so at most 124 bytes.
        /// </summary>
        private static byte[] packToFrame(ECmd cmd, byte[] data)
        {
            List<byte> retVal = new List<byte>();
            retVal.Add((byte)EFrameConst.Start);
            retVal.Add((byte)cmd);
            retVal.AddRange(data);
            retVal.Add((byte)EFrameConst.Stop0);
            retVal.Add((byte)EFrameConst.Stop1);
            retVal.Add((byte)EFrameConst.Stop2);
            retVal.Add((byte)EFrameConst.Stop3);

            return retVal.ToArray();
        }
    }
}
