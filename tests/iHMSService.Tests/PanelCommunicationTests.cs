/*
 * Drives PanelCommunication with no port opened: each test queues a job, feeds reply bytes
 * straight into analizeReceivedData and counts CommunicationFinished events. A reply that matches
 * the job at the head of the queue removes it, so the queue is empty once the reply is accepted.
 * One test checks the frames JobUnit builds for a compiled screen, and one runs a real
 * startCommunication with a Wait job.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using iHMSService.Devices;
using iHMSService.Logic;
using lcdButtonConfigParser.Xml;
using Xunit;

namespace iHMSService.Tests
{
    /// <summary>
    /// PanelCommunication joined as MainWindow joins it. No port is opened: jobs go straight into
    /// the queue and replies into analizeReceivedData, where no further frame has to be sent.
    /// </summary>
    public class PanelCommunicationTests
    {
        /// <summary>
        /// Counts CommunicationFinished events; xUnit creates a new instance for each test, so it
        /// starts at 0.
        /// </summary>
        int finished;

        /// <summary>
        /// Sets PanelDmt as the searched device and subscribes the counter before the job is
        /// queued.
        /// </summary>
        PanelCommunication Panel(JobUnit job)
        {
            PanelCommunication panel = new PanelCommunication();
            panel.SearchedDevice = new PanelDmt();
            panel.CommunicationFinished += (s, e) => finished++;
            panel.JobQueue.Enqueue(job);
            return panel;
        }

        /// <summary>
        /// Appends the CC 33 C3 3C trailer that ends every frame.
        /// </summary>
        static byte[] Frame(params byte[] body)
        {
            return body.Concat(new byte[] { 0xCC, 0x33, 0xC3, 0x3C }).ToArray();
        }

        [Fact]
        public void HandshakeReplyInTwoChunksFindsTheDeviceAfterAFrameWithoutStartIsDropped()
        {
            PanelCommunication panel = Panel(new JobUnit(EJobUnit.Handshake));
            DefaultDevice found = null;
            panel.DeviceFound += (s, e) => found = e.Device;

            // This frame lacks the 0xAA start byte and is dropped; the next chunk has a start but
            // no trailer, so no device is found until the third chunk completes the frame.
            panel.analizeReceivedData(Frame(0x00, 0x4F, 0x4B));
            panel.analizeReceivedData(new byte[] { 0xAA, 0x00, (byte)'O', (byte)'K' });
            Assert.Null(found);
            panel.analizeReceivedData(Frame((byte)'_', (byte)'V', (byte)'1'));

            // The event reports the very SearchedDevice instance.
            Assert.Same(panel.SearchedDevice, found);
            Assert.Equal(1, finished);
            Assert.Empty(panel.JobQueue);
        }

        [Fact]
        public void ConfigurationRecordLeavesTheQueueOnlyOnItsOkReply()
        {
            PanelCommunication panel = Panel(new JobUnit(EJobUnit.WriteSequenceData, new byte[] { 1, 2, 3 }));

            // An ER reply leaves the job queued and fires no finish event; only OK removes it.
            panel.analizeReceivedData(Frame(0xAA, 0x90, (byte)'E', (byte)'R'));
            Assert.Single(panel.JobQueue);
            Assert.Equal(0, finished);

            panel.analizeReceivedData(Frame(0xAA, 0x90, (byte)'O', (byte)'K'));
            Assert.Empty(panel.JobQueue);
            Assert.Equal(1, finished);
        }

        [Fact]
        public void FontJobsLeaveTheQueueOnTheirTextReplies()
        {
            PanelCommunication panel = Panel(new JobUnit(EJobUnit.DownloadFontInit, new byte[] { 3 }));
            // Font replies are plain ASCII text with no start byte or trailer.
            panel.analizeReceivedData(Encoding.ASCII.GetBytes("Please Tx Text_Lib !"));
            Assert.Empty(panel.JobQueue);

            panel.JobQueue.Enqueue(new JobUnit(EJobUnit.DownloadFontData, new byte[] { 1, 2 }));
            panel.analizeReceivedData(Encoding.ASCII.GetBytes("One Text_Lib Saved OK !"));
            Assert.Empty(panel.JobQueue);
            Assert.Equal(2, finished);
        }

        [Fact]
        public void GraphicsJobsOfAScreenFrameItsPaletteClearPixelsAndSave()
        {
            string dir = CompilerTests.CompileSample();
            ScreenPack screen = PanelFiles.ReadIgf(Path.Combine(dir, "out.igf"))[0];
            // The background colour is sent as a high and a low byte.
            byte high = (byte)(screen.Background >> 8), low = (byte)screen.Background;

            // the jobs graphicSend_button_Click queues for one screen
            Assert.Equal(Frame(0xAA, 0x40, 0, 0, high, low), new JobUnit(EJobUnit.SetColorPalette, new byte[4] { 0, 0, high, low }).Data);
            Assert.Equal(Frame(0xAA, 0x52), new JobUnit(EJobUnit.ClearScreen, null).Data);
            // The frame is AA 72, then the screen frame itself (3-byte offset 0 and the first
            // pixel F8 00), then the trailer, so it is 6 bytes longer than the data.
            byte[] video = new JobUnit(EJobUnit.DirectVideo, screen.Data[0]).Data;
            Assert.Equal(new byte[] { 0xAA, 0x72, 0, 0, 0, 0xF8, 0x00 }, video.Take(7));
            Assert.Equal(screen.Data[0].Length + 6, video.Length);
            // The save frame carries the screen id, 1 here.
            Assert.Equal(Frame(0xAA, 0xE2, 1), new JobUnit(EJobUnit.SaveImage, new byte[1] { screen.ScreenId }).Data);
        }

        [Fact]
        public void WaitJobEndsTheRunAfterItsMilliseconds()
        {
            PanelCommunication panel = new PanelCommunication();
            panel.SearchedDevice = new PanelDmt();
            ManualResetEvent done = new ManualResetEvent(false);
            panel.CommunicationFinished += (s, e) => done.Set();

            Stopwatch watch = Stopwatch.StartNew();
            // 0xE8, 0x03 read low byte first is 1000, so the run must last at least 1000 ms.
            panel.startCommunication(new[] { new JobUnit(EJobUnit.Wait, new byte[2] { 0xE8, 0x03 }) });

            // Waits at most 5 s for the finish event.
            Assert.True(done.WaitOne(5000));
            Assert.True(watch.ElapsedMilliseconds >= 1000, watch.ElapsedMilliseconds + " ms");
            Assert.Empty(panel.JobQueue);
        }
    }
}
