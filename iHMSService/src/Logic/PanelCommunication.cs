/*
 * Recognizes panel replies for the job at the head of the queue and moves its base class's job
 * loop forward. Incoming chunks are joined into one buffer. Once a complete frame is found, the
 * panel type is picked from AllDevices if still unknown, and the frame is matched against the head
 * job. A recognized reply dequeues the job and starts the next one, and the buffer is cleared
 * after each analysis. An incomplete frame that begins like a panel frame is kept for the next
 * chunk, up to 200 bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using iHMSService.Devices;

namespace iHMSService.Logic
{
    public class PanelCommunication : DefaultCommunication
    {
        private Boolean initializePortFlag = false;
        
        public override void startCommunication(JobUnit[] jobs)
        {
            // Leftover jobs from an earlier run are dropped before the new ones are queued in
            // order.
            this.JobQueue.Clear();
            foreach (JobUnit job in jobs)
                this.JobQueue.Enqueue(job);

            OnNextJob();
        }

        public override void analizeReceivedData(byte[] data)
        {
            // Guards against re-entry while an analysis runs; data arriving then is dropped, not
            // buffered.
            if (this._dataAnalysisFlag == true)
                return;

            this._dataAnalysisFlag = true;

            Boolean deleteRecvBufferFlag = false;
            if (data != null)
            {
                if (this._recvBuffer == null)
                {
                    this._recvBuffer = data;
                }
                else
                {
                    // Appends the new chunk after the bytes kept from earlier reads.
                    byte[] joinbyte = new byte[this._recvBuffer.Length + data.Length];
                    this._recvBuffer.CopyTo(joinbyte, 0);
                    data.CopyTo(joinbyte, this._recvBuffer.Length);
                    this._recvBuffer = joinbyte;
                }

                // With a known device, an incomplete frame skips analysis here; the begin-frame
                // check at the end decides whether the bytes are kept.
                if(this.SearchedDevice != null && this.SearchedDevice.isFrameDetected(_recvBuffer) == false)
                {
                    deleteRecvBufferFlag = true;
                }

                // analize recv
                if (deleteRecvBufferFlag == false)
                {
                    if (this.SearchedDevice == null)
                    {
                        // The first complete frame decides the panel type; if no device accepts
                        // it, analysis is skipped.
                        Boolean searchDeviceFlag = false;
                        foreach (DefaultDevice device in DefaultCommunication.AllDevices)
                        {
                            searchDeviceFlag = device.isFrameDetected(_recvBuffer);
                            if (searchDeviceFlag)
                            {
                                this.SearchedDevice = device;
                                break;
                            }
                        }

                        if (!searchDeviceFlag)
                        {
                            deleteRecvBufferFlag = true;
                        }
                    }

                    if (this.SearchedDevice != null && this.JobQueue.Count > 0)
                    {
                        // Replies are matched only against the head job, so a reply meant for any
                        // other job goes unrecognized.
                        switch (this.JobQueue.Peek().Job)
                        {
                            case EJobUnit.Handshake:
                                if (this._recvBuffer.Length > 5)
                                {
                                    if (this._recvBuffer[1] == 0x00 && this._recvBuffer[2] == 0x4F &&
                                            this._recvBuffer[3] == 0x4B && this._recvBuffer[4] == 0x5F && this._recvBuffer[5] == 0x56)
                                    {
                                        // Dequeuing before OnNextJob makes the following job the
                                        // one sent, and DeviceFound is raised only after that job
                                        // has been dispatched.
                                        this.JobQueue.Dequeue();
                                        OnNextJob();
                                        OnDeviceFound(this.SearchedDevice);
                                    }
                                }
                                break;

                            case EJobUnit.DownloadFontInit:
                                StringBuilder sb = new StringBuilder();

                                foreach (byte b in this._recvBuffer)
                                    sb.Append((char)b);

                                String str = sb.ToString();
                                // If the prompt is missing, the job stays at the head and
                                // OnNextJob sends it again with a fresh retry count.
                                if (str.Contains("Please Tx Text_Lib !"))
                                {
                                    this.JobQueue.Dequeue();
                                }
                                OnNextJob();
                                break;

                            case EJobUnit.DownloadFontData:
                                sb = new StringBuilder();

                                foreach (byte b in this._recvBuffer)
                                    sb.Append((char)b);

                                str = sb.ToString();
                                if (str.Contains("One Text_Lib Saved OK !"))
                                {
                                    this.JobQueue.Dequeue();
                                }
                                OnNextJob();
                                break;

                            case EJobUnit.DisplayImageFigureUp:
                                // Byte 2 is taken as the low byte and byte 3 as the high byte, so
                                // 0x34, 0x12 give 0x1234. The job is not dequeued;
                                // OnImageCheckSumReceived stops the reply timer and reports the
                                // value.
                                if (this._recvBuffer[1] == 0x7b && this._recvBuffer.Length == 8)
                                {
                                    ushort response = (ushort)((this._recvBuffer[3] << 8) | this._recvBuffer[2]);
                                    OnImageCheckSumReceived(response);
                                }
                                break;

                            case EJobUnit.WriteSequenceData:
                                if(this._recvBuffer.Length > 5)
                                {
                                    if(this._recvBuffer[1] == 0x90 && this._recvBuffer[2] == 0x4F && this._recvBuffer[3] == 0x4B)
                                    {
                                        this.JobQueue.Dequeue();
                                        OnNextJob();
                                    }
                                }
                                break;
                        }
                        // The buffer is consumed whether or not the reply matched.
                        this._recvBuffer = null;
                    }
                }
            }

            // Decides whether leftover bytes wait for the next chunk. Only a buffer that begins
            // like a frame and holds at most 200 bytes is kept, e.g. {0xAA, 0x00} stays until a
            // later chunk ends it with the trailer.
            Boolean existBeginFrameFlag = false;
            DefaultDevice currentDevice = this.SearchedDevice;
            if (currentDevice != null)
            {
                if (currentDevice.isBeginFrameDetected(this._recvBuffer))
                    existBeginFrameFlag = true;
            }
            else
            {
                foreach (DefaultDevice defDevice in DefaultCommunication.AllDevices)
                {
                    if (defDevice.isBeginFrameDetected(this._recvBuffer))
                        existBeginFrameFlag = true;
                }
            }

            // With the shown devices a null buffer fails the begin check, so the Length test after
            // || is never reached with null.
            if (existBeginFrameFlag == false || this._recvBuffer.Length > 200)
            {
                this._recvBuffer = null;
            }
            // Cleared last so the next chunk can be analyzed.
            this._dataAnalysisFlag = false;
        }
    }
}
