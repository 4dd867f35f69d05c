/*
 * Holds one board's hardware description and turns it to and from a flat byte block. The
 * description covers version bytes, input/output counts, serial numbers, a model name, pin
 * assignment arrays, auxiliary pin arrays, communication flags and 32 GPIO entries. The
 * constructor fills sentinel values, and the InitAlloc methods size the arrays from the count
 * fields. ToBytes and FromBytes share the current layout; FromBytes decodes each count and checks
 * it with CheckCount before allocating and filling the arrays that count sizes. The FromBytes_r
 * methods read older layouts, in which most arrays have fixed sizes that do not follow the counts.
 */
using System;
using System.Linq;
using System.Text;

using CommonDefLibrary;

namespace Shared
{
    public class BoardInfo
    {
        /// <summary>
        /// The eight version and model bytes take one byte each at the head of every layout. Not
        /// every reader sets all of them: FromBytes_r613 and the r323, r434, r515 and r545 readers
        /// never read BoardFamily, and FromBytes_r955 reads it only when rev is at least
        /// RevChange.BOARD_FAMILY. A field a reader skips keeps its earlier value, which after the
        /// constructor is 255.
        /// </summary>
        public Byte CoreVer;
        public Byte BoardVer;
        public Byte BoardFamily;
        public Byte DSPModel;
        public Byte MCUModel;
        public Byte FlashModel;
        public Byte clock;
        public Byte BTModel;

        /// <summary>
        /// num_HW_in sizes pin_adc and pin_premic, and num_HW_out sizes pin_amplifier and pin_dac,
        /// both in InitAllocPINVect and in the ToBytes and FromBytes loops. A negative value leaves
        /// those arrays as they are, and the loops run zero times.
        /// </summary>
        public int num_HW_in;
        public int num_HW_out;
        /// <summary>
        /// This field is present in the byte stream only when FromBytes is given a rev of at least
        /// RevChange.FIXHWREVISION; with a lower rev it keeps its previous value.
        /// </summary>
        public int HWFix_Revision;

        /// <summary>
        /// SN takes 8 bytes in every layout. daughterSN is read only by FromBytes and only when rev
        /// is at least RevChange.DAUGHTERSN; it is written unconditionally by ToBytes.
        /// </summary>
        public ulong SN;
        public ulong daughterSN;
        public int manufacturer_id;
        /// <summary>
        /// The model name is stored as one byte per character in a fixed slot: 20 bytes in ToBytes,
        /// FromBytes, r955 and r613, and 21 bytes in r323, r434, r515 and r545.
        /// </summary>
        public string model_name;

        /// <summary>
        /// Each LibraryElemInfo entry takes 16 bytes in the stream, as four 4-byte integers:
        /// IDtype, idx, ch and mode. The arrays follow one another in the order amplifier, adc,
        /// dac, premic.
        /// </summary>
        public LibraryElemInfo[] pin_amplifier;
        public LibraryElemInfo[] pin_adc;
        public LibraryElemInfo[] pin_dac;
        public LibraryElemInfo[] pin_premic;

        /// <summary>
        /// Each PinAuxInfo entry takes 8 bytes in the stream, as two 4-byte integers: IDtype and
        /// ch. The arrays are written and read in the order in, out, ad.
        /// </summary>
        public PinAuxInfo[] pin_aux_in;
        public PinAuxInfo[] pin_aux_out;
        public PinAuxInfo[] pin_aux_ad;

        /// <summary>
        /// The auxiliary counts sit in the stream in the order ad, in, out, which differs from the
        /// in, out, ad order of the arrays they size; ToBytes and FromBytes both keep that order.
        /// </summary>
        public int num_aux_ad;
        public int num_aux_in;
        public int num_aux_out;

        /// <summary>
        /// ToBytes and every reader that handles GPIO move exactly 32 one-byte entries, so this
        /// array must keep at least 32 elements. Copy preserves its length by copying into it
        /// rather than replacing it.
        /// </summary>
        public GPIOType[] pin_gpio;

        /// <summary>
        /// Five boolean flags, each stored as a 4-byte integer converted through Utility.Bool2Int
        /// and Utility.Int2Bool. The r323 layout carries only the first four flags.
        /// </summary>
        public BoardInfo_Interface comm_interface;

        /// <summary>
        /// Sets every scalar to a sentinel (255 for bytes, -1 for counts and ids, ulong.MaxValue
        /// for serials) so that a field no reader touched can be told apart. The pin and aux arrays
        /// stay null until InitAllocVect or a reader creates them.
        /// </summary>
        public BoardInfo()
        {
            this.CoreVer = 255;
            this.BoardVer = 255;
            this.BoardFamily = 255;
            this.DSPModel = 255;
            this.MCUModel = 255;
            this.FlashModel = 255;
            this.clock = 255;
            this.BTModel = 255;

            // With counts of -1, a bare InitAllocVect on a fresh object allocates nothing, and a
            // ToBytes call writes no pin or aux entries.
            this.num_HW_in = -1;
            this.num_HW_out = -1;

            this.HWFix_Revision = -1;

            this.SN = ulong.MaxValue;
            this.daughterSN = ulong.MaxValue;
            this.manufacturer_id = -1;
            this.model_name = string.Empty;

            this.num_aux_ad = -1;
            this.num_aux_in = -1;
            this.num_aux_out = -1;

            // Allocated once here at 32 entries, the size every GPIO loop in this class assumes.
            this.pin_gpio = new GPIOType[32];

            this.comm_interface = new BoardInfo_Interface();
        }

