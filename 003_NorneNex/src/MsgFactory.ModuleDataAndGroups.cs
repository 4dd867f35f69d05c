/*
 * Builds request frames for a DSP device: each static method allocates a fresh byte array, puts an
 * opcode from DevOpcode in byte 0, packs its arguments into fixed offsets, and returns a send
 * length and a receive length through out parameters. Most builders compare the firmware revision
 * against CommonDef.GetFWRevChange thresholds to pick those lengths and the byte layout. Older
 * revisions get a compact frame with level, channel and flags bit-packed into one or two bytes.
 * Newer revisions put a 32-bit message id at bytes 2-5 and a 16-bit channel at bytes 7-8. No state
 * is shared between calls, and every method returns ErrorLog.SUCCEED.
 */
using System;
using System.Net.NetworkInformation;
using System.Text;

using Shared;

using CommonDefLibrary;


using NUCoreCommunication;

namespace veltaVik
{
    public partial class MsgFactory
    {
    
        //###############################################################################
        //# INITIAL REQUEST
        //###############################################################################

        public static ErrorLog Create_GetInModuleDataFromDSP(uint rev, int idMsg, int lv, int ch, int iCh, FWType fw_type, out Byte[] send_data, out int len_send, out int len_rcvd, out PayloadVerMan msg_ver)
        {
            // msg_ver keeps this value only when no branch below matches, which needs rev at or
            // above the 16CHANNEL and HLMSG thresholds and a firmware type other than NMA or NANC.
            msg_ver = PayloadVerMan.VER1_HARDWARE_LIVEDATA; //default

            len_send = LenSend.INMOD_GET_DATA;
            len_rcvd = LenRcvd.INMOD_ACK_DATA;
            // This is an else-if chain, so the first matching test wins. A revision below
            // 16CHANNEL gets 412 whatever fw_type is, and NMA or NANC firmware never reaches the
            // generic revision bands after it.
            if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL))
            {
                len_send = 2;
                len_rcvd = 412;
                msg_ver = PayloadVerMan.VER0_PRERIPPLE;
            }
            else if (fw_type == FWType.NMA)
            {
                len_send = 2;
                len_rcvd = LenRcvd.INMOD_ACK_DATA_NMA;
                msg_ver = PayloadVerMan.VER0_PRERIPPLE;
                // For NMA, the fixed sizes replace the NMA constant only below SOURCESnMORE; from
                // that revision on, LenRcvd.INMOD_ACK_DATA_NMA stays. len_send stays 2 even at
                // HLMSG and above, which matches the packed layout chosen later for these firmware
                // types.
                if (rev < CommonDef.GetFWRevChange(RevChange.MIXOVER)) len_rcvd = 504;
                else if (rev < CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE)) len_rcvd = 545;
                else if (rev < CommonDef.GetFWRevChange(RevChange.SOURCESnMORE)) len_rcvd = 550;

            }
            else if (fw_type == FWType.NANC)
            {
                len_send = 2;
                len_rcvd = LenRcvd.INMOD_ACK_DATA_NANC;
                msg_ver = PayloadVerMan.VER0_PRERIPPLE;
                // NANC follows the same pattern as NMA with its own sizes, and keeps
                // LenRcvd.INMOD_ACK_DATA_NANC from SOURCESnMORE on.
                if (rev < CommonDef.GetFWRevChange(RevChange.MIXOVER)) len_rcvd = 461;
                else if (rev < CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE)) len_rcvd = 502;
                else if (rev < CommonDef.GetFWRevChange(RevChange.SOURCESnMORE)) len_rcvd = 507;
            }
            else if (rev < CommonDef.GetFWRevChange(RevChange.MIXOVER))
            {
                len_send = 2;
                len_rcvd = 436;
                msg_ver = PayloadVerMan.VER0_PRERIPPLE;
            }
            else if (rev < CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE))
            {
                len_send = 2;
                len_rcvd = 477;
                msg_ver = PayloadVerMan.VER0_PRERIPPLE;
            }
            else if (rev < CommonDef.GetFWRevChange(RevChange.SOURCESnMORE))
            {
                len_send = 2;
                len_rcvd = 482;
                msg_ver = PayloadVerMan.VER0_PRERIPPLE;
            }
            else if (rev < CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
            {
                len_send = 2;
                len_rcvd = 519;
                msg_ver = PayloadVerMan.VER0_PRERIPPLE;
            }
            else if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                len_send = 2;
                len_rcvd = 601;
                msg_ver = PayloadVerMan.VER0_PRERIPPLE;
            }

            // The packed branch writes only byte 1, so a 2-byte frame suffices. The id-based
            // branch writes up to index 9, so it relies on LenSend.INMOD_GET_DATA being at least
            // 10.
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.INMOD_GET_DATA;
            if (fw_type == FWType.NMA || fw_type == FWType.NANC || rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                // Level goes in bits 4-6 and input channel in bits 0-3, with values masked
                // silently. For example, lv=2 and iCh=5 give (2<<4)+5 = 37 (0x25), and iCh=17
                // would wrap to 1.
                send_data[1] = (byte)((((lv) & 7) << 4) + ((iCh) & 15));
            }
            else
            {
                // BitConverter writes in host byte order, so idMsg=258 gives bytes 2-5 = 02 01 00
                // 00 on a little-endian machine. Bytes 1 and 6 stay zero, ch is narrowed to 16
                // bits, and lv is written whole without the 3-bit mask.
                Byte[] temp = BitConverter.GetBytes(idMsg);
                Array.Copy(temp, 0, send_data, 2, 4);
                temp = BitConverter.GetBytes((short)ch);
                Array.Copy(temp, 0, send_data, 7, 2);
                send_data[9] = (byte)lv;
            }

            return ErrorLog.SUCCEED;
        }



        /// <summary>
        /// No revision check here. Byte 1 carries only the level in bits 4-6. Byte 2 holds the mic
        /// index in the low nibble and the speaker index in the high nibble, so idxMic=3 and
        /// idxSpk=2 give 3+32 = 35.
        /// </summary>
        public static ErrorLog Create_GetANCIdentPath(int lv, int idxMic, int idxSpk, out byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.IDENT_GET_ANCPATH;
            len_rcvd = LenRcvd.IDENT_ACK_ANCPATH;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.IDENT_GET_ANCPATH;
            send_data[1] = (byte)((lv & 7) << 4);
            send_data[2] = (byte)((idxMic & 15) + ((idxSpk & 15) << 4));
            return ErrorLog.SUCCEED;
        }


        /// <summary>
        /// Uses the same mic/speaker nibble packing as the ident path, but the level is written raw
        /// into byte 1 instead of being shifted into bits 4-6.
        /// </summary>
        public static ErrorLog Create_GetANCAdaptFilter(int lv,int idxMic,int idxSpk,out byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.INMOD_GET_ANCWFILTER;
            len_rcvd = LenRcvd.INMOD_ACK_ANCWFILTER;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.INMOD_GET_ANCWFILTER;
            send_data[1] = (byte)lv;
            send_data[2] = (byte)((idxMic & 15) + ((idxSpk & 15) << 4));
            return ErrorLog.SUCCEED;

        }

        /// <summary>
        /// Same structure as the input-module request, with its own revision bands and no
        /// firmware-type branches. Any revision below HLMSG gets a 2-byte request and VER0 parsing,
        /// and the fixed reply size grows band by band.
        /// </summary>
        public static ErrorLog Create_GetOutModuleDataFromDSP(uint rev,int idMsg,int lv, int ch, int iCh, FWType fw_type,out Byte[] send_data, out int len_send, out int len_rcvd, out PayloadVerMan msg_ver)
        {
            len_send = LenSend.OUTMOD_GET_DATA;
            len_rcvd = LenRcvd.OUTMOD_ACK_DATA;
            msg_ver = PayloadVerMan.VER1_HARDWARE_LIVEDATA; //default
            if (rev < CommonDef.GetFWRevChange(RevChange.ATTACKTIME))
            {
                len_send = 2;
                len_rcvd = 948;
                msg_ver = PayloadVerMan.VER0_PRERIPPLE;
            }
            else if (rev < CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE))
            {
                len_send = 2;
                len_rcvd = 952;
                msg_ver = PayloadVerMan.VER0_PRERIPPLE;
            }
            else if (rev < CommonDef.GetFWRevChange(RevChange.EQDYN))
            {
                len_send = 2;
                len_rcvd = 961;
                msg_ver = PayloadVerMan.VER0_PRERIPPLE;
            }
            else if (rev < CommonDef.GetFWRevChange(RevChange.ZONEDATA_onMODULE))
            {
                len_send = 2;
                len_rcvd = 1105;
                msg_ver = PayloadVerMan.VER0_PRERIPPLE;
            }
            else if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                 len_send = 2;
	             len_rcvd = 1181;
                 msg_ver = PayloadVerMan.VER0_PRERIPPLE;
            }

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.OUTMOD_GET_DATA;
            // The layout test uses the same HLMSG threshold as the last length band, so the 2-byte
            // packed frame always pairs with len_send 2.
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                send_data[1] = (byte)((((lv) & 7) << 4) + ((iCh) & 15));
            }
            else
            {
                Byte[] temp = BitConverter.GetBytes(idMsg);
                Array.Copy(temp, 0, send_data, 2, 4);
                temp = BitConverter.GetBytes((short)ch);
                Array.Copy(temp, 0, send_data, 7, 2);
                send_data[9] = (byte)lv;
            }

            return ErrorLog.SUCCEED;
        }


        //###############################################################################
        //# FIR FILTER
        //###############################################################################
        #region FIR FILTER

        public static ErrorLog Create_GetFIRFIlterCustom(uint rev, int dir, int lv, int iCh, out Byte[] send_data, out int len_send, out int len_rcvd)
        {
            // Below HWPRESET the frame is 2 bytes and dir is ignored. From HWPRESET on, the
            // channel takes a full byte and direction moves into byte 2.
            len_send = LenSend.IOMOD_GET_FIRCUSTOM;
            len_rcvd = LenRcvd.IOMOD_ACK_FIRCUSTOM;
            if (rev < CommonDef.GetFWRevChange(RevChange.HWPRESET)) len_send = 2;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.IOMOD_GET_FIRCUSTOM;
            if (rev < CommonDef.GetFWRevChange(RevChange.HWPRESET))
            {
                // Channel goes in bits 0-3 and level in bits 4-6, both masked.
                send_data[1] = (byte)((iCh & 15) + ((lv & 7) << 4));
            }
            else
            {
                send_data[1] = (byte)iCh;
                send_data[2] = (byte)((lv & 7) << 4);
                // Bit 7 is set only when dir is 0. For example, dir=0 and lv=1 give 16+128 = 144;
                // any nonzero dir leaves bit 7 clear.
                send_data[2] += (byte)((dir == 0 ? 128 : 0));
            }
            return ErrorLog.SUCCEED;
        }

        /// <summary>
        /// Uses the same opcode as the short form but a fixed high-level length. Indices up to 12
        /// are written, so LenSend.IOMOD_GET_FIRCUSTOM_HL must be at least 13.
        /// </summary>
        public static ErrorLog Create_GetFIRFIlterCustom_HL(uint rev, int idMsg, bool bPercetpBlock, int dir, int lv, int iCh, int iPg, int iPkg, out Byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.IOMOD_GET_FIRCUSTOM_HL;
            len_rcvd = LenRcvd.IOMOD_ACK_FIRCUSTOM_HL;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.IOMOD_GET_FIRCUSTOM;
            Byte[] temp = BitConverter.GetBytes(idMsg);
            Array.Copy(temp, 0, send_data, 2, 4);
            send_data[6] = (byte)iPg;
            send_data[7] = (byte)iCh;
            send_data[8] = (byte)lv;
            // Only the low 5 bits of the package index are kept (iPkg=33 becomes 1), and bit 7
            // marks dir == 0, as in the short form.
            send_data[11] = (byte)(iPkg & 31);
            send_data[11] += (byte)((dir == 0 ? 128 : 0));
            if (rev >= CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR))
            {
                // The array is freshly zeroed, so += acts as a plain store. Below
                // PERCEPTBLOCKwFIR, byte 12 stays 0 whatever bPercetpBlock is.
                send_data[12] += (byte)(bPercetpBlock ? 128 : 0);
            }
            return ErrorLog.SUCCEED;
        }

        public static ErrorLog Create_GetFIRFilter(uint rev, int dir, int lv, int iCh, out Byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.IOMOD_GET_FIRFILTER;
            len_rcvd = LenRcvd.IOMOD_ACK_FIRFILTER;
            // Only the expected reply size depends on revision; the request length and layout are
            // the same for all revisions.
            if (rev < CommonDef.GetFWRevChange(RevChange.FIR_UPDATING)) len_rcvd = 33;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.IOMOD_GET_FIRFILTER;
            send_data[1] = (byte)iCh;
            send_data[2] = (byte)((lv & 7) << 4);
            // Byte 2 uses the same packing as the custom FIR request: level in bits 4-6, and bit 7
            // set for dir == 0.
            send_data[2] += (byte)((dir == 0 ? 128 : 0));

            return ErrorLog.SUCCEED;
        }
        #endregion
        //###############################################################################
        //###############################################################################

        //###############################################################################
        //# EQ
        //###############################################################################
        #region EQ
        public static ErrorLog Create_GetEQParams(uint rev, int idMsg, ApplicationTab tab, int lv, int iCh, out Byte[] send_data, out int len_send, out int len_rcvd, ref PayloadVerMan msg_ver)
        {
            // msg_ver is a ref parameter that this method never assigns, so the caller's value
            // passes through unchanged.
            len_send = LenSend.IOMOD_GET_EQ;
            len_rcvd = LenRcvd.IOMOD_ACK_EQ;

            // Revisions below PERCEPTBLOCKwFIR use a 9-byte request with a 493-byte reply and the
            // packed layout below.
            if (rev < CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR))
            {
                len_send = 9;
                len_rcvd = 493;
            }

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.IOMOD_GET_EQ;
            //dynamic EQ pre or post
            Boolean isEQPreDynamics = false;
            // Flag defaults apply to any other tab (dynamic bit 1, sub bit 0).
            // INputCHANNEL_PARAMETERS_DYNAMIC_EQ matches both tests and ends with dynamic 0, sub
            // 1.
            int iEQDynamic = 1;
            if (tab == ApplicationTab.OUTputSPEAKER_PARAMETERS_DYNAMIC_PRESET_EQ || tab == ApplicationTab.INputCHANNEL_PARAMETERS_DYNAMIC_EQ) iEQDynamic = 0;
            int iSubEQDynamic = 0;
            if (tab == ApplicationTab.OUTputSPEAKER_PARAMETERS_SUB_DYNAMIC_EQ || tab == ApplicationTab.INputCHANNEL_PARAMETERS_DYNAMIC_EQ) iSubEQDynamic = 1;

            // This test runs last, so the group tab overrides both flags to 0 and sets the
            // pre-dynamics flag.
            if (tab == ApplicationTab.GROUP_PARAMETERS_DYNAMIC_EQ) //Group EQ Pre
            {
                isEQPreDynamics = true;
                iEQDynamic = 0;
                iSubEQDynamic = 0;
            }

            
            // The packed layout has no slot for isEQPreDynamics, so the group pre flag is lost on
            // these revisions. For example, a default tab with lv=2 gives byte 2 = 32+128 = 160.
            if (rev < CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR))
            {
                send_data[1] = (byte)((iCh));
                send_data[2] = (byte)((lv & 7) << 4);
                send_data[2] += (byte)((iEQDynamic & 1) << 7);

                send_data[2] += (byte)((iSubEQDynamic & 1) << 3);
            }
            else
            {
                // Id and channel sit at the same offsets as in the module-data requests. Byte 10
                // holds sub in bit 3, pre in bit 6 and dynamic in bit 7; the group tab gives 0x40.
                // LenSend.IOMOD_GET_EQ must be at least 11.
                Byte[] temp = BitConverter.GetBytes(idMsg);
                Array.Copy(temp, 0, send_data, 2, 4);
                temp = BitConverter.GetBytes((short)iCh);
                Array.Copy(temp, 0, send_data, 7, 2);
                send_data[9] = (byte)lv;
                send_data[10] += (byte)((iSubEQDynamic & 1) << 3);
                send_data[10] += (byte)((isEQPreDynamics ? 1 : 0) << 6);
                send_data[10] += (byte)((iEQDynamic & 1) << 7);
            }
            return ErrorLog.SUCCEED;
        }
        #endregion
        //###############################################################################
        //###############################################################################

        //###############################################################################
        //# LIVE MEMORY
        //###############################################################################

        #region LIVE MEMORY
        public static ErrorLog Create_GetLiveMemParams(FWType fw_type, int lv, out Byte[] send_data, out int len_send, out int len_rcvd)
        {
            // Only the reply size depends on firmware type, with NANC getting its own constant.
            // The request is always the opcode plus the level in the low 3 bits.
            len_send = LenSend.LIVEMEM_GET_DATA;
            len_rcvd = LenRcvd.LIVEMEM_ACK_DATA;
            if (fw_type == FWType.NANC)
            {
                len_rcvd = LenRcvd.LIVEMEM_ACK_DATA_NANC;
            }

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.LIVEMEM_GET_DATA;
            send_data[1] = (byte)((lv & 7));
            return ErrorLog.SUCCEED;
        }
        #endregion
        //################################################################################
        //################################################################################

        //################################################################################
        //# GROUPS
        //################################################################################
        #region GROUP
        
        public static ErrorLog Create_GetGroupDataFromDSP(uint rev, int lv, int idx_group, out Byte[] send_data, out int len_send, out int len_rcvd)
        {
            // Below PROTnRIPPLE the reply shrinks to 76 bytes. The group index is written
            // unmasked, so values above 255 wrap.
            len_send = LenSend.GROUP_GET_DATA;
            len_rcvd = LenRcvd.GROUP_ACK_DATA;
            if (rev < CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE)) len_rcvd = 76;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.GROUP_GET_DATA;
            send_data[1] = (byte)idx_group;
            send_data[2] = (byte)((lv & 7));
            return ErrorLog.SUCCEED;
        }

        /// <summary>
        /// grouplist must hold at least CommonDef.NUMDEVGROUP_MAX entries or indexing throws. Each
        /// slot writes its group ID at byte 2+i, or 255 for an empty slot.
        /// </summary>
        public static ErrorLog Create_SendGroupList(ProtocolTypeMan protocol, int ch, object[] grouplist, out Byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.GROUP_SET_DEVLIST;
            // This pattern recurs in every setter: the IN_DSP protocol expects the short ACK size,
            // and any other protocol expects the HL ACK size.
            len_rcvd = (protocol == ProtocolTypeMan.IN_DSP ? LenRcvd.MISC_SEND_ACKOK : LenRcvd.MISC_SEND_ACKOK_HL);

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.GROUP_SET_DEVLIST;
            send_data[1] = (byte)(ch & 15);
            for (int i = 0; i < CommonDef.NUMDEVGROUP_MAX; i++)
            {
                if (grouplist[i] != null)
                {
                    // A non-null entry that is not a GroupParams makes the as-cast yield null, so
                    // the property access throws.
                    send_data[2 + i] = (byte)((grouplist[i] as GroupParams).ID);
                    char[] name = (grouplist[i] as GroupParams).label.ToCharArray();
                    int len = Math.Min(CommonDef.DSPNAME_MAXLEN, name.Length);
                    // Each label takes a fixed DSPNAME_MAXLEN block starting at byte 10; slot 1
                    // starts at 10+DSPNAME_MAXLEN. Longer labels are cut, shorter ones leave zero
                    // bytes, and each char keeps only its low 8 bits.
                    for (int j = 0; j < len; j++) send_data[10 + i * CommonDef.DSPNAME_MAXLEN + j] = (byte)name[j];
                }
                else
                {
                    send_data[2 + i] = 255;
                }
            }

            return ErrorLog.SUCCEED;
        }

        public static ErrorLog Create_SendGroupLabel(ProtocolTypeMan protocol, int idx_group, string label, out Byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.GROUP_SET_LABEL;
            len_rcvd = (protocol == ProtocolTypeMan.IN_DSP ? LenRcvd.MISC_SEND_ACKOK : LenRcvd.MISC_SEND_ACKOK_HL);

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.GROUP_SET_LABEL;
            send_data[1] = (byte)idx_group;
            // The label is truncated to DSPNAME_MAXLEN and copied from byte 2 with the same
            // low-byte char conversion; a null label throws here.
            char[] name = label.ToCharArray();
            int len = Math.Min(CommonDef.DSPNAME_MAXLEN, name.Length);
            for (int j = 0; j < len; j++) send_data[2 + j] = (byte)name[j];

            return ErrorLog.SUCCEED;
        }

        public static ErrorLog Create_SendGroupEQ(ProtocolTypeMan protocol, uint rev,  bool bUDPMsg, int idx, int iBand, PEQFilterParams param, out Byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.GROUP_SET_PEQ;
            len_rcvd = (protocol == ProtocolTypeMan.IN_DSP ? LenRcvd.MISC_SEND_ACKOK : LenRcvd.MISC_SEND_ACKOK_HL);
            // The 16-byte short frame holds exactly the opcode, index, band, flag byte and three
            // floats, used only for old revisions on a non-UDP link.
            if (rev < CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE) && !bUDPMsg) len_send = 16;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.GROUP_SET_PEQ;
            send_data[1] = (byte)idx;
            send_data[2] = (byte)((iBand) & 15);
            // Byte 3 packs enable into bit 6 and the filter type into bits 0-5; the band in byte 2
            // is masked to 0-15.
            send_data[3] = (byte)((((param.enable ? 1 : 0) & 1) << 6) + (((int)param.type) & 0x3f));
            float temp;
            // For shelf and notch types the first float is derived from ripple instead of gain.
            // Either way, dB is converted to a linear factor as 10^(x/20), so 6 dB gives about
            // 1.995 and -20 dB gives 0.1.
            if (param.type == EQFilterType.LOWSHELF || param.type == EQFilterType.LOWSHELF_timedomain || param.type == EQFilterType.HIGHSHELF || param.type == EQFilterType.HIGHSHELF_timedomain || param.type == EQFilterType.NOTCH)
            {
                temp = (float)Math.Pow(10.0, param.ripple / 20.0);
            }
            else
            {
                temp = (float)Math.Pow(10.0, param.gain / 20.0);
            }
            Byte[] b = BitConverter.GetBytes(temp);
            Array.Copy(b, 0, send_data, 4, 4);
            temp = param.Q;
            b = BitConverter.GetBytes(temp);
            Array.Copy(b, 0, send_data, 8, 4);
            temp = (float)param.freq;
            b = BitConverter.GetBytes(temp);
            Array.Copy(b, 0, send_data, 12, 4);
            // From PROTnRIPPLE on, the protection mode (2 bits) and the linear ripple are appended
            // at bytes 16-20. On an old revision over UDP the full-length frame is sent with those
            // bytes left zero.
            if (rev >= CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE))
            {
                send_data[16] = (byte)((int)param.prot & 0x3);
                temp = (float)Math.Pow(10.0, param.ripple / 20.0);
                b = BitConverter.GetBytes(temp);
                Array.Copy(b, 0, send_data, 17, 4);
            }

            return ErrorLog.SUCCEED;
        }

        public static ErrorLog Create_SendGroupGainDelay(ProtocolTypeMan protocol, uint rev, bool bUDPMsg, int idx, double val, bool bGain, out Byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.GROUP_SET_GAINDELAY;
            len_rcvd = (protocol == ProtocolTypeMan.IN_DSP ? LenRcvd.MISC_SEND_ACKOK : LenRcvd.MISC_SEND_ACKOK_HL);
            // The 7-byte short frame fits exactly opcode, index, selector and one float.
            if (rev < CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE) && !bUDPMsg) len_send = 7;


            send_data = new byte[len_send];
            send_data[0] = DevOpcode.GROUP_SET_GAINDELAY;
            send_data[1] = (byte)idx;
            // The selector is 1 for a gain value and 0 for a delay value. val is narrowed from
            // double to float, so it carries single-precision accuracy.
            send_data[2] = (byte)(bGain ? 1 : 0);
            float temp = (float)val;
            Byte[] b = BitConverter.GetBytes(temp);
            Array.Copy(b, 0, send_data, 3, 4);

            return ErrorLog.SUCCEED;
        }

        public static ErrorLog Create_SendGroupParamsEnable(ProtocolTypeMan protocol, uint rev, bool bUDPMsg, int idx, GroupPresetParams param, out Byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.GROUP_SET_ENABLE;
            len_rcvd = (protocol == ProtocolTypeMan.IN_DSP ? LenRcvd.MISC_SEND_ACKOK : LenRcvd.MISC_SEND_ACKOK_HL);
            // The 3-byte short frame is opcode, index and the flag byte.
            if (rev < CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE) && !bUDPMsg) len_send = 3;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.GROUP_SET_ENABLE;
            send_data[1] = (byte)idx;
            send_data[2] += (byte)((param.bEnableGAIN ? 1 : 0) & 1);
            send_data[2] += (byte)(((param.bEnableDELAY ? 1 : 0) & 1) << 1);
            send_data[2] += (byte)(((param.bEnableEQ ? 1 : 0) & 1) << 2);
            // Bit 3 is inverted: it is set when the group is not bypassed. For example, gain and
            // EQ enabled with no bypass and no mute give 1+4+8 = 13.
            send_data[2] += (byte)(((param.bBypass ? 0 : 1) & 1) << 3);
            // The mute bit 4 is sent only from MUTEGROUP on; older revisions leave it clear.
            if (rev >= CommonDef.GetFWRevChange(RevChange.MUTEGROUP))
                send_data[2] += (byte)(((param.bMute ? 1 : 0) & 1) << 4);

            return ErrorLog.SUCCEED;
        }
