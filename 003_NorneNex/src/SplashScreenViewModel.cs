using System.ComponentModel;

namespace veltaVik
{
    // what the splash screen shows: a line of text and whether the program is ready
    public class SplashScreenViewModel : INotifyPropertyChanged
    {
        private string text = "Loading...";
        private bool ready;

        public event PropertyChangedEventHandler PropertyChanged;

        public string SplashScreenText
        {
            get { return text; }
            set { text = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SplashScreenText))); }
        }

        public bool Ready
        {
            get { return ready; }
            set { ready = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Ready))); }
        }
    }
}
