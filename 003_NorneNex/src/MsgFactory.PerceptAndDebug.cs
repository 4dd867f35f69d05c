using System;
using System.Collections.Generic;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{

    public partial class MsgFactory
    {
        public static ErrorLog Create_GetDebugData(byte[] data, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // Both lengths are set before the buffer is allocated, so the caller learns the
            // request size and the expected reply size from the same call. The reply length comes
            // from LenRcvd.DEVICE_ACK_DEBUGDATA and does not depend on what is in data.
            len_send = LenSend.DEVICE_GET_DEBUGDATA;
            len_rcvd = LenRcvd.DEVICE_ACK_DEBUGDATA;

            send_data = new byte[len_send];


            // Debug requests go out as a two-byte secondary opcode pair, with the caller's payload
            // copied from index 2. data.Length must not exceed len_send minus 2, or Array.Copy
            // throws. The method returns 0 and has no other result code.
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_GET_DEBUGDATA;
            Array.Copy(data, 0, send_data, 2, data.Length);

            return 0;

        }


        /*---------- Outport percept block --------------------------------------*/
        public static ErrorLog Create_SendPerceptBlockParams(ProtocolTypeMan protocol, uint rev, int ch, PerceptChannelParams param, bool bypass, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // The request length is fixed, but the expected acknowledgement length depends on the
            // protocol. PROTOCOL_HIGHLAYER expects MISC_SEND_ACKOK_HL, and every other protocol
            // expects MISC_SEND_ACKOK.
            len_send = LenSend.OUTMOD_SET_PERCEPTBLK;
            if(protocol == ProtocolTypeMan.PROTOCOL_HIGHLAYER)
                len_rcvd = LenRcvd.MISC_SEND_ACKOK_HL;
            else
                len_rcvd = LenRcvd.MISC_SEND_ACKOK;

            // A new array starts zeroed. The channel bit and the `+=` and `|=` updates below
            // depend on that, because they add onto zero.
            send_data = new byte[len_send];


            send_data[0] = DevOpcode.OUTMOD_SET_PERCEPTBLK;
            // The channel becomes one bit in a mask that starts at byte 1. It sets bit `ch %
            // NUMCHDSP_MAX` of byte `1 + ch / NUMCHDSP_MAX`. Byte 5 holds the filter type, so the
            // mask has to stay within bytes 1 to 4. Any bit position of 8 or more is lost when the
            // shifted value is cast to byte.
            int d = ch / CommonDef.NUMCHDSP_MAX;
            int u = ch % CommonDef.NUMCHDSP_MAX;
            send_data[1 + d] += (byte)(1 << u);
            send_data[5] = 0; // filter type
            // Byte 6 starts at 0 when bypassed and at 1 otherwise, and the filter cases add to it.
            // For example, PERCEPTFILTER_25HZ24DB with no bypass gives 1 + 6 = 7, and with bypass
            // gives 6.
            send_data[6] = (byte) (bypass ? 0 : 1); // perceptType

            // A filter type with no case here leaves byte 5 at 0 and byte 6 at its bypass value.
            switch (param.type)
            {
                // Byte 5, the filter-type field, is only filled when rev is at least the
                // PERCEPTBLOCKwFIR revision; older firmware gets 0. Here `|= 2` gives the same
                // result as `+= 2` because byte 5 is still 0.
                case (PerceptFilterTypeMan)PerceptFilterTypeMan.PERCEPTFILTER_25HZ12DB:
                    if (rev >= CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR))
                        send_data[5] |= 2;
                    send_data[6] += 2;
                    break;
                case (PerceptFilterTypeMan) PerceptFilterTypeMan.PERCEPTFILTER_25HZ24DB:
                    if (rev >= CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR))
                        send_data[5] += 2;
                    send_data[6] += 6;
                    break;
                case (PerceptFilterTypeMan) PerceptFilterTypeMan.PERCEPTFILTER_35HZ24DB:
                    if (rev >= CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR))
                        send_data[5] += 2;
                    send_data[6] += 10;
                    break;
                case (PerceptFilterTypeMan) PerceptFilterTypeMan.PERCEPTFILTER_35HZ24DB_RESET:
                    if (rev >= CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR))
                        send_data[5] += 2;
                    // This type depends on a second revision gate. At or above
                    // PERCEPT_PERCHANNELPROC it adds 14, otherwise 6. So a non-bypassed channel on
                    // newer firmware sends 15, and on older firmware sends 7.
                    if (rev >= CommonDef.GetFWRevChange(RevChange.PERCEPT_PERCHANNELPROC))
                        send_data[6] += 14;
                    else
                        send_data[6] += 6;
                    break;
                // This type only changes byte 5, and only on FIR-capable firmware. Byte 6 keeps
                // its bypass value.
                case (PerceptFilterTypeMan) PerceptFilterTypeMan.PERCEPTFILTER_45HZ12DB_RESET:
                    if (rev >= CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR))
                        send_data[5] += 1;
                    break;
                case (PerceptFilterTypeMan) PerceptFilterTypeMan.PERCEPTFILTER_25HZ18DB:
                    if (rev >= CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR))
                        send_data[5] += 3;
                    send_data[6] += 2;
                    break;
            } //end of switch
            // The gain is converted from decibels to a linear factor, 10^(dB/20); for example 6 dB
            // gives about 1.995 and -20 dB gives 0.1. Phase inversion is encoded by negating that
            // factor. The four float bytes go to offsets 7 to 10 in the host's byte order, as
            // produced by BitConverter.
            Single floatval = (Single)Math.Pow(10, (param.gain.gain / 20));
            if (param.gain.bPhaseInv == true) floatval *= -1;
            byte[] readBuffer = BitConverter.GetBytes(floatval);
            Array.Copy(readBuffer, 0, send_data, 7, 4);

            // The delay time is sent as a 32-bit float at offsets 11 to 14, so len_send must be at
            // least 15.
            floatval = (Single)param.delay.delay_time;
            readBuffer = BitConverter.GetBytes(floatval);
            Array.Copy(readBuffer, 0, send_data, 11, 4);
            return 0;
        }



        /// <summary>
        /// The channel keeps only its low 6 bits (0 to 63) in byte 1. lv keeps only its low 3 bits
        /// and moves into bits 4 to 6 of byte 2. For example, ch 70 becomes 6, and lv 3 becomes
        /// 0x30.
        /// </summary>
        public static ErrorLog Create_GetPerceptBlockParams(int lv, int ch, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.OUTMOD_GET_PERCEPTBLK;
            len_rcvd = LenRcvd.OUTMOD_ACK_PERCEPTBLK;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.OUTMOD_GET_PERCEPTBLK;
            send_data[1] = (byte)(ch & 0x3F);
            send_data[2] = (byte)((lv & 0x7) << 4);

            return 0;
        }


        /// <summary>
        /// Bytes 2 to 12 stay zero. Each id is cast to one byte, so only its low 8 bits are kept.
        /// Ids are written from offset 13 across a 32-slot area, and unused slots are filled with
        /// 0xFF. With 3 ids, bytes 13 to 15 hold the ids and bytes 16 to 44 hold 0xFF. With more
        /// than 32 ids, the fill loop does not run and the writes run past slot 32.
        /// </summary>
        public static ErrorLog Create_GetAnalogParamsTestReport(List < int > id_list, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVICE_GET_ANALOGVALTEST;
            len_rcvd = LenRcvd.DEVICE_ACK_ANALOGVALTEST;

            send_data = new byte[len_send];

            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_GET_ANALOGVALTEST;

            for (int i=0; i < id_list.Count; i++)
                send_data[13 + i] = (byte) id_list[i];
            for (int i = id_list.Count; i < 32; i++)
                send_data[13 + i] = 0xff;


            return 0;
        }


		/// <summary>
		/// Flattens one band of an EQ setup into separate ref outputs, with gains turned into
		/// linear factors. Each handled eqtype assigns every output. An eqtype not handled here
		/// assigns none of them, so the outputs keep whatever values the caller passed in.
		/// </summary>
		static void ExtractDataFromEqStrucutre( EQChannelParams eq, EQType eqtype, int iBand, ref bool enable, ref float gain, ref float freq, ref float q, ref int type, ref int prot, ref float ripple, ref float spk_freq, ref float spk_q)
        {
            if (eqtype == EQType.EQ_30BAND_GEQ)
            {
                /*---- Copy from GEQ setting to PEQ setting ------*/
                if (iBand < CommonDef.NUMBAND_GEQ30)
                {
                    enable = true;
                    // A graphic EQ band is presented as an always-enabled peak filter, type 21.
                    // Its frequency is looked up from Defines.freqC by band index and its Q is 0.
                    gain = (float)(Math.Pow(10, (eq.geq30[iBand].gain / 20)));
                    freq = Defines.freqC[(int)iBand]; //  iband equals to indx
                    q = 0;
                    type = 21; // PEAK
				}
				else
				{
                    // Band indexes at or beyond NUMBAND_GEQ30 come back disabled with all values
                    // zeroed.
                    enable = false;
                    gain = 0;
                    freq = 0;
                    q = 0;
                    type = 0;
                }

                /*---- invalid for GEQ -------*/
                prot = 0; // X. GEQ doesn't have PROT
                ripple = 0;
                spk_freq = 0;
                spk_q = 0;
            }
            else if (eqtype == EQType.EQ_5BAND_PEQ)
            {
                if (iBand < CommonDef.NUMBAND_PEQ5)
                {
                    enable = eq.peq5[iBand].enable;
                    gain = (float)(Math.Pow(10, (eq.peq5[iBand].gain / 20)));
                    freq = eq.peq5[iBand].freq;
                    q = eq.peq5[iBand].Q;

                    type = (int) eq.peq5[iBand].type;
                    // For types 7, 9, 11, 13 and 15, the gain output carries the linear ripple
                    // instead of the band gain; for example, a 0.5 dB ripple gives about 1.059.
                    // Type 24 carries the speaker frequency in the gain output instead.
                    if ((type == 7) || (type == 11) || (type == 9) || (type == 13) || (type == 15))
                    {
                        gain = (float)Math.Pow(10, (eq.peq5[iBand].ripple/ 20));
                    }
                    else if (type == 24)  // Spk Prot Filter use s freq
                    {
                        gain = eq.speaker_freq;
                    }
                    prot = (int)eq.peq5[iBand].prot;
                    // The ripple output is always the linear ripple, whatever the type. Only the
                    // gain output changes meaning by type.
                    ripple = (float)Math.Pow(10, (eq.peq5[iBand].ripple / 20));

                    spk_freq = eq.speaker_freq;
                    spk_q = eq.speaker_q;
                }
                else
                {
                    enable = false;
                    gain = 0;
                    freq = 0;
                    q = 0;
                    type = 0;

                    prot = 0;
                    ripple = 0;
                    spk_freq = 0;
                    spk_q = 0;

                }

            }
			else if  ((eqtype == EQType.EQ_10BAND_PEQ) || ( eqtype ==  EQType.EQ_10BAND_PEQ_POST ) ) // same process
            {
                // The pre and post 10-band parametric types share this branch and read from the
                // same peq10 array.
                if (iBand < CommonDef.NUMBAND_PEQ10)
                {
                    enable = eq.peq10[iBand].enable;
                    gain = (float)(Math.Pow(10, (eq.peq10[iBand].gain / 20)));
                    freq = eq.peq10[iBand].freq;
                    q = eq.peq10[iBand].Q;
                    type = (int)eq.peq10[iBand].type;
                    if ((type == 7) || (type == 11) || (type == 9) || (type == 13) || (type == 15))
                    {
                        gain = (float)Math.Pow(10, (eq.peq10[iBand].ripple / 20));
                    }
                    else if (type == 24)  // Spk Prot Filter use s freq
                    {
                        gain = eq.speaker_freq;
                    }
                    prot = (int)eq.peq10[iBand].prot;
                    ripple = (float)Math.Pow(10, (eq.peq10[iBand].ripple / 20));

                    spk_freq = eq.speaker_freq;
                    spk_q = eq.speaker_q;

                }
                else
                {
                    enable = false;
                    gain = 0;
                    freq = 0;
                    q = 0;
                    type = 0;

                    prot = 0;
                    ripple = 0;
                    spk_freq = 0;
                    spk_q = 0;
                    
               }

            }
            else if ( (eqtype == EQType.EQ_10BAND_PHEQ) || (eqtype == EQType.EQ_10BAND_PHEQ_POST))
            {
                if (iBand < CommonDef.NUMBAND_PhEQ)
                {
                    enable = eq.pheq[iBand].enable;
                    // For phase EQ, the gain output carries the band angle unchanged, with no
                    // decibel conversion.
                    gain = eq.pheq[iBand].angle;
                    freq = eq.pheq[iBand].freq;
                    q = eq.pheq[iBand].Q;

                    type = (int) eq.pheq[iBand].type;

                }
                else
                {
                    enable = false;
                    gain = 0;
                    freq = 0;
                    q = 0;
                    type = 0;

                }
                // Phase EQ has no protection, ripple or speaker fields, so these four are zeroed
                // for every band index.
                prot = 0;
                ripple = 0;
                spk_freq = 0;
                spk_q = 0;

            }


        }

        /*-------- File save -------------------------------*/
        public static void SaveFeaturesInMemory( byte[] data, LockFeatures features)
        {
            // The buffer is cleared first because every field is added with `+=`; without it, old
            // contents would add onto the new bits. The fields do not overlap, so each addition
            // behaves like an OR. Two-bit fields are packed four to a byte, lowest bits first, and
            // limiterHW keeps only 1 bit at bit 4. data must hold at least 6 bytes. For example,
            // updateFW=1, pinEnable=2, limiterHW=1 and samplerateChange=3 give byte 0 = 1 + 8 + 16
            // + 192 = 217.
            System.Array.Clear(data, 0, data.Length);

            /* compression version */
            data[0] += (Convert.ToByte((Byte)features.updateFW & 0x03));
            data[0] += (Convert.ToByte(((Byte)features.pinEnable & 0x03) << 2));
            data[0] += (Convert.ToByte(((Byte)features.limiterHW & 0x1) << 4));
            data[0] += (Convert.ToByte(((Byte)features.samplerateChange & 0x3) << 6));
            data[1] += (Convert.ToByte((Byte)features.mixerConnection & 0x03));
            data[1] += (Convert.ToByte(((Byte)features.xoOutConnection & 0x03) << 2));
            data[1] += (Convert.ToByte(((Byte)features.loadSavePreset & 0x3) << 4));
            data[1] += (Convert.ToByte(((Byte)features.saveFileSetup & 0x3) << 6));
            data[2] += (Convert.ToByte((Byte)features.finalizeDSP & 0x03));
            data[2] += (Convert.ToByte(((Byte)features.factoryRestore & 0x03) << 2));
            data[2] += (Convert.ToByte(((Byte)features.muteCh & 0x3) << 4));
            data[2] += (Convert.ToByte(((Byte)features.chanegLive & 0x3) << 6));
            data[3] += (Convert.ToByte((Byte)features.ampliConfig & 0x03));
            data[3] += (Convert.ToByte(((Byte)features.bypassLocked & 0x03) << 2));
            data[3] += (Convert.ToByte(((Byte)features.xoInConnection & 0x3) << 4));
            data[3] += (Convert.ToByte(((Byte)features.sourcesMan_create & 0x3) << 6));
            data[4] += (Convert.ToByte((Byte)features.sourcesMan_pinassign & 0x03));
            data[4] += (Convert.ToByte(((Byte)features.speakerBlock & 0x03) << 2));
            data[4] += (Convert.ToByte(((Byte)features.splitOutConnection & 0x3) << 4));
            data[4] += (Convert.ToByte(((Byte)features.gpioConfig & 0x3) << 6));
            data[5] += (Convert.ToByte((Byte)features.inCodec & 0x03));
            data[5] += (Convert.ToByte(((Byte)features.outCodec & 0x03) << 2));
        }

        /// <summary>
        /// Uses the same clear-then-add packing as SaveFeaturesInMemory. Here there are 26 two-bit
        /// fields over 7 bytes, and data must hold at least 7.
        /// </summary>
        public static void SaveLockBlocksInMemory( byte[] data, LockBlocks blocks)
        {
            System.Array.Clear(data, 0, data.Length);

            data[0] += (Convert.ToByte((Byte)blocks.eqin1 & 0x03));
            data[0] += (Convert.ToByte(((Byte)blocks.xover & 0x03) << 2));
            data[0] += (Convert.ToByte(((Byte)blocks.eqout1 & 0x3) << 4));
            data[0] += (Convert.ToByte(((Byte)blocks.eqout2 & 0x3) << 6));
            data[1] += (Convert.ToByte((Byte)blocks.delayin & 0x03));
            data[1] += (Convert.ToByte(((Byte)blocks.gainin & 0x03) << 2));
            data[1] += (Convert.ToByte(((Byte)blocks.delayout & 0x03) << 4));
            data[1] += (Convert.ToByte(((Byte)blocks.gainout & 0x3) << 6));
            data[2] += (Convert.ToByte((Byte)blocks.limiter & 0x03));
            data[2] += (Convert.ToByte(((Byte)blocks.compressor & 0x03) << 2));
            data[2] += (Convert.ToByte(((Byte)blocks.firout & 0x03) << 4));
            data[2] += (Convert.ToByte(((Byte)blocks.mixer & 0x3) << 6));
            data[3] += (Convert.ToByte((Byte)blocks.vbass & 0x03));
            data[3] += (Convert.ToByte(((Byte)blocks.nmasking & 0x03) << 2));
            data[3] += (Convert.ToByte(((Byte)blocks.iir & 0x03) << 4));
            data[3] += (Convert.ToByte(((Byte)blocks.anc & 0x3) << 6));
            data[4] += (Convert.ToByte((Byte)blocks.phaseinv & 0x03));
            data[4] += (Convert.ToByte(((Byte)blocks.eqdyn & 0x03) << 2));
            data[4] += (Convert.ToByte(((Byte)blocks.speakerblock & 0x3) << 4));
            data[4] += (Convert.ToByte(((Byte)blocks.audio3D & 0x3) << 6));
            data[5] += (Convert.ToByte((Byte)blocks.delayoverlay & 0x03));
            data[5] += (Convert.ToByte(((Byte)blocks.gainoverlay & 0x03) << 2));
            data[5] += (Convert.ToByte(((Byte)blocks.multilim & 0x03) << 4));
            data[5] += (Convert.ToByte(((Byte)blocks.firin & 0x3) << 6));

            // Byte 6 holds only eqin2 in bits 0 to 1 and percept in bits 2 to 3. Its upper four
            // bits stay zero from the clear.
            data[6] += (Convert.ToByte((Byte)blocks.eqin2 & 0x03));
            data[6] += (Convert.ToByte(((Byte)blocks.percept & 0x03) << 2));

        }


    }
}
