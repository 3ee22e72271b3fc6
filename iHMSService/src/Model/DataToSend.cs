/*
 * Pairs the bytes to send with whether a reply is expected; the one-argument constructor expects
 * no reply.
 */
using System;

namespace iHMSService.Model
{
    public class DataToSend
    {
        public Byte[] Data { get; set; }
        public Boolean WithRespFlag { get; set; }
        public DataToSend() { }
        public DataToSend(Byte[] data)
        {
            this.Data = data;
            this.WithRespFlag = false;
        }

        public DataToSend(Byte[] data, Boolean respFlag)
        {
            this.Data = data;
            this.WithRespFlag = respFlag;
        }
    }
}
