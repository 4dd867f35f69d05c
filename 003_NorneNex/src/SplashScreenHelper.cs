/*
 * Static front for the single splash window created on the splash thread in App.Main. Callers on
 * other threads have their Close, Hide, ShowText and SetReady calls queued to the window's
 * dispatcher with BeginInvoke, so those calls return before the change is applied. Text and the
 * ready state are set on the SplashScreenViewModel held in the window's DataContext. Once Close
 * sets the closing flag, every later call does nothing.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace veltaVik
{
    class SplashScreenHelper
    {
        public static SplashScreenView SplashScreen { get; set; }

        /// <summary>
        /// Set by Close and never cleared, so the splash cannot be reopened or updated after
        /// closing starts.
        /// </summary>
        private static bool closing;

        /// <summary>
        /// Has no dispatcher check, so it must run on the splash window's own thread, as App.Main
        /// does.
        /// </summary>
        public static void Show()
        {
            if (closing) return;
            if (SplashScreen != null)
                SplashScreen.Show();
        }

        public static void Close()
        {
            if (SplashScreen == null)
                return;

            if (closing) return;
            // Set before the close is scheduled, so repeated Close calls do nothing.
            closing = true;

            if (!SplashScreen.Dispatcher.CheckAccess()) // Check if we are on a different thread
            {
                // A helper thread waits 2 seconds and then queues the close on the splash
                // dispatcher; the caller returns at once.
                Thread thread = new Thread(() => { Thread.Sleep(2000); SplashScreen.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() => { SplashScreen.Close(); })); });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            else
            {
                SplashScreen.Close();
            }
        }
        public static void Hide()
        {
            if (SplashScreen == null)
                return;

            if (closing) return;

            if (!SplashScreen.Dispatcher.CheckAccess()) // Check if we are on a different thread
            {
                SplashScreen.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() => { SplashScreen.Hide(); }));
            }
            else
                SplashScreen.Hide();
        }
        /// <summary>
        /// The DataContext must be a SplashScreenViewModel, or the cast throws on whichever thread
        /// applies the update.
        /// </summary>
        public static void ShowText(string text)
        {
            if (SplashScreen == null) return;
            if (closing) return;

            if (!SplashScreen.Dispatcher.CheckAccess()) // Check if we are on a different thread
                SplashScreen.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    ((SplashScreenViewModel)SplashScreen.DataContext).SplashScreenText = text;
                    return;
                }));
            else ((SplashScreenViewModel)SplashScreen.DataContext).SplashScreenText = text;
        }
        /// <summary>
        /// Marshalled the same way as ShowText, setting Ready on the view model instead of the
        /// text.
        /// </summary>
        internal static void SetReady()
        {
            if (SplashScreen == null) return;
            if (closing) return;

            if (!SplashScreen.Dispatcher.CheckAccess()) // Check if we are on a different thread
                SplashScreen.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    ((SplashScreenViewModel)SplashScreen.DataContext).Ready = true;
                }));
            else ((SplashScreenViewModel)SplashScreen.DataContext).Ready = true;
        }
    }

}