        /// <summary>
        /// Rebuilds all seven pin and aux arrays from the current count fields. Call it only after
        /// the counts are set, because each array is replaced with new default elements and its old
        /// contents are discarded.
        /// </summary>
        public void InitAllocVect()
        {
            this.InitAllocPINVect();
            this.InitAllocAUXVect();
        }
        public void InitAllocPINVect()
        {
            // A count of zero gives empty arrays, while a negative count skips allocation and
            // keeps whatever array was there before, including null.
            if (this.num_HW_in >= 0)
            {
                pin_adc = new LibraryElemInfo[num_HW_in];
                pin_premic = new LibraryElemInfo[num_HW_in];
                for (int i = 0; i < num_HW_in; i++)
                {
                    pin_adc[i] = new LibraryElemInfo();
                    pin_premic[i] = new LibraryElemInfo();
                }
            }
            if (this.num_HW_out >= 0)
            {
                pin_amplifier = new LibraryElemInfo[num_HW_out];
                pin_dac = new LibraryElemInfo[num_HW_out];
                for (int i = 0; i < num_HW_out; i++)
                {
                    pin_amplifier[i] = new LibraryElemInfo();
                    pin_dac[i] = new LibraryElemInfo();
                }
            }
        }
        /// <summary>
        /// Follows the same rule as InitAllocPINVect: each aux array is replaced only when its own
        /// count is zero or more. For example, with num_aux_in = 2, num_aux_out = -1 and num_aux_ad
        /// = 0, pin_aux_in gets two fresh entries, pin_aux_out is left untouched, and pin_aux_ad
        /// becomes empty.
        /// </summary>
        public void InitAllocAUXVect()
        {
            if (num_aux_in >= 0)
            {
                pin_aux_in = new PinAuxInfo[num_aux_in];
                for (int i = 0; i < num_aux_in; i++)
                {
                    pin_aux_in[i] = new PinAuxInfo();
                }
            }
            if (num_aux_out >= 0)
            {
                pin_aux_out = new PinAuxInfo[num_aux_out];
                for (int i = 0; i < num_aux_out; i++)
                {
                    pin_aux_out[i] = new PinAuxInfo();
                }
            }
            if (num_aux_ad >= 0)
            {
                pin_aux_ad = new PinAuxInfo[num_aux_ad];
                for (int i = 0; i < num_aux_ad; i++)
                {
                    pin_aux_ad[i] = new PinAuxInfo();
                }
            }
        }

