// Stand-in for the devices on the network: each device of devices.xml (beside this assembly) answers the
// program's messages the way a DSP processor would, from what it was sent and what it holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using CommonDefLibrary;
using CommonMsg;
using Shared;

namespace NUCoreCommunication
{
    public class StandInDevice
    {
        public ulong SN;
        public byte[] IP, Mask, Gateway, MAC;
        public bool DHCP;
        public int ManID, ID;
        public byte FWType, HWIn, HWOut, InMod, OutMod, Presets, MCU, Interfaces;
        public ushort Major, Minor, Build, Revision;
        public string Name;
        public string FactoryName;
        public int FactoryID;

        public bool connected;
        public int href;
        public Timer keepalive;
        public bool paused;
        public bool streaming = true;       // the audio runs until the program stops it
        public bool bootloader;             // it runs its bootloader (firmware type 0), not its firmware
        public DateTime standby_until;      // in standby until then (the auto power-on test)
        public readonly DateTime started = DateTime.Now;
        // what the setters stored, by message family (the opcode name without SET/GET/ACK), latest last
        public readonly Dictionary<string, List<byte[]>> memory = new Dictionary<string, List<byte[]>>();
        // the device's log: one 16-byte entry (id, time stamp, first bytes of the message) for each message it executed
        public readonly List<byte[]> log = new List<byte[]>();

        public static List<StandInDevice> Load(string path)
        {
            List<StandInDevice> list = new List<StandInDevice>();
            if (!File.Exists(path)) return list;
            foreach (XElement x in XDocument.Load(path).Root.Elements("Device"))
            {
                Version v = Version.Parse((string)x.Attribute("FWVersion"));
                list.Add(new StandInDevice
                {
                    SN = Convert.ToUInt64((string)x.Attribute("SN"), 16),
                    IP = IPAddress.Parse((string)x.Attribute("IP")).GetAddressBytes(),
                    Mask = IPAddress.Parse((string)x.Attribute("Mask")).GetAddressBytes(),
                    Gateway = IPAddress.Parse((string)x.Attribute("Gateway")).GetAddressBytes(),
                    MAC = ((string)x.Attribute("MAC")).Split('-').Select(s => Convert.ToByte(s, 16)).ToArray(),
                    DHCP = (bool)x.Attribute("DHCP"),
                    ManID = Convert.ToInt32((string)x.Attribute("ManID"), 16),
                    FWType = (byte)(int)x.Attribute("FWType"),
                    Major = (ushort)v.Major, Minor = (ushort)v.Minor, Build = (ushort)v.Build, Revision = (ushort)v.Revision,
                    Name = (string)x.Attribute("Name"),
                    ID = (int)x.Attribute("ID"),
                    HWIn = (byte)(int)x.Attribute("HWIn"), HWOut = (byte)(int)x.Attribute("HWOut"),
                    InMod = (byte)(int)x.Attribute("InMod"), OutMod = (byte)(int)x.Attribute("OutMod"),
                    Presets = (byte)(int)x.Attribute("Presets"),
                    MCU = (byte)(int)x.Attribute("MCU"), Interfaces = Convert.ToByte((string)x.Attribute("Interfaces"), 16)
                });
                list[list.Count - 1].FactoryName = list[list.Count - 1].Name;
                list[list.Count - 1].FactoryID = list[list.Count - 1].ID;
            }
            return list;
        }

        // the latest request a setter of this family stored at the address 'at' matches (null: none)
        public byte[] Stored(string family, Func<byte[], bool> at)
        {
            List<byte[]> mem;
            return memory.TryGetValue(family, out mem) ? mem.LastOrDefault(at) : null;
        }

        // the latest setter of this family stored for the channel at [7] (high-level layout), of at least 'length' bytes
        public byte[] StoredAt(string family, int ch, int length)
        {
            return Stored(family, m => m.Length >= length && BitConverter.ToInt16(m, 7) == ch);
        }

        // channel ch is in a mask of channels (a bit each, 8 a byte)
        private static bool InMask(byte mask, int ch)
        {
            return (mask >> ch % 8 & 1) == 1;
        }

