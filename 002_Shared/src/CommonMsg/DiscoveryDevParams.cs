/*
 * The constructor sets only mode, bFromUI and current_count; SN starts at 0, both IP bounds are
 * zeroed four-byte arrays and discoveredSN is an empty list, so results can be appended without
 * checks.
 */
using System;
using System.Collections.Generic;
using CommonDefLibrary;

namespace CommonMsg
{
    // the discovery in progress: how it looks for devices and what it found
    public class DiscoveryDevParams
    {
        public DiscoveryMode mode;
        public bool bFromUI;
        public ulong SN;
        public byte[] start_IP = new byte[4];
        public byte[] stop_IP = new byte[4];
        public bool bSingleIP;
        public int current_count;
        public List<ulong> discoveredSN = new List<ulong>();

        public DiscoveryDevParams(DiscoveryMode _mode, bool _bFromUI, int count)
        {
            mode = _mode;
            bFromUI = _bFromUI;
            current_count = count;
        }
    }
}
