/*
 * Keeps the configuration for a fixed bank of 32 GPIO pins and for external hardware control, each
 * class offering copying and binary save and load. GPIOManager owns the pins and forwards Copy,
 * DataCompare, SaveInFile and LoadFromFile to each pin in index order, so the pin records follow
 * one another in the stream. Loaders take a revision number. Older layouts have no length prefixes
 * and exactly 32 entries; newer ones are length-prefixed, and stored entries beyond an array's
 * size are skipped. ExternalHWControl owns a UsedExtHWControl, writes it after its two position
 * arrays, and recomputes its IsValid flag after each load.
 */
using System;
using System.IO;

using static Shared.LogManager;
using CommonDefLibrary;

namespace Shared
{
    public class GPIOManager
    {
        /// <summary>
        /// Always 32 entries, all created in the constructor; every loop in this class assumes that
        /// count.
        /// </summary>
        public PinGPIOInfo[] pin;
        /// <summary>
        /// Sized 256 here and 128 for outputs. DataCompare checks both arrays, but Copy, SaveInFile
        /// and LoadFromFile leave them alone.
        /// </summary>
        public bool[] in_type_available;
        public bool[] out_type_available;

        /// <summary>
        /// nch sets the length of every pin's ch_list. Loading an older stream writes 32 channel
        /// flags, so with nch below 32 that load throws.
        /// </summary>
        public GPIOManager(int nch)
        {
            this.in_type_available = new bool[256];
            this.out_type_available = new bool[128];
            this.pin = new PinGPIOInfo[32];
            for (int i = 0; i < 32; i++)
            {
                this.pin[i] = new PinGPIOInfo(nch);
            }
        }

        /// <summary>
        /// Sets only each pin's native_type, and init_type needs at least 32 entries. The loaders
        /// and Copy never overwrite native_type, so TypeItem routes by whatever value this method
        /// last set.
        /// </summary>
        public void InitType(GPIOType[] init_type)
        {
            for (int i = 0; i < 32; i++)
            {
                this.pin[i].native_type = init_type[i];
            }
        }

        /// <summary>
        /// Stops at the first difference. The availability arrays are walked over this object's
        /// lengths, so src's arrays must be at least as long. Each pin comparison appends its own
        /// prefix even when it matches, so errstr gathers one prefix for every pin checked before
        /// the failing one.
        /// </summary>
        public bool DataCompare(GPIOManager src, ref string errstr)
        {
            errstr += "GPIOManager - ";
            for (int i = 0; i < this.in_type_available.Length; i++)
            {
                if (this.in_type_available[i] != src.in_type_available[i])
                {
                    errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.in_type_available);
                    return false;
                }
            }
            for (int i = 0; i < this.out_type_available.Length; i++)
            {
                if (this.out_type_available[i] != src.out_type_available[i])
                {
                    errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.out_type_available);
                    return false;
                }
            }

            for (int i = 0; i < 32; i++)
            {
                if (!this.pin[i].DataCompare(src.pin[i], ref errstr))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the 32 pin records back to back; LoadFromFile reads them in the same index order.
        /// </summary>
        public void SaveInFile(BinaryWriter bw)
        {
            for (int i = 0; i < 32; i++)
            {
                this.pin[i].SaveInFile(bw);
            }
        }

        public void LoadFromFile(BinaryReader br, int rev)
        {
            for (int i = 0; i < 32; i++)
            {
                this.pin[i].LoadFromFile(br, rev);
            }
        }

        /// <summary>
        /// Copies pin settings only; native_type and the availability arrays in this object stay
        /// unchanged.
        /// </summary>
        public void Copy(GPIOManager src)
        {
            for (int i = 0; i < 32; i++)
            {
                this.pin[i].Copy(src.pin[i]);
            }
        }
    }

    #region --- PinGPIOInfo ---
    /// <summary>
    /// native_type is fixed by InitType, gpio_type holds the direction chosen for a GPIO pin, and
    /// in_type and out_type hold the function for each direction. TypeItem picks between the last
    /// two.
    /// </summary>
    public class PinGPIOInfo
    {
        public GPIOType native_type;
        public GPIOType gpio_type;
        public GPInType in_type;
        public GPOutType out_type;
        public bool bLow;
        public bool bRuleOR;
        /// <summary>
        /// One flag per channel, sized by the constructor argument and never resized.
        /// </summary>
        public bool[] ch_list;

