/*
 * Hex color strings for each network device state, declared const so they can serve wherever
 * compile-time values are required.
 */
using System.Windows;

namespace Shared
{
    public class ThemeDefines
    {
        public const string NETWORK_DEVICEREAL = "#DCDCDC";// gray
        public const string NETWORK_DEVICEVIRTUAL = "#EE7730"; // orange
        public const string NETWORK_DEVICENOTSYNC = "#B4B4B4"; // silver
        public const string NETWORK_DEVICEINCONSISTENT = "#8C8C8C"; // gray
        public const string NETWORK_DEVICEADMIN = "#FF0000"; // red
    }
}
