using System;

namespace CommonDefLibrary
{
    // manufacturers whose files keep an older layout (SWCompVersion.GetSWRevChange)
    public enum ManInfo
    {
        ICON_LASER = 0x7F00
    }
}