        /// <summary>
        /// Reset allocates this as 4 bytes. Byte 0 holds the encoded gain read and written by
        /// ParseWithGainParams and FactoryWithGainParams.
        /// </summary>
        public byte[] vect_params;

        public PinGPIOInfo(int nch)
        {
            // Set here rather than in Reset, so a later Reset keeps the value InitType assigned.
            this.native_type = GPIOType.None;
            this.ch_list = new bool[nch];
            this.Reset();
        }

        /// <summary>
        /// Turns the pin into an output with no function, clears every channel flag, and replaces
        /// vect_params with a new zeroed 4-byte array.
        /// </summary>
        public void Reset()
        {
            this.in_type = GPInType.None;
            this.out_type = GPOutType.None;
            this.gpio_type = GPIOType.GPO;
            this.bLow = false;
            this.bRuleOR = false;
            this.vect_params = new byte[4];
            Array.Clear(this.ch_list, 0, this.ch_list.Length);
        }

        /// <summary>
        /// vect_params is copied over this object's length of 4, so src must hold at least that
        /// many bytes. Only the shorter channel count is copied: with 16 source channels and 32
        /// target channels, flags 16 to 31 keep their old values.
        /// </summary>
        public void Copy(PinGPIOInfo src)
        {
            this.gpio_type = src.gpio_type;
            this.in_type = src.in_type;
            this.out_type = src.out_type;
            this.bLow = src.bLow;
            this.bRuleOR = src.bRuleOR;

            Array.Copy(src.vect_params, this.vect_params, this.vect_params.Length);

            int nch = Math.Min(src.ch_list.Length, this.ch_list.Length);
            Array.Copy(src.ch_list, this.ch_list, nch);
        }

