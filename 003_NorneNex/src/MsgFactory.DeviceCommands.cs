/*
 * Static builders for device command frames, grouped as part of the MsgFactory class. Each Create_
 * method sets len_send and len_rcvd through ref, allocates a new zero-filled send_data of len_send
 * bytes, and writes an opcode at byte 0. For extended commands, byte 0 is SECONDARY_MSG_SET and
 * byte 1 is the sub-opcode. The method then packs its arguments at fixed offsets and returns
 * ErrorLog.OK. Where a firmware revision is passed, it is compared against GetFWRevChange
 * thresholds to choose between frame layouts and lengths. Multi-byte values come from
 * BitConverter, so they follow the platform byte order. The methods only fill the buffer and never
 * send it.
 */
using CommonDefLibrary;
using System;
using System.Linq;
using System.Text;

namespace veltaVik
{
    public partial class MsgFactory
    {
        /// <summary>
        /// Encrypts up to 12 licences with CryptLicence, keyed by SN, and writes each as 8 bytes at
        /// offset 1 + l*8. For example, entry 2 lands in bytes 17..24. Entries beyond len stay
        /// zero, and lic_array must hold at least min(len, 12) values.
        /// </summary>
        public static ErrorLog Create_SendLicenceArray(ProtocolTypeMan protocol, ulong SN, ulong [] lic_array, int len, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.LICENCE_SEND_ARRAY;
            // The expected reply length depends only on the protocol: HLMSG waits for the
            // MISC_SEND_ACKOK_HL acknowledgement, and every other protocol waits for
            // MISC_SEND_ACKOK. The other builders repeat this choice.
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG)? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            // The new array is zero-filled, so any byte not written below goes out as 0.
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.LICENCE_SEND_ARRAY;
            for (int l=0; l<Math.Min(len, 12);l++)
            {
               ulong lic_crypt= LicenceManager.CryptLicence(SN, lic_array[l]);
               byte[] b_l = BitConverter.GetBytes(lic_crypt);
               Array.Copy(b_l,0, send_data, 1+l*8, 8);
            }
            return ErrorLog.OK;
        }
        /// <summary>
        /// Factory-reset request frame: just the opcode, with the remaining bytes zero.
        /// </summary>
        public static ErrorLog Create_SendFanctoryResetQuest(ProtocolTypeMan protocol, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.MISC_QUEST_FACTORYRESET;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.MISC_QUEST_FACTORYRESET;
            return ErrorLog.OK;
        }
        public static ErrorLog Create_SendFanctoryReset(ProtocolTypeMan protocol, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.MISC_SEND_FACTORYRESET;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.MISC_SEND_FACTORYRESET;
            return ErrorLog.OK;
        }
        /// <summary>
        /// Extended command, with SECONDARY_MSG_SET at byte 0 and the clear-presets sub-opcode at
        /// byte 1. Byte 2 is 1 when bCurrent is set and 2 otherwise.
        /// </summary>
        public static ErrorLog Create_SendMemDataFanctoryReset(ProtocolTypeMan protocol, bool bCurrent, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.MISC_SEND_CLEARPRESETS;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.MISC_SEND_CLEARPRESETS;
            if (bCurrent) send_data[2] = 1; else send_data[2] = 2;
            return ErrorLog.OK;
        }
        /// <summary>
        /// Layout: opcode, SN in bytes 1..8, id in byte 9, and name from byte 10. The id cast keeps
        /// only the low 8 bits, so 300 becomes 44.
        /// </summary>
        public static ErrorLog Create_SendBoardIDName(ProtocolTypeMan protocol, ulong SN, int id, char[] name, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.MISC_SET_BOARDID;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.MISC_SET_BOARDID;
            byte[] b_SN = BitConverter.GetBytes(SN);
            Array.Copy(b_SN, 0, send_data, 1, 8);
            send_data[9] = (byte)id;
            int len = Math.Min(CommonDef.DSPNAME_MAXLEN, name.Length);
            // Each char is cut to its low byte, and at most DSPNAME_MAXLEN are written. Shorter
            // names leave the trailing bytes zero.
            for (int l = 0; l < len; l++) send_data[10 + l] = (byte)name[l];
            return ErrorLog.OK;
        }
        /// <summary>
        /// The reply length is fixed and does not depend on the protocol. Firmware below the
        /// CODECLOCK threshold gets a 1-byte frame holding only the opcode. Newer firmware also
        /// gets the bFWLock flag in byte 1.
        /// </summary>
        public static ErrorLog Create_GetLockMapFunctions(uint rev, bool bFWLock, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.SECURITY_GET_LOCKFUNCT;
            len_rcvd = LenRcvd.SECURITY_ACK_LOCKFUNCT;
            // The length must shrink before allocation so that the array matches the short frame.
            if (rev < CommonDef.GetFWRevChange(RevChange.CODECLOCK)) len_send = 1;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECURITY_GET_LOCKFUNCT;
            // This guard keeps the write to index 1 away from the 1-byte frame used by older
            // firmware.
            if (rev >= CommonDef.GetFWRevChange(RevChange.CODECLOCK))
            {
                send_data[1] = (byte)(bFWLock ? 1 : 0);
            }
            return ErrorLog.OK;
        }
        /// <summary>
        /// Same revision rule as Create_GetLockMapFunctions, with the block opcode and its reply
        /// length.
        /// </summary>
        public static ErrorLog Create_GetLockMapBlocks(uint rev, bool bFWLock, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.SECURITY_GET_LOCKBLOCK;
            len_rcvd = LenRcvd.SECURITY_ACK_LOCKBLOCK;
            if (rev < CommonDef.GetFWRevChange(RevChange.CODECLOCK)) len_send = 1;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECURITY_GET_LOCKBLOCK;
            if (rev >= CommonDef.GetFWRevChange(RevChange.CODECLOCK))
            {
                send_data[1] = (byte)(bFWLock ? 1 : 0);
            }
            return ErrorLog.OK;
        }
        public static ErrorLog Create_SendFinalize(ProtocolTypeMan protocol, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.MISC_SEND_FINALIZE;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.MISC_SEND_FINALIZE;
            return ErrorLog.OK;
        }
        /// <summary>
        /// Copies at most 32 password bytes starting at offset 1. Longer input is truncated and
        /// shorter input leaves zero padding.
        /// </summary>
        public static ErrorLog Create_SendPassword(ProtocolTypeMan protocol, byte [] pswd, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.SECURITY_SEND_PASSWORD;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECURITY_SEND_PASSWORD;
            int leng = Math.Min(32, pswd.Length);
            Array.Copy(pswd, 0, send_data, 1, leng);
            return ErrorLog.OK;
        }
        /// <summary>
        /// Two layouts. Below ARCHCUSTOM the frame is 4 bytes and packs 12 entries of
        /// lock_block_deprecated. At or above it, SaveLockBlocksInMemory serializes
        /// lock_params.blocks into 20 bytes, which are copied from offset 1.
        /// </summary>
        public static ErrorLog Create_SendLockMapBlocks(ProtocolTypeMan protocol, uint rev, Shared.LockStruct lock_params, Shared.LockType[] lock_block_deprecated, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.SECURITY_SEND_LOCKBLOCK;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDef.GetFWRevChange(RevChange.ARCHCUSTOM)) len_send = 4;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECURITY_SEND_LOCKBLOCK;
            if (rev < CommonDef.GetFWRevChange(RevChange.ARCHCUSTOM))
            {
                // Each of bytes 1..3 takes four consecutive entries, keeping bit 0 of each at bit
                // positions 0, 2, 4 and 6. Because those positions never overlap and the byte
                // starts at zero, += acts like OR. For example, if entries 4..7 have low bits
                // 1,0,1,1, byte 2 becomes 1+16+64 = 81.
                for (int l = 0; l < 3; l++)
                {
                    send_data[1 + l] += (byte)(((int)lock_block_deprecated[4 * l + 0]) & 1);
                    send_data[1 + l] += (byte)(((((int)lock_block_deprecated[4 * l + 1]) & 1) << 2));
                    send_data[1 + l] += (byte)(((((int)lock_block_deprecated[4 * l + 2]) & 1) << 4));
                    send_data[1 + l] += (byte)(((((int)lock_block_deprecated[4 * l + 3]) & 1) << 6));
                }

            }
            else
            {
                byte[] lockblock = new byte[20];
                SaveLockBlocksInMemory(lockblock, lock_params.blocks);
                Array.Copy(lockblock, 0, send_data, 1, 20);
            }
            return ErrorLog.OK;
        }
        /// <summary>
        /// SaveFeaturesInMemory serializes the feature locks into a 10-byte block, which is placed
        /// right after the opcode.
        /// </summary>
        public static ErrorLog Create_SendLockMapFunctions(ProtocolTypeMan protocol, Shared.LockStruct lock_funct, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.SECURITY_SEND_LOCKFUNCT;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECURITY_SEND_LOCKFUNCT;
            byte[] lockfunct = new byte[10];
            SaveFeaturesInMemory(lockfunct, lock_funct.features);
            Array.Copy(lockfunct, 0, send_data, 1, 10);
            return ErrorLog.OK;
        }
        /// <summary>
        /// Builds a signal-generator frame. Byte 1 packs flags, bytes 2..5 hold the frequency and
        /// bytes 6..9 hold the linear gain, both as 32-bit floats.
        /// </summary>
        public static ErrorLog Create_SendGenerateParams( ProtocolTypeMan protocol, uint rev, int dir, int iCh, int ch, Shared.GenerateParams param, bool bHoldType, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            byte op;
            Shared.GenerateType gtype;
            bool bch = false;
            len_send = LenSend.GENERATE_PININ_SETDATA;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            // ch == -1 selects all channels: both indexes reset to 0 so that typech[0] is read and
            // byte 1 carries index 0, and the all-channels bit is set.
            if (ch == -1) { ch = 0; iCh = 0; bch = true; }
            // Firmware below NMIDENT only has the input opcode and one global type. Pink noise is
            // sent there as OFF, and the all-channels bit is always set.
            if (rev < CommonDef.GetFWRevChange(RevChange.NMIDENT))
            {
                op = DevOpcode.GENERATE_PININ_SETDATA;
                gtype = param.type;
                if (gtype == Shared.GenerateType.PINKNOISE) gtype = Shared.GenerateType.OFF;
                bch = true;
            }
            else
            {
                if (dir == 0) op = DevOpcode.GENERATE_PININ_SETDATA; else op = DevOpcode.GENERATE_PINOUT_SETDATA;
                // Newer firmware chooses the input or output opcode from dir (0 means input). The
                // type follows the channel's typech entry: MUTED maps to PINKNOISE, SINE to
                // param.type, and anything else to OFF.
                if (param.typech[ch] == Shared.GenerateChannelType.MUTED) gtype = Shared.GenerateType.PINKNOISE; else if (param.typech[ch] == Shared.GenerateChannelType.SINE) gtype = param.type; else gtype = Shared.GenerateType.OFF;
            }
            if (rev >= CommonDef.GetFWRevChange(RevChange.GENERATE_HOLDTYPE))
            {
                // HOLD overrides any type chosen above, but only on firmware at or above
                // GENERATE_HOLDTYPE.
                if (bHoldType) gtype = Shared.GenerateType.HOLD;
            }
            send_data[0] = op;
            // Bit 7 is the all-channels flag, bits 4..6 are the type masked to 3 bits, and bits
            // 0..3 are iCh masked to 4 bits. For example, the flag set, a type value of 2 and iCh
            // 5 give 128+32+5 = 165.
            send_data[1] = (byte)((((bch? 1:0) & 1) << 7) + (((int)gtype & 7) << 4) + ((iCh) & 0xF));
            float f32 = (float)param.freq;
            byte[] b32 = BitConverter.GetBytes(f32);
            Array.Copy(b32, 0, send_data, 2, 4);
            // Gain arrives in dB and is sent as a linear factor of 10^(gain/20). So 0 dB gives 1.0
            // and -6 dB gives about 0.501.
            f32 = (float)Math.Pow(10.0, (param.gain / 20.0));
            b32 = BitConverter.GetBytes(f32);
            Array.Copy(b32, 0, send_data, 6, 4);
            return ErrorLog.OK;          
        }
        /// <summary>
        /// Byte 1 is the preset index. The label's chars, cut to low bytes and limited to
        /// DSPNAME_MAXLEN, start at byte 2. The first 4 bytes of info.id go to bytes 14..17.
        /// </summary>
        public static ErrorLog Create_SendPresetInfo(ProtocolTypeMan protocol, int pr, Shared.PresetInfo info, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.PRESET_SET_DATA;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.PRESET_SET_DATA;
            send_data[1] = (byte)pr;
            char [] name = info.label.ToCharArray();
            int cm = Math.Min(CommonDef.DSPNAME_MAXLEN, name.Length);
            for (int l = 0; l < cm; l++) send_data[2+l] = (byte)name[l];
            byte[] b32= BitConverter.GetBytes(info.id);
            Array.Copy(b32, 0, send_data, 14, 4);
            return ErrorLog.OK;
        }
        /// <summary>
        /// Load and save use different opcodes and frame lengths but share one layout: level in
        /// byte 1 and preset in byte 2.
        /// </summary>
        public static ErrorLog Create_SendLoadSavePreset(ProtocolTypeMan protocol, uint rev, bool bLoad, int lv, int pr, bool bCheckConf, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            byte op;
            if (bLoad)
            {
                op = DevOpcode.PRESET_SEND_LOAD;
                len_send = LenSend.PRESET_SEND_LOAD;
            }
            else
            {
                op = DevOpcode.PRESET_SEND_SAVE;
                len_send = LenSend.PRESET_SEND_SAVE;
            }
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = op;
            // Only the low 3 bits of the level are kept, so levels 0..7 are encoded and 9 wraps to
            // 1.
            send_data[1] = (byte)((lv) & 0x7);
            send_data[2] = (byte)pr;
            // On firmware at or above the HLMSG threshold, a load can set bit 7 of byte 1 to
            // request a configuration check. For example, lv 3 with bCheckConf gives 0x83. Saves
            // never set it.
            if(rev>=CommonDef.GetFWRevChange(RevChange.HLMSG) & bLoad) send_data[1] += (byte)((bCheckConf) ? 0x80 : 0x00);
            return ErrorLog.OK;
        }
        /// <summary>
        /// The reply length ignores the protocol. Firmware below WIZARDVALIDFLAG answers a clear
        /// with a single byte.
        /// </summary>
        public static ErrorLog Create_SendPresetClear(uint rev, int pr, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.PRESET_SEND_CLEAR;
            len_rcvd = LenRcvd.PRESET_SEND_CLEAR;
            if (rev < CommonDef.GetFWRevChange(RevChange.WIZARDVALIDFLAG)) len_rcvd = 0x01;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.PRESET_SEND_CLEAR;
            send_data[1] = (byte)pr;
            return ErrorLog.OK;
        }
        /// <summary>
        /// Preset indexes go on the wire one-based, so source 0 is sent as 1.
        /// </summary>
        public static ErrorLog Create_SendPresetCopy(ProtocolTypeMan protocol, int prsrc, int prdst, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.PRESET_SEND_COPY;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.PRESET_SEND_COPY;
            send_data[2] = (byte)(prsrc+1);
            send_data[3] = (byte)(prdst+1);
            return ErrorLog.OK;
        }
        /// <summary>
        /// Also one-based like copy, but this is a primary opcode, so the indexes sit at bytes 1
        /// and 2.
        /// </summary>
        public static ErrorLog Create_SendPresetSwap(ProtocolTypeMan protocol, int pr1, int pr2, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.PRESET_SEND_SWAP;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.PRESET_SEND_SWAP;
            send_data[1] = (byte)(pr1+1);
            send_data[2] = (byte)(pr2+1);
            return ErrorLog.OK;
        }
        /// <summary>
        /// Start and stop share the start frame's length; only the opcode differs.
        /// </summary>
        public static ErrorLog Create_SendIdentify(ProtocolTypeMan protocol, bool bStop, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.MISC_SEND_STARTIDENTIFY;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = bStop ? DevOpcode.MISC_SEND_STOPIDENTIFY: DevOpcode.MISC_SEND_STARTIDENTIFY;
            return ErrorLog.OK;
        }
        /// <summary>
        /// Builds the extended bypass-all frame. Firmware below ARCHCUSTOM2 gets a 10-byte frame,
        /// and bSpeaker is ignored there.
        /// </summary>
        public static ErrorLog Create_SendBypassAll(ProtocolTypeMan protocol, uint rev, bool[] bProtMask, bool bBypass, bool bSpeaker, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.IOMOD_SET_BYPASSALL;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDef.GetFWRevChange(RevChange.ARCHCUSTOM2)) { len_send = 10; bSpeaker = false; }
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.IOMOD_SET_BYPASSALL;
            // Bytes 2..5 are always all ones, bytes 6..9 are all ones unless the speaker group is
            // excluded, and bytes 10..13 are all ones only on newer firmware.
            for (int l = 0; l < 4; l++) send_data[2 + l] = (byte)0xFF;
            if (!bSpeaker) for (int l = 0; l < 4; l++) send_data[6 + l] = (byte)0xFF;
            if (rev >= CommonDef.GetFWRevChange(RevChange.ARCHCUSTOM2)) for (int l = 0; l < 4; l++) send_data[10 + l] = (byte)0xFF;
            // Between the ACTIVATEALL and MICFRONTREAR thresholds, byte 14 carries the inverted
            // bypass flag: 0 means bypass.
            if (rev >= CommonDef.GetFWRevChange(RevChange.ACTIVATEALL) & rev < CommonDef.GetFWRevChange(RevChange.MICFRONTREAR)) send_data[14] = (byte)(bBypass ? 0 : 1);
            if (rev >= CommonDef.GetFWRevChange(RevChange.MICFRONTREAR))
            {
                // The protection mask is packed LSB-first, 8 flags per byte, starting at byte 14.
                // Flag 10 lands in byte 15, bit 2. A mask of up to 24 flags stays in bytes 14..16,
                // and byte 17 takes the inverted bypass flag.
                for (int l = 0; l < bProtMask.Length; l++)
                {
                    int w = l / 8; int b = l % 8;
                    send_data[14 + w] += (byte)(((bProtMask[l] ? 1 : 0) ) << b);
                }
                send_data[17] = (byte)(bBypass ? 0 : 1);
            }
            return ErrorLog.OK;
        }
        /// <summary>
        /// Reuses the bypass-all frame to target a single channel. Only one bit is set, so all
        /// other channel bytes stay zero.
        /// </summary>
        public static ErrorLog Create_SendGainInBypass(ProtocolTypeMan protocol, uint rev, int iCh, bool bBypass, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.IOMOD_SET_BYPASSALL;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDef.GetFWRevChange(RevChange.ARCHCUSTOM2)) { len_send = 10; }
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.IOMOD_SET_BYPASSALL;
            // The channel index is split into a byte offset and a bit using NUMCHDSP_MAX. For
            // example, iCh = NUMCHDSP_MAX + 3 sets bit 3 (value 8) of byte 3.
            int w = iCh / CommonDef.NUMCHDSP_MAX;
            int b = iCh % CommonDef.NUMCHDSP_MAX;
            send_data[2 + w] = (byte)(1 << b);
            if (rev >= CommonDef.GetFWRevChange(RevChange.ARCHCUSTOM2))
            {
                send_data[14] = 4;//GAIN
                // Inverted flag: 0 requests bypass and 1 clears it.
                send_data[17] = (byte)(bBypass ? 0 : 1);
            }
            return ErrorLog.OK;
        }
        /// <summary>
        /// Builds the power-manager frame and reports the payload version through msg_ver. The
        /// version is V1 by default, and V0 with a 3-byte frame below POWERMANMSG_HL.
        /// </summary>
        public static ErrorLog Create_SetPowerStateManager(ProtocolTypeMan protocol, uint rev, int idMsg, bool bStandBy, bool bLowRTInfo, bool bStreaming, bool bMuteHW, ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
        {
            msg_ver = PayloadVerMan.V1; 
            len_send = LenSend.MISC_SEND_POWERMANAGER;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDef.GetFWRevChange(RevChange.POWERMANMSG_HL)) { msg_ver = PayloadVerMan.V0; len_send = 3; }
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.MISC_SEND_POWERMANAGER;
            // The old layout packs all flags into byte 2. Bit 0 is standby, bit 1 is the low
            // real-time-info flag, bit 2 is set when not streaming (only from MATRIX_MOD), and
            // bits 3 and 4 both mirror bMuteHW (only from MUTEHW).
            if (rev < CommonDef.GetFWRevChange(RevChange.POWERMANMSG_HL))
            {
                //MESSAGE ORIGINALE
                send_data[2] = (byte)(bStandBy ? 1 : 0);
                send_data[2] += (byte)(((bLowRTInfo ? 1 : 0) << 1));
                if (rev >= CommonDef.GetFWRevChange(RevChange.MATRIX_MOD)) send_data[2] += (byte)(((bStreaming ? 0 : 1) << 2));
                if (rev >= CommonDef.GetFWRevChange(RevChange.MUTEHW)) send_data[2] += (byte)(((bMuteHW ? 1 : 0) << 3) + ((bMuteHW ? 1 : 0) << 4));
            }
            else
            {
                // The new layout puts the 4-byte message id in bytes 2..5 and leaves bytes 6..12
                // zero. It packs the same flags into byte 13 without the per-revision gates. For
                // example, standby with mute while streaming gives 1+8+16 = 25.
                byte[] b32 = BitConverter.GetBytes(idMsg);
                Array.Copy(b32, 0, send_data, 2, 4);
                send_data[13] = (byte)(bStandBy ? 1 : 0);
                send_data[13] += (byte)(((bLowRTInfo ? 1 : 0) << 1));
                send_data[13] += (byte)(((bStreaming ? 0 : 1) << 2));
                send_data[13] += (byte)(((bMuteHW ? 1 : 0) << 3) + ((bMuteHW ? 1 : 0) << 4));
            }
            return ErrorLog.OK;
        }
        /// <summary>
        /// Writes the low 24 bits of ID in little-endian order by explicit shifts, independent of
        /// platform byte order. For example, 0x012345 becomes 0x45, 0x23, 0x01, and any higher bits
        /// are dropped.
        /// </summary>
        public static ErrorLog Create_GetLogEntry(int ID, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVICE_GET_LOGENTRY;
            len_rcvd = LenRcvd.DEVICE_ACK_LOGENTRY;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.DEVICE_GET_LOGENTRY;
            send_data[1] = (byte)((ID & (0xFF << 0))>>0);
            send_data[2] = (byte)((ID & (0xFF << 8))>>8);
            send_data[3] = (byte)((ID & (0xFF << 16))>>16);
            return ErrorLog.OK;
        }
        public static ErrorLog Create_SendClearLiveMem(ProtocolTypeMan protocol, int lv, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.LIVEMEM_SEND_CLEAR;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.LIVEMEM_SEND_CLEAR;
            // As in preset load/save, the live-memory level is kept to 3 bits.
            send_data[1] = (byte)((lv) & 0x7);
            return ErrorLog.OK;
        }
        /// <summary>
        /// The frame length is 5 header bytes plus the payload. The address is cut to 16 bits, so
        /// 0x12345 becomes 0x2345, and it goes into bytes 2..3. The type is masked to 3 bits in
        /// byte 4.
        /// </summary>
        public static ErrorLog Create_SendBTRecordFirmware(ProtocolTypeMan protocol, int mem_addr, byte type, byte[] data, int len_data, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = 0x5 + len_data;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.MISC_SEND_BTRECORDFW;
            ushort mem_addr_ = (ushort)mem_addr;
            byte [] addr = BitConverter.GetBytes(mem_addr_);
            Array.Copy(addr, 0, send_data, 2, addr.Length);
            send_data[4] = (byte)((type) & 0x7);
            // With no data or a zero length, only the header is sent. Otherwise data must hold at
            // least len_data bytes.
            if (data != null && len_data > 0) Array.Copy(data, 0, send_data, 5, len_data);
            return ErrorLog.OK;
        }
        public static ErrorLog Create_SendCopyLiveMem(ProtocolTypeMan protocol, uint rev, int srclv, int dstlv, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.LIVEMEM_SEND_COPY;
            len_rcvd = (protocol == ProtocolTypeMan.HLMSG) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.LIVEMEM_SEND_COPY;
            // Firmware below MASTERGAIN takes the literal opcode byte 0xEF for this command in
            // place of LIVEMEM_SEND_COPY.
            if (rev < CommonDef.GetFWRevChange(RevChange.MASTERGAIN)) send_data[0] = 0xEF;
            // The destination level goes in bits 3..5 and the source level in bits 0..2. For
            // example, source 2 and destination 5 give 40+2 = 42.
            send_data[1] = (byte)((((dstlv) & 0x7) << 3) + ((srclv) & 0x7));
            return ErrorLog.OK;
        }
        public static ErrorLog Create_GetInputHWRefLevel(uint rev, int ch, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVINFO_GET_INREFLVL;
            len_rcvd = LenRcvd.DEVINFO_ACK_INREFLVL;
            // Below CODEC_REFfromDEVICE the frame is only the two opcode bytes, with no channel,
            // and the reply length is the fixed 0xA1.
            if (rev < CommonDef.GetFWRevChange(RevChange.CODEC_REFfromDEVICE)) { len_send = 0x02; len_rcvd = 0xA1; }
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVINFO_GET_INREFLVL;
            // The channel is masked to 6 bits, so 0..63 pass unchanged and 70 is sent as 6.
            if (rev >= CommonDef.GetFWRevChange(RevChange.CODEC_REFfromDEVICE)) send_data[2] = (byte)(ch & 0x3F);
            return ErrorLog.OK;
        }

    }
}
