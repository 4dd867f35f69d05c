/*
 * Holds a device's power-on counters, on-times and temperatures, along with one
 * DevStatisticsSessionInfo for each recorded session.
 */
using System;

namespace Shared
{
    // a device's power-on statistics (times in minutes, temperatures in °C)
    public class DevStatisticsInfo
    {
        public int nPowerOn;
        public int timeTotOn;
        public int timeTotDspOn;
        public int timeCurrOn;
        public int timeCurrDspOn;
        public int timeMaxOn;
        public int timeMaxDspOn;
        public short tempCurr;
        public short tempMax;
        public int nWakeUp;
        public int nSes;
        /// <summary>
        /// session stays null until something assigns it, so code must check it before indexing.
        /// </summary>
        public DevStatisticsSessionInfo[] session;
        public byte[] solnerex_pot = new byte[9];
    }

    public class DevStatisticsSessionInfo
    {
        public int timeOn;
        public int tempMax;
        public int tempMin;
        public int powerOnTemp;
        public int powerOffTemp;
    }
}
