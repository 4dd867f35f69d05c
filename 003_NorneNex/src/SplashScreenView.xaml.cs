using System.Windows;

namespace veltaVik
{
    // the splash screen shown on its own thread while the program loads
    public partial class SplashScreenView : Window
    {
        public SplashScreenView()
        {
            InitializeComponent();
            DataContext = new SplashScreenViewModel();
            Closed += (s, e) => Dispatcher.InvokeShutdown();   // ends Dispatcher.Run() of its thread in App.Main
        }
    }
}