        /// <summary>
        /// Turns this object into a copy of src. Scalars are assigned, the arrays are rebuilt from
        /// the copied counts, and then element contents are copied one by one through each
        /// element's Copy method, so this object keeps its own element objects instead of sharing
        /// src's references.
        /// </summary>
        public void Copy(BoardInfo src)
        {
            this.CoreVer = src.CoreVer;
            this.BoardVer = src.BoardVer;
            this.BoardFamily = src.BoardFamily;
            this.DSPModel = src.DSPModel;
            this.MCUModel = src.MCUModel;
            this.FlashModel = src.FlashModel;
            this.clock = src.clock;
            this.BTModel = src.BTModel;

            this.num_HW_in = src.num_HW_in;
            this.num_HW_out = src.num_HW_out;
            this.HWFix_Revision = src.HWFix_Revision;
            this.SN = src.SN;
            this.daughterSN = src.daughterSN;
            this.manufacturer_id = src.manufacturer_id;
            this.model_name = src.model_name;

            this.num_aux_ad = src.num_aux_ad;
            this.num_aux_in = src.num_aux_in;
            this.num_aux_out = src.num_aux_out;

            // This must follow the count assignments, because it sizes this object's arrays from
            // src's counts, not from src's array lengths.
            this.InitAllocVect();

            if (src.pin_amplifier != null)
            {
                // This branch is reached only when this object's count is negative, so
                // InitAllocVect left the array null; it then takes src's array length instead.
                // With a negative count and an existing array, the old array is kept and only its
                // overlapping part is overwritten.
                if (this.pin_amplifier == null)
                {
                    this.pin_amplifier = new LibraryElemInfo[src.pin_amplifier.Length];
                    for (int i = 0; i < pin_amplifier.Length; i++)
                    {
                        this.pin_amplifier[i] = new LibraryElemInfo();
                    }
                }
                // Copies only the overlap. For example, if src was loaded by FromBytes_r545 with
                // num_HW_out = 4, src.pin_amplifier has 16 entries but this one has 4, so only
                // entries 0 to 3 are copied.
                int copy_lenth = Math.Min(this.pin_amplifier.Length, src.pin_amplifier.Length);
                for (int i = 0; i < copy_lenth; i++)
                {
                    this.pin_amplifier[i].Copy(src.pin_amplifier[i]);
                }
            }
            if (src.pin_adc != null)
            {
                if (this.pin_adc == null)
                {
                    this.pin_adc = new LibraryElemInfo[src.pin_adc.Length];
                    for (int i = 0; i < pin_adc.Length; i++)
                    {
                        this.pin_adc[i] = new LibraryElemInfo();
                    }
                }
                int copy_lenth = Math.Min(this.pin_adc.Length, src.pin_adc.Length);
                for (int i = 0; i < copy_lenth; i++)
                {
                    this.pin_adc[i].Copy(src.pin_adc[i]);
                }
            }
            if (src.pin_dac != null)
            {
                if (this.pin_dac == null)
                {
                    this.pin_dac = new LibraryElemInfo[src.pin_dac.Length];
                    for (int i = 0; i < pin_dac.Length; i++)
                    {
                        this.pin_dac[i] = new LibraryElemInfo();
                    }
                }
                int copy_lenth = Math.Min(this.pin_dac.Length, src.pin_dac.Length);
                for (int i = 0; i < copy_lenth; i++)
                {
                    this.pin_dac[i].Copy(src.pin_dac[i]);
                }
            }
            if (src.pin_premic != null)
            {
                if (this.pin_premic == null)
                {
                    this.pin_premic = new LibraryElemInfo[src.pin_premic.Length];
                    for (int i = 0; i < pin_premic.Length; i++)
                    {
                        this.pin_premic[i] = new LibraryElemInfo();
                    }
                }
                int copy_lenth = Math.Min(this.pin_premic.Length, src.pin_premic.Length);
                for (int i = 0; i < copy_lenth; i++)
                {
                    this.pin_premic[i].Copy(src.pin_premic[i]);
                }
            }

            if (src.pin_aux_in != null)
            {
                if (this.pin_aux_in == null)
                {
                    this.pin_aux_in = new PinAuxInfo[src.pin_aux_in.Length];
                    for (int i = 0; i < pin_aux_in.Length; i++)
                    {
                        this.pin_aux_in[i] = new PinAuxInfo();
                    }
                }
                int copy_lenth = Math.Min(this.pin_aux_in.Length, src.pin_aux_in.Length);
                for (int i = 0; i < copy_lenth; i++)
                {
                    this.pin_aux_in[i].Copy(src.pin_aux_in[i]);
                }
            }
            if (src.pin_aux_out != null)
            {
                if (this.pin_aux_out == null)
                {
                    this.pin_aux_out = new PinAuxInfo[src.pin_aux_out.Length];
                    for (int i = 0; i < pin_aux_out.Length; i++)
                    {
                        this.pin_aux_out[i] = new PinAuxInfo();
                    }
                }
                int copy_lenth = Math.Min(this.pin_aux_out.Length, src.pin_aux_out.Length);
                for (int i = 0; i < copy_lenth; i++)
                {
                    this.pin_aux_out[i].Copy(src.pin_aux_out[i]);
                }
            }
            if (src.pin_aux_ad != null)
            {
                if (this.pin_aux_ad == null)
                {
                    this.pin_aux_ad = new PinAuxInfo[src.pin_aux_ad.Length];
                    for (int i = 0; i < pin_aux_ad.Length; i++)
                    {
                        this.pin_aux_ad[i] = new PinAuxInfo();
                    }
                }
                int copy_lenth = Math.Min(this.pin_aux_ad.Length, src.pin_aux_ad.Length);
                for (int i = 0; i < copy_lenth; i++)
                {
                    this.pin_aux_ad[i].Copy(src.pin_aux_ad[i]);
                }
            }

            // The elements are copied into the existing 32-entry array, so this object keeps its
            // own array and length.
            if (src.pin_gpio != null)
            {
                int copy_lenth = Math.Min(this.pin_gpio.Length, src.pin_gpio.Length);
                Array.Copy(src.pin_gpio, this.pin_gpio, copy_lenth);
            }

            // Copying of the flags is delegated to BoardInfo_Interface.Copy.
            this.comm_interface.Copy(src.comm_interface);
        }
        /// <summary>
        /// Writes the current layout starting at data[start]; the caller must supply a buffer large
        /// enough to hold it. The size is a 65-byte header, plus 32 bytes per num_HW_in and 32 per
        /// num_HW_out, 12 bytes of aux counts, 8 bytes per aux entry, 20 bytes of flags and 32 of
        /// GPIO. For example, with 2 inputs, 2 outputs and 1 of each aux, that is 65 + 128 + 12 +
        /// 24 + 20 + 32 = 281 bytes.
        /// </summary>
        public void ToBytes(Byte[] data, int start)
        {
            int index = start;

            data[index] = this.CoreVer; index++;
            data[index] = this.BoardVer; index++;
            data[index] = this.BoardFamily; index++;
            data[index] = this.DSPModel; index++;
            data[index] = this.MCUModel; index++;
            data[index] = this.FlashModel; index++;
            data[index] = this.clock; index++;
            data[index] = this.BTModel; index++;

            // The byte at offset 8 is skipped, not written, so it keeps whatever the buffer
            // already held. The counts then start at offset 9.
            index += 1;

            // BitConverter uses the machine's byte order, so the stream is read back correctly
            // only by a reader with the same byte order through BitConverter.
            Array.Copy(BitConverter.GetBytes(this.num_HW_in), 0, data, index, 4); index += 4;
            Array.Copy(BitConverter.GetBytes(this.num_HW_out), 0, data, index, 4); index += 4;

            Array.Copy(BitConverter.GetBytes(this.HWFix_Revision), 0, data, index, 4); index += 4;

            Array.Copy(BitConverter.GetBytes(this.SN), 0, data, index, 8); index += 8;
            Array.Copy(BitConverter.GetBytes(this.daughterSN), 0, data, index, 8); index += 8;
            Array.Copy(BitConverter.GetBytes(this.manufacturer_id), 0, data, index, 4); index += 4;
            // Each character is cut to its low byte. Names longer than 20 characters are
            // truncated, and the unused bytes in the 20-byte slot are not written. A zero-filled
            // buffer therefore gives a NUL-padded name that FromBytes trims back.
            char[] cb = this.model_name.ToCharArray();
            int copy_lenth = Math.Min(20, cb.Length);
            for (int i = 0; i < copy_lenth; i++)
            {
                data[index + i] = (Byte)cb[i];
            }
            index += 20;

            // These four bytes, at offsets 61 to 64, are skipped without being written, matching
            // the index += 4 in every reader that uses a 20-byte name.
            index += 4;

            // The loops are bounded by the counts, not by the array lengths. After a legacy read
            // has filled 16 or 32 entries, only the first num_HW_out or num_HW_in of them are
            // written.
            for (int i = 0; i < num_HW_out; i++)
            {
                Array.Copy(BitConverter.GetBytes(this.pin_amplifier[i].IDtype), 0, data, index, 4); index += 4;
                Array.Copy(BitConverter.GetBytes(this.pin_amplifier[i].idx), 0, data, index, 4); index += 4;
                Array.Copy(BitConverter.GetBytes(this.pin_amplifier[i].ch), 0, data, index, 4); index += 4;
                Array.Copy(BitConverter.GetBytes(this.pin_amplifier[i].mode), 0, data, index, 4); index += 4;
            }
            for (int i = 0; i < num_HW_in; i++)
            {
                Array.Copy(BitConverter.GetBytes(this.pin_adc[i].IDtype), 0, data, index, 4); index += 4;
                Array.Copy(BitConverter.GetBytes(this.pin_adc[i].idx), 0, data, index, 4); index += 4;
                Array.Copy(BitConverter.GetBytes(this.pin_adc[i].ch), 0, data, index, 4); index += 4;
                Array.Copy(BitConverter.GetBytes(this.pin_adc[i].mode), 0, data, index, 4); index += 4;
            }
            for (int i = 0; i < num_HW_out; i++)
            {
                Array.Copy(BitConverter.GetBytes(this.pin_dac[i].IDtype), 0, data, index, 4); index += 4;
                Array.Copy(BitConverter.GetBytes(this.pin_dac[i].idx), 0, data, index, 4); index += 4;
                Array.Copy(BitConverter.GetBytes(this.pin_dac[i].ch), 0, data, index, 4); index += 4;
                Array.Copy(BitConverter.GetBytes(this.pin_dac[i].mode), 0, data, index, 4); index += 4;
            }
            for (int i = 0; i < num_HW_in; i++)
            {
                Array.Copy(BitConverter.GetBytes(this.pin_premic[i].IDtype), 0, data, index, 4); index += 4;
                Array.Copy(BitConverter.GetBytes(this.pin_premic[i].idx), 0, data, index, 4); index += 4;
                Array.Copy(BitConverter.GetBytes(this.pin_premic[i].ch), 0, data, index, 4); index += 4;
                Array.Copy(BitConverter.GetBytes(this.pin_premic[i].mode), 0, data, index, 4); index += 4;
            }

            // The aux counts go after all four pin arrays and before the aux arrays, in the order
            // ad, in, out.
            Array.Copy(BitConverter.GetBytes(this.num_aux_ad), 0, data, index, 4); index += 4;
            Array.Copy(BitConverter.GetBytes(this.num_aux_in), 0, data, index, 4); index += 4;
            Array.Copy(BitConverter.GetBytes(this.num_aux_out), 0, data, index, 4); index += 4;

            // The aux arrays are written in the order in, out, ad, with each entry bounded by its
            // own count.
            for (int i = 0; i < num_aux_in; i++)
            {
                Array.Copy(BitConverter.GetBytes(this.pin_aux_in[i].IDtype), 0, data, index, 4); index += 4;
                Array.Copy(BitConverter.GetBytes(this.pin_aux_in[i].ch), 0, data, index, 4); index += 4;
            }
            for (int i = 0; i < num_aux_out; i++)
            {
                Array.Copy(BitConverter.GetBytes(this.pin_aux_out[i].IDtype), 0, data, index, 4); index += 4;
                Array.Copy(BitConverter.GetBytes(this.pin_aux_out[i].ch), 0, data, index, 4); index += 4;
            }
            for (int i = 0; i < num_aux_ad; i++)
            {
                Array.Copy(BitConverter.GetBytes(this.pin_aux_ad[i].IDtype), 0, data, index, 4); index += 4;
                Array.Copy(BitConverter.GetBytes(this.pin_aux_ad[i].ch), 0, data, index, 4); index += 4;
            }

            // Each flag takes 4 bytes. Together the five flags fill 20 bytes ahead of the GPIO
            // block.
            Array.Copy(BitConverter.GetBytes(Utility.Bool2Int(this.comm_interface.bRS232)), 0, data, index, 4); index += 4;
            Array.Copy(BitConverter.GetBytes(Utility.Bool2Int(this.comm_interface.bRS485)), 0, data, index, 4); index += 4;
            Array.Copy(BitConverter.GetBytes(Utility.Bool2Int(this.comm_interface.bUSB)), 0, data, index, 4); index += 4;
            Array.Copy(BitConverter.GetBytes(Utility.Bool2Int(this.comm_interface.bEthernet)), 0, data, index, 4); index += 4;
            Array.Copy(BitConverter.GetBytes(Utility.Bool2Int(this.comm_interface.bBluetooth)), 0, data, index, 4); index += 4;

            // Each GPIO entry is cast to a single byte, giving 32 bytes that close the layout.
            for (int i = 0; i < 32; i++)
            {
                data[index] = (Byte)this.pin_gpio[i]; index++;
            }
        }

