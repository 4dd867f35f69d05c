using System;
using System.Linq;
using System.Text;

using Shared;	//MixerMap
using CommonDefLibrary;	//CommonDef, ErrorLog, DevOpcode, LenSend, LenRcvd, PayloadVerMan, PortNum, ProtocolTypeMan, RevChange

namespace veltaVik
{
	public partial class MsgFactory
	{
		//////////////////    INPUT MODULE    //////////////////////

		//rev 53  INMOD_GET_MIXERXOMAP
		//1 byte: opcode
		//4 bytes: idMsg
		//2 bytes: channel
		//1 byte: level
		//4 bytes: first_line (time origin)
		//1 byte: bXover (xover or fullrange synth map)
		public static ErrorLog Create_GetInModuleMixerXoMap(uint rev, int idMsg, int lv, int ch, int first_line, bool bXover, ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
		{
			// Payload version 1 and the default lengths are used regardless of rev.
			msg_ver = PayloadVerMan._1;
			len_send = LenSend.INMOD_GET_MIXERXOMAP;
			len_rcvd = LenRcvd.INMOD_ACK_MIXERXOMAP;
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.INMOD_GET_MIXERXOMAP;

			// Header layout: idMsg in bytes 2-5, channel as a 16-bit value in bytes 7-8, level in
			// byte 9. Bytes 1 and 6 stay zero.
			byte[] dat = BitConverter.GetBytes(idMsg);
			Array.Copy(dat, 0, send_data, 2, 4);
			dat = BitConverter.GetBytes((short)ch);
			Array.Copy(dat, 0, send_data, 7, 2);
			send_data[9] = (byte)lv;

			dat = BitConverter.GetBytes(first_line);
			Array.Copy(dat, 0, send_data, 10, 4);
			send_data[12] = (byte)((bXover ? 1 : 0));

			return ErrorLog.NOERROR;
		}
		
		
		//////////////////    SIGNAL FLOW INPUT MODULE    //////////////



		//input module parameters
		//rev 30  INMOD_SET_CONFIG, INMOD_SET_MIXERCONNECTION, INMOD_SET_MIXERXOMAP
		//revXX   INMOD_SET_MIXERCONNECTION replaced by INMOD_SET_MIXERXOMAP
		//1 byte: opcode
		//1 byte: mixer row selection (0-7)
		//1 byte: 8 bits: mutes of the audio patches (0-7: 0=unmute, 1=mute)
		//8 bytes: 8 physical inputs module matrix, where each is 1 byte:
		//      byte 0: 8 bits: audio channels, 0=disconnected, 1=connected: bits 765432-->10 (out5 to out0)
		// rev > 15
		//1 byte: opcode
		//2 bytes: mixer row selection (0-15) or ALL (32768)
		//used by SP2: 4 bytes: idMsg
		//1 byte: level
		//--- NO params for rows
		//8 bytes: 8 physical inputs module matrix, where each is 2 bytes, used only 8 of 16:
		//      byte 0: 16 bits, audio channels, 0=disconnected, 1=connected: bits 1514131210--98-->0 (out4 to out0)
		//1 byte: param_mute: 8 bits: mutes of the audio patches (0-7: 0=unmute, 1=mute) --* the parameter applies to all the 2 byte selected rows
		//1 byte: param_vol_mode: 2 bits: 0=db or 1=percent		--* the parameter applies to all the 2 byte selected rows
		//rev 39
		//32 bytes: 8 physical inputs module matrix
		//    METHOD A: first 8 byte to rows 0-7, second 8 bytes to rows 8-15,
		//              third and fourth to row 16-23, fifth to row 24-31   ***
		//1 byte: param_mute: 8 bits: mutes of the audio patches (0-7: 0=unmute, 1=mute) --* the parameter applies to all the 2 byte selected rows
		//1 byte: param_vol_mode: 2 bits: 0=db or 1=percent		--* the parameter applies to all the 2 byte selected rows
		//RIMANE: ho pensato di sommarli in modo tale da avere "perfetta retrocompatibilità" agendo allo stesso modo
		//fino alla rev 36 compresa, e passando (revX+1) al metodo alternativo (vedi modulo oscillatori)
		//Avevo programmato anche per 32 byte allocati alla matrice, ma ho cambiato idea. Ho tenuto il metodo io
		//come METODO A.(vedi sopra ***). Gli altri sviluppatori devono usare il METODO B che segue, e quindi
		//dovrebbero scrivere su una rev(X+1)==39 per usare il metodo B.
		//Rev 39: Aggiunto comando per impostare il percorso noise masking e misurazione time delay
		public static ErrorLog Create_SendInModuleSettings(ProtocolTypeMan protocol, uint rev, int iPg, MixerMap[] map, GenericModuleParam[] param, ref byte[] send_data, ref int len_send, ref int len_rcvd)
		{
			len_send = LenSend.INMOD_SET_CONFIG;
			len_rcvd = (protocol == ProtocolTypeMan.HL ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK);
			// Firmware before the 16-channel change expects the short 11-byte message.
			if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL)) len_send = 11;
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.INMOD_SET_CONFIG;
			for (int j = 0; j < CommonDef.NUMCHDSP_MAX; j++)
			{
				bool no_msg_needed = false;
				if (map[j] != null)
				{
					if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL))
					{
						for (int k = 0; k < CommonDef.NUMCHDSP_MAX; k++)
						{
							// Older layout: one byte per row at offset 3 + j, with bit k for input
							// k, and only the first NUMCHDSP_MAX inputs are sent.
							send_data[3 + j] += (byte)(((map[j].input[k] ? 1 : 0) & 0x01) << k);
							if (map[j].input[k] == true) no_msg_needed = true;
						}
					}
					else
					{
						int num_in = 32;
						// Before the 32-channel firmware only 16 inputs are packed. The count is
						// also capped by the row's input array length, so a shorter array just
						// leaves the upper bits clear.
						if (rev < CommonDef.GetFWRevChange(RevChange._32CHANNEL)) num_in = 16;
						//mux is not able to send more than 16 channels to in-module
						num_in = Math.Min(num_in, map[j].input.Length);
						for (int k = 0; k < num_in; k++)
						{
							int switch_num = k / CommonDef.NUMCHDSP_MAX;
							int switch_channel = k % CommonDef.NUMCHDSP_MAX;
							// With N = NUMCHDSP_MAX, input k of row j lands in byte 3 + (k / N) *
							// N + j, at bit k % N, so each bank of N inputs gets its own run of N
							// row bytes. If N were 8, input 10 of row 2 would land in byte 13, bit
							// 2.
							send_data[3 + switch_num * CommonDef.NUMCHDSP_MAX + j] += (byte)(((map[j].input[k] ? 1 : 0) & 0x01) << switch_channel);
							if (map[j].input[k] == true) no_msg_needed = true;
						}
					}
				}
				// Bit j of byte 1 is set only when row j has at least one connected input. A null
				// row or a row with nothing connected leaves it clear.
				send_data[1] += (byte)(((no_msg_needed ? 1 : 0) & 0x01) << j);

