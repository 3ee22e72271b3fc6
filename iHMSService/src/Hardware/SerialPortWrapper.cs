/*
 * Wraps one SerialPort set to 115200 baud and 8 data bits, with DTR and RTS on, and exposes its
 * traffic as events. The chosen port name is saved in application settings, so the constructor
 * takes the last used port when it is still listed and otherwise the first one. sendData opens the
 * port on demand and writes to it; any failure closes the port, raises PortClosed and surfaces as
 * a PrintErrorException with a Polish message. Incoming bytes arrive on the SerialPort event
 * thread and are passed on as PortDataReceived chunks; readData only opens the port so those
 * events can begin.
 */
using iHMSService.Logic;
using iHMSService.Properties;
using System.IO.Ports;
using System.Collections.Generic;
using System;
using System.ComponentModel;

namespace iHMSService.Hardware
{
    public class SerialPortWrapper : INotifyPropertyChanged
    {
        public event EventHandler<PortDataEventArgs> PortDataReceived;
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler PortClosed;

        private SerialPort port;
        /// <summary>
        /// Holds a copy of the last data sent; each sendData call replaces it.
        /// </summary>
        private byte[] sendBuffer;

        /// <summary>
        /// Speeds offered for selection; the constructor sets 115200 directly rather than reading
        /// it from this list.
        /// </summary>
        public static int[] BaudRates =
        {
            1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 
        };