        /// <summary>
        /// Ignores native_type. The loops run over this object's array lengths, so src must have at
        /// least as many channels and parameter bytes, or the indexer throws.
        /// </summary>
        public bool DataCompare(PinGPIOInfo src, ref string errstr)
        {
            errstr += "PinGPIOInfo - ";
            if (this.gpio_type != src.gpio_type)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.gpio_type);
                return false;
            }
            if (this.in_type != src.in_type)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.in_type);
                return false;
            }
            if (this.out_type != src.out_type)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.out_type);
                return false;
            }
            if (this.bLow != src.bLow)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.bLow);
                return false;
            }
            if (this.bRuleOR != src.bRuleOR)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.bRuleOR);
                return false;
            }
            for (int i = 0; i < this.vect_params.Length; i++)
            {
                if (this.vect_params[i] != src.vect_params[i])
                {
                    errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.vect_params);
                    return false;
                }
            }
            for (int i = 0; i < this.ch_list.Length; i++)
            {
                if (this.ch_list[i] != src.ch_list[i])
                {
                    errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.ch_list);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Decodes byte 0 as tenths with an offset of 128. For example, byte 148 gives 148 - 128 =
        /// 20, which becomes 2.0. The full byte range maps to -12.8 through 12.7, and the result is
        /// returned through the ref parameter.
        /// </summary>
        public void ParseWithGainParams(ref double gain)
        {
            int igain;

            igain = (int)vect_params[0];
            igain -= 128;
            gain = ((double)igain / 10.0);
        }

        /// <summary>
        /// Reverses ParseWithGainParams: 2.0 gives (2.0 + 12.8) * 10 = 148. The int cast truncates
        /// rather than rounds. Gains outside -12.8 to 12.7 give values outside 0..255, which do not
        /// fit in the byte.
        /// </summary>
        public void FactoryWithGainParams(double gain)
        {
            int igain;

            igain = (int)((gain + 12.8) * 10.0);
            vect_params[0] = (byte)igain;
        }

        /// <summary>
        /// Always writes the newest layout: four enum values as 4-byte ints, two 1-byte bools, then
        /// vect_params and ch_list, each preceded by an int32 length. With 32 channels a pin takes
        /// 16 + 2 + 4 + 4 + 4 + 32 = 62 bytes.
        /// </summary>
        public void SaveInFile(BinaryWriter bw)
        {
            bw.Write((int)this.native_type);
            bw.Write((int)this.gpio_type);
            bw.Write((int)this.in_type);
            bw.Write((int)this.out_type);
            bw.Write(this.bLow);
            bw.Write(this.bRuleOR);
            bw.Write(this.vect_params.Length);
            for (int i = 0; i < this.vect_params.Length; i++)
            {
                bw.Write(this.vect_params[i]);
            }
            bw.Write(this.ch_list.Length);
            for (int i = 0; i < this.ch_list.Length; i++)
            {
                bw.Write(this.ch_list[i]);
            }
        }

        public void LoadFromFile(BinaryReader br, int rev)
        {
            // Reads native_type and discards it, so the value set by InitType survives a load.
            br.ReadInt32();
            this.gpio_type = (GPIOType)br.ReadInt32();
            this.in_type = (GPInType)br.ReadInt32();
            this.out_type = (GPOutType)br.ReadInt32();
            this.bLow = br.ReadBoolean();
            this.bRuleOR = br.ReadBoolean();

            int length;
            int nread;
            // Older streams hold a single int32 in this slot; it is skipped, and vect_params keeps
            // its current bytes.
            if (rev < RevChange.GPIO_PARAMS)
            {
                br.ReadInt32();
            }
            else
            {
                // Reads up to the array's size and skips any extra stored bytes, so the stream
                // stays aligned for the fields that follow. A stored length of 6 fills 4 bytes and
                // skips 2. A shorter stored length leaves the trailing bytes unchanged.
                length = br.ReadInt32();
                nread = Math.Min(length, this.vect_params.Length);
                for (int i = 0; i < nread; i++)
                {
                    this.vect_params[i] = br.ReadByte();
                }
                for (int i = nread; i < length; i++)
                {
                    br.ReadByte();
                }
            }
            // Older streams hold exactly 32 channel flags with no length prefix, so ch_list must
            // have at least 32 entries here.
            if (rev < RevChange.NUMCHSW_MAX_OPT)
            {
                for (int i = 0; i < 32; i++)
                {
                    this.ch_list[i] = br.ReadBoolean();
                }
            }
            else
            {
                length = br.ReadInt32();
                nread = Math.Min(length, this.ch_list.Length);
                for (int i = 0; i < nread; i++)
                {
                    this.ch_list[i] = br.ReadBoolean();
                }
                for (int i = nread; i < length; i++)
                {
                    br.ReadBoolean();
                }
            }
        }

        /// <summary>
        /// Exposes one integer for whichever function field applies. A GPI pin uses in_type and a
        /// GPO pin uses out_type. A GPIO pin follows gpio_type: out_type when it is GPO, in_type
        /// otherwise. When native_type is None, the getter returns 0 and the setter changes
        /// nothing.
        /// </summary>
        public int TypeItem
        {
            get
            {
                int item = 0;
                if (this.native_type == GPIOType.GPI)
                {
                    item = (int)this.in_type;
                }
                else if (this.native_type == GPIOType.GPO)
                {
                    item = (int)this.out_type;
                }
                else if (this.native_type == GPIOType.GPIO)
                {
                    if (this.gpio_type == GPIOType.GPO)
                    {
                        item = (int)this.out_type;
                    }
                    else
                    {
                        item = (int)this.in_type;
                    }
                }
                return item;
            }

            set
            {
                if (this.native_type == GPIOType.GPI)
                {
                    this.in_type = (GPInType)value;
                }
                else if (this.native_type == GPIOType.GPO)
                {
                    this.out_type = (GPOutType)value;
                }
                else if (this.native_type == GPIOType.GPIO)
                {
                    if (this.gpio_type == GPIOType.GPO)
                    {
                        this.out_type = (GPOutType)value;
                    }
                    else
                    {
                        this.in_type = (GPInType)value;
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Six per-channel byte arrays. firin, eqin and gainin are sized by in_mod; eqout1, delayout
    /// and xover are sized by out_mod.
    /// </summary>
    public class UsedExtHWControl
    {
        public byte[] firin;
        public byte[] eqin;
        public byte[] eqout1;
        public byte[] delayout;
        public byte[] gainin;
        public byte[] xover;

        public UsedExtHWControl(int in_mod, int out_mod)
        {
            this.firin = new byte[in_mod];
            this.eqin = new byte[in_mod];
            this.eqout1 = new byte[out_mod];
            this.delayout = new byte[out_mod];
            this.gainin = new byte[in_mod];
            this.xover = new byte[out_mod];
        }

        /// <summary>
        /// Copies the shorter length of each pair, so objects of different sizes can be copied.
        /// Entries beyond the source length keep their old values.
        /// </summary>
        public void Copy(UsedExtHWControl src)
        {
            int nch;

            nch = Math.Min(src.firin.Length, this.firin.Length);
            Array.Copy(src.firin, this.firin, nch);
            nch = Math.Min(src.eqin.Length, this.eqin.Length);
            Array.Copy(src.eqin, this.eqin, nch);
            nch = Math.Min(src.eqout1.Length, this.eqout1.Length);
            Array.Copy(src.eqout1, this.eqout1, nch);
            nch = Math.Min(src.delayout.Length, this.delayout.Length);
            Array.Copy(src.delayout, this.delayout, nch);
            nch = Math.Min(src.gainin.Length, this.gainin.Length);
            Array.Copy(src.gainin, this.gainin, nch);
            nch = Math.Min(src.xover.Length, this.xover.Length);
            Array.Copy(src.xover, this.xover, nch);
        }

        /// <summary>
        /// Writes each array as an int32 length followed by its bytes, in the fixed order that the
        /// newer branch of LoadFromFile expects.
        /// </summary>
        public void SaveInFile(BinaryWriter bw)
        {
            bw.Write(this.firin.Length);
            for (int i = 0; i < this.firin.Length; i++)
            {
                bw.Write(this.firin[i]);
            }

            bw.Write(this.eqin.Length);
            for (int i = 0; i < this.eqin.Length; i++)
            {
                bw.Write(this.eqin[i]);
            }

            bw.Write(this.eqout1.Length);
            for (int i = 0; i < this.eqout1.Length; i++)
            {
                bw.Write(this.eqout1[i]);
            }

            bw.Write(this.delayout.Length);
            for (int i = 0; i < this.delayout.Length; i++)
            {
                bw.Write(this.delayout[i]);
            }

            bw.Write(this.gainin.Length);
            for (int i = 0; i < this.gainin.Length; i++)
            {
                bw.Write(this.gainin[i]);
            }

            bw.Write(this.xover.Length);
            for (int i = 0; i < this.xover.Length; i++)
            {
                bw.Write(this.xover[i]);
            }
        }

        public void LoadFromFile(BinaryReader br, int rev)
        {
            int length;
            int nread;
            // Older streams store 32 bytes per array without lengths, so every array needs at
            // least 32 entries. gainin and xover are present only from their own revisions on;
            // when absent, those arrays keep their current values.
            if (rev < RevChange.NUMCHSW_MAX_OPT)
            {
                for (int i = 0; i < 32; i++)
                {
                    this.firin[i] = br.ReadByte();
                }
                for (int i = 0; i < 32; i++)
                {
                    this.eqin[i] = br.ReadByte();
                }
                for (int i = 0; i < 32; i++)
                {
                    this.eqout1[i] = br.ReadByte();
                }
                for (int i = 0; i < 32; i++)
                {
                    this.delayout[i] = br.ReadByte();
                }
                if (rev >= RevChange.GAININ_HWPRESET)
                {
                    for (int i = 0; i < 32; i++)
                    {
                        this.gainin[i] = br.ReadByte();
                    }
                }
                if (rev >= RevChange.XOVER_HWPRESET)
                {
                    for (int i = 0; i < 32; i++)
                    {
                        this.xover[i] = br.ReadByte();
                    }
                }

            }
            else
            {
                // Uses the same length-prefixed scheme as the pin loader: read what fits, then
                // skip the rest so the next array starts at the right offset.
                length = br.ReadInt32();
                nread = Math.Min(length, this.firin.Length);
                for (int i = 0; i < nread; i++)
                {
                    this.firin[i] = br.ReadByte();
                }
                for (int i = nread; i < length; i++)
                {
                    br.ReadByte();
                }

                length = br.ReadInt32();
                nread = Math.Min(length, this.eqin.Length);
                for (int i = 0; i < nread; i++)
                {
                    this.eqin[i] = br.ReadByte();
                }
                for (int i = nread; i < length; i++)
                {
                    br.ReadByte();
                }

                length = br.ReadInt32();
                nread = Math.Min(length, this.eqout1.Length);
                for (int i = 0; i < nread; i++)
                {
                    this.eqout1[i] = br.ReadByte();
                }
                for (int i = nread; i < length; i++)
                {
                    br.ReadByte();
                }

                length = br.ReadInt32();
                nread = Math.Min(length, this.delayout.Length);
                for (int i = 0; i < nread; i++)
                {
                    this.delayout[i] = br.ReadByte();
                }
                for (int i = nread; i < length; i++)
                {
                    br.ReadByte();
                }

                length = br.ReadInt32();
                nread = Math.Min(length, this.gainin.Length);
                for (int i = 0; i < nread; i++)
                {
                    this.gainin[i] = br.ReadByte();
                }
                for (int i = nread; i < length; i++)
                {
                    br.ReadByte();
                }

                length = br.ReadInt32();
                nread = Math.Min(length, this.xover.Length);
                for (int i = 0; i < nread; i++)
                {
                    this.xover[i] = br.ReadByte();
                }
                for (int i = nread; i < length; i++)
                {
                    br.ReadByte();
                }
            }
        }
    }

    public class ExternalHWControl
    {
        /// <summary>
        /// Eight entries each, a count fixed by the constructor and by the save and load loops.
        /// </summary>
        public int[] num_pos;
        public int[] curr_pos;
        public UsedExtHWControl used_mask;

        /// <summary>
        /// Derived by CheckIsValid rather than stored. Neither this flag nor bUnsaved is written to
        /// the stream, though Copy carries both.
        /// </summary>
        public bool IsValid;
        public bool bUnsaved;

        public ExternalHWControl(int in_mod, int out_mod)
        {
            this.num_pos = new int[8];
            this.curr_pos = new int[8];
            this.used_mask = new UsedExtHWControl(in_mod, out_mod);
            this.bUnsaved = false;
            this.IsValid = false;
        }

        /// <summary>
        /// Copies num_pos and curr_pos over all 8 entries. used_mask uses its own shorter-length
        /// copy.
        /// </summary>
        public void Copy(ExternalHWControl src)
        {
            Array.Copy(src.num_pos, this.num_pos, this.num_pos.Length);
            Array.Copy(src.curr_pos, this.curr_pos, this.curr_pos.Length);
            this.used_mask.Copy(src.used_mask);
            this.IsValid = src.IsValid;
            this.bUnsaved = src.bUnsaved;
        }

        /// <summary>
        /// Writes 8 + 8 int32 values (64 bytes), then the used_mask block in its length-prefixed
        /// form.
        /// </summary>
        public void SaveInFile(BinaryWriter bw)
        {
            for (int i = 0; i < 8; i++)
            {
                bw.Write(this.num_pos[i]);
            }
            for (int i = 0; i < 8; i++)
            {
                bw.Write(this.curr_pos[i]);
            }
            this.used_mask.SaveInFile(bw);
        }

        /// <summary>
        /// True when any of the first four num_pos entries is positive; entries 4 to 7 are not
        /// checked. For example, {0, 0, 3, 0, ...} gives true, while all zeros or negatives give
        /// false.
        /// </summary>
        public void CheckIsValid()
        {
            this.IsValid = false;
            if (num_pos[0] > 0) { this.IsValid = true; return; }
            if (num_pos[1] > 0) { this.IsValid = true; return; }
            if (num_pos[2] > 0) { this.IsValid = true; return; }
            if (num_pos[3] > 0) { this.IsValid = true; return; }
        }
        
        public void LoadFromFile(BinaryReader br, int rev)
        {
            for (int i = 0; i < 8; i++)
            {
                this.num_pos[i] = br.ReadInt32();
            }
            for (int i = 0; i < 8; i++)
            {
                this.curr_pos[i] = br.ReadInt32();
            }
            this.used_mask.LoadFromFile(br, rev);
            // Recomputes IsValid from the newly read num_pos, since the flag itself is not in the
            // stream.
            this.CheckIsValid();
        }
    }
}
