/*
 * Holds one network adapter's addresses, copies another adapter's values into new arrays, and
 * compares two adapters by content rather than by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace veltaVik
{
    // a network adapter of this PC: its addresses and masks, gateway, DHCP server and MAC address
    public class AdapterInfo
    {
        public string description = string.Empty;
        public byte[] macaddr = new byte[6];
        public List<byte[]> address_list = new List<byte[]>();
        public List<byte[]> submask_list = new List<byte[]>();
        public byte[] gateway;
        public byte[] dhcp;

        public void Copy(AdapterInfo src)
        {
            description = src.description;
            macaddr = (byte[])src.macaddr.Clone();
            address_list = src.address_list.Select(a => (byte[])a.Clone()).ToList();
            submask_list = src.submask_list.Select(a => (byte[])a.Clone()).ToList();
            // gateway and dhcp may be null and stay null; macaddr and both lists must be set in
            // src.
            gateway = (byte[])src.gateway?.Clone();
            dhcp = (byte[])src.dhcp?.Clone();
        }

        public bool CompareWith(AdapterInfo other)
        {
            // Null equals only null; arrays are equal when their bytes match in order.
            Func<byte[], byte[], bool> same = (a, b) => a == null ? b == null : b != null && a.SequenceEqual(b);
            // Counts are checked first because Zip stops at the shorter list: [a, b] against [a]
            // would pass the Zip alone.
            return description == other.description && same(macaddr, other.macaddr) && same(gateway, other.gateway) && same(dhcp, other.dhcp)
                && address_list.Count == other.address_list.Count && address_list.Zip(other.address_list, same).All(x => x)
                && submask_list.Count == other.submask_list.Count && submask_list.Zip(other.submask_list, same).All(x => x);
        }
    }
}