        /// <summary>
        /// Reads the current layout and mirrors ToBytes field for field. When rev is below
        /// RevChange.FIXHWREVISION or RevChange.DAUGHTERSN, the 4-byte revision or the 8-byte
        /// daughter serial is absent from the stream, and every later offset shifts down
        /// accordingly.
        /// </summary>
        public void FromBytes(UInt32 rev, Byte[] data, int start)
        {
            int data1;
            int index = start;

            this.CoreVer = data[index]; index++;
            this.BoardVer = data[index]; index++;
            this.BoardFamily = data[index]; index++;
            this.DSPModel = data[index]; index++;
            this.MCUModel = data[index]; index++;
            this.FlashModel = data[index]; index++;
            this.clock = data[index]; index++;
            this.BTModel = data[index]; index++;

            // Skips the spare byte at offset 8, the counterpart of the byte ToBytes leaves
            // unwritten.
            index += 1;

            this.num_HW_in = BitConverter.ToInt32(data, index); index += 4;
            this.num_HW_out = BitConverter.ToInt32(data, index); index += 4;

            // Each count is checked before InitAllocPINVect allocates anything, so an oversized
            // count throws instead of allocating a huge array. The factor 32 is the 16 bytes of
            // one entry times the two arrays each count sizes.
            CheckCount(this.num_HW_in, 32, data, index);
            CheckCount(this.num_HW_out, 32, data, index);

            // This allocates fresh entries that the loops below fill. With a negative count the
            // old arrays stay in place, and the loops read nothing for them.
            this.InitAllocPINVect();

            // In older streams these fields are absent; when the condition fails, the fields keep
            // their previous values instead of being reset.
            if (rev >= RevChange.FIXHWREVISION)
            {
                this.HWFix_Revision = BitConverter.ToInt32(data, index); index += 4;
            }

            this.SN = BitConverter.ToUInt64(data, index); index += 8;
            if (rev >= RevChange.DAUGHTERSN)
            {
                this.daughterSN = BitConverter.ToUInt64(data, index); index += 8;
            }

            this.manufacturer_id = BitConverter.ToInt32(data, index); index += 4;
            // The array has 21 characters but only 20 are filled, so the last one is always '\0'.
            char[] cb = new char[21];
            for (int i = 0; i < 20; i++)
            {
                cb[i] = (char)data[index++];
            }
            // Trim removes NULs only at the two ends of the string; NULs inside the name survive.
            this.model_name = new string(cb); this.model_name = this.model_name.Trim('\0');
            index += 4;

            for (int i = 0; i < num_HW_out; i++)
            {
                this.pin_amplifier[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].ch = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].mode = BitConverter.ToInt32(data, index); index += 4;
            }
            for (int i = 0; i < num_HW_in; i++)
            {
                this.pin_adc[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].ch = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].mode = BitConverter.ToInt32(data, index); index += 4;
            }
            for (int i = 0; i < num_HW_out; i++)
            {
                this.pin_dac[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].ch = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].mode = BitConverter.ToInt32(data, index); index += 4;
            }
            for (int i = 0; i < num_HW_in; i++)
            {
                this.pin_premic[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_premic[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_premic[i].ch = BitConverter.ToInt32(data, index); index += 4;
                this.pin_premic[i].mode = BitConverter.ToInt32(data, index); index += 4;
            }

            // The aux counts are read in the stream order ad, in, out, which is the same order
            // ToBytes writes them.
            this.num_aux_ad = BitConverter.ToInt32(data, index); index += 4;
            this.num_aux_in = BitConverter.ToInt32(data, index); index += 4;
            this.num_aux_out = BitConverter.ToInt32(data, index); index += 4;

            // The factor 8 is the size of one PinAuxInfo entry. The check runs against the bytes
            // left after the three counts, before InitAllocAUXVect allocates.
            CheckCount(this.num_aux_in, 8, data, index);
            CheckCount(this.num_aux_out, 8, data, index);
            CheckCount(this.num_aux_ad, 8, data, index);

            // Must come after the checks and before the fill loops below, which assume the arrays
            // already hold num_aux_* entries.
            this.InitAllocAUXVect();

            for (int i = 0; i < num_aux_in; i++)
            {
                this.pin_aux_in[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_aux_in[i].ch = BitConverter.ToInt32(data, index); index += 4;
            }
            for (int i = 0; i < num_aux_out; i++)
            {
                this.pin_aux_out[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_aux_out[i].ch = BitConverter.ToInt32(data, index); index += 4;
            }
            for (int i = 0; i < num_aux_ad; i++)
            {
                this.pin_aux_ad[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_aux_ad[i].ch = BitConverter.ToInt32(data, index); index += 4;
            }

            // Each flag is read as a 4-byte integer and converted with Utility.Int2Bool, in the
            // same order ToBytes writes them.
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bRS232 = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bRS485 = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bUSB = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bEthernet = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bBluetooth = Utility.Int2Bool(data1);

            // Reads 32 single bytes back into the existing GPIO array.
            for (int i = 0; i < 32; i++)
            {
                this.pin_gpio[i] = (GPIOType)data[index]; index++;
            }
        }

        /// <summary>
        /// Throws when count entries of elemSize bytes cannot fit in the bytes of data that remain
        /// from index onward. Zero and negative counts always pass. For example, with data.Length
        /// 200, start 0 and index 17, 183 bytes remain: a count of 5 needs 160 and passes, while a
        /// count of 10 needs 320 and throws.
        /// </summary>
        private static void CheckCount(int count, int elemSize, Byte[] data, int index)
        {
            // The product is taken in long because it can exceed int. For example, 100,000,000 ×
            // 32 = 3,200,000,000 is above int.MaxValue; in int it would wrap to a negative number
            // and pass the test. If index is past the end, the right side is negative and any
            // positive count fails.
            if (count > 0 && (long)count * elemSize > (long)data.Length - index)
            {
                throw new ArgumentOutOfRangeException("data");
            }
        }

        /// <summary>
        /// Reads a layout with four fixed 32-entry pin arrays and three aux arrays of 16 entries
        /// each. Only the BoardFamily byte depends on rev. The block is 2549 bytes with BoardFamily
        /// and 2548 without. No bounds are checked here, so a short buffer throws from the array
        /// indexer or from BitConverter partway through.
        /// </summary>
        public void FromBytes_r955(UInt32 rev, Byte[] data, int start)
        {
            int data1;
            int index = start;

            this.CoreVer = data[index]; index++;
            this.BoardVer = data[index]; index++;
            // Without this byte, every later field sits one byte earlier.
            if (rev >= RevChange.BOARD_FAMILY)
            {
                this.BoardFamily = data[index]; index++;
            }
            this.DSPModel = data[index]; index++;
            this.MCUModel = data[index]; index++;
            this.FlashModel = data[index]; index++;
            this.clock = data[index]; index++;
            this.BTModel = data[index]; index++;

            index += 1;

            this.num_HW_in = BitConverter.ToInt32(data, index); index += 4;
            this.num_HW_out = BitConverter.ToInt32(data, index); index += 4;

            this.SN = BitConverter.ToUInt64(data, index); index += 8;
            this.manufacturer_id = BitConverter.ToInt32(data, index); index += 4;
            char[] cb = new char[21];
            for (int i = 0; i < 20; i++)
            {
                cb[i] = (char)data[index++];
            }
            this.model_name = new string(cb); this.model_name = this.model_name.Trim('\0');
            index += 4;

            // The counts read above do not size these arrays: all 32 entries are always read and
            // kept. A later ToBytes writes only the first num_HW_* of them.
            this.pin_amplifier = new LibraryElemInfo[32];
            for (int i = 0; i < 32; i++)
            {
                this.pin_amplifier[i] = new LibraryElemInfo();
                this.pin_amplifier[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].ch = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].mode = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_adc = new LibraryElemInfo[32];
            for (int i = 0; i < 32; i++)
            {
                this.pin_adc[i] = new LibraryElemInfo();
                this.pin_adc[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].ch = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].mode = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_dac = new LibraryElemInfo[32];
            for (int i = 0; i < 32; i++)
            {
                this.pin_dac[i] = new LibraryElemInfo();
                this.pin_dac[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].ch = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].mode = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_premic = new LibraryElemInfo[32];
            for (int i = 0; i < 32; i++)
            {
                this.pin_premic[i] = new LibraryElemInfo();
                this.pin_premic[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_premic[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_premic[i].ch = BitConverter.ToInt32(data, index); index += 4;
                this.pin_premic[i].mode = BitConverter.ToInt32(data, index); index += 4;
            }

            // This array is given 32 slots, but only the first 16 are read and filled; entries 16
            // to 31 stay null.
            this.pin_aux_in = new PinAuxInfo[32];
            for (int i = 0; i < 16; i++)
            {
                this.pin_aux_in[i] = new PinAuxInfo();
                this.pin_aux_in[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_aux_in[i].ch = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_aux_out = new PinAuxInfo[16];
            for (int i = 0; i < 16; i++)
            {
                this.pin_aux_out[i] = new PinAuxInfo();
                this.pin_aux_out[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_aux_out[i].ch = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_aux_ad = new PinAuxInfo[16];
            for (int i = 0; i < 16; i++)
            {
                this.pin_aux_ad[i] = new PinAuxInfo();
                this.pin_aux_ad[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_aux_ad[i].ch = BitConverter.ToInt32(data, index); index += 4;
            }

            // In this layout the aux counts come after the aux arrays and play no part in how many
            // entries are read.
            this.num_aux_ad = BitConverter.ToInt32(data, index); index += 4;
            this.num_aux_in = BitConverter.ToInt32(data, index); index += 4;
            this.num_aux_out = BitConverter.ToInt32(data, index); index += 4;

            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bRS232 = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bRS485 = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bUSB = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bEthernet = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bBluetooth = Utility.Int2Bool(data1);

            // Fills the 32 GPIO entries, just as the current layout does.
            for (int i = 0; i < 32; i++)
            {
                this.pin_gpio[i] = (GPIOType)data[index]; index++;
            }
        }

        /// <summary>
        /// Reads a 1492-byte layout with no BoardFamily byte. It has 16-entry pin, premic and aux
        /// arrays, five flags and no GPIO block, so BoardFamily and pin_gpio keep their previous
        /// values.
        /// </summary>
        public void FromBytes_r613(Byte[] data, int start)
        {
            int data1;
            int i;
            int index = start;

            // Seven version bytes and a spare byte put the counts at offset 8.
            this.CoreVer = data[index]; index++;
            this.BoardVer = data[index]; index++;
            this.DSPModel = data[index]; index++;
            this.MCUModel = data[index]; index++;
            this.FlashModel = data[index]; index++;
            this.clock = data[index]; index++;
            this.BTModel = data[index]; index++;

            index += 1;

            this.num_HW_in = BitConverter.ToInt32(data, index); index += 4;
            this.num_HW_out = BitConverter.ToInt32(data, index); index += 4;

            this.SN = BitConverter.ToUInt64(data, index); index += 8;
            this.manufacturer_id = BitConverter.ToInt32(data, index); index += 4;
            char[] cb = new char[21];
            for (i = 0; i < 20; i++)
            {
                cb[i] = (char)data[index++];
            }
            this.model_name = new string(cb); this.model_name = this.model_name.Trim('\0');
            index += 4;

            // Each of the four pin arrays is read in full at 16 entries (1024 bytes in total),
            // whatever the counts say.
            this.pin_amplifier = new LibraryElemInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_amplifier[i] = new LibraryElemInfo();
                this.pin_amplifier[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].ch = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].mode = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_adc = new LibraryElemInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_adc[i] = new LibraryElemInfo();
                this.pin_adc[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].ch = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].mode = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_dac = new LibraryElemInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_dac[i] = new LibraryElemInfo();
                this.pin_dac[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].ch = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].mode = BitConverter.ToInt32(data, index); index += 4;
            }

            this.pin_premic = new LibraryElemInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_premic[i] = new LibraryElemInfo();
                this.pin_premic[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_premic[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_premic[i].ch = BitConverter.ToInt32(data, index); index += 4;
                this.pin_premic[i].mode = BitConverter.ToInt32(data, index); index += 4;
            }

            this.pin_aux_in = new PinAuxInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_aux_in[i] = new PinAuxInfo();
                this.pin_aux_in[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_aux_in[i].ch = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_aux_out = new PinAuxInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_aux_out[i] = new PinAuxInfo();
                this.pin_aux_out[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_aux_out[i].ch = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_aux_ad = new PinAuxInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_aux_ad[i] = new PinAuxInfo();
                this.pin_aux_ad[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_aux_ad[i].ch = BitConverter.ToInt32(data, index); index += 4;
            }

            // The aux counts follow the three 16-entry aux arrays and are stored without being
            // checked.
            this.num_aux_ad = BitConverter.ToInt32(data, index); index += 4;
            this.num_aux_in = BitConverter.ToInt32(data, index); index += 4;
            this.num_aux_out = BitConverter.ToInt32(data, index); index += 4;

            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bRS232 = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bRS485 = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bUSB = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bEthernet = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bBluetooth = Utility.Int2Bool(data1);
        }

        /// <summary>
        /// Reads the smallest layout, 452 bytes. It has no BTModel byte, a 21-byte name, three
        /// 8-entry pin arrays and only four flags. pin_premic, the aux arrays, the aux counts, the
        /// Bluetooth flag and pin_gpio are not touched.
        /// </summary>
        public void FromBytes_r323(Byte[] data, int start)
        {
            int data1;
            int i;
            int index = start;

            this.CoreVer = data[index]; index++;
            this.BoardVer = data[index]; index++;
            this.DSPModel = data[index]; index++;
            this.MCUModel = data[index]; index++;
            this.FlashModel = data[index]; index++;
            this.clock = data[index]; index++;

            // Six version bytes and two spare bytes put the counts at offset 8, the same offset as
            // in the layouts that have a BTModel byte.
            index += 2;

            this.num_HW_in = BitConverter.ToInt32(data, index); index += 4;
            this.num_HW_out = BitConverter.ToInt32(data, index); index += 4;

            this.SN = BitConverter.ToUInt64(data, index); index += 8;
            this.manufacturer_id = BitConverter.ToInt32(data, index); index += 4;
            char[] cb = new char[21];
            // All 21 characters come from the stream, so the name has no guaranteed NUL at its end
            // before Trim.
            for (i = 0; i < 21; i++)
            {
                cb[i] = (char)data[index++];
            }
            this.model_name = new string(cb); this.model_name = this.model_name.Trim('\0');
            // Three spare bytes after the 21-byte name bring the pin arrays to offset 52.
            index += 3;

            this.pin_amplifier = new LibraryElemInfo[8];
            for (i = 0; i < 8; i++)
            {
                this.pin_amplifier[i] = new LibraryElemInfo();
                this.pin_amplifier[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].ch = BitConverter.ToInt32(data, index); index += 4;
                // The fourth integer of each entry is read only to advance the index. It is
                // discarded, so mode keeps the default from the new LibraryElemInfo.
                data1 = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_adc = new LibraryElemInfo[8];
            for (i = 0; i < 8; i++)
            {
                this.pin_adc[i] = new LibraryElemInfo();
                this.pin_adc[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].ch = BitConverter.ToInt32(data, index); index += 4;
                data1 = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_dac = new LibraryElemInfo[8];
            for (i = 0; i < 8; i++)
            {
                this.pin_dac[i] = new LibraryElemInfo();
                this.pin_dac[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].ch = BitConverter.ToInt32(data, index); index += 4;
                data1 = BitConverter.ToInt32(data, index); index += 4;
            }

            // Only four flags are present, and bBluetooth keeps its previous value.
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bRS232 = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bRS485 = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bUSB = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bEthernet = Utility.Int2Bool(data1);

            // There is no BTModel byte in this layout, so it is set to 0 here instead of being
            // left at 255.
            this.BTModel = 0;
        }

        /// <summary>
        /// Has the same header as FromBytes_r323, but reads 16-entry pin arrays and all five flags,
        /// for 840 bytes. mode is discarded as in r323, and premic, aux and GPIO are not read.
        /// </summary>
        public void FromBytes_r434(Byte[] data, int start)
        {
            int data1;
            int i;
            int index = start;

            this.CoreVer = data[index]; index++;
            this.BoardVer = data[index]; index++;
            this.DSPModel = data[index]; index++;
            this.MCUModel = data[index]; index++;
            this.FlashModel = data[index]; index++;
            this.clock = data[index]; index++;

            index += 2;

            this.num_HW_in = BitConverter.ToInt32(data, index); index += 4;
            this.num_HW_out = BitConverter.ToInt32(data, index); index += 4;

            this.SN = BitConverter.ToUInt64(data, index); index += 8;
            this.manufacturer_id = BitConverter.ToInt32(data, index); index += 4;
            char[] cb = new char[21];
            for (i = 0; i < 21; i++)
            {
                cb[i] = (char)data[index++];
            }
            this.model_name = new string(cb); this.model_name = this.model_name.Trim('\0');
            index += 3;

            this.pin_amplifier = new LibraryElemInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_amplifier[i] = new LibraryElemInfo();
                this.pin_amplifier[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].ch = BitConverter.ToInt32(data, index); index += 4;
                data1 = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_adc = new LibraryElemInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_adc[i] = new LibraryElemInfo();
                this.pin_adc[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].ch = BitConverter.ToInt32(data, index); index += 4;
                data1 = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_dac = new LibraryElemInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_dac[i] = new LibraryElemInfo();
                this.pin_dac[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].ch = BitConverter.ToInt32(data, index); index += 4;
                data1 = BitConverter.ToInt32(data, index); index += 4;
            }

            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bRS232 = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bRS485 = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bUSB = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bEthernet = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bBluetooth = Utility.Int2Bool(data1);

            // With no BTModel byte in the stream, BTModel is derived from the Bluetooth flag: 1
            // when it is set, otherwise 0.
            this.BTModel = (byte)(this.comm_interface.bBluetooth == true ? 1 : 0);
        }

        /// <summary>
        /// Extends FromBytes_r434 with three 16-entry aux arrays and their counts, for 1236 bytes;
        /// premic and GPIO are still not read.
        /// </summary>
        public void FromBytes_r515(Byte[] data, int start)
        {
            int data1;
            int i;
            int index = start;

            this.CoreVer = data[index]; index++;
            this.BoardVer = data[index]; index++;
            this.DSPModel = data[index]; index++;
            this.MCUModel = data[index]; index++;
            this.FlashModel = data[index]; index++;
            this.clock = data[index]; index++;

            index += 2;

            this.num_HW_in = BitConverter.ToInt32(data, index); index += 4;
            this.num_HW_out = BitConverter.ToInt32(data, index); index += 4;

            this.SN = BitConverter.ToUInt64(data, index); index += 8;
            this.manufacturer_id = BitConverter.ToInt32(data, index); index += 4;
            char[] cb = new char[21];
            for (i = 0; i < 21; i++)
            {
                cb[i] = (char)data[index++];
            }
            this.model_name = new string(cb); this.model_name = this.model_name.Trim('\0');
            index += 3;

            this.pin_amplifier = new LibraryElemInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_amplifier[i] = new LibraryElemInfo();
                this.pin_amplifier[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].ch = BitConverter.ToInt32(data, index); index += 4;
                data1 = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_adc = new LibraryElemInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_adc[i] = new LibraryElemInfo();
                this.pin_adc[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].ch = BitConverter.ToInt32(data, index); index += 4;
                data1 = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_dac = new LibraryElemInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_dac[i] = new LibraryElemInfo();
                this.pin_dac[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].ch = BitConverter.ToInt32(data, index); index += 4;
                data1 = BitConverter.ToInt32(data, index); index += 4;
            }

            // The aux arrays come straight after the dac array, since this layout has no premic
            // block.
            this.pin_aux_in = new PinAuxInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_aux_in[i] = new PinAuxInfo();
                this.pin_aux_in[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_aux_in[i].ch = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_aux_out = new PinAuxInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_aux_out[i] = new PinAuxInfo();
                this.pin_aux_out[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_aux_out[i].ch = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_aux_ad = new PinAuxInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_aux_ad[i] = new PinAuxInfo();
                this.pin_aux_ad[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_aux_ad[i].ch = BitConverter.ToInt32(data, index); index += 4;
            }

            this.num_aux_ad = BitConverter.ToInt32(data, index); index += 4;
            this.num_aux_in = BitConverter.ToInt32(data, index); index += 4;
            this.num_aux_out = BitConverter.ToInt32(data, index); index += 4;

            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bRS232 = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bRS485 = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bUSB = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bEthernet = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bBluetooth = Utility.Int2Bool(data1);

            this.BTModel = (byte)(this.comm_interface.bBluetooth == true ? 1 : 0);
        }

        /// <summary>
        /// Extends FromBytes_r515 with a 16-entry premic array, for 1492 bytes. That is the same
        /// size as the FromBytes_r613 layout but with a different header, so a length check alone
        /// cannot tell the two apart.
        /// </summary>
        public void FromBytes_r545(Byte[] data, int start)
        {
            int data1;
            int i;
            int index = start;

            this.CoreVer = data[index]; index++;
            this.BoardVer = data[index]; index++;
            this.DSPModel = data[index]; index++;
            this.MCUModel = data[index]; index++;
            this.FlashModel = data[index]; index++;
            this.clock = data[index]; index++;

            index += 2;

            this.num_HW_in = BitConverter.ToInt32(data, index); index += 4;
            this.num_HW_out = BitConverter.ToInt32(data, index); index += 4;

            this.SN = BitConverter.ToUInt64(data, index); index += 8;
            this.manufacturer_id = BitConverter.ToInt32(data, index); index += 4;
            char[] cb = new char[21];
            for (i = 0; i < 21; i++)
            {
                cb[i] = (char)data[index++];
            }
            this.model_name = new string(cb); this.model_name = this.model_name.Trim('\0');
            index += 3;

            this.pin_amplifier = new LibraryElemInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_amplifier[i] = new LibraryElemInfo();
                this.pin_amplifier[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_amplifier[i].ch = BitConverter.ToInt32(data, index); index += 4;
                data1 = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_adc = new LibraryElemInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_adc[i] = new LibraryElemInfo();
                this.pin_adc[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_adc[i].ch = BitConverter.ToInt32(data, index); index += 4;
                data1 = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_dac = new LibraryElemInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_dac[i] = new LibraryElemInfo();
                this.pin_dac[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_dac[i].ch = BitConverter.ToInt32(data, index); index += 4;
                data1 = BitConverter.ToInt32(data, index); index += 4;
            }
            // The premic array sits between dac and the aux arrays, in the position the newer
            // layouts also use.
            this.pin_premic = new LibraryElemInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_premic[i] = new LibraryElemInfo();
                this.pin_premic[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_premic[i].idx = BitConverter.ToInt32(data, index); index += 4;
                this.pin_premic[i].ch = BitConverter.ToInt32(data, index); index += 4;
                data1 = BitConverter.ToInt32(data, index); index += 4;
            }

            this.pin_aux_in = new PinAuxInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_aux_in[i] = new PinAuxInfo();
                this.pin_aux_in[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_aux_in[i].ch = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_aux_out = new PinAuxInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_aux_out[i] = new PinAuxInfo();
                this.pin_aux_out[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_aux_out[i].ch = BitConverter.ToInt32(data, index); index += 4;
            }
            this.pin_aux_ad = new PinAuxInfo[16];
            for (i = 0; i < 16; i++)
            {
                this.pin_aux_ad[i] = new PinAuxInfo();
                this.pin_aux_ad[i].IDtype = BitConverter.ToInt32(data, index); index += 4;
                this.pin_aux_ad[i].ch = BitConverter.ToInt32(data, index); index += 4;
            }

            this.num_aux_ad = BitConverter.ToInt32(data, index); index += 4;
            this.num_aux_in = BitConverter.ToInt32(data, index); index += 4;
            this.num_aux_out = BitConverter.ToInt32(data, index); index += 4;

            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bRS232 = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bRS485 = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bUSB = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bEthernet = Utility.Int2Bool(data1);
            data1 = BitConverter.ToInt32(data, index); index += 4; this.comm_interface.bBluetooth = Utility.Int2Bool(data1);

            // Derives BTModel from the Bluetooth flag, as FromBytes_r434 and FromBytes_r515 do.
            this.BTModel = (byte)(this.comm_interface.bBluetooth == true ? 1 : 0);
        }
    };
}
