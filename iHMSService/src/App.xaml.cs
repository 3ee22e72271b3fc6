/*
 * Catches exceptions the WPF dispatcher would leave unhandled. A PrintErrorException only shows
 * its message and the app keeps running, while any other shows its stack trace and closes the main
 * window.
 */
using System;
using System.Windows;
using iHMSService.Logic;

namespace iHMSService
{
    /// <summary>
    /// Logika interakcji dla klasy App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking it handled stops WPF's default shutdown, so the branch below decides whether
            // the app lives on.
            e.Handled = true;

            if (e.Exception is PrintErrorException)
            {
                MessageBox.Show(e.Exception.Message);
            }
            else
            {
                MessageBox.Show("W aplikacji wystąpił nieobsługiwany wyjątek:\n" + e.Exception.StackTrace);
                MainWindow.Close();
            }
        }
    }
}
