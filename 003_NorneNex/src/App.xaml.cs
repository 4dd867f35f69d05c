/*
 * Starts the WPF application with its splash window on a second STA thread that runs its own
 * dispatcher. This lets the splash keep updating while the main thread constructs App, including
 * its core object, and loads its XAML. Main creates the event, starts the splash thread, then
 * initializes and runs App. OnStartup and OnExit start and stop the core object around the
 * application's lifetime. CloseWait asks the splash to close and blocks until the splash thread
 * signals that its dispatcher loop has ended.
 */
using System;
using System.Linq;
using System.Windows;
using System.Diagnostics;

namespace veltaVik
{
    public partial class App : Application
    {
        public static bool haveUserDismissSplashScreen = false;
        public NUCoreApp nucore { get; protected set; }
        private static System.Threading.AutoResetEvent are;

        public App()
        {
            nucore = new NUCoreApp();
        }
        /// <summary>
        /// Blocks the calling thread until the splash thread sets the event. The event is disposed
        /// afterwards, so this is meant to be called once.
        /// </summary>
        public void CloseWait()
        {
            SplashScreenHelper.Close();
            are.WaitOne();  // Checkpoint - wait for splashscreen to finish closing
            are.Dispose();
        }

        [STAThread]
        public static void Main()
        {
            bool waitForSplashScreenToDie = true;
            if (haveUserDismissSplashScreen) waitForSplashScreenToDie = true;

            // Created unsignaled before the splash thread starts. The thread sets it after
            // Dispatcher.Run returns, and CloseWait waits on it.
            are = new System.Threading.AutoResetEvent(false);


            // Stops Windows from replacing a window with a ghost copy when its thread stops
            // pumping messages for a while, as the main thread does during loading.
            DisableGhostingExtension.DisableProcessWindowsGhosting();
            // Start Splash screen on own STA thread so it can work while the App-UI-Thread "blocks" on load

            System.Threading.Thread uiThread = new System.Threading.Thread(() =>
            {
                try
                {
                    SplashScreenHelper.SplashScreen = new SplashScreenView(); SplashScreenHelper.Show();

                    System.Windows.Threading.Dispatcher.Run();  // Start the messagepump that the splashscreen will recieve command from
                    // Only reached after the splash thread's dispatcher shuts down, which is what
                    // releases CloseWait.
                    if (waitForSplashScreenToDie) are.Set();
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.StackTrace);
                    System.Diagnostics.Debugger.Break();
                    throw;
                }
            });

            // WPF windows can only be created on an STA thread.
            uiThread.SetApartmentState(System.Threading.ApartmentState.STA);
            uiThread.IsBackground = true; // This will allow the thread to die when programRoot exits
            uiThread.Start();

            // Constructed after the splash thread is started, so creating the core object in the
            // constructor happens while the splash is visible.
            App program = new App();

            program.InitializeComponent();
            if (haveUserDismissSplashScreen)
                SplashScreenHelper.ShowText("Done!");
            else SplashScreenHelper.ShowText("Now starting. Please wait...");

            program.Run();
        }

        private static class DisableGhostingExtension
        {
            [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = false)]
            public static extern void DisableProcessWindowsGhosting();
        }
       

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            if (nucore != null) nucore.Start();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (nucore != null) nucore.Stop();
            base.OnExit(e);
        }
    }

}
