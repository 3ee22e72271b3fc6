/*
 * Runs a queue of jobs over a serial port, one at a time, and turns replies and timeouts into
 * events. A subclass fills JobQueue and calls OnNextJob, and the NextJob handler then either arms
 * a wait timer or sends the head job's bytes. A job that expects a reply stays at the head until
 * the subclass's analizeReceivedData recognizes the answer, dequeues it and calls OnNextJob again.
 * A job without a reply is dequeued right after sending. A missing reply is resent a limited
 * number of times before the port is closed, and an empty queue also closes the port.
 */
using System;
using System.Collections.Generic;
using iHMSService.Devices;
using iHMSService.Hardware;
using System.Threading;

namespace iHMSService.Logic
{
    public abstract class DefaultCommunication
    {
        /// <summary>
        /// Milliseconds to wait for a reply before NoResponse is raised.
        /// </summary>
        public const int NO_RESP_TIMEOUT = 1000;
        /// <summary>
        /// Resends allowed after the first send; with 5, a silent device gets six sends, about six
        /// seconds in all, before NoCommunication.
        /// </summary>
        public const int NO_RESP_ATTEMP = 5;

        public event EventHandler<DeviceFoundEventArgs> DeviceFound;
        public event EventHandler<ImageCheckSumReceivedEventArgs> ImageCheckSumReceived;
        public event EventHandler CommunicationFinished;
        public event EventHandler NextJob;
        public event EventHandler NoResponse;
        public event EventHandler NoCommunication;
        public event EventHandler UnrecognizedCommunication;
        /// <summary>
        /// One-shot timer armed for each send that expects a reply; every On... method here
        /// disposes it before raising its event.
        /// </summary>
        protected Timer _noRespTimer;
        protected Timer _waitTimer;

        public DefaultDevice SearchedDevice { get; set; }
        public SerialPortWrapper Port { get; protected set; }
        public Queue<JobUnit> JobQueue { get; protected set; }

        /// <summary>
        /// Bytes gathered across reads until they form a frame; the subclass joins, keeps and
        /// clears them.
        /// </summary>
        protected byte[] _recvBuffer;
        /// <summary>
        /// Set while analizeReceivedData runs, so a call arriving meanwhile returns without using
        /// its data.
        /// </summary>
        protected bool _dataAnalysisFlag;
        protected byte[] _sendBuffer;
        protected bool _withRespFlag;
        /// <summary>
        /// Resends made for the current _sendBuffer; defaultSendData resets it to zero.
        /// </summary>
        protected int _sendAttemptCount;

        public abstract void startCommunication(JobUnit[] jobs);
        public abstract void analizeReceivedData(byte[] data);

        protected DefaultCommunication()
        {
            _dataAnalysisFlag = false;
            _recvBuffer = null;
            JobQueue = new Queue<JobUnit>();

            SearchedDevice = null;
            Port = new SerialPortWrapper();
            Port.PortDataReceived += new EventHandler<PortDataEventArgs>(Port_PortDataReceived);
            Port.PortClosed += new EventHandler(Port_PortClosed);
            // The class subscribes to its own NoResponse and NextJob events, so raising them
            // drives the retry and job loop; outside subscribers receive them as well.
            NoResponse += new EventHandler(DefaultCommunication_NoResponse);
            NextJob += new EventHandler(DefaultCommunication_NextJob);
        }

        protected void Port_PortDataReceived(object sender, PortDataEventArgs e)
        {
            analizeReceivedData(e.Data);
        }

        protected void Port_PortClosed(object sender, EventArgs e)
        {
            OnCommunicationFinished();
        }

        protected void DefaultCommunication_NoResponse(object sender, EventArgs e)
        {
            // Trace: the first send leaves the count at 0. Each timeout below 5 resends and adds
            // one, so the timeout after the fifth resend gives up.
            if (_sendAttemptCount < NO_RESP_ATTEMP)
            {
                defaultResendData();
            }
            else
            {
                OnNoCommunication();
            }
        }