#endregion
        //################################################################################
        //################################################################################

        //################################################################################
        //# GENERAL UTIL
        //################################################################################

        public static ErrorLog Create_SendFreezeDisplay(ProtocolTypeMan protocol, Boolean bFreeze, out Byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.DISPLAY_SEND_FREEZE;
            len_rcvd = (protocol == ProtocolTypeMan.IN_DSP ? LenRcvd.MISC_SEND_ACKOK : LenRcvd.MISC_SEND_ACKOK_HL);

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.DISPLAY_SEND_FREEZE;
            // Byte 1 is 1 to freeze and 0 otherwise.
            send_data[1] = (byte)((bFreeze ? 1 : 0) & 1);

            return ErrorLog.SUCCEED;
        }

        public static ErrorLog Create_InitSync(ProtocolTypeMan protocol, uint rev, Boolean[] bLiveUsed, int curr_live, out Byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.MISC_SEND_INITSYNC;
            len_rcvd = (protocol == ProtocolTypeMan.IN_DSP ? LenRcvd.MISC_SEND_ACKOK : LenRcvd.MISC_SEND_ACKOK_HL); ;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.MISC_SEND_INITSYNC;
            // Below MASTERGAIN the opcode byte is replaced by the literal 230 in place of
            // DevOpcode.MISC_SEND_INITSYNC.
            if (rev < CommonDef.GetFWRevChange(RevChange.MASTERGAIN)) send_data[0] = 230;
            // The current live slot takes bits 0-2.
            send_data[1] = (byte)(curr_live & 7);
            // Entries 1 to 5 map to bits 3 to 7, each set when that slot is unused. bLiveUsed[0]
            // is never read, and the array needs at least 6 entries. For example, curr_live=2 with
            // only entry 2 unused gives 2+16 = 18.
            for (int i = 1; i < 6; i++)
            {
                send_data[1] += (byte)((((bLiveUsed[i] ? 0 : 1)) & 1) << (3 + i-1)); 
            }

            return ErrorLog.SUCCEED;
        }

        public static ErrorLog Create_SendInputPinSettings(ProtocolTypeMan protocol, uint rev, int idMsg, int lv, int ch, int iCh, PinInInfo pinin,  out Byte[] send_data, out int len_send, out int len_rcvd, out PayloadVerMan msg_ver)
        {
            msg_ver = PayloadVerMan.VER1_HARDWARE_LIVEDATA; //default

            len_send = LenSend.PININ_SET_DATA;
            len_rcvd = (protocol == ProtocolTypeMan.IN_DSP ? LenRcvd.MISC_SEND_ACKOK : LenRcvd.MISC_SEND_ACKOK_HL);
            // Request length grows with revision: 2 bytes below SOURCESnMORE, 3 below MATRIX_MOD,
            // 33 below HLMSG, and the LenSend constant after that. Every band below HLMSG is
            // parsed as VER0.
            if (rev < CommonDef.GetFWRevChange(RevChange.SOURCESnMORE))
            {
                msg_ver = PayloadVerMan.VER0_PRERIPPLE;
                len_send = 2;
            }
            else if (rev < CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
            {
                msg_ver = PayloadVerMan.VER0_PRERIPPLE;
                len_send = 3;
            }
            else if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                msg_ver = PayloadVerMan.VER0_PRERIPPLE;
                len_send = 33;
            }

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.PININ_SET_DATA;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                // Channel goes in bits 0-3, enable in bit 4 and mute in bit 5. Solo is added in
                // bit 6 only from CHANNELSOLO_ONDSP.
                send_data[1] = (byte)((((pinin.mute ? 1 : 0) & 1) << 5) + (((pinin.enable ? 1 : 0) & 1) << 4) + ((iCh) & 15));
                if (rev >= CommonDef.GetFWRevChange(RevChange.CHANNELSOLO_ONDSP))
                    send_data[1] += (byte)(((pinin.solo ? 1 : 0) & 1) << 6);
                // The source index byte is written only when the frame has grown past 2 bytes, and
                // the source side byte only at the MATRIX_MOD length or longer. Both are masked to
                // 6 bits.
                if (rev >= CommonDef.GetFWRevChange(RevChange.SOURCESnMORE))
                    send_data[2] = (byte)((pinin.source_idx & 0x3f));
                if (rev >= CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
                    send_data[3] = (byte)((((int)pinin.source_side) & 0x3f));
            }
            else
            {
                Byte[] temp = BitConverter.GetBytes(idMsg);
                Array.Copy(temp, 0, send_data, 2, 4);
                temp = BitConverter.GetBytes((short)ch);
                Array.Copy(temp, 0, send_data, 7, 2);
                // Byte 13 reuses the packed flag positions (bits 4-6) without the channel. Source
                // side goes in byte 15, and the source index widens to 16 bits at bytes 16-17.
                send_data[13] = (byte)(((pinin.enable ? 1 : 0) & 1) << 4);
                send_data[13] += (byte)(((pinin.mute ? 1 : 0) & 1) << 5);
                send_data[13] += (byte)(((pinin.solo ? 1 : 0) & 1) << 6);
                send_data[15] = (byte)((((int)pinin.source_side) & 0x3f));
                temp = BitConverter.GetBytes((short)pinin.source_idx);
                Array.Copy(temp, 0, send_data, 16, 2);

            }
            return ErrorLog.SUCCEED;
        }


        public static ErrorLog Create_SendPinLabel(ProtocolTypeMan protocol, int direction, int lv, int ch, char[] name, out Byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.PININ_SET_LABEL;
            len_rcvd = (protocol == ProtocolTypeMan.IN_DSP ? LenRcvd.MISC_SEND_ACKOK : LenRcvd.MISC_SEND_ACKOK_HL);

            send_data = new byte[len_send];
            // A direction of 0 selects the input-label opcode, and any other value selects the
            // output-label opcode.
            if (direction == 0) send_data[0] = DevOpcode.PININ_SET_LABEL;
            else send_data[0] = DevOpcode.PINOUT_SET_LABEL;
            // The channel is masked to 0-15. The name is cut to DSPNAME_MAXLEN and copied from
            // byte 2 keeping each char's low byte; a null name throws.
            send_data[1] = (byte)((ch & 15));
            int len = Math.Min(CommonDef.DSPNAME_MAXLEN, name.Length);
            for (int j = 0; j < len; j++) send_data[2 + j] = (byte)name[j];

            return ErrorLog.SUCCEED;
        }
    }
}
