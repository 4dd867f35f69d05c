using System;

namespace Shared
{
    // a device's Bluetooth: on, visible, and its pin code
    public class BluetoothInfo
    {
        public bool bEnable;
        public bool bAutoVisible;
        public int pincode;

        public void Copy(BluetoothInfo src)
        {
            bEnable = src.bEnable;
            bAutoVisible = src.bAutoVisible;
            pincode = src.pincode;
        }
    }
}