        // the device's state for a getter of this family, laid out as the MsgParser method of its ACK reads it (from index 1)
        public bool Describe(string family, byte[] req, byte[] reply)
        {
            if ((family.EndsWith("_DATA") || family == "IOMOD_EQ") && req.Length > 9)        // a channel's address: channel, level, bank
                Array.Copy(req, 7, reply, 7, Math.Min(4, req.Length - 7));
            switch (family)
            {
                case "DEVINFO_FWINFO":
                    BitConverter.GetBytes(Revision).CopyTo(reply, 1);
                    BitConverter.GetBytes(Build).CopyTo(reply, 3);
                    BitConverter.GetBytes(Minor).CopyTo(reply, 5);
                    BitConverter.GetBytes(Major).CopyTo(reply, 7);
                    reply[9] = (byte)(bootloader ? 0 : FWType & 0x3F);
                    BitConverter.GetBytes(Revision).CopyTo(reply, 24);      // the image it runs: revision and type
                    reply[26] = (byte)(FWType & 0x3F);
                    reply[13] = OutMod;
                    reply[14] = InMod;
                    reply[15] = OutMod;
                    reply[16] = Presets;
                    return true;
                case "DEVINFO_BOARDINFO":
                    reply[3] = HWIn;
                    reply[4] = HWOut;
                    reply[6] = MCU;
                    reply[9] = Interfaces;                      // bit 0 RS232, 1 RS485, 2 ethernet, 3 USB, 4 bluetooth
                    BitConverter.GetBytes(SN).CopyTo(reply, 11);
                    BitConverter.GetBytes((ushort)ManID).CopyTo(reply, 19);
                    Encoding.ASCII.GetBytes(Name.Length > 20 ? Name.Substring(0, 20) : Name).CopyTo(reply, 21);
                    return true;
                case "DEVINFO_IDNAME":
                    reply[9] = (byte)ID;
                    byte[] name = Encoding.ASCII.GetBytes(Name);
                    Array.Copy(name, 0, reply, 10, Math.Min(name.Length, Math.Min(CommonDef.DSPNAME_MAXLEN, reply.Length - 10)));
                    return true;
                case "GROUP_DEVLIST":
                    {
                        // the groups of the channel asked for (SET: channel at [1], IDs at [2], labels at [10]); none: 0xFF
                        byte[] set = Stored(family, m => (m[1] & 15) == (req[1] & 15));
                        for (int i = 0; i < CommonDef.NUMDEVGROUP_MAX; i++) reply[1 + i] = 0xFF;
                        if (set != null) Array.Copy(set, 2, reply, 1, Math.Min(set.Length - 2, reply.Length - 1));
                        return true;
                    }
                case "PININ_DATA":
                    {
                        // an input pin (channel at [7]): enabled unless set otherwise, unity gains; its flags and source as the
                        // pin's setter wrote them (enable, mute, solo at bits 4-6 of [13]; [15-17]), its label as its label setter did
                        int ch = BitConverter.ToInt16(req, 7);
                        byte[] set = StoredAt(family, ch, 18);
                        byte[] label = Stored("PININ_LABEL", m => m[1] == (ch & 15));
                        reply[13] = (byte)(set == null ? 1 : (set[13] >> 4) & 7);
                        if (label != null) Array.Copy(label, 2, reply, 15, Math.Min(12, label.Length - 2));
                        BitConverter.GetBytes(1f).CopyTo(reply, 27);
                        BitConverter.GetBytes(1f).CopyTo(reply, 31);
                        reply[36] = set == null ? (byte)0 : set[15];                       // its source: side, index (none: 0xFFFF)
                        reply[37] = set == null ? (byte)0xFF : set[16];
                        reply[38] = set == null ? (byte)0xFF : set[17];
                        return true;
                    }
                case "PINOUT_DATA":
                    {
                        // an output pin (channel at [7]) as its data setter (flags at [13]: mute 7, limiter 5, enable 4, solo 0;
                        // its module at [14]), label setter and HW limiter setter (floats from [13]) wrote it; unity codec gain
                        int ch = BitConverter.ToInt16(req, 7);
                        byte[] set = StoredAt(family, ch, 16);
                        byte[] label = Stored("PINOUT_LABEL", m => m[1] == (ch & 15));
                        byte[] lim = StoredAt("PINOUT_LIMITERHW", ch, 33);
                        reply[13] = (byte)(set == null ? 16 : (set[13] & 32) << 1 | set[13] & 16 | (set[13] >> 7) << 1 | (set[13] & 1) << 2);
                        if (label != null) Array.Copy(label, 2, reply, 15, Math.Min(12, label.Length - 2));
                        if (lim != null) Array.Copy(lim, 13, reply, 27, 12);                    // peak, release, look-ahead
                        if (lim != null) Array.Copy(lim, 25, reply, 43, 4);                     // attack
                        BitConverter.GetBytes(1f).CopyTo(reply, 39);
                        BitConverter.GetBytes((short)(set == null ? ch : BitConverter.ToInt16(set, 14))).CopyTo(reply, 47);
                        if (lim != null) Array.Copy(lim, 29, reply, 51, 4);                     // RMS threshold
                        return true;
                    }
                case "INMOD_DATA":
                case "OUTMOD_DATA":
                    {
                        // a module (channel at [7]): its gain (linear, below 0: phase inverted) and delay as the gain/delay setter
                        // wrote them for its channel ([1] channel mask, [2] 1: gain, [3] value), unity and none when unset; its
                        // enables, zone (none: -1) and links as its enable setter wrote them; an output's limiter as its setter did
                        bool output = family == "OUTMOD_DATA";
                        int ch = BitConverter.ToInt16(req, 7), at = output ? 71 : 14;
                        string prefix = output ? "OUTMOD_" : "INMOD_";
                        byte[] gain = Stored(prefix + "GAINDELAY", m => m[2] == 1 && InMask(m[1], ch));
                        byte[] delay = Stored(prefix + "GAINDELAY", m => m[2] == 0 && InMask(m[1], ch));
                        byte[] en = StoredAt(prefix + (output ? "ENABLE" : "ENABLEANDCONFIG"), ch, 30);
                        BitConverter.GetBytes(gain == null ? 1f : BitConverter.ToSingle(gain, 3)).CopyTo(reply, at);
                        if (delay != null) Array.Copy(delay, 3, reply, at + 4, 4);
                        for (int i = 0; i < 4; i++) reply[(output ? 318 : 22) + i] = 0xFF;
                        if (!output)
                        {
                            // enable setter: gain at bit 7 and delay at bit 6 of [13], zone from [15], links from [20]
                            reply[13] = (byte)(en == null ? 0x18 : (en[13] >> 7 & 1) << 3 | (en[13] >> 6 & 1) << 4);
                            if (en != null) Array.Copy(en, 15, reply, 22, 15);
                            return true;
                        }
                        // enable setter: the same bits at [14] (crossover 0, gain 2, delay 3, limiter 4, compressor 5), the
                        // multiband limiter at bit 6 of [13], zone from [17], links from [23]
                        reply[13] = (byte)(en == null ? 0x0C : en[14]);
                        if (en != null)
                        {
                            reply[16] = (byte)((en[13] >> 6 & 1) << 7);
                            Array.Copy(en, 17, reply, 318, 16);
                        }
                        byte[] lim = Stored("OUTMOD_LIMITER", m => m.Length > 21 && (m[1] & 15) == ch % 8);
                        BitConverter.GetBytes(1f).CopyTo(reply, 59);
                        BitConverter.GetBytes(1f).CopyTo(reply, 165);
                        if (lim != null)
                        {
                            Array.Copy(lim, 2, reply, 59, 12);         // peak threshold, release, look-ahead
                            Array.Copy(lim, 14, reply, 165, 8);        // RMS threshold, attack
                        }
                        return true;
                    }
                case "IOMOD_EQ":
                    {
                        // an EQ bank (channel at [7]; [10]: bit 7 input, bit 3 second bank) as the multi-band setter wrote it
                        // ([1] channel mask, [2-5] bands, [5] bit 7 second bank, [6] bit 7 input and type, 13 bytes a band from
                        // [31]: type and enable, gain, Q, frequency); its type PEQ10 (4) or PEQ (0); on unless its enable says off
                        int ch = BitConverter.ToInt16(req, 7);
                        bool input = (req[10] & 128) != 0, second = (req[10] & 8) != 0;
                        byte[] set = Stored("IOMOD_EQMULTI", m => m.Length > 30 && InMask(m[1], ch) && (m[6] & 128) == (req[10] & 128) && (m[5] >> 7 == 1) == second);
                        byte[] en = StoredAt(input ? "INMOD_ENABLEANDCONFIG" : "OUTMOD_ENABLE", ch, 30);
                        bool on = en == null || (input ? (second ? en[14] >> 5 : en[13] >> 5) : (second ? en[14] >> 6 : en[14] >> 1)) % 2 == 1;
                        reply[13] = (byte)((set == null || (set[6] & 7) == 4 ? 2 : 1) | (on ? 8 : 0));
                        for (int b = 0; b < CommonDef.NUMBAND_EQDSP; b++) BitConverter.GetBytes(1f).CopyTo(reply, 48 + 4 * b);  // flat
                        for (int b = 0, k = 0; set != null && b < CommonDef.NUMBAND_EQDSP; b++)
                        {
                            if ((set[2 + b / 8] >> b % 8 & 1) == 0) continue;
                            int tap = LenSend.IOMOD_SET_EQMULTI_HEADER + LenSend.IOMOD_SET_EQMULTI_TAPS * k++;
                            if (tap + 13 > set.Length) break;
                            reply[14 + b / 8] |= (byte)((set[tap] >> 6 & 1) << b % 8);
                            reply[18 + b] = (byte)(set[tap] & 63);
                            Array.Copy(set, tap + 1, reply, 48 + 4 * b, 4);
                            Array.Copy(set, tap + 5, reply, 168 + 4 * b, 4);
                            Array.Copy(set, tap + 9, reply, 288 + 4 * b, 4);
                        }
                        return true;
                    }
                case "IOMOD_FIRFILTER":
                    {
                        // a FIR filter (channel at [1], [2] bit 7: input) as its setter wrote it ([1] channel mask, [4] bit 7:
                        // input); its settings one byte further on, on once written
                        byte[] set = Stored(family, m => m.Length > 4 && InMask(m[1], req[1]) && (m[4] & 128) == (req[2] & 128));
                        reply[1] = req[1];
                        reply[2] = (byte)(req[2] & 128 | (set == null ? 0 : 1));
                        if (set != null) Array.Copy(set, 2, reply, 3, Math.Min(set.Length - 2, reply.Length - 3));
                        return true;
                    }
                case "IOMOD_FIRCUSTOM":
                    {
                        // a packet of custom FIR taps (page at [6], channel at [7], packet and path at [11], perceptual block at
                        // bit 7 of [12]) as its setter wrote it for a mask of channels at [7]: flags, length and taps from [13]
                        byte[] set = Stored(family, m => m.Length > 16 && m[6] == req[6] && InMask(m[7], req[7]) && m[11] == req[11] && (m[12] & 128) == (req[12] & 128));
                        Array.Copy(req, 6, reply, 6, 7);
                        if (set != null) Array.Copy(set, 13, reply, 13, Math.Min(set.Length, reply.Length) - 13);
                        return true;
                    }
                case "PINOUT_AMPLICONFIG":
                    {
                        // an output pin's amplifier (channel at [7]) as its setter wrote it: gain, maximum voltage, mode and
                        // resistance one byte earlier, then its impedance, then its flags (power mute, enable, power down)
                        int ch = BitConverter.ToInt16(req, 7);
                        byte[] set = StoredAt(family, ch, 27);
                        BitConverter.GetBytes(1f).CopyTo(reply, 13);
                        if (set == null) return true;
                        Array.Copy(set, 14, reply, 13, 10);
                        Array.Copy(set, 25, reply, 23, 2);
                        reply[25] = (byte)(set[24] & 7);
                        return true;
                    }
                case "INMOD_CONF":
                case "OUTMOD_CONF":
                    {
                        // the modules' configuration (mutes, mixer inputs; an output's crossover band, 0xFF: none) as its setter
                        // wrote it, the same layout
                        byte[] set = Stored(family, m => true);
                        for (int i = 3; family == "OUTMOD_CONF" && i < 19; i++) reply[i] = 0xFF;
                        if (set != null) Array.Copy(set, 1, reply, 1, Math.Min(set.Length, reply.Length) - 1);
                        return true;
                    }
                case "INMOD_MIXERXOMAP":
                    {
                        // the mixer (or crossover) lines of a module (channel at [7]) from the line at [10] ([12]: crossover), as
                        // the setter wrote them for that module and line: values from [13], inputs from [45], subtractions from [49]
                        byte[] set = Stored(family, m => m.Length > 52 && BitConverter.ToInt16(m, 7) == BitConverter.ToInt16(req, 7)
                            && BitConverter.ToInt16(m, 10) == BitConverter.ToInt16(req, 10) && m[12] == req[12]);
                        Array.Copy(req, 10, reply, 10, 3);
                        if (set != null) Array.Copy(set, 13, reply, 13, Math.Min(set.Length, reply.Length) - 13);
                        return true;
                    }
                case "DEVICE_BOARDGAIN":
                    {
                        byte[] set = Stored(family, m => m.Length > 2);
                        reply[2] = set == null ? (byte)192 : set[2];        // gain * 2 + 192: 0 dB unless set
                        return true;
                    }
                case "DEVICE_DSPREADY":
                    reply[2] = 1;                               // DSP ready (the device is up once it answers)
                    return true;
                case "DEVICE_STATISTICS":
                    {
                        int on = (int)(DateTime.Now - started).TotalSeconds;     // one power-on, one session: since it started
                        BitConverter.GetBytes(1).CopyTo(reply, 2);
                        for (int i = 6; i <= 26; i += 4) BitConverter.GetBytes(on).CopyTo(reply, i);
                        BitConverter.GetBytes((short)1).CopyTo(reply, 36);
                        BitConverter.GetBytes((short)Math.Min(on / 60, short.MaxValue)).CopyTo(reply, 40);
                        return true;
                    }
                case "MISC_ETHINFO":
                    IP.CopyTo(reply, 1);
                    Mask.CopyTo(reply, 5);
                    Gateway.CopyTo(reply, 9);
                    MAC.CopyTo(reply, 13);
                    BitConverter.GetBytes((ushort)CommonDef.DEFAULT_DEVPORT_COMM).CopyTo(reply, 19);
                    reply[21] = (byte)(DHCP ? 1 : 0);
                    return true;
            }
            return false;
        }

