/*
 * A port selector overlay that blocks its caller. Show disables the parent, lists the ports, and
 * pumps the dispatcher in a loop until OK or Cancel hides it, then returns the chosen name or
 * null. Each selection change renames the communication's port at once, so Cancel restores the
 * name that was selected when Show began. Test sends a Handshake job and shows an orange circle;
 * the DeviceFound and NoCommunication handlers switch it to green or red through the dispatcher.
 */
using iHMSService.Logic;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace iHMSService.View
{
    public partial class PortSelectWindow : UserControl
    {
        /// <summary>
        /// Set by hideWindow to end the wait loop in Show.
        /// </summary>
        private bool _hideRequest;
        /// <summary>
        /// Disabled while the selector is up; SetParent must be called before Show, because Show
        /// uses this field directly.
        /// </summary>
        private UIElement _parent;
        private string _result;
        /// <summary>
        /// Serves as the combo box's data context, and refreshPorts refills it in place.
        /// </summary>
        public ObservableCollection<string> AvailablePorts { get; private set; }
        private DefaultCommunication _communication;
        /// <summary>
        /// The selection at the start of Show, restored on Cancel; null when no ports were listed.
        /// </summary>
        private string _previousPortName;

        public PortSelectWindow()
        {
            AvailablePorts = new ObservableCollection<string>();
            InitializeComponent();

            Visibility = System.Windows.Visibility.Hidden;
        }

        public void SetParent(UIElement parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Must run on the UI thread; it returns only after hideWindow runs or the dispatcher
        /// begins shutting down.
        /// </summary>
        public string Show(DefaultCommunication communication)
        {
            Visibility = System.Windows.Visibility.Visible;
            
            _communication = communication;
            _result = null;

            // Handlers from an earlier call are removed first, so the same communication object
            // keeps one subscription however often the selector is shown.
            _communication.DeviceFound -= new EventHandler<DeviceFoundEventArgs>(_communication_DeviceFound);
            _communication.NoCommunication -= new EventHandler(_communication_NoCommunication);
            _communication.DeviceFound += new EventHandler<DeviceFoundEventArgs>(_communication_DeviceFound);
            _communication.NoCommunication += new EventHandler(_communication_NoCommunication);
            
            _parent.IsEnabled = false;
            _hideRequest = false;

            // refreshPorts sets the selection, and through SelectionChanged that also renames the
            // port. The name kept for Cancel is therefore the current port when it is listed, and
            // otherwise the first port.
            refreshPorts();

            if(portsComboBox.Items.Count > 0)
            {
                _previousPortName = (string)portsComboBox.SelectedItem;
            }
            else
            {
                _previousPortName = null;
            }

            portsComboBox.Focus();
            
            // Each pass runs queued dispatcher work so clicks and events are handled, then sleeps
            // 20 ms. On dispatcher shutdown the loop stops, and Show returns null unless OK was
            // pressed.
            while (!_hideRequest)
            {
                if (Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished)
                    break;
                        
                // Invoking an empty delegate at Background priority makes the dispatcher first
                // process all work of higher priority, including input.
                Dispatcher.Invoke(DispatcherPriority.Background, new System.Threading.ThreadStart(delegate { }));
                System.Threading.Thread.Sleep(20);
            }

            return _result;
        }

        protected void _communication_DeviceFound(object sender, DeviceFoundEventArgs e)
        {
            // Invoke blocks the raising thread until the UI thread has updated the indicator;
            // during Show, that happens on the next pump of the loop.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    // Re-enables the list that TestButton_Click disabled for the test.
                    portsComboBox.IsEnabled = true;

                    greenCircleImage.Visibility = System.Windows.Visibility.Visible;
                    orangeCircleImage.Visibility = System.Windows.Visibility.Hidden;
                    redCircleImage.Visibility = System.Windows.Visibility.Hidden;
                    grayCircleImage.Visibility = System.Windows.Visibility.Hidden;
                }));
        }

        protected void _communication_NoCommunication(object sender, EventArgs e)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    portsComboBox.IsEnabled = true;

                    greenCircleImage.Visibility = System.Windows.Visibility.Hidden;
                    orangeCircleImage.Visibility = System.Windows.Visibility.Hidden;
                    redCircleImage.Visibility = System.Windows.Visibility.Visible;
                    grayCircleImage.Visibility = System.Windows.Visibility.Hidden;
                }));
        }

        /// <summary>
        /// Only ends the loop; Show returns the result on its next pass.
        /// </summary>
        private void hideWindow()
        {
            _hideRequest = true;
            Visibility = System.Windows.Visibility.Hidden;
            _parent.IsEnabled = true;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItem is null when no ports are listed, so OK then returns null, just as
            // Cancel does.
            _result = (string)portsComboBox.SelectedItem;
            hideWindow();
        }

        private void TestButton_Click(object sender, RoutedEventArgs e)
        {
            // The list stays disabled until one of the two communication handlers responds.
            portsComboBox.IsEnabled = false;

            greenCircleImage.Visibility = System.Windows.Visibility.Hidden;
            redCircleImage.Visibility = System.Windows.Visibility.Hidden;
            grayCircleImage.Visibility = System.Windows.Visibility.Hidden;
            orangeCircleImage.Visibility = System.Windows.Visibility.Visible;

            // The outcome is shown only through the DeviceFound and NoCommunication handlers.
            _communication.startCommunication(new JobUnit[] { new JobUnit(EJobUnit.Handshake) });
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting PortName also saves it to settings, so Cancel undoes both the rename and the
            // stored choice made by selecting.
            if (_previousPortName != null)
            {
                _communication.Port.PortName = _previousPortName;
            }
            _result = null;
            hideWindow();
        }

        private void refreshButton_Click(object sender, RoutedEventArgs e)
        {
            // A 600 ms full turn of the refresh icon; the port list itself is refreshed right
            // away.
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = 0;
            animation.To = 360;
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(600));

            RotateTransform rotate = new RotateTransform();
            refreshButtonImage.RenderTransform = rotate;
            rotate.BeginAnimation(RotateTransform.AngleProperty, animation);

            refreshPorts();
        }

        private void refreshPorts()
        {
            AvailablePorts.Clear();

            foreach (string key in _communication.Port.getAvailablePorts())
            {
                AvailablePorts.Add(key);
            }
            
            portsComboBox.DataContext = AvailablePorts;

            // Keeps the current port selected when it is still listed, and otherwise falls back to
            // the first entry. Example: current COM4 with COM1 and COM3 listed selects COM1, which
            // the selection handler then applies to the port.
            int idx = AvailablePorts.IndexOf(_communication.Port.PortName);
            if (idx < 0) idx = 0;

            portsComboBox.SelectedIndex = idx; 
        }

        /// <summary>
        /// Every non-null selection renames the port at once. That closes and reopens the port if
        /// it is open, and saves the name to settings.
        /// </summary>
        private void portsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((string)portsComboBox.SelectedItem != null)
            {
                _communication.Port.PortName = (string)portsComboBox.SelectedItem;
            }
        }
    }
}
