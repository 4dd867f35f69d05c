using System;
using System.ComponentModel;

namespace veltaVik
{
    // the members of DeviceParams that its other slices use and none declares
    public partial class DeviceParams
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
    }
}