        // page 'page' of the log: 12 entries of 16 bytes, their valid bits at [193], the page id of each at [197 + 3 * j]
        public void LogPage(int page, byte[] reply)
        {
            for (int j = 0; j < 12 && page * 12 + j < log.Count; j++)
            {
                Array.Copy(log[page * 12 + j], 0, reply, 1 + j * CommonDef.DEVLOG_VECTDATALEN, CommonDef.DEVLOG_VECTDATALEN);
                reply[193 + j / 8] |= (byte)(1 << (j % 8));
                reply[197 + 3 * j] = (byte)page;
                reply[198 + 3 * j] = (byte)(page >> 8);
                reply[199 + 3 * j] = (byte)(page >> 16);
            }
        }

        public void AddLogEntry(int id, byte[] payload, int start)
        {
            byte[] e = new byte[CommonDef.DEVLOG_VECTDATALEN];
            BitConverter.GetBytes((ushort)id).CopyTo(e, 0);
            ulong ntp = NativeUtility.GetNTPTimeStamp_Wrapper();     // seconds since 1900 . fraction of a second
            BitConverter.GetBytes((uint)(ntp >> 32)).CopyTo(e, 2);
            BitConverter.GetBytes((ushort)(((ntp & 0xFFFFFFFF) * 1000) >> 32)).CopyTo(e, 6);
            Array.Copy(payload, start, e, 8, Math.Max(0, Math.Min(8, payload.Length - start)));
            log.Add(e);
        }
    }