        protected void DefaultCommunication_NextJob(object sender, EventArgs e)
        {
            if (JobQueue.Count > 0)
            {
                // A Wait job's Data holds its delay in milliseconds, least significant byte first.
                // The loop starts at the last byte, e.g. {0xE8, 0x03} gives 3, then 3*256+232 =
                // 1000 ms.
                if (JobQueue.Peek().Job == EJobUnit.Wait)
                {
                    TimerCallback tCallback = new TimerCallback(OnNextJob);
                    Byte[] bytes = JobQueue.Peek().Data;
                    Int64 time = 0;
                    for (int i = bytes.Length - 1; i >= 0; i--)
                    {
                        time = time * 256 + bytes[i];
                    }
                    //stop wait job
                    JobQueue.Dequeue();

                    // The timer is one-shot. The wait job is dequeued before arming, so the job
                    // after it is at the head even when the timer fires at once.
                    _waitTimer = new Timer(tCallback, null, time, Timeout.Infinite);
                }
                else
                {
                    // Other jobs stay queued while being sent, so a resend or a reply handler
                    // still finds them at the head.
                    defaultSendData(JobQueue.Peek().Data, JobQueue.Peek().WithRespFlag);
                }
            }
            else
            {
                // No jobs left, so closing the port ends the run.
                Port.close();
            }
        }

        protected void OnCommunicationFinished()
        {
            if (_noRespTimer != null)
                _noRespTimer.Dispose();
            if (CommunicationFinished != null)
                CommunicationFinished(this, EventArgs.Empty);
        }

        /// <summary>
        /// The unused parameter lets this method serve as the TimerCallback for wait jobs.
        /// </summary>
        protected void OnNextJob(object obj = null)
        {
            if (_noRespTimer != null)
                _noRespTimer.Dispose();
            if (NextJob != null)
                NextJob(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs on a thread-pool thread when the reply timer fires, so the resend it triggers also
        /// runs there.
        /// </summary>
        protected void OnNoResponse(object obj)
        {
            if (_noRespTimer != null)
                _noRespTimer.Dispose();
            if (NoResponse != null)
                NoResponse(this, EventArgs.Empty);
        }

        protected void OnNoCommunication()
        {
            Port.close();
            if (_noRespTimer != null)
                _noRespTimer.Dispose();
            if (NoCommunication != null)
                NoCommunication(this, EventArgs.Empty);
        }

        protected void OnDeviceFound(DefaultDevice device)
        {
            if (_noRespTimer != null)
                _noRespTimer.Dispose();
            if(DeviceFound != null)
                DeviceFound(this, new DeviceFoundEventArgs(device));
        }

        protected void OnImageCheckSumReceived(UInt16 crc)
        {
            if (_noRespTimer != null)
                _noRespTimer.Dispose();
            if(ImageCheckSumReceived != null)
                ImageCheckSumReceived(this, new ImageCheckSumReceivedEventArgs(crc));
        }

        protected void OnUnrecognizedCommunication()
        {
            Port.close();
            if (_noRespTimer != null)
                _noRespTimer.Dispose();
            if (UnrecognizedCommunication != null)
                UnrecognizedCommunication(this, EventArgs.Empty);
        }

        protected void defaultSendData(byte[] data, bool withRespFlag)
        {
            // A fresh send starts its retry count at zero; resends go through defaultResendData
            // instead, so the count grows.
            _sendAttemptCount = 0;
            _sendBuffer = data;
            _withRespFlag = withRespFlag;
            basicSenddata();
        }

        protected void defaultResendData()
        {
            _sendAttemptCount += 1;
            basicSenddata();
        }

        private void basicSenddata()
        {
            Port.sendData(_sendBuffer, _withRespFlag);

            // Any earlier reply timer is disposed before a new one is armed, leaving one pending
            // timeout per send.
            if (_withRespFlag)
            {
                if (_noRespTimer != null)
                    _noRespTimer.Dispose();
                TimerCallback tCallback = new TimerCallback(OnNoResponse);
                _noRespTimer = new Timer(tCallback, null, NO_RESP_TIMEOUT, Timeout.Infinite);
            }
            else
            {
                // With no reply to wait for, the job is done once written, so it is dequeued and
                // the next job starts at once.
                JobQueue.Dequeue();
                OnNextJob();
            }
        }

        /// <summary>
        /// Shared device instances, tried in this order while the panel type is unknown; the first
        /// whose isFrameDetected accepts the buffer becomes SearchedDevice.
        /// </summary>
        public static DefaultDevice[] AllDevices = new DefaultDevice[] { new Eco320_240(), new Eco480_272(),
                                                   new Eco640_480(), new Eco800_480(), new Eco800_600()};
    }

    public class PrintErrorException : Exception
    {
        public PrintErrorException(string message) : base(message) { }
    }
}