				// The mute flags come from page iPg of the parameter array. A row whose index
				// falls past the end of the array keeps its mute bit clear.
				int cross_index = j + iPg * CommonDef.NUMCHDSP_MAX;
				if (cross_index < param.Length)
				{
					send_data[2] += (byte)(((param[cross_index].bMute ? 1 : 0) & 0x01) << j);
				}
			}
			return ErrorLog.NOERROR;
		}

		
		//rev 30  OUTMOD_SET_XOVER
		//1 byte: opcode
		//1 byte: mask ch
		//1 byte: 4 bits: slope1 and 4 bits: slope2
		//1 byte: 1 bit: phase_inv, 2 bits: shape, 5 bits: msdelay
		//4 bytes: freq1 (float)
		//4 bytes: freq2 (float)
		public static ErrorLog Create_SendXOVERFilter(
			ProtocolTypeMan protocol, int ch,
			int xo_band, XOVERBandParams xo,
			ref byte[] send_data, ref int len_send, ref int len_rcvd
		){
			len_send = LenSend.OUTMOD_SET_XOVER;
			len_rcvd = (protocol == ProtocolTypeMan.HL ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK);
			// A negative channel returns before the buffer is allocated, but len_send and len_rcvd
			// are already set by then.
			if (ch < 0) return ErrorLog.CHANNEL_OUTOFRANGE;
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.OUTMOD_SET_XOVER;
			// The mask holds one bit per channel, so only channels 0-7 fit in the byte.
			send_data[1] = (byte)(1 << ch);
			// A slope is encoded as its integer value / 6 - 1, with slope2 in the high nibble and
			// slope1 in the low nibble. For example, slope1 = 12 and slope2 = 24 give (3 << 4) + 1
			// = 0x31.
			send_data[2] = (byte)((((((int)xo.slope2 / 6) - 1) & 0x0F) << 4) + ((((int)xo.slope1 / 6) - 1) & 0x0F));
			if (xo.shape == FilterShape.BOTH_SHAPE2)
			{
				// Byte 3 layout: bit 6 is phase inversion, bits 3-5 are prot1, bits 0-2 are prot2.
				// Which prot fields are filled depends on the shape.
				send_data[3] = (byte)((((xo.phase_inv ? 1 : 0) & 0x01) << 6) + ((int)xo.prot2 & 0x07));   //phinv, R, msdelay not used here
			}
			else if (xo.shape == FilterShape.BOTH_SHAPE1)
			{
				send_data[3] = (byte)((((xo.phase_inv ? 1 : 0) & 0x01) << 6) + (((int)xo.prot1 & 0x07) << 3));   //phinv, R, msdelay not used here
			}
			else if (xo.shape == FilterShape.BOTH_SHAPE1_2)
			{
				send_data[3] = (byte)((((xo.phase_inv ? 1 : 0) & 0x01) << 6) + (((int)xo.prot1 & 0x07) << 3) + ((int)xo.prot2 & 0x07));   //phinv, R, msdelay not used here
			}
			else
			{
				send_data[3] = (byte)((((xo.phase_inv ? 1 : 0) & 0x01) << 6));   //pinv only is used here, R and delay not used
			}
			// Bit 7 is added after the shape branches, so it is set whatever the shape is.
			send_data[3] += (byte)((((xo.xolink ? 1 : 0) & 0x01) << 7));		//<-- bit 7 has the xolink info (from sp2 make for oscillators unit (osc4) use this bit now)
			// Frequencies are narrowed to single-precision float and written in the machine's byte
			// order, as BitConverter does.
			Single fdummy = (Single)xo.freq1;
			byte[] ftemp = System.BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 4, 4);
			fdummy = (Single)xo.freq2;
			ftemp = System.BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 8, 4);

			return ErrorLog.NOERROR;
		}
		
		
		//rev 44  INMOD_SET_NMASKING
		//rev 45  INMOD_SET_NMASKING, adattiamo len_send
		//rev 46  INMOD_SET_NMASKING, aggiunta possibilita di selezionare il tipo di algoritmo WB/NB/ST
		//rev 47  INMOD_SET_NMASKING, aggiunta abilitazione/bypass
		//rev 48  INMOD_SET_NMASKING, aggiunta invio di soglia attiva
		//rev 50  INMOD_SET_NMASKING, elimino gli enableCH e aggiungo la selezione della zona da processare
		//1 byte: opcode
		//1 byte: bit per abilitare i canali di uscita facenti parte del gruppo noise control
		//1 byte: rev < 50: bit per abilitare concretamente la modifica del canale di uscita da noise control
		//        rev >=50: zone_id di pertinenza dei due array enableCH (port A...F) con ricaduta fisica solo per i canali abilitati di zone id
		//1 byte: bit0   = 0=ENABLE (bCtrl), 1=BYPASS (!bCtrl)
		//        bit1   = 0=WB, 1=NB
		//        bit2   = 1=MUSIC
		//        bit3   = 1=ATH, oppure enableATH
		//4 bytes float: CTRL-->OUT: dynamic range di influenza del segnale di controllo o potenza max di influenza di un ingresso su un uscita (value=power ratio, set=db ratio)
		//4 bytes float max gain in banda
		//4 bytes float: max gain fuori banda
		//4 byte float : time averaging dell'inviluppo di RMS in sec
		//4 byte float : soglia dB per attivare musica o segnale attivo (value=ampl ratio, set=dbA ratio)
		//4 byte float : soglia ATH in dBA (value=ampl ratio, set=dbA ratio)
		//4 byte float : minima frequenza desiderata inclusa nel calcolo
		//4 byte float : massima frequenza desiderata inclusa nel calcolo
		//4 byte float : smoothing attacco in sec
		//4 byte float : smoothing rilascio in sec
		public static ErrorLog Create_SendNoiseMaskingParams(
			ProtocolTypeMan protocol, uint rev,
			NMaskingChannelParams param, bool bypass,
			ref byte[] send_data, ref int len_send, ref int len_rcvd
		)
		{
			len_send = LenSend.INMOD_SET_NMASKING;
			len_rcvd = (protocol == ProtocolTypeMan.HL ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK);
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.INMOD_SET_NMASKING;
			// Older firmware: byte 2 marks which channels carry a value and byte 1 holds the low
			// bit of that value. UNSET channels leave both bits clear.
			if (rev < CommonDef.GetFWRevChange(RevChange.NOISEMASKING_ADAPT))
            {
				for (int k = 0; k < 8; k++)
				{
					if (param.enableCH_deprecated[k] != TriState.UNSET)
					{
						send_data[1] += (byte)(((int)param.enableCH_deprecated[k] & 0x01) << k);
						send_data[2] += (byte)(1 << k);
					}
				}
			}
			else { send_data[2] = (byte)(param.zone_id & 0x3f); }
			// Bit 0 is 1 when not bypassed, bit 1 is the low bit of algo, and bit 3 is enableATH.
			// Bit 2 is never set here.
			send_data[3] = (byte)((bypass ? 0 : 1) + (((int)param.algo & 0x01) << 1) + ((param.enableATH ? 1 : 0) << 3));
			//4 bytes float
			Single fdummy = (Single)Math.Pow(10.0, (double)param.rationMN / 20.0);
			byte[] ftemp = BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 4, 4);
			fdummy = (Single)Math.Pow(10.0, (double)param.maxgain_banda / 20.0);
			ftemp = BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 8, 4);
			fdummy = (Single)Math.Pow(10.0, (double)param.maxgain_oscura / 20.0);
			ftemp = BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 12, 4);
			// Times and frequencies are sent unconverted, as plain floats.
			fdummy = (Single)param.timeavg;
			ftemp = BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 16, 4);
			fdummy = (Single)Math.Pow(10.0, (double)param.musicTH / 20.0);
			ftemp = BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 20, 4);
			fdummy = (Single)Math.Pow(10.0, (double)param.ATHval / 20.0);
			ftemp = BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 24, 4);
			fdummy = (Single)param.freqrange_min;
			ftemp = BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 28, 4);
			fdummy = (Single)param.freqrange_max;
			ftemp = BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 32, 4);
			fdummy = (Single)param.smooth_attack;
			ftemp = BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 36, 4);
			fdummy = (Single)param.smooth_release;
			ftemp = BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 40, 4);
			// The floats fill offsets 4 to 44 in 4-byte steps, so LenSend.INMOD_SET_NMASKING must
			// be at least 48.
			fdummy = (Single)param.smooth_inc;
			ftemp = BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 44, 4);

			return ErrorLog.NOERROR;
		}

		//rev 39 IDENT_SEND_NMPATH_DLY
		//1 byte: opcode
		//1 byte: mask ch
		//4 byte float * BARKCURVE_LEN: curva di correzione per canale out, target RIGONORMI!
		//4 byte int ritardo
		public static ErrorLog Create_SendNMIdentPath(
			ProtocolTypeMan protocol, uint rev,
			int ch, double[] path, int delay,
			ref byte[] send_data, ref int len_send, ref int len_rcvd
		)
		{
			len_send = LenSend.IDENT_SEND_NMPATH_DLY;
			len_rcvd = (protocol == ProtocolTypeMan.HL ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK);
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.IDENT_SEND_NMPATH_DLY;
			// Before the EQIN2 revision the same payload goes out under opcode 184.
			if (rev < CommonDef.GetFWRevChange(RevChange.EQIN2)) send_data[0] = (byte)184;
			// The channel mask holds one bit per channel 0-7.
			send_data[1] = (byte)(1 << ch);
			// The curve floats start at offset 2 and the delay sits at fixed offset 98. path needs
			// at least BARKCURVE_LEN entries, and 2 + BARKCURVE_LEN * 4 must stay at or below 98
			// so the last float does not reach the delay.
			for (int k = 0; k < CommonDef.BARKCURVE_LEN; k++)
			{
				Single fdummy = (Single)path[k];
				byte[] ftemp = BitConverter.GetBytes(fdummy);
				Array.Copy(ftemp, 0, send_data, 2 + k * 4, 4);
			}
			byte[] dummy = BitConverter.GetBytes(delay);
			Array.Copy(dummy, 0, send_data, 98, 4);

			return ErrorLog.NOERROR;
		}

		
		//rev 38 Aggiunta Virtual Bass per input module
		//1 byte: opcode
		//1 byte: bit per abilitare i canali di uscita facenti parte del gruppo virtual bass
		//1 byte: bit0 0=ENABLE (bCtrl), 1=BYPASS (!bCtrl), bit1-4:  0=!bOut_VirtualBass, 1=bOut_VirtualBass, 2=!bOut_Original, 3=!bOut_LowSignal, 4=!bOut_HighSignal
		//1 byte: bit0-3: highpass slope: 6,12,18 dB/oct, bit4-7: lowpass slope: 6,12,18 dB/oct -->
		//4 byte float: alpha coefficent for control signal
		//4 byte float: beta coefficent for control signal
		//4 byte float: gain
		//4 byte float: frequency crossover
		//4 byte float: frequency crossover
		public static ErrorLog Create_SendVirtualBassParams(
			ProtocolTypeMan protocol,
			bool[] vch,
			VBassChannelParams param, bool bypass,
			bool bLinkLR,
			ref byte[] send_data, ref int len_send, ref int len_rcvd
		)
		{
			len_send = LenSend.INMOD_SET_VBASS;
			len_rcvd = (protocol == ProtocolTypeMan.HL ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK);
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.INMOD_SET_VBASS;

			// vch must have at least NUMCHDSP_MAX entries, and bit k of byte 1 enables channel k.
			for (int k = 0; k < CommonDef.NUMCHDSP_MAX; k++)
				send_data[1] += (byte)(((vch[k] ? 1 : 0) & 0x01) << k);

			// Bit 0 is 1 when not bypassed. Bits 1-4 are the output selections and bit 5 links
			// left and right.
			send_data[2] = (byte)(bypass ? 0 : 1);
			send_data[2] += (byte)(((param.bOut_VirtualBass ? 1 : 0) & 0x01) << 1);
			send_data[2] += (byte)(((param.bOut_Original ? 1 : 0) & 0x01) << 2);
			send_data[2] += (byte)(((param.bOut_LowSignal ? 1 : 0) & 0x01) << 3);
			send_data[2] += (byte)(((param.bOut_HighSignal ? 1 : 0) & 0x01) << 4);
			send_data[2] += (byte)(((bLinkLR ? 1 : 0) & 0x01) << 5);

			// Same slope coding as the crossover: value / 6 - 1, with slopehigh in the high nibble
			// and slopelow in the low nibble. For example, 18 and 6 give 0x20.
			send_data[3] = (byte)((((((int)param.slopehigh / 6) - 1) & 0x0F) << 4) + ((((int)param.slopelow / 6) - 1) & 0x0F));

			Single fdummy = (Single)param.alpha;
			byte[] ftemp = BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 4, 4);
			fdummy = (Single)param.beta;
			ftemp = BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 8, 4);
			// The gain is converted from dB to an amplitude ratio. Alpha, beta and the frequencies
			// are sent as they are.
			fdummy = (Single)Math.Pow(10.0, (double)param.gain / 20.0);
			ftemp = BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 12, 4);
			fdummy = (Single)param.freqlow;
			ftemp = BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 16, 4);
			fdummy = (Single)param.freqhigh;
			ftemp = BitConverter.GetBytes(fdummy);
			Array.Copy(ftemp, 0, send_data, 20, 4);

			return ErrorLog.NOERROR;
		}
		
		//24/09/2014
		//rev 46  OUTMOD_SET_PHASEINV
		//1 byte: opcode
		//1 byte: mask ch
		public static ErrorLog Create_SendPhaseInv(ProtocolTypeMan protocol, bool[] phase_vect, ref byte[] send_data, ref int len_send, ref int len_rcvd)
		{
			len_send = LenSend.OUTMOD_SET_PHASEINV;
			len_rcvd = (protocol == ProtocolTypeMan.HL ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK);
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.OUTMOD_SET_PHASEINV;
			// phase_vect must have at least NUMCHDSP_MAX entries, and bit k means channel k is
			// inverted.
			for (int k = 0; k < CommonDef.NUMCHDSP_MAX; k++)
				send_data[1] += (byte)(((phase_vect[k] ? 1 : 0) & 0x01) << k);

			return ErrorLog.NOERROR;
		}

		/////////////////////    DEVICE     ///////////////////////
		//rev 20
		public static ErrorLog Create_GetAudioDataInfo(uint rev, ref byte[] send_data, ref int len_send, ref int len_rcvd)
		{
			len_send = LenSend.DEVINFO_GET_AUDIODATA;
			len_rcvd = LenRcvd.DEVINFO_ACK_AUDIODATA;
			//i bytes in piu` riguardano la struttura che definisce gli inserti
			if (rev < CommonDef.GetFWRevChange(RevChange.SOURCESnMORE)) len_rcvd = 3;
			else if (rev < CommonDef.GetFWRevChange(RevChange.STANDBY_PARAMS)) len_rcvd = 15;
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.DEVINFO_GET_AUDIODATA;

			return ErrorLog.NOERROR;
		}
		//rev 32 (di ampli cfg di sp2)
		public static ErrorLog Create_GetAmplifierListInfo(ref byte[] send_data, ref int len_send, ref int len_rcvd)
		{
			len_send = LenSend.AMPLI_GET_AVAILABLE;
			len_rcvd = LenRcvd.AMPLI_ACK_AVAILABLE;
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.AMPLI_GET_AVAILABLE;

			return ErrorLog.NOERROR;
		}		

		public static ErrorLog Create_GetDeviceMasterGain(ref byte[] send_data, ref int len_send, ref int len_rcvd)
		{
			len_send = LenSend.DEVICE_GET_BOARDGAIN;
			len_rcvd = LenRcvd.DEVICE_ACK_BOARDGAIN;
			send_data = new byte[len_send];
			// Secondary messages use two opcode bytes: SECONDARY_MSG_SET first, then the
			// sub-opcode.
			send_data[0] = DevOpcode.SECONDARY_MSG_SET;
			send_data[1] = DevOpcode.DEVICE_GET_BOARDGAIN;

			return ErrorLog.NOERROR;
		}

		public static ErrorLog Create_GetPinInputDataFromDSP(
			uint rev, int idMsg, int lv, int ch, int iCh,
			ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver
		)
		{
			msg_ver = PayloadVerMan._1;
			len_send = LenSend.PININ_GET_DATA;
			len_rcvd = LenRcvd.PININ_ACK_DATA;
			// Revision thresholds are tested in ascending order, so the first older range that
			// matches sets the lengths. Firmware from HLMSG on keeps the LenSend/LenRcvd defaults
			// and payload version 1.
			if (rev < CommonDef.GetFWRevChange(RevChange.SOURCESnMORE))
			{
				msg_ver = PayloadVerMan._0;
				len_send = 2;
				len_rcvd = 23;	//100 = 23
			}
			//from now without delay and additional params, level = &0x07
			else if (rev < CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
			{
				msg_ver = PayloadVerMan._0;
				len_send = 2;
				len_rcvd = 24;
			}
			else if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))	//from now without active and trigger_value thresholds
			{
				msg_ver = PayloadVerMan._0;
				len_send = 2;
				len_rcvd = 65;
			}
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.PININ_GET_DATA;
			if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
			{
				// Compact request: level in bits 4-6 and channel index in bits 0-3. For example,
				// lv = 2 and iCh = 5 give 0x25.
				send_data[1] = (byte)(((lv & 0x07) << 4) + (iCh & 0x0F));
			}
			else
			{
				// Newer firmware uses the same header as the other idMsg requests: idMsg at 2-5,
				// channel at 7-8, level at 9.
				byte[] dat = BitConverter.GetBytes(idMsg);
				Array.Copy(dat, 0, send_data, 2, 4);
				dat = BitConverter.GetBytes((short)ch);
				Array.Copy(dat, 0, send_data, 7, 2);
				send_data[9] = (byte)lv;
			}

			return ErrorLog.NOERROR;
		}

		public static ErrorLog Create_GetPinOutputDataFromDSP(
			uint rev, int idMsg, int lv, int ch, int iCh,
			ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver
		)
		{
			len_send = LenSend.PINOUT_GET_DATA;
			len_rcvd = LenRcvd.PINOUT_ACK_DATA;
			msg_ver = PayloadVerMan._1;
			// Each older firmware range replies with a fixed shorter length, and the send length
			// drops to the 2-byte compact request.
			if (rev < CommonDef.GetFWRevChange(RevChange.ATTACKTIME))
			{
				len_send = 2;
				len_rcvd = 31;	//100 = 31
			}
			//rev4a: attacktime e releasetime anche sul segnale uscente
			else if (rev < CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
			{
				len_send = 2;
				len_rcvd = 35;
			}
			//rev5a: max_group_attenuation dialogger e peak limiter
			else if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
			{
				len_send = 2;
				len_rcvd = 81;
			}
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.PINOUT_GET_DATA;
			// Version 0 is set here once for every pre-HLMSG range, not inside each length branch.
			if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
			{
				msg_ver = PayloadVerMan._0;
				send_data[1] = (byte)(((lv & 0x07) << 4) + (iCh & 0x0F));
			}
			else
			{
				byte[] dat = BitConverter.GetBytes(idMsg);
				Array.Copy(dat, 0, send_data, 2, 4);
				dat = BitConverter.GetBytes((short)ch);
				Array.Copy(dat, 0, send_data, 7, 2);
				send_data[9] = (byte)lv;
			}

			return ErrorLog.NOERROR;
		}
		
		//rev 38 dsp_bpass
		public static ErrorLog Create_GetInModuleConfFromDSP(
			uint rev, int lv,
			ref byte[] send_data, ref int len_send, ref int len_rcvd
		)
		{
			len_send = LenSend.INMOD_GET_CONF;
			len_rcvd = LenRcvd.INMOD_ACK_CONF;
			// Older firmware replies with 11 bytes before the 16-channel change and 35 before
			// MIXOVER.
			if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL)) len_rcvd = 11;
			else if (rev < CommonDef.GetFWRevChange(RevChange.MIXOVER)) len_rcvd = 35;
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.INMOD_GET_CONF;
			// Level goes in bits 4-6 and the low nibble stays zero.
			send_data[1] = (byte)((lv & 0x07) << 4);

			return ErrorLog.NOERROR;
		}
		
		//rev 38
		public static ErrorLog Create_GetOutModuleConfigFromDSP(
			uint rev, int lv,
			ref byte[] send_data, ref int len_send, ref int len_rcvd
		)
		{
			len_send = LenSend.OUTMOD_GET_CONF;
			len_rcvd = LenRcvd.OUTMOD_ACK_CONF;
			//mask, xover_type + phase_inv + link + shape_type + hipass + lowpass + msdelay_ch
			//posizione 11-18 = msdelay_idc
			//rev 7b: la struttura di ritorno dati ora prevede anche i campi per channel solo <byte 11-18, ma non attivi>,
			//e per il msdelay_idc<byte 19+> che invece e' valido
			if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL)) len_rcvd = 11;
			else if (rev < CommonDef.GetFWRevChange(RevChange.CHANNELSOLO_ONDSP)) len_rcvd = 19;
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.OUTMOD_GET_CONF;
			send_data[1] = (byte)((lv & 0x07) << 4);

			return ErrorLog.NOERROR;
		}

		public static ErrorLog Create_GetGroupList(int lv, int iCh, ref byte[] send_data, ref int len_send, ref int len_rcvd)
		{
			len_send = LenSend.GROUP_GET_DEVLIST;
			len_rcvd = LenRcvd.GROUP_ACK_DEVLIST;
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.GROUP_GET_DEVLIST;
			// Level goes in bits 4-6 and the channel index in bits 0-3.
			send_data[1] = (byte)(((lv & 0x07) << 4) + (iCh & 0x0F));

			return ErrorLog.NOERROR;
		}
		//rev dd15 aggiunti parametri bluetooth, device name e baud rate
		public static ErrorLog Create_GetBluetoothParams(
			uint rev,
			ref byte[] send_data, ref int len_send, ref int len_rcvd
		)
		{
			len_send = LenSend.SECURITY_GET_BLUETOOTH;
			len_rcvd = LenRcvd.SECURITY_ACK_BLUETOOTH;
			// Firmware before the Bluetooth parameter change replies with only 4 bytes.
			if (rev < CommonDef.GetFWRevChange(RevChange.BLUETOOTHPARAMS)) len_rcvd = 4;
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.SECONDARY_MSG_SET;
			send_data[1] = DevOpcode.SECURITY_GET_BLUETOOTH;

			return ErrorLog.NOERROR;
		}
		//rev 38
		public static ErrorLog Create_GetPresetInfo(
			uint rev,
			int pr,
			ref byte[] send_data, ref int len_send, ref int len_rcvd
		)
		{
			len_send = LenSend.PRESET_GET_DATA;
			len_rcvd = LenRcvd.PRESET_ACK_DATA;
			//Date | Rev.
			//12-07 | 5 (combined with LPF)
			//25-07 | 6 (combined with XOVER phase#2 multimode phase inversion)
			//01-08 | 7 (combined with MSDELAY NERO PRINCIPESSA idc+ouch16+idcmask)
			//07-08 | 8 (combined with SECURITY + AUTOSTART OVER NETWORK + XOVER LINK)
			//04-09 | 9 (combined with OUTPUT CHANNEL SOLO)
			//20-10 | 12 (new noise masking functions)		<-- nuova modifica parametri offset_across..smooth
			//12-11 | 16 (new noise masking functions)
			//25-11 | 17 (virtual bass)
			//16-12 | 18 (some new input module properties)
			//26-03 | 19 (added registry with all input names)
			//24-09 | 26 (fw_rev 46, dspout_bpass flags)
			//31-03 | 27 (macro layers) <-- nuova versione su tutte le combo
			//... rev 28 omessa per problemi di doppio uso in rev fw 42...
			//04-06 | 29 (adding source selection, change in combos)
			//20-06 | 30 (adding master volume)	<-- nuova versione su tutte le combo
			//23-06 | 31 (adding simulation on physical amplifier)
			//30-06 | 32 (add hiperf oscillators)
			//09-07 | 33 (add digout to all) <-- nuova versione su tutte le combo
			//10-07 | 34+ (add other module to all) <-- nuova versione su tutte le combo
			//31-07 | 35 FW:40 (metroerta 15 channel, lowlatency oscil) <-- nuova versione su tutte le combo
			//04-08 | 36 FW:41 (new amplifier managements) <-- nuova versione su tutte le combo
			//01-09 | 37 FW:42 (improved network) <-- nuova versione su tutte le combo
			//14-10 | 38 FW:43 (inputmodule dspbpass, ouputmodule with even more filters with msdelay idc-based)
			//13-01 | 39 FW:45 (inputmodule noisemasking improvement and virtual bass, oscillator multi-d generator)
			//23-01 | 40 FW:46 (additional noisemasking dynamic parameters, oscillator multi-f generators (eqin2))
			//23-01 | 41 FW:48 (additional source for DeltaDelay)
			//30-01 | 42 FW:45 MAX3012 select only whole synth, max blinking led, higher tolerances on NM params, standby params for mute, but not 48 because some parameters were added after 48 release
			//18-03 | 43 FW:45 ADDED reception of full-range macroses
			//04-04 | 44 FW:XX Added noisemasking enableFF parameter
			if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL)) len_rcvd = 30;
			else if (rev < CommonDef.GetFWRevChange(RevChange.MIXOVER)) len_rcvd = 58;
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.PRESET_GET_DATA;
			// The preset number is cast to a byte, so only 0-255 are carried.
			send_data[1] = (byte)pr;

			return ErrorLog.NOERROR;
		}
		//rev 38
		public static ErrorLog Create_GetSourcesSettings(
			uint rev, int lv,
			ref byte[] send_data, ref int len_send, ref int len_rcvd
		)
		{
			len_send = LenSend.SOURCE_GET_PARAMS;
			len_rcvd = LenRcvd.SOURCE_ACK_PARAMS;
			// Older firmware gets a 2-byte request with no level byte. The same threshold guards
			// the write of byte 2, so it is only written when the buffer has room for it.
			if (rev < CommonDef.GetFWRevChange(RevChange.SOURCE_inPRESET))
				len_send = 2;	//not defined on HL before this rev
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.SECONDARY_MSG_SET;
			send_data[1] = DevOpcode.SOURCE_GET_PARAMS;
			//supported from rev 31
			if (rev >= CommonDef.GetFWRevChange(RevChange.SOURCE_inPRESET))
				send_data[2] = (byte)(lv & 0x07);

			return ErrorLog.NOERROR;
		}
		//rev 35
		public static ErrorLog Create_GetPinAmpliConfig(
			uint rev, int idMsg, int iCh, int ch,
			ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_rev
		)
		{
			len_send = LenSend.PINOUT_GET_AMPLICONFIG;
			len_rcvd = LenRcvd.PINOUT_ACK_AMPLICONFIG;
			msg_rev = PayloadVerMan._1;
			if (rev < CommonDef.GetFWRevChange(RevChange.AMPLAVAILABLELIST))
			{
				len_send = 2;
				len_rcvd = 5;	//100 rev = 9
				msg_rev = PayloadVerMan._0;
			}
			//rev 36
			else if (rev < CommonDef.GetFWRevChange(RevChange.NEW_AMPLIMANAGER))
			{
				len_send = 2;
				len_rcvd = 9;	//100 rev = 10
				msg_rev = PayloadVerMan._0;
			}
			//rev 40
			else if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
			{
				len_send = 2;
				len_rcvd = 161;
				msg_rev = PayloadVerMan._0;
			}
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.PINOUT_GET_AMPLICONFIG;
			if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
			{
				// The compact request carries only the channel index in the low nibble. No level
				// is encoded.
				send_data[1] = (byte)(iCh & 0x0F);
			}
			else
			{
				// The newer request carries idMsg and channel but leaves byte 9 zero.
				byte[] dat = BitConverter.GetBytes(idMsg);
				Array.Copy(dat, 0, send_data, 2, 4);
				dat = BitConverter.GetBytes((short)ch);
				Array.Copy(dat, 0, send_data, 7, 2);
			}

			return ErrorLog.NOERROR;
		}
	}
}