    public partial class NUCoreCommClass
    {
        private readonly List<StandInDevice> devices = StandInDevice.Load(Path.Combine(AppContext.BaseDirectory, "devices.xml"));

        // the opcode names of DevOpcode, by their byte
        private static readonly ILookup<byte, string> opcodes = typeof(DevOpcode).GetProperties(BindingFlags.Public | BindingFlags.Static)
            .Where(p => p.PropertyType == typeof(byte)).ToLookup(p => (byte)p.GetValue(null), p => p.Name);

        private static int Len(Type t, string name)
        {
            PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
            return p == null ? -1 : (int)p.GetValue(null);
        }

        // the acknowledgment of a getter or setter: its name with ACK
        private static string Ack(string name)
        {
            return name.Replace("_GET_", "_ACK_").Replace("_SET_", "_ACK_");
        }

        private static byte? Opcode(string name)
        {
            PropertyInfo p = typeof(DevOpcode).GetProperty(name, BindingFlags.Public | BindingFlags.Static);
            return p == null ? (byte?)null : (byte)p.GetValue(null);
        }

        private static string Family(string name)
        {
            return name.Replace("_SET_", "_").Replace("_SEND_", "_").Replace("_GET_", "_").Replace("_ACK_", "_").Replace("_CONFIG", "_CONF");
        }