        public string PortName
        {
            get
            {
                // With no ports listed, callers get an empty name instead of whatever name the
                // SerialPort object still holds.
                if (getAvailablePorts().Count == 0)
                {
                    return "";
                }
                else
                {
                    return port.PortName;
                }
            }
            set
            {
                try
                {
                    // An open SerialPort cannot be renamed, so the open state is remembered, the
                    // port is closed, and it is reopened after the rename.
                    bool isOpened = port.IsOpen;

                    if (isOpened)
                        port.Close();

                    port.PortName = value;

                    // Saved on each change so the next start picks the same port, even when it
                    // cannot be reopened below.
                    Settings.Default.comNameSetting = value;
                    Settings.Default.Save();

                    // Raised before the reopen, so bound views see the new name even if reopening
                    // throws.
                    OnPropertyChanged("PortName");

                    if (isOpened)
                        port.Open();
                }
                catch (ArgumentNullException ex)
                {
                    // Every failure from closing, renaming, saving or reopening becomes a
                    // PrintErrorException, which the App handler shows as a message without
                    // closing the app.
                    throw new PrintErrorException(ex.Message);
                }
                catch (ArgumentException ex)
                {
                    throw new PrintErrorException(ex.Message);
                }
                catch (InvalidOperationException ex)
                {
                    throw new PrintErrorException(ex.Message);
                }
                catch (System.IO.IOException ex)
                {
                    throw new PrintErrorException(ex.Message);
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new PrintErrorException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Configures the port without opening it, then picks a name. Example: if the saved name
        /// COM5 is absent and the system lists COM1 and COM3, the port becomes COM1. With no ports
        /// listed, the name is left unchanged.
        /// </summary>
        public SerialPortWrapper()
        {
            port = new SerialPort();

            port.DataBits = 8;
            port.DataReceived += new SerialDataReceivedEventHandler(dataReceived);
            // Reads give up after 10 ms, but a write may block for up to 10 seconds before
            // sendData reports a timeout.
            port.ReadTimeout = 10;
            port.WriteTimeout = 10000;
            port.DtrEnable = true;
            port.RtsEnable = true;
            port.BaudRate = 115200;

            List<string> availablePorts = new List<string>(getAvailablePorts());
            if (availablePorts.Contains(Settings.Default.comNameSetting))
            {
                // Assigning through the property also writes the name back to settings.
                PortName = Settings.Default.comNameSetting;
            }
            else
            {
                if (availablePorts.Count > 0)
                {
                    Settings.Default.comNameSetting = availablePorts[0];
                    PortName = Settings.Default.comNameSetting;
                }
            }
        }

        /// <summary>
        /// Asks the system on each call, so the result reflects ports present at that moment and
        /// may be empty.
        /// </summary>
        public ICollection<string> getAvailablePorts()
        {
            return SerialPort.GetPortNames();
        }

        public void sendData(byte[] data, bool withResponseFlag = false)
        {
            // The caller's array is copied, so later changes to it do not alter the stored buffer.
            sendBuffer = new byte[data.Length];
            data.CopyTo(sendBuffer, 0);

            string errorMessage = null;
            try
            {
                if (!port.IsOpen)
                {
                    port.Open();
                }

                port.Write(sendBuffer, 0, sendBuffer.Length);
            }
            catch (InvalidOperationException)
            {
                errorMessage = "Nie można otworzyć portu " + this.PortName;
            }
            catch (ArgumentException)
            {
                errorMessage = "Błąd podczas wysyłania danych przez port " + this.PortName;
            }
            catch (System.IO.IOException)
            {
                errorMessage = "Błąd podczas otwierania portu " + this.PortName;
            }
            catch (UnauthorizedAccessException)
            {
                errorMessage = "Brak uprawnień do otworzenia portu " + this.PortName;
            }
            catch (TimeoutException)
            {
                errorMessage = "Przekroczono dostępny czas wysyłania danych na porcie " + this.PortName;
            }
            catch (Exception excp)
            {
                // Any other exception also closes the port, with its own message appended.
                errorMessage = "Nieznany błąd:\n" + excp.Message;
            }

            // The error is thrown after all the catch blocks, so every kind of failure closes the
            // port and notifies listeners in this one place.
            if(errorMessage != null)
            {
                close();
                throw new PrintErrorException(errorMessage);
            }
        }

        /// <summary>
        /// Only opens the port; received bytes then come through dataReceived and PortDataReceived,
        /// not as a return value.
        /// </summary>
        public void readData()
        {
            if (!port.IsOpen)
            {
                port.Open();
            }
        }

        /// <summary>
        /// PortClosed is raised even when the port was already closed, so listeners hear of every
        /// close request.
        /// </summary>
        public void close()
        {
            if (port.IsOpen)
            {
                port.Close();
            }

            OnPortClosed();
        }

        /// <summary>
        /// Handlers run on the caller's thread; for received data that is the SerialPort event
        /// thread, not the UI thread.
        /// </summary>
        protected void OnPortDataReceived(byte[] data)
        {
            if (PortDataReceived != null)
            {
                PortDataReceived(this, new PortDataEventArgs(data));
            }
        }

        protected void OnPortClosed()
        {
            if (PortClosed != null)
            {
                PortClosed(this, EventArgs.Empty);
            }
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        
        /// <summary>
        /// Reads whatever bytes are waiting and hands them on as one chunk, so one frame may arrive
        /// split over several events, or several frames in one. Only Chars events are handled; Eof
        /// notices are skipped.
        /// </summary>
        void dataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            //Check if port is already closed
            if (!port.IsOpen) return;

            if (e.EventType == SerialData.Chars)
            {
                try
                {
                    // Sized from BytesToRead at this instant; bytes that arrive later are left for
                    // the next event.
                    byte[] recv_data = new byte[port.BytesToRead];

                    if (recv_data != null)
                    {
                        port.Read(recv_data, 0, recv_data.Length);
                        // Listeners run on this thread before the next chunk is read, so chunks
                        // reach them in the order they arrived.
                        OnPortDataReceived(recv_data);
                    }
                }
                catch (InvalidOperationException) when (!port.IsOpen)
                {
                    // The port was closed after the open check; the chunk is dropped, as a
                    // rethrow on this thread would end the process.
                }
                catch (Exception ex)
                {
                    // Other failures are rethrown wrapped, with the original kept as the inner
                    // exception.
                    throw new Exception(ex.Message, ex);
                }
            }
        }
    }
}
