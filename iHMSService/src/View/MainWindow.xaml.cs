/*
 * Lets a user compile an iHMS XML configuration, with an optional graphics file, into binary
 * output files, and send binary configuration, graphics and font files to a panel. Compiling runs
 * a ServiceParser on a BackgroundWorker that is created on first use, and the outcome goes to the
 * log. Each send handler disables its button and reads the chosen file on the UI thread into a
 * list of JobUnit records. It then sizes the progress bar to that list and hands the array to the
 * communication object. That object's NextJob and CommunicationFinished events, passed to the UI
 * thread through the Dispatcher, move the bar, re-enable buttons and report the result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using iHMSService.Devices;
using iHMSService.Logic;
using Microsoft.Win32;

using IOPath = System.IO.Path;
using System.IO;
using lcdButtonConfigParser.Xml;
using System.Windows.Threading;
using System.Reflection;

using lcdButtonConfigParser;


namespace iHMSService.View
{
    /// <summary>
    /// Logika interakcji dla klasy MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private const Int32 MAX_SCREEN_SEND_COUNT = 1;
        /// <summary>
        /// Parser from the latest compile. It is set on the worker thread in DoWork and read by the
        /// completion handler for its ServiceScene flag, so it only describes the most recent run.
        /// </summary>
        private lcdButtonConfigParser.ServiceParser xmlParser;
        /// <summary>
        /// Output paths for the current compile. The completion handler logs them, so they must not
        /// change while the worker is busy.
        /// </summary>
        private String saveConfigFile;
        private String saveGraphicFile;

        /// <summary>
        /// Created on the first compile and then reused for later ones.
        /// </summary>
        private BackgroundWorker m_oBackgroundWorker;

        /// <summary>
        /// Copied once from DefaultCommunication.AllDevices when the window is built. Later changes
        /// to that source do not show up in this collection.
        /// </summary>
        public ObservableCollection<DefaultDevice> Devices { get; private set; }

        /// <summary>
        /// Runs job queues sent to the panel. Its events drive the progress bar and the state of
        /// the send buttons.
        /// </summary>
        public DefaultCommunication CommunicationObject { get; set; }

        public MainWindow()
        {
            // The communication object and its event handlers are set up before the controls are
            // built.
            Devices = new ObservableCollection<DefaultDevice>(DefaultCommunication.AllDevices);
            CommunicationObject = new PanelCommunication();
			CommunicationObject.SearchedDevice = new PanelDmt();
            CommunicationObject.CommunicationFinished += new EventHandler(CommunicationObject_CommunicationFinished);
            CommunicationObject.NextJob += new EventHandler(CommunicationObject_NextJob);
            
            InitializeComponent();
            
            // Named controls from the XAML exist only after InitializeComponent, so the port
            // selector can only be tied to the lock grid from this point on.
            this.portSelectWindow.SetParent(this.lockGrid);

            // The executing assembly's four-part version is appended to the window title, after a
            // space.
            String strVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            mainWindow.Title += " " + strVersion;
            
        }

        #region Menu command

        public static RoutedCommand PortSelCmd = new RoutedCommand();

        protected void CloseCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void PortSelCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The selector returns the chosen port name, or null when nothing was chosen. A null
            // leaves the current port name as it is.
            String selPort = portSelectWindow.Show(CommunicationObject);

            if (selPort != null)
            {
                CommunicationObject.Port.PortName = selPort;
            }

        }

        #endregion

        #region Button press

        /// <summary>
        /// Picking a file stores its path and enables the program build button. Cancelling only
        /// clears the path box.
        /// </summary>
        private void openHexFile_Button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".hex";
            openFileDialog.Filter = "Program (.hex)|*.hex";
            Nullable<bool> result = openFileDialog.ShowDialog();

            if (result == true)
            {
                openHexFile_textBox.Text = openFileDialog.FileName;
                AppendLog("Wybrano plik programu " + openFileDialog.FileName);
                programBuild_button.IsEnabled = true;
            }
            else
            {
                openHexFile_textBox.Text = "";
            }
        }

        /// <summary>
        /// Picking a file stores its path and enables the config build button. Cancelling only
        /// clears the path box.
        /// </summary>
        private void openXmlFile_Button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".xml";
            openFileDialog.Filter = "Plik konfiguracyjny iHMS (.xml)|*.xml";
            Nullable<bool> result = openFileDialog.ShowDialog();
            if (result == true)
            {
                openXmlFile_textBox.Text = openFileDialog.FileName;
                AppendLog("Wybrano plik konfiguracji " + openFileDialog.FileName);
                configBuild_button.IsEnabled = true;
            }
            else
            {
                openXmlFile_textBox.Text = "";
            }
        }

        /// <summary>
        /// The graphics source is optional for a compile, so picking it enables nothing. A cleared
        /// box makes the compile run without a graphics input.
        /// </summary>
        private void openGraphicFile_Button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".xigf";
            openFileDialog.Filter = "Plik graficzny iHMS (.igf)|*.igf";
            Nullable<bool> result = openFileDialog.ShowDialog();

            if (result == true)
            {
                openGraphicFile_textBox.Text = openFileDialog.FileName;
                AppendLog("Wybrano plik grafik " + openFileDialog.FileName);
            }
            else
            {
                openGraphicFile_textBox.Text = "";
            }
        }

        /// <summary>
        /// Asks for the .icf output path and then the .igf output path, and starts the compile in
        /// the background. Cancelling either dialog ends the click without starting anything.
        /// </summary>
        private void configBuild_button_Click(object sender, RoutedEventArgs e)
        {
            // A worker still compiling cannot start again; its output names stay as they are.
            if (m_oBackgroundWorker != null && m_oBackgroundWorker.IsBusy)
            {
                AppendLog("Trwa kompilacja...");
                return;
            }
            // Both output names are reset before the dialogs so that paths from the previous run
            // are not carried over.
            saveConfigFile = "";
            saveGraphicFile = "";
            Nullable<bool> result;
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.DefaultExt = ".icf";
            saveFileDialog.Filter = "Plik konfiguracyjny iHMS (.icf)|*.icf";
            // The suggested name is the XML input's base name. For example, panel.xml suggests
            // panel, which the dialog saves as panel.icf.
            saveFileDialog.FileName = IOPath.GetFileNameWithoutExtension(openXmlFile_textBox.Text);


            result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                saveConfigFile = saveFileDialog.FileName;
            }
            else
            {
                return;
            }

            saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = ".igf";
            saveFileDialog.Filter = "Plik grafik iHMS (.igf)|*.igf";
            // The graphics output name follows the graphics input when one was chosen, and the XML
            // input's base name otherwise.
            if (openGraphicFile_textBox.Text.Length > 0)
            {
                saveFileDialog.FileName = IOPath.GetFileNameWithoutExtension(openGraphicFile_textBox.Text);
            }
            else
            {
                saveFileDialog.FileName = IOPath.GetFileNameWithoutExtension(openXmlFile_textBox.Text);
            }

            result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                saveGraphicFile = saveFileDialog.FileName;
            }
            else
            {
                return;
            }

            // Handlers are attached only when the worker is first created, so repeated compiles do
            // not run DoWork more than once per start.
            if (m_oBackgroundWorker == null)
            {
                m_oBackgroundWorker = new BackgroundWorker();
                m_oBackgroundWorker.DoWork += new DoWorkEventHandler(m_oBackgroundWorker_DoWork);
                m_oBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_oBackgroundWorker_RunWorkerCompleted);
                m_oBackgroundWorker.WorkerReportsProgress = true;
            }

            AppendLog("Trwa kompilacja...");

            // An empty graphics box is passed on as null rather than as an empty string. The
            // dictionary keys built below must match the ones DoWork reads.
            String graphicInput = null;
            if (openGraphicFile_textBox.Text != null && openGraphicFile_textBox.Text.Length > 0)
            {
                graphicInput = openGraphicFile_textBox.Text;
            }
            // 1. configOutput 2. graphicOutput 3. configInput 4. graphicInput
            m_oBackgroundWorker.RunWorkerAsync(new Dictionary<String, Object>(){
                {"configInput", openXmlFile_textBox.Text }, 
                {"graphicInput", graphicInput}, 
                {"configOutput", saveConfigFile}, 
                {"graphicOutput", saveGraphicFile } });

        }

        /// <summary>
        /// Runs on the worker thread. It builds the parser from the four paths in the argument
        /// dictionary and returns the parser's error message as the worker result. No UI control
        /// may be touched here.
        /// </summary>
        private void m_oBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Dictionary<String, Object> dict = e.Argument as Dictionary<String, Object>;
            if (dict != null)
            {
                // The constructor does the whole compile. The completion handler treats a null
                // error message as success.
                xmlParser = new ServiceParser((String)dict["configOutput"], (String)dict["graphicOutput"], (String)dict["configInput"], (String)dict["graphicInput"], 240, 320, null);
                e.Result = xmlParser.ParseErrorMessage;
            }

        }

        /// <summary>
        /// Picks one of three outcomes: an exception thrown in DoWork, a null result meaning
        /// success, or a non-null result holding the parser's error text.
        /// </summary>
        private void m_oBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in DoWork leaves no Result to read.
            if (e.Error != null)
            {
                AppendLog("Nieznany błąd:\n" + e.Error.Message);
            }
            else if (e.Result == null)
            {
                String completeMessage = "Kompilacja ukończona pomyślnie.";
                // The parser's ServiceScene flag adds a warning to the success line.
                if (xmlParser.ServiceScene)
                {
                    completeMessage += " Uwaga! Skompilowano przestrzeń systemową!";
                }
                AppendLog(completeMessage);
                AppendLog("Pliki wynikowe:");
                AppendLog("\t" + saveConfigFile);
                AppendLog("\t" + saveGraphicFile);
                AppendLog("");
            }
            else
            {
                AppendLog((String)e.Result);
            }

        }


        private void programBuild_button_Click(object sender, RoutedEventArgs e)
        {
        }

        #region Send tab page

        /// <summary>
        /// Picks a compiled .icf file to send. The send button is enabled only while a path is
        /// chosen.
        /// </summary>
        private void openConfigFile_Button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".xml";
            openFileDialog.Filter = "Binarny plik konfiguracyjny (.icf)|*.icf";
            Nullable<bool> result = openFileDialog.ShowDialog();
            if (result == true)
            {
                sendConfigFile_textBox.Text = openFileDialog.FileName;
                AppendLog("Wybrano plik konfiguracji " + openFileDialog.FileName);
                configSend_button.IsEnabled = true;
            }
            else
            {
                sendConfigFile_textBox.Text = "";
                configSend_button.IsEnabled = false;
            }
        }

        /// <summary>
        /// Queues each record in a compiled configuration file as one WriteSequenceData job.
        /// Layout: 4 skipped header bytes and a one-byte cluster count. Each cluster is one skipped
        /// byte, a four-byte record count, then records made of a one-byte length and that many
        /// bytes. The button stays disabled until communication finishes, or is re-enabled at once
        /// if reading fails.
        /// </summary>
        private void configSend_button_Click(object sender, RoutedEventArgs e)
        {
            configSend_button.IsEnabled = false;
            List<JobUnit> jobUnitList = new List<JobUnit>();
            String errorMsg = null;
            BinaryReader reader = null;
            try
            {
                reader = new BinaryReader(File.OpenRead(sendConfigFile_textBox.Text));
                byte[] header = new byte[4];
                byte[] anzahl = new byte[1];
                reader.Read(header, 0, 4);
                reader.Read(anzahl, 0, 1);

                // The cluster count is a single byte, so a file holds at most 255 clusters. A
                // count of 0 queues no jobs but still starts communication with an empty array.
                for (int i = anzahl[0], j = 0; j < i; j++)
                {
                    byte[] cluster = new byte[1];
                    byte[] count = new byte[4];
                    reader.Read(cluster, 0, 1);
                    reader.Read(count, 0, 4);
                    UInt32 ui32count = 0;
                    // The count is little-endian because the loop starts from the last byte. For
                    // bytes 0x10 0x02 0x00 0x00 the running value goes 0, 0, 2, then 2*256+16 =
                    // 528.
                    for (int k = 3; k >= 0; k--)
                    {
                        ui32count *= 256;
                        ui32count += count[k];
                    }

                    for (UInt32 k = 0; k < ui32count; k++)
                    {
                        byte[] cl = new byte[1];
                        byte[] data = null;
                        reader.Read(cl, 0, 1);
                        // Each record's length is one byte, so a record holds 0 to 255 bytes.
                        Int32 len = cl[0];
                        data = new byte[len];
                        reader.Read(data, 0, len);
                        jobUnitList.Add(new JobUnit(EJobUnit.WriteSequenceData, data));
                    }
                }
                // The bar gets one step per NextJob event, so its maximum is the total number of
                // jobs.
                this.progressBar.Minimum = 0;
                this.progressBar.Maximum = jobUnitList.Count;
                this.progressBar.Value = 0;
                this.progressBar.Visibility = System.Windows.Visibility.Visible;
                // By this point every record has been copied into new arrays in the job list, so
                // the finally block can close the reader right after communication starts.
                this.CommunicationObject.startCommunication(jobUnitList.ToArray());
            }
            catch (ArgumentException)
            {
                // Exceptions from opening or reading the file are turned into messages by type.
                // The more specific IO exceptions come before IOException, and anything else falls
                // through to the general handler.
                errorMsg = "Nazwa pliku jest nieprawidłowa:\n" + sendConfigFile_textBox.Text;
            }
            catch (PathTooLongException)
            {
                errorMsg = "Ścieżka do pliku jest zbyt długa:\n" + sendConfigFile_textBox.Text;
            }
            catch (DirectoryNotFoundException)
            {
                errorMsg = "Nie można odnaleźć pliku\n" + sendConfigFile_textBox.Text;
            }
            catch (FileNotFoundException)
            {
                errorMsg = "Nie można odnaleźć pliku\n" + sendConfigFile_textBox.Text;
            }
            catch (UnauthorizedAccessException)
            {
                errorMsg = "Brak uprawnień do odczytu z pliku\n" + sendConfigFile_textBox.Text;
            }
            catch (ObjectDisposedException)
            {
                errorMsg = "Błąd podczas odczytu z pliku\n" + sendConfigFile_textBox.Text;
            }
            catch (IOException)
            {
                errorMsg = "Błąd podczas odczytu z pliku\n" + sendConfigFile_textBox.Text;
            }
            catch (Exception err)
            {
                errorMsg = "Nieznany błąd:\n" + err.Message;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            // After an error the message is shown and the button re-enabled here, because
            // otherwise only CommunicationFinished re-enables it.
            if (errorMsg != null)
            {
                MessageBox.Show(errorMsg, "Błąd", MessageBoxButton.OK, MessageBoxImage.Hand);
                configSend_button.IsEnabled = true;
            }
        }

        /// <summary>
        /// Picks a graphics file to send. The send button is enabled only while a path is chosen.
        /// </summary>
        private void sendGraphFile_Button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".xigf";
            openFileDialog.Filter = "Plik graficzny iHMS (.igf)|*.igf";
            Nullable<bool> result = openFileDialog.ShowDialog();

            if (result == true)
            {
                openSendGraphFile_textBox.Text = openFileDialog.FileName;
                AppendLog("Wybrano plik grafik " + openFileDialog.FileName);
                graphicSend_button.IsEnabled = true;
            }
            else
            {
                openSendGraphFile_textBox.Text = "";
                graphicSend_button.IsEnabled = false;
            }
        }

        /// <summary>
        /// Reads a graphics file: 4 id bytes and 4 version bytes, both skipped, then a one-byte
        /// screen count. The screens that follow are read by ScreenPack.readScreen, and each
        /// becomes a fixed run of jobs that ends by saving the drawn screen under its id.
        /// </summary>
        private void graphicSend_button_Click(object sender, RoutedEventArgs e)
        {
            graphicSend_button.IsEnabled = false;
            List<JobUnit> jobUnitList = new List<JobUnit>();
            String errorMsg = null;
            BinaryReader reader = null;
            try
            {
                reader = new BinaryReader(File.OpenRead(this.openSendGraphFile_textBox.Text));
                byte[] graphicFileId = new byte[4];
                byte[] version = new byte[4];
                byte[] anzahl = new byte[1];

                reader.Read(graphicFileId, 0, 4);
                reader.Read(version, 0, 4);
                reader.Read(anzahl, 0, 1);
                Int32 count = anzahl[0];

                // Before any screen is sent, the panel gets a palette of all zeros, a clear, the
                // blank screen saved as image 0 and a wait. This runs even when the file lists no
                // screens.
                jobUnitList.Add(new JobUnit(EJobUnit.SetColorPalette, new Byte[4] { 0,0,0,0 }));
                jobUnitList.Add(new JobUnit(EJobUnit.ClearScreen, null));
                jobUnitList.Add(new JobUnit(EJobUnit.SaveImage, new Byte[1] { 0 }));
                jobUnitList.Add(new JobUnit(EJobUnit.Wait, new Byte[2] { 0xe8, 0x03 }));
                // For each screen the jobs are: set the palette from the background, clear, draw
                // the data blocks, wait, save the image under the screen id, and wait again.
                for (Int32 i = 0; i < count; i++)
                {
                    // readScreen takes one screen from the same reader, so screens are read in
                    // file order. If it throws, the catch handlers report it and no jobs are sent.
                    // The palette job after it holds two zero bytes, then the background's low 16
                    // bits high byte first; for example, 0x1234 gives 0, 0, 0x12, 0x34.
                    ScreenPack screenPack = ScreenPack.readScreen(reader);
                    // Ustaw obszar zapisywany

                    jobUnitList.Add(new JobUnit(EJobUnit.SetColorPalette, new Byte[4] { 
                        0,0,
                        (byte)(screenPack.Background >> 8), 
                        (byte)screenPack.Background }));

                    jobUnitList.Add(new JobUnit(EJobUnit.ClearScreen, null));

                    // Each data block is queued twice in a row as DirectVideo jobs, so a screen
                    // with n blocks adds 2n + 5 jobs in all.
                    foreach (Byte[] data in screenPack.Data)
                    {
                        jobUnitList.Add(new JobUnit(EJobUnit.DirectVideo, data));
                        jobUnitList.Add(new JobUnit(EJobUnit.DirectVideo, data));
                    }

                    jobUnitList.Add(new JobUnit(EJobUnit.Wait, new Byte[2] { 0xC8, 0x00 }));
                    jobUnitList.Add(new JobUnit(EJobUnit.SaveImage, new Byte[1] { screenPack.ScreenId }));

                    jobUnitList.Add(new JobUnit(EJobUnit.Wait, new Byte[2] { 0xe8, 0x03 }));
                }

                // The bar maximum is the full job count: the four leading jobs plus 2n + 5 for
                // each screen of n blocks. Two screens of three blocks each give 4 + 11 + 11 = 26
                // steps.
                this.progressBar.Minimum = 0;
                this.progressBar.Maximum = jobUnitList.Count;
                this.progressBar.Value = 0;
                this.progressBar.Visibility = System.Windows.Visibility.Visible;
                this.CommunicationObject.startCommunication(jobUnitList.ToArray());
            }
            catch (ArgumentException)
            {
                errorMsg = "Nazwa pliku jest nieprawidłowa:\n" + openSendGraphFile_textBox.Text;
            }
            catch (PathTooLongException)
            {
                errorMsg = "Ścieżka do pliku jest zbyt długa:\n" + openSendGraphFile_textBox.Text;
            }
            catch (DirectoryNotFoundException)
            {
                errorMsg = "Nie można odnaleźć pliku\n" + openSendGraphFile_textBox.Text;
            }
            catch (FileNotFoundException)
            {
                errorMsg = "Nie można odnaleźć pliku\n" + openSendGraphFile_textBox.Text;
            }
            catch (UnauthorizedAccessException)
            {
                errorMsg = "Brak uprawnień do odczytu z pliku\n" + openSendGraphFile_textBox.Text;
            }
            catch (ObjectDisposedException)
            {
                errorMsg = "Błąd podczas odczytu z pliku\n" + openSendGraphFile_textBox.Text;
            }
            catch (IOException)
            {
                errorMsg = "Błąd podczas odczytu z pliku\n" + openSendGraphFile_textBox.Text;
            }
            catch (Exception err)
            {
                errorMsg = "Nieznany błąd:\n" + err.Message;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            // After an error the message is shown and the button re-enabled here, because
            // otherwise only CommunicationFinished re-enables it.
            if (errorMsg != null)
            {
                MessageBox.Show(errorMsg, "Błąd", MessageBoxButton.OK, MessageBoxImage.Hand);
                graphicSend_button.IsEnabled = true;
            }
        }

        /// <summary>
        /// Picks a font file to send. The send button is enabled only while a path is chosen.
        /// </summary>
        private void openIffFile_Button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".iff";
            openFileDialog.Filter = "Czcionki (.iff)|*.iff";
            Nullable<bool> result = openFileDialog.ShowDialog();

            if (result == true)
            {
                openIffFile_textBox.Text = openFileDialog.FileName;
                AppendLog("Wybrano plik czcionek " + openFileDialog.FileName);
                fontSend_button.IsEnabled = true;
            }
            else
            {
                openIffFile_textBox.Text = "";
                fontSend_button.IsEnabled = false;
            }
        }

        /// <summary>
        /// Reads a font file: 4 skipped header bytes and a one-byte font count. Each font is an id
        /// byte, a four-byte little-endian size and that many data bytes, and becomes a
        /// DownloadFontInit job carrying the id followed by a DownloadFontData job.
        /// </summary>
        private void fontSend_button_Click(object sender, RoutedEventArgs e)
        {
            fontSend_button.IsEnabled = false;
            String errorMsg = null;
            BinaryReader reader = null;
            try
            {
                reader = new BinaryReader(File.OpenRead(openIffFile_textBox.Text));
                byte[] header = new byte[4];
                byte[] count = new byte[1];
                byte[] id = new byte[1];
                byte[] len = new byte[4];
                byte[] data = null;

                reader.Read(header, 0, 4);
                reader.Read(count, 0, 1);
                int iCount = count[0];
                Int32 size;
                List<JobUnit> jobUnitList = new List<JobUnit>();
                Boolean eofFlag = false;

                // Any exception while reading one font ends the loop without showing a message.
                // The fonts queued before it are still sent.
                for (int i = 0; i < iCount && eofFlag == false; i++)
                {
                    try
                    {
                        reader.Read(id, 0, 1);
                        reader.Read(len, 0, 4);
                        size = 0;
                        // Same little-endian decoding as the configuration counts. For bytes 0x00
                        // 0x04 0x00 0x00 the running value goes 0, 0, 4, then 4*256+0 = 1024.
                        for (int k = 3; k >= 0; k--)
                        {
                            size *= 256;
                            size += len[k];
                        }
                        data = new byte[size];
                        reader.Read(data, 0, size);
                        // The init and data jobs stay paired in file order, two jobs per font.
                        jobUnitList.Add(new JobUnit(EJobUnit.DownloadFontInit, id));
                        jobUnitList.Add(new JobUnit(EJobUnit.DownloadFontData, data));
                    }
                    catch
                    {
                        eofFlag = true;
                    }
                }
                // One progress step per job, which is two steps per font.
                this.progressBar.Minimum = 0;
                this.progressBar.Maximum = jobUnitList.Count;
                this.progressBar.Value = 0;
                this.progressBar.Visibility = System.Windows.Visibility.Visible;
                this.CommunicationObject.startCommunication(jobUnitList.ToArray());
            }
            catch (ArgumentException)
            {
                errorMsg = "Nazwa pliku jest nieprawidłowa:\n" + openIffFile_textBox.Text;
            }
            catch (PathTooLongException)
            {
                errorMsg = "Ścieżka do pliku jest zbyt długa:\n" + openIffFile_textBox.Text;
            }
            catch (DirectoryNotFoundException)
            {
                errorMsg = "Nie można odnaleźć pliku\n" + openIffFile_textBox.Text;
            }
            catch (FileNotFoundException)
            {
                errorMsg = "Nie można odnaleźć pliku\n" + openIffFile_textBox.Text;
            }
            catch (UnauthorizedAccessException)
            {
                errorMsg = "Brak uprawnień do odczytu z pliku\n" + openIffFile_textBox.Text;
            }
            catch (ObjectDisposedException)
            {
                errorMsg = "Błąd podczas odczytu z pliku\n" + openIffFile_textBox.Text;
            }
            catch (IOException)
            {
                errorMsg = "Błąd podczas odczytu z pliku\n" + openIffFile_textBox.Text;
            }
            catch (Exception ex)
            {
                errorMsg = "Nieznany błąd:\n" + ex.Message;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            if (errorMsg != null)
            {
                MessageBox.Show(errorMsg, "Błąd", MessageBoxButton.OK, MessageBoxImage.Hand);
                fontSend_button.IsEnabled = true;
            }
        }
        #endregion
        #endregion

        #region CommunicatonWorker Event
        private void CommunicationObject_NextJob(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs the increment on the UI thread, where the progress bar must
            // be changed, and blocks the thread that raised the event until it is done.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                progressBar.Value += 1;
            }));
        }

        /// <summary>
        /// Obsługa odebrania komunikatu o zakończeniu się komunikacji
        /// </summary>
        /// <param name="sender">Obiekt zdarzenia</param>
        /// <param name="e">Parametry zdarzenia</param>
        protected void CommunicationObject_CommunicationFinished(object sender, EventArgs e)
        {
            // On finish the bar is hidden and each send button whose path box is not empty is
            // enabled again. This undoes the disabling done when a send started.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                this.progressBar.Visibility = System.Windows.Visibility.Hidden;
                if (sendConfigFile_textBox.Text.Length > 0)
                {
                    configSend_button.IsEnabled = true;
                }
                if (openSendGraphFile_textBox.Text.Length > 0)
                {
                    graphicSend_button.IsEnabled = true;
                }
                if (openIffFile_textBox.Text.Length > 0)
                {
                    fontSend_button.IsEnabled = true;
                }
                // Jobs still waiting in the queue when communication ends are reported as no
                // connection. An empty queue is logged as a completed transfer.
                if (CommunicationObject.JobQueue.Count > 0)
                {
                    MessageBox.Show("Brak połączenia!", "Błąd", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    AppendLog("Komunikacja zakończona");
                }

            }));
        }

        #endregion

        private void AppendLog(String sText)
        {
            // Can be called from any thread: the text is appended with a newline, and the view is
            // scrolled to the end on the UI thread. An empty string adds a blank line, as after
            // the compile results.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    txtLog.AppendText(sText + "\n");
                    scrollTxtLog.ScrollToEnd();
                }));
        }


    }


}