        // the devices connected to the program under this href
        private IEnumerable<StandInDevice> Connected(int href)
        {
            return devices.Where(x => x.connected && x.href == href);
        }

        private static uint IPValue(byte[] ip)
        {
            return (uint)(ip[0] << 24 | ip[1] << 16 | ip[2] << 8 | ip[3]);
        }

        private void Handle(GUIMessage msg, bool cancelled)
        {
            switch (msg.type)
            {
                case GUIEventTypeEnum.Request_StartDiscovery:
                    {
                        DiscoveryMessage d = (DiscoveryMessage)msg;
                        DiscoveredIPMessage r = new DiscoveredIPMessage();
                        ulong sn = d.SN != null && d.SN.Length >= 8 ? BitConverter.ToUInt64(d.SN, 0) : 0;
                        if (!cancelled)     // the devices of the manufacturer asked for (its high byte) answer
                            foreach (StandInDevice dev in devices.Where(x => (sn == 0 || x.SN == sn) && (x.ManID & 0xFF00) == (d.manID & 0xFF00)))
                                r.list.Add(new DiscoverdDeviceInfoMsgMan
                                {
                                    address = (byte[])dev.IP.Clone(), port = CommonDef.DEFAULT_DEVPORT_COMM, SN = dev.SN,
                                    bBusy = dev.connected, bBusy_byMe = dev.connected, bDHCP = dev.DHCP, fw_rev = dev.Revision,
                                    fw_type = Utility.GetFirmwareType((byte)(dev.FWType & 0x3F)), man_id = dev.ManID, name = dev.Name, mac = (byte[])dev.MAC.Clone()
                                });
                        Raise(r);
                        break;
                    }
                case GUIEventTypeEnum.EV_PING_IPS_START:
                    {
                        PingIPsMessage p = (PingIPsMessage)msg;
                        uint start = IPValue(p.start_IP), stop = IPValue(p.stop_IP);
                        foreach (StandInDevice dev in devices.Where(x => IPValue(x.IP) >= start && IPValue(x.IP) <= stop).OrderBy(x => IPValue(x.IP)))
                        {
                            if (cancelled) break;
                            PingIPsMessage n = new PingIPsMessage(GUIEventTypeEnum.EV_PING_IPS_NOTIFY);
                            n.curr_IP = (byte[])dev.IP.Clone();
                            n.waitbarval = 100.0 * (IPValue(dev.IP) - start + 1) / (stop - start + 1.0);
                            Raise(n);
                        }
                        PingIPsMessage end = new PingIPsMessage(GUIEventTypeEnum.EV_PING_IPS_NOTIFY);
                        end.waitbarval = 100.0;
                        Raise(end);
                        break;
                    }
                case GUIEventTypeEnum.EV_BOARD_DEVICE_CONNECT:
                    {
                        ConnectionInfoMessage c = (ConnectionInfoMessage)msg;
                        StandInDevice dev = cancelled ? null : devices.Find(x => x.IP.SequenceEqual(c.dstIP) && (c.SN == 0 || c.SN == x.SN));
                        ConnectionInfoMessage r = new ConnectionInfoMessage(GUIEventTypeEnum.EV_BOARD_DEVICE_CONNECT_RETURN, c.href);
                        r.dstIP = c.dstIP; r.port = c.port; r.isNew = c.isNew; r.sm_opcode = c.sm_opcode; r.SN = c.SN;
                        r.err = (int)ErrorLog.NOT_CONNECTED;
                        if (dev != null)
                        {
                            dev.connected = true;
                            dev.href = c.href;
                            r.SN = dev.SN;
                            r.err = (int)ErrorLog.NoError;
                            r.handle_ret = new UIntPtr((uint)devices.IndexOf(dev) + 1);
                        }
                        Raise(r);
                        break;
                    }
                case GUIEventTypeEnum.Request_RestartTCP:
                    {
                        DeviceCommandMessage c = (DeviceCommandMessage)msg;
                        StandInDevice dev = devices.Find(x => x.href == c.href);    // the connection of href opened again
                        if (dev != null) dev.connected = true;
                        ConnectionInfoMessage r = new ConnectionInfoMessage(GUIEventTypeEnum.EV_BOARD_DEVICE_CONNECT_RETURN, c.href);
                        r.sm_opcode = (uint)c.value;        // the machine the request names
                        r.err = dev == null ? (int)ErrorLog.NOT_CONNECTED : (int)ErrorLog.NoError;
                        if (dev != null) { r.SN = dev.SN; r.dstIP = (byte[])dev.IP.Clone(); r.port = CommonDef.DEFAULT_DEVPORT_COMM; r.handle_ret = new UIntPtr((uint)devices.IndexOf(dev) + 1); }
                        Raise(r);
                        break;
                    }
                case GUIEventTypeEnum.Request_SendMsg:
                case GUIEventTypeEnum.Request_SendMulticastBlockingMsg:
                    try { HandleBlocking((BlockingMessage)msg); }
                    catch (Exception)       // a request the device cannot read is refused; the core goes on
                    {
                        BlockingMessage bm = (BlockingMessage)msg;
                        RcvdMsg rcv = bm.rcvmsg ?? new RcvdMsg();
                        rcv.err = (int)ErrorLog.ERROR_INVALID_OPCODE;
                        rcv.msg.data = new byte[] { DevOpcode.MISC_RCVD_ACKERR };
                        rcv.msg.len = 1;
                        Raise(new BlockingMessage(GUIEventTypeEnum.EV_BM_OPCODE_INVALID, bm.sndmsg, rcv));
                    }
                    break;
                case GUIEventTypeEnum.KeepAlive_SetParams:
                    {
                        DeviceCommandMessage c = (DeviceCommandMessage)msg;
                        StandInDevice dev = Connected(c.href).FirstOrDefault();
                        if (dev == null) break;
                        dev.keepalive?.Dispose();
                        dev.keepalive = c.value > 0 ? new Timer(_ => Post(new DeviceCommandMessage(GUIEventTypeEnum.EV_KEEPALIVE, c.href, 0)), null, c.value, c.value) : null;
                        break;
                    }
                case GUIEventTypeEnum.EV_KEEPALIVE:
                    {
                        StandInDevice dev = Connected(((DeviceCommandMessage)msg).href).FirstOrDefault();
                        if (dev == null || dev.paused) break;
                        RealTimeInfoMessage r = new RealTimeInfoMessage();
                        r.info.hRef = dev.href;
                        r.info.bStreaming = dev.streaming;
                        r.info.bStandBy = DateTime.Now < dev.standby_until;
                        Raise(r);
                        break;
                    }
                case GUIEventTypeEnum.KeepAlive_Pause:
                case GUIEventTypeEnum.KeepAlive_Resume:
                    foreach (StandInDevice dev in Connected(((DeviceCommandMessage)msg).href))
                        dev.paused = msg.type == GUIEventTypeEnum.KeepAlive_Pause;
                    break;
                case GUIEventTypeEnum.Request_DisconnectDevice:
                    foreach (StandInDevice dev in Connected(((DeviceCommandMessage)msg).href))
                    {
                        dev.connected = false;
                        dev.keepalive?.Dispose();
                        dev.keepalive = null;
                    }
                    break;
                case GUIEventTypeEnum.Request_UpdateFW:
                    {
                        UpdateFWRecordsMessage u = (UpdateFWRecordsMessage)msg;
                        StandInDevice dev = Connected(u.href).FirstOrDefault();
                        UpdateFWParamsMessage r = new UpdateFWParamsMessage { handle = u.href, statemachineref = u.statemachineref, err = (int)ErrorLog.NoError };
                        byte[] version = null;
                        if (dev == null) r.err = (int)ErrorLog.NOT_CONNECTED;
                        for (int i = 0; dev != null && i < u.records.Count; i++)
                        {
                            FWRecordMan rec = u.records[i];
                            int sum = rec.len + (rec.address >> 8) + (rec.address & 0xFF) + rec.type + rec.checksum;
                            for (int k = 0; k < rec.len; k++) sum += rec.data[k];
                            if ((sum & 0xFF) != 0)       // a record's bytes and its checksum add up to 0
                            {
                                r.err = (int)ErrorLog.ChecksumFailed;
                                break;
                            }
                            if (rec.type == 0 && rec.address == FW_VERSION_ADDRESS && rec.len >= 8)
                                version = rec.data;
                            Raise(new ProcEventMessage { href = u.href, value = 100.0 * (i + 1) / u.records.Count });
                        }
                        if (r.err == (int)ErrorLog.NoError && version != null)
                        {
                            dev.Major = BitConverter.ToUInt16(version, 0); dev.Minor = BitConverter.ToUInt16(version, 2);
                            dev.Build = BitConverter.ToUInt16(version, 4); dev.Revision = BitConverter.ToUInt16(version, 6);
                        }
                        Raise(r);
                        break;
                    }
            }
        }

