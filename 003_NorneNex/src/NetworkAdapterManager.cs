/*
 * Keeps a snapshot of the machine's network interfaces and a selected adapter/address pair, and
 * pushes the selection to the core through SetMyIP. Each snapshot entry holds the description,
 * MAC, addresses with non-zero masks, the first IPv4 gateway and the first DHCP server. The
 * constructor restores the adapter saved in settings by its description, then its address, with
 * fallbacks when either is gone. SetNewAdapter and SetAdapterforIP change the selection later and
 * pass true as SetMyIP's last argument, while the startup path passes false. UpdateAdapterList
 * rebuilds the snapshot and reports whether it differs from the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using Shared;

namespace veltaVik
{
    public class NetworkAdapterManager
    {
        /// <summary>
        /// Entries are in the order GetAllNetworkInterfaces returns them; each entry's address_list
        /// and submask_list are index-aligned.
        /// </summary>
        private List<AdapterInfo> adapter_list;

        private NUCoreApp nucore;

        /// <summary>
        /// Index into adapter_list, paired with curridx_ip as an index into that adapter's
        /// address_list.
        /// </summary>
        private int curridx_adapter;
        private int curridx_ip;

        public NetworkAdapterManager(NUCoreApp _nucore)
        {
            adapter_list = new List<AdapterInfo>();
            curridx_adapter = 0;
            curridx_ip = 0;
            nucore = _nucore;

            // Reads nucore.swsettings, so the core's settings must already be loaded when this
            // manager is constructed.
            FindCurrentAdapter();
        }

        public int SelectedAdapterIdx { get { return curridx_adapter; } }
        public int AdapterListCount { get { return adapter_list.Count; } }
        /// <summary>
        /// Returns 0 for any out-of-range index or missing list, rather than throwing.
        /// </summary>
        public int GetIPListCount(int iAdapt)
        {
            if (adapter_list == null) return 0;
            if (iAdapt < 0) return 0;
            if (iAdapt >= adapter_list.Count) return 0;
            if (adapter_list[iAdapt].address_list == null) return 0;
            else return adapter_list[iAdapt].address_list.Count;
        }


        public int SelectedIPIdx { get { return curridx_ip; } }
        /// <summary>
        /// Returns false when there is no DHCP server or it is 0.0.0.0. Otherwise it copies
        /// ip.Length bytes of the server address into ip, so ip must be no longer than that address
        /// (4 bytes for IPv4).
        /// </summary>
        public bool AdapterHasDHCP(int idx, byte[] ip)
        {
            if (idx >= adapter_list.Count) return false;
            if (adapter_list[idx].dhcp == null) return false;
            if (adapter_list[idx].dhcp[0] == 0 && adapter_list[idx].dhcp[1] == 0 &&
                    adapter_list[idx].dhcp[2] == 0 && adapter_list[idx].dhcp[3] == 0) return false;
            if (ip != null) Array.Copy(adapter_list[idx].dhcp, ip, ip.Length);
            return true;
        }

        public string GetAdapterDescription(int idx)
        {
            if (idx >= adapter_list.Count) return string.Empty;

            return adapter_list[idx].description;
        }

        public string GetIPString(int iAdapt, int iIP)
        {
            if (iAdapt >= adapter_list.Count) return string.Empty;
            if (iIP >= adapter_list[iAdapt].address_list.Count) return string.Empty;

            return Utility.ConvertIP2String(adapter_list[iAdapt].address_list[iIP]);
        }

        public byte[] GetIP(int iAdapt, int iIP)
        {
            if (iAdapt >= adapter_list.Count) return null;
            if (iIP >= adapter_list[iAdapt].address_list.Count) return null;
            if (iIP < 0) return null;

            return adapter_list[iAdapt].address_list[iIP];
        }

        /// <summary>
        /// Out-of-range indices leave the current selection unchanged and send nothing to the core.
        /// </summary>
        public void SetNewAdapter(int iAdapt, int iIP)
        {
            if (iAdapt >= adapter_list.Count) return;
            if (iIP >= adapter_list[iAdapt].address_list.Count) return;
            if (iIP < 0) return;

            curridx_adapter = iAdapt;
            curridx_ip = iIP;

            // The mask is taken at the same index as the address, relying on the two lists being
            // aligned.
            nucore.SetMyIP(adapter_list[curridx_adapter].address_list[curridx_ip],
                    adapter_list[curridx_adapter].submask_list[curridx_ip],
                    adapter_list[curridx_adapter].gateway,
                    adapter_list[curridx_adapter].macaddr, true);
        }

        /// <summary>
        /// Runs at construction: refreshes the list, then picks the adapter whose description
        /// equals the saved one, taking the first match if several share it.
        /// </summary>
        private void FindCurrentAdapter()
        {
            string old_adapter = nucore.swsettings.NetAdapter;
            byte[] old_ip = nucore.swsettings.IPAdapter;

            // The saved address must have at least 4 bytes. Both sides are converted the same way,
            // so comparing the uints is the same as comparing the four bytes, and 0 means 0.0.0.0.
            uint old_net = BitConverter.ToUInt32(old_ip,0);

            bool found = false;
            curridx_adapter = 0;
            UpdateAdapterList();

            int listsize = adapter_list.Count;
            for (int idx = 0; idx < listsize; idx++)
            {
                if (old_adapter == adapter_list[idx].description)
                {
                    found = true;
                    curridx_adapter = idx;
                    break;
                }
            }

            if (found)
            {
                curridx_ip = 0;
                // If the saved adapter has no addresses, curridx_ip stays 0 and SetMyIP is not
                // called.
                if (adapter_list[curridx_adapter].address_list != null &&
                adapter_list[curridx_adapter].address_list.Count > 0)
                {
                    bool found_ip = false;
                    if (old_net != 0)
                    {
                        int ip_id = 0;
                        foreach (byte[] ip_src in adapter_list[curridx_adapter].address_list)
                        {
                            if (ip_src != null && ip_src.Length >= 4)
                            {
                                uint netip = BitConverter.ToUInt32(ip_src, 0);

                                if (netip == old_net)
                                {
                                    found_ip = true;
                                    curridx_ip = ip_id;

                                    nucore.SetMyIP(ip_src,
                                        adapter_list[curridx_adapter].submask_list == null ? null : adapter_list[curridx_adapter].submask_list[curridx_ip],
                                        adapter_list[curridx_adapter].gateway,
                                        adapter_list[curridx_adapter].macaddr,
                                        false);

                                    break;
                                }
                                ip_id++;
                            }
                        }
                    }
                    if (found_ip == false)
                    {
                        byte[] ip_src = adapter_list[curridx_adapter].address_list[0];

                        curridx_ip = 0;

                        nucore.swsettings.IPAdapter = ip_src;

                        nucore.SetMyIP(ip_src, adapter_list[curridx_adapter].submask_list == null ? null : adapter_list[curridx_adapter].submask_list[curridx_ip],
                                adapter_list[curridx_adapter].gateway, adapter_list[curridx_adapter].macaddr, false);
                    }
                }
            }
            else
            {
                // The saved adapter is not present. Adapters are scanned in list order for the
                // first non-zero address that Utility.isValidIP accepts. Settings are not updated
                // on this path, and if nothing qualifies, no SetMyIP call is made.
                bool first_found = false;

                for (int ad_idx = 0; ad_idx < listsize; ad_idx++)
                {
                    if (adapter_list[ad_idx].address_list != null &&
                                            adapter_list[ad_idx].address_list.Count > 0)
                    {
                        int rip_id = 0;
                        foreach (byte[] ip_src in adapter_list[ad_idx].address_list)
                        {
                            if (ip_src != null && ip_src.Length >= 4)
                            {
                                ulong netip = 0;
                                netip = (ulong)BitConverter.ToUInt32(ip_src, 0);
                                if (netip != 0 && Utility.isValidIP(ip_src))   // an address the discovery takes (not 127.0.0.1)
                                {
                                    first_found = true;
                                    curridx_ip = rip_id;
                                    curridx_adapter = ad_idx;

                                    nucore.SetMyIP(ip_src,
                                        adapter_list[curridx_adapter].submask_list == null ? null : adapter_list[curridx_adapter].submask_list[curridx_ip],
                                        adapter_list[curridx_adapter].gateway,
                                        adapter_list[curridx_adapter].macaddr,
                                        false);

                                    break;
                                }
                                rip_id++;
                            }
                        }
                    }
                    // The inner break only leaves the address loop, so this one stops the adapter
                    // scan.
                    if (first_found) break;
                }
            }
        }
        /// <summary>
        /// Each old entry is copied into a new AdapterInfo before the list is cleared, keeping the
        /// previous snapshot for the comparison at the end.
        /// </summary>
        public bool UpdateAdapterList()
        {
            List<AdapterInfo> old_adapt_list = new List<AdapterInfo>();
            foreach (AdapterInfo hold in adapter_list)
            {
                AdapterInfo info = new AdapterInfo();
                info.Copy(hold);
                old_adapt_list.Add(info);
            }

            adapter_list.Clear();
            foreach (NetworkInterface netif in NetworkInterface.GetAllNetworkInterfaces())
            {
                AdapterInfo info = new AdapterInfo();
                info.description = netif.Description;

                // Cleared first so a shorter physical address leaves trailing zeros; longer ones
                // are cut to macaddr's length. An interface with no physical address gives an
                // all-zero MAC.
                System.Array.Clear(info.macaddr, 0, info.macaddr.Length);
                byte[] phy = netif.GetPhysicalAddress().GetAddressBytes();
                int l = Math.Min(phy.Length, info.macaddr.Length);
                if (l > 0) Array.Copy(phy, info.macaddr, l);

                IPInterfaceProperties ip = netif.GetIPProperties();
                foreach (UnicastIPAddressInformation addressInfo in ip.UnicastAddresses)
                {
                    byte[] submask = addressInfo.IPv4Mask.GetAddressBytes();
                    byte[] address = addressInfo.Address.GetAddressBytes();
                    // Only addresses with a non-zero mask are kept. Address and mask are added
                    // together, which is what keeps the two lists index-aligned.
                    if ((submask[0] == 0 && submask[1] == 0 && submask[2] == 0 && submask[3] == 0) == false)
                    {
                        info.address_list.Add(address);
                        info.submask_list.Add(submask);
                    }
                }

                // Takes only the first IPv4 gateway; without one, gateway keeps the AdapterInfo
                // default.
                foreach (GatewayIPAddressInformation gw in ip.GatewayAddresses)
                {
                    if (gw.Address.AddressFamily != AddressFamily.InterNetwork) continue;
                    byte[] gateway = gw.Address.GetAddressBytes();
                    info.gateway = gateway;
                    break;
                }

                // Only the first DHCP server is recorded.
                if (ip.DhcpServerAddresses.Count > 0)
                {
                    byte[] dserver = ip.DhcpServerAddresses[0].GetAddressBytes();
                    info.dhcp = dserver;
                }

                adapter_list.Add(info);
            }

            bool changed = false;
            // A change is a different count or any position where CompareWith fails, so the same
            // adapters in a new order also count as changed.
            if (adapter_list.Count != old_adapt_list.Count)
            {
                changed = true;
            }
            else
            {
                int loopnum = adapter_list.Count;
                for (int idx = 0; idx < loopnum; idx++)
                {
                    if (adapter_list[idx].CompareWith(old_adapt_list[idx]) == false)
                    {
                        changed = true;
                        break;
                    }
                }
            }
            return changed;
        }
        public bool SetAdapterforIP(byte[] IP)
        {
            int ad_id = 0;
            foreach (AdapterInfo adapter in adapter_list)
            {
                int ip_id = 0;
                foreach (byte[] ip in adapter.address_list)
                {
                    byte[] a = new byte[4];
                    a[0] = (byte)((IP[0] & adapter.submask_list[ip_id][0]));
                    a[1] = (byte)((IP[1] & adapter.submask_list[ip_id][1]));
                    a[2] = (byte)((IP[2] & adapter.submask_list[ip_id][2]));
                    a[3] = (byte)((IP[3] & adapter.submask_list[ip_id][3]));

                    byte[] b = new byte[4];
                    b[0] = (byte)((ip[0] & adapter.submask_list[ip_id][0]));
                    b[1] = (byte)((ip[1] & adapter.submask_list[ip_id][1]));
                    b[2] = (byte)((ip[2] & adapter.submask_list[ip_id][2]));
                    b[3] = (byte)((ip[3] & adapter.submask_list[ip_id][3]));

                    if (a[0] == b[0] && a[1] == b[1] && a[2] == b[2] && a[3] == b[3])
                    {
                        // Goes through SetNewAdapter, so the core is updated with true as the last
                        // argument.
                        SetNewAdapter(ad_id, ip_id);
                        return true;
                    }
                    ip_id++;
                }
                ad_id++;
            }

            return false;
        }
    }
}