        // the auto power-on test's standby: over before the program connects again (5 s after its request)
        private const int STANDBY_TEST_SECONDS = 2;

        // a firmware image states its version in a data record at this address (major, minor, build, revision)
        private const ushort FW_VERSION_ADDRESS = 0xFFF8;

        // a request that MsgFactory built: a setter is stored and acknowledged, a getter answered from the device's state
        private void HandleBlocking(BlockingMessage bm)
        {
            SendMsg snd = bm.sndmsg;
            RcvdMsg rcv = bm.rcvmsg ?? new RcvdMsg();
            byte[] req = snd.msg.data ?? new byte[0];
            int len = Math.Min(snd.msg.len, req.Length);
            StandInDevice dev;
            if (bm.type == GUIEventTypeEnum.Request_SendMulticastBlockingMsg)
                dev = len >= 9 ? devices.Find(x => x.SN == BitConverter.ToUInt64(req, 1)) : null;
            else
                dev = Connected(snd.href).FirstOrDefault();
            GUIEventTypeEnum type = GUIEventTypeEnum.EV_BM_OPCODE_REPLY_RETURN;
            rcv.protocol_type = ProtocolTypeMan.IN_DSP;
            if (dev == null || len == 0)
            {
                rcv.err = (int)ErrorLog.DeviceTimeout;
                rcv.msg.data = new byte[0];
                rcv.msg.len = 0;
                Raise(new BlockingMessage(type, snd, rcv));
                return;
            }
            bool sec = req[0] == DevOpcode.SECONDARY_MSG_SET && len > 1;
            int o = sec ? 1 : 0;
            bool hasID = snd.payload_ver == PayloadVerMan.PAYLOAD_VER_1 && len >= 6;
            bool ackOnly = snd.len_rcvd <= LenRcvd.MISC_SEND_ACKOK || snd.len_rcvd == LenRcvd.MISC_SEND_ACKOK_HL;

            // the opcode's name: the candidate whose lengths fit the request best (a setter whose own acknowledgment is the
            // length asked for, as a getter would be)
            string name = opcodes[req[o]].Where(n => !n.Contains("_ACK") && !n.StartsWith("SECONDARY_MSG"))
                .OrderByDescending(n => (n.Contains("_GET_") != ackOnly ? 2 : 0) + (Len(typeof(LenSend), n) == len ? 1 : 0)
                    + (Len(typeof(LenRcvd), Ack(n)) == snd.len_rcvd ? (n.Contains("_GET_") ? 1 : 2) : 0)).FirstOrDefault();
            byte[] reply = null;
            if (name == null) { }
            else if (name == "BROADCAST_SET_ETHINFO")
            {
                dev.connected = dev.IP.SequenceEqual(req.Skip(9).Take(4));   // a new address drops the connection
                Array.Copy(req, 9, dev.IP, 0, 4);
                Array.Copy(req, 13, dev.Mask, 0, 4);
                Array.Copy(req, 17, dev.Gateway, 0, 4);
                dev.DHCP = (req[21] & 1) == 1;
                reply = new byte[Math.Max(snd.len_rcvd, 22)];
                Array.Copy(req, reply, Math.Min(len, 22));
                reply[0] = DevOpcode.BROADCAST_ACK_ETHINFO;
            }
            else if (!name.Contains("_GET_"))
            {
                string family = name == "MISC_SET_BOARDID" ? "DEVINFO_IDNAME" : Family(name);
                if (family == "DEVINFO_IDNAME")
                {
                    dev.ID = req[9];
                    dev.Name = Encoding.ASCII.GetString(req, 10, Math.Min(CommonDef.DSPNAME_MAXLEN, len - 10)).TrimEnd('\0');
                }
                // a getter of the family asks with its first bytes (its length, or its high-level request's): they are the address of what is stored
                string getter = opcodes.SelectMany(g => g).FirstOrDefault(n => n.Contains("_GET_") && Family(n) == family);
                int addr = getter == null ? len : Math.Max(Math.Max(Len(typeof(LenSend), getter), Len(typeof(LenSend), getter + "_HL")), o + 1);
                byte[] stored = req.Take(len).ToArray();
                if (!dev.memory.ContainsKey(family)) dev.memory[family] = new List<byte[]>();
                dev.memory[family].RemoveAll(m => SameAddress(m, stored, o, addr, hasID));
                dev.memory[family].Add(stored);
                dev.AddLogEntry((sec ? 0x100 : 0) | req[o], req, o + 1);
                if (name == "MISC_SEND_STOPSTREAMING" || name == "MISC_SEND_STARTSTREAMING")
                    dev.streaming = name == "MISC_SEND_STARTSTREAMING";
                if (name == "MISC_SET_FWMODE" && (req[1] & 7) != 0)     // 1 recovery (its bootloader), 2 its firmware
                    dev.bootloader = (req[1] & 7) == 1;
                if (name == "MISC_SEND_CLEARPRESETS" && sec)      // its memories' data back to the factory's (it keeps its name)
                    dev.memory.Clear();
                if (name == "DEVICE_SET_AUTOPOWERONTEST" && (req[o + 1] & 1) == 1)   // the test: standby, then on again by itself
                    dev.standby_until = DateTime.Now.AddSeconds(STANDBY_TEST_SECONDS);
                if (name == "MISC_SEND_FACTORYRESET")      // back to what it held when it left the factory
                {
                    dev.memory.Clear();
                    dev.Name = dev.FactoryName;
                    dev.ID = dev.FactoryID;
                }
                if (snd.len_rcvd == LenRcvd.MISC_SEND_ACKOK_HL)
                {
                    reply = new byte[LenRcvd.MISC_SEND_ACKOK_HL];
                    if (hasID) Array.Copy(req, 2, reply, 2, 4);
                    reply[7] = req[0];
                    reply[8] = sec ? req[1] : (byte)0;
                    rcv.protocol_type = ProtocolTypeMan.PROTOCOL_TYPE_HL;
                }
                else if (snd.len_rcvd > LenRcvd.MISC_SEND_ACKOK && Len(typeof(LenRcvd), Ack(name)) == snd.len_rcvd)
                {
                    byte own = Opcode(Ack(name)).Value;     // its own acknowledgment
                    reply = new byte[snd.len_rcvd];
                    reply[0] = sec ? DevOpcode.SECONDARY_MSG_ACK : own;
                    if (sec) reply[1] = own;
                }
                else
                    reply = new byte[] { DevOpcode.MISC_RCVD_ACKOK };
            }
            else
            {
                byte? ack = Opcode(Ack(name));
                if (ack != null)
                {
                    string family = Family(name);
                    reply = new byte[Math.Max(snd.len_rcvd, hasID ? 6 : o + 2)];
                    if (family == "DEVICE_LOGENTRY")
                        dev.LogPage(req[1] | req[2] << 8 | req[3] << 16, reply);
                    else if (!dev.Describe(family, req, reply))
                    {
                        // what a setter stored at the address asked for; else the address with nothing set (zeros)
                        byte[] src = dev.Stored(family, m => SameAddress(m, req, o, len, hasID));
                        src = src ?? req.Take(len).ToArray();
                        Array.Copy(src, o + 1, reply, o + 1, Math.Min(src.Length, reply.Length) - o - 1);
                    }
                    reply[0] = sec ? DevOpcode.SECONDARY_MSG_ACK : ack.Value;
                    if (sec) reply[1] = ack.Value;
                    if (hasID) Array.Copy(req, 2, reply, 2, 4);
                }
            }
            if (reply == null)
            {
                type = GUIEventTypeEnum.EV_BM_OPCODE_INVALID;
                rcv.err = (int)ErrorLog.ERROR_INVALID_OPCODE;
                reply = new byte[] { DevOpcode.MISC_RCVD_ACKERR };
            }
            rcv.msg.data = reply;
            rcv.msg.len = reply.Length;
            Raise(new BlockingMessage(type, snd, rcv));
        }

        // the bytes after the opcode up to addr are equal (the message id of a payload that carries one is not part of it)
        private static bool SameAddress(byte[] a, byte[] b, int o, int addr, bool hasID)
        {
            for (int i = o + 1; i < addr; i++)
            {
                if (hasID && i >= 2 && i < 6) continue;
                if (i >= a.Length || i >= b.Length || a[i] != b[i]) return false;
            }
            return true;
        }
    }
}
