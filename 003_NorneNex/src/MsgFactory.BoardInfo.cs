/*
 * Builds command buffers to send to a device. Each static method allocates send_data, puts an
 * opcode in byte 0 and packs its arguments at fixed byte offsets. It reports through ref
 * parameters how many bytes to send and how many reply bytes to expect. Several methods compare
 * the firmware revision with CommonDef.GetFWRevChange thresholds to choose between an older short
 * layout and a longer layout that carries a message id in bytes 2–5. Bit fields are built by
 * adding into the freshly zeroed array, and multi-byte fields use BitConverter and so follow host
 * byte order.
 */
using System;
using Shared;
using CommonDefLibrary;

namespace veltaVik
{
	public partial class MsgFactory
	{
		/// <summary>
		/// Packs source on/off and priority settings for one zone. Older firmware gets a fixed
		/// 65-byte frame: zone id in bytes 2–5, on bitmask in 6–9, auto-select in 10 and one
		/// priority byte per source id from 11. Newer firmware gets a paged frame covering
		/// NUMCHDSP_MAX_HL sources per page, with two-byte priorities.
		/// </summary>
		public static ErrorLog Create_SendSourceParam(ProtocolTypeMan protocol, uint rev, int idMsg, uint zone_id, ZonePresetParams param, int iPg, ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
		{
			msg_ver = (PayloadVerMan)1;
			len_send = LenSend.SOURCE_SET_LIVEPARAMS;
			// A protocol value of 1 selects the longer acknowledgement length; any other protocol
			// value expects the short one.
			len_rcvd = (protocol == (ProtocolTypeMan)1) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
			if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
			{
				msg_ver = (PayloadVerMan)0;
				// The older frame length overrides the LenSend constant set above.
				len_send = 65;
			}
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.SECONDARY_MSG_SET;
			send_data[1] = DevOpcode.SOURCE_SET_LIVEPARAMS;
			if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
			{
				byte[] bytes = BitConverter.GetBytes(zone_id);
				Array.Copy(bytes, 0, send_data, 2, 4);
				send_data[10] = (byte)((int)(param.bSrcAutoSel ? 1 : 0) & 1);
				// Every source missing from source_list keeps priority 0xFF.
				for (int i = 0; i < 32; i++)
				{
					send_data[11 + i] = byte.MaxValue;
				}
				foreach (SourceZonePresetParams source in param.source_list)
				{
					int id = source.id;
					int byteIdx = id / CommonDef.NUMCHDSP_MAX;
					int bitIdx = id % CommonDef.NUMCHDSP_MAX;
					// The bit is added rather than OR-ed into a zeroed byte, so each source id is
					// expected at most once. The quotient picks the byte and the remainder the
					// bit: with NUMCHDSP_MAX at 8, id 10 sets bit 2 of byte 7.
					send_data[6 + byteIdx] += (byte)((int)(source.bON ? 1 : 0) << bitIdx);
					send_data[11 + id] = (byte)source.priority;
				}
				return 0;
			}
			byte[] bytes2 = BitConverter.GetBytes(idMsg);
			Array.Copy(bytes2, 0, send_data, 2, 4);
			// The page's first absolute source number is sent as a 16-bit value in bytes 10–11,
			// after the message id and before the zone id at 13–16.
			bytes2 = BitConverter.GetBytes((short)(iPg * CommonDef.NUMCHDSP_MAX_HL));
			Array.Copy(bytes2, 0, send_data, 10, 2);
			bytes2 = BitConverter.GetBytes(zone_id);
			Array.Copy(bytes2, 0, send_data, 13, 4);
			send_data[21] = (byte)((int)(param.bSrcAutoSel ? 1 : 0) & 1);
			// Bytes 22–85 hold 32 two-byte priority slots, each preset to 0xFFFF.
			for (int j = 0; j < 64L; j++)
			{
				send_data[22 + j] = byte.MaxValue;
			}
			foreach (SourceZonePresetParams source_long in param.source_list)
			{
				// Only sources whose id falls inside the current page are encoded. With
				// NUMCHDSP_MAX_HL at 32 and iPg 1, id 40 gives relId 8 and a priority at bytes
				// 38–39, while id 20 gives −12 and is skipped.
				int relId = source_long.id - iPg * CommonDef.NUMCHDSP_MAX_HL;
				if (relId >= 0 && relId < CommonDef.NUMCHDSP_MAX_HL)
				{
					int byteIdxHL = relId / CommonDef.NUMCHDSP_MAX;
					int bitIdxHL = relId % CommonDef.NUMCHDSP_MAX;
					send_data[17 + byteIdxHL] += (byte)((int)(source_long.bON ? 1 : 0) << bitIdxHL);
					bytes2 = BitConverter.GetBytes((short)source_long.priority);
					Array.Copy(bytes2, 0, send_data, 22 + 2 * relId, 2);
				}
			}
			return 0;
		}

		public static ErrorLog Create_SendOutModuleEnable(ProtocolTypeMan protocol, uint rev, int idMsg, int iCh, int out_ch, bool[] bypass, bool bSolo, GenericModuleParam param, int xo_ch, int xo_band, bool[] eq_state, System.Collections.Generic.List<int> link_list, System.Collections.Generic.List<bool> hidden_list, ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_rev)
		{
			// The length is chosen by revision thresholds checked in order: 3 bytes below MIXOVER,
			// 5 below ZONEDATA_onMODULE, 41 below HLMSG, otherwise the LenSend constant.
			len_send = LenSend.OUTMOD_SET_ENABLE;
			len_rcvd = (protocol == (ProtocolTypeMan)1) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
			msg_rev = (PayloadVerMan)1;
			if (rev < CommonDef.GetFWRevChange(RevChange.MIXOVER))
			{
				len_send = 3;
			}
			else if (rev < CommonDef.GetFWRevChange(RevChange.ZONEDATA_onMODULE))
			{
				len_send = 5;
			}
			else if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
			{
				len_send = 41;
			}
			// bypass holds bypass flags, so each value is inverted into an enable bit. The array
			// needs at least 9 entries, and eq_state used below needs 4.
			bool bpNormal = !bypass[0];
			bool bypNormalLink = !bypass[1];
			bool bpInvert = !bypass[2];
			bool bpInvertLink = !bypass[3];
			bool bpPolarity = !bypass[4];
			bool bpPolarityLink = !bypass[5];
			bool bpLatency = !bypass[6];
			bool bpLATLink = !bypass[7];
			bool bpEQ = !bypass[8];
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.OUTMOD_SET_ENABLE;
			if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
			{
				msg_rev = (PayloadVerMan)0;
				// Byte 1 carries the channel in bits 0–3 and the latency enable in bit 6. The solo
				// flag goes in bit 7 only for revisions from CHANNELSOLO_ONDSP up to, but not
				// including, MATRIX_MOD.
				send_data[1] = (byte)(iCh & 0xF);
				send_data[1] += (byte)((int)(bpLatency ? 1 : 0) << 6);
				if (rev >= CommonDef.GetFWRevChange(RevChange.CHANNELSOLO_ONDSP) && rev < CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
				{
					send_data[1] += (byte)(((int)(bSolo ? 1 : 0) & 1) << 7);
				}
				// The wire bit order differs from the bypass array order. For example, bit 2
				// carries polarity, bit 3 the invert link and bit 6 invert.
				send_data[2] = (byte)((int)(bpNormal ? 1 : 0) & 1);
				send_data[2] += (byte)(((int)(bypNormalLink ? 1 : 0) & 1) << 1);
				send_data[2] += (byte)(((int)(bpPolarity ? 1 : 0) & 1) << 2);
				send_data[2] += (byte)(((int)(bpInvertLink ? 1 : 0) & 1) << 3);
				send_data[2] += (byte)(((int)(bpPolarityLink ? 1 : 0) & 1) << 4);
				send_data[2] += (byte)(((int)(bpLATLink ? 1 : 0) & 1) << 5);
				send_data[2] += (byte)(((int)(bpInvert ? 1 : 0) & 1) << 6);
				send_data[2] += (byte)(((int)(bpEQ ? 1 : 0) & 1) << 7);
				if (rev >= CommonDef.GetFWRevChange(RevChange.MIXOVER))
				{
					bool bXOActive = false;
					if (xo_ch >= 0)
					{
						bXOActive = true;
					}
					// Byte 3 packs mute in bit 7, crossover-active in bit 6 and the low 6 bits of
					// xo_ch. With mute on and xo_ch −1, active is 0, the channel bits become 63,
					// and the byte is 191.
					send_data[3] = (byte)((((int)(param.bMute ? 1 : 0) & 1) << 7) + (((int)(bXOActive ? 1 : 0) << 6) + (xo_ch & 0x3F)));
					send_data[4] = (byte)(xo_band & 0x3F);
				}
				if (rev >= CommonDef.GetFWRevChange(RevChange.BTAUDIO))
				{
					// The EQ states fill bits 4–5 of byte 1 and bits 6–7 of byte 4. Those bits are
					// left free by the channel nibble and the 6-bit crossover band.
					send_data[1] += (byte)(((int)(eq_state[1] ? 1 : 0) << 5) + ((int)(eq_state[0] ? 1 : 0) << 4));
					send_data[4] += (byte)(((int)(eq_state[3] ? 1 : 0) << 7) + ((int)(eq_state[2] ? 1 : 0) << 6));
				}
				if (rev >= CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
				{
					byte[] bytes = BitConverter.GetBytes(param.zone_id);
					Array.Copy(bytes, 0, send_data, 5, 4);
					send_data[9] = (byte)((int)param.zone_type & 0x3F);
					send_data[10] = (byte)((int)param.zone_xotype & 0xF);
				}
				if (rev >= CommonDef.GetFWRevChange(RevChange.LINKBLOCK))
				{
					// Up to 16 link values are packed as 4-bit nibbles, two per byte, in bytes
					// 11–18. Entry 3 lands in the high nibble of byte 12.
					int offset = 11;
					int count = Math.Min(16, link_list.Count);
					for (int i = 0; i < count; i++)
					{
						int byteIdx = i / 2;
						int nibble = i % 2;
						send_data[offset + byteIdx] += (byte)((link_list[i] & 0xF) << nibble * 4);
					}
					if (rev >= CommonDef.GetFWRevChange(RevChange.HIDDENBLOCKS))
					{
						// Hidden flags follow the 8 link bytes, one bit each, in bytes 19–20.
						// Entry 9 sets bit 1 of byte 20.
						offset += 8;
						count = Math.Min(16, hidden_list.Count);
						for (int j = 0; j < count; j++)
						{
							int hiddenByteIdx = j / 8;
							int hiddenBit = j % 8;
							send_data[offset + hiddenByteIdx] += (byte)((int)(hidden_list[j] ? 1 : 0) << hiddenBit);
						}
					}
				}
				return 0;
			}
			// The newer layout puts the message id in bytes 2–5 and out_ch as 16 bits in bytes
			// 7–8. The bypass, EQ and mute bits sit in bytes 13–16, zone data in 17–22, links in
			// 23–30 and hidden flags in 31–32.
			byte[] bytes2 = BitConverter.GetBytes(idMsg);
			Array.Copy(bytes2, 0, send_data, 2, 4);
			bytes2 = BitConverter.GetBytes((short)out_ch);
			Array.Copy(bytes2, 0, send_data, 7, 2);
			send_data[13] += (byte)((int)(bpLatency ? 1 : 0) << 6);
			send_data[13] += (byte)(((int)(eq_state[1] ? 1 : 0) << 5) + ((int)(eq_state[0] ? 1 : 0) << 4));
			send_data[14] = (byte)((int)(bpNormal ? 1 : 0) & 1);
			send_data[14] += (byte)(((int)(bypNormalLink ? 1 : 0) & 1) << 1);
			send_data[14] += (byte)(((int)(bpPolarity ? 1 : 0) & 1) << 2);
			send_data[14] += (byte)(((int)(bpInvertLink ? 1 : 0) & 1) << 3);
			send_data[14] += (byte)(((int)(bpPolarityLink ? 1 : 0) & 1) << 4);
			send_data[14] += (byte)(((int)(bpLATLink ? 1 : 0) & 1) << 5);
			send_data[14] += (byte)(((int)(bpInvert ? 1 : 0) & 1) << 6);
			send_data[14] += (byte)(((int)(bpEQ ? 1 : 0) & 1) << 7);
			bool bXOActiveHL = false;
			if (xo_ch >= 0)
			{
				bXOActiveHL = true;
			}
			// Unlike the older layout, byte 15 holds no crossover channel bits, because xo_ch and
			// xo_band go as 16-bit values to bytes 35–38. An xo_ch of −1 is sent as 0xFFFF there.
			send_data[15] = (byte)((((int)(param.bMute ? 1 : 0) & 1) << 7) + ((int)(bXOActiveHL ? 1 : 0) << 6));
			send_data[16] += (byte)(((int)(eq_state[3] ? 1 : 0) << 7) + ((int)(eq_state[2] ? 1 : 0) << 6));
			bytes2 = BitConverter.GetBytes(param.zone_id);
			Array.Copy(bytes2, 0, send_data, 17, 4);
			send_data[21] = (byte)((int)param.zone_type & 0x3F);
			send_data[22] = (byte)((int)param.zone_xotype & 0xF);
			int offsetHL = 23;
			int countHL = Math.Min(16, link_list.Count);
			for (int k = 0; k < countHL; k++)
			{
				int linkByteIdx = k / 2;
				int linkNibble = k % 2;
				send_data[offsetHL + linkByteIdx] += (byte)((link_list[k] & 0xF) << linkNibble * 4);
			}
			offsetHL += 8;
			countHL = Math.Min(16, hidden_list.Count);
			for (int l = 0; l < countHL; l++)
			{
				int hiddenByteIdxHL = l / 8;
				int hiddenBitHL = l % 8;
				send_data[offsetHL + hiddenByteIdxHL] += (byte)((int)(hidden_list[l] ? 1 : 0) << hiddenBitHL);
			}
			bytes2 = BitConverter.GetBytes((short)xo_ch);
			Array.Copy(bytes2, 0, send_data, 35, 2);
			bytes2 = BitConverter.GetBytes((short)xo_band);
			Array.Copy(bytes2, 0, send_data, 37, 2);
			return 0;
		}

		public static ErrorLog Create_SendSwitchFWMode(ProtocolTypeMan protocol, uint rev, FWSwitch fwmode, int idxfw_default, bool bStreamOff, ref byte[] send_data, ref int len_send, ref int len_rcvd)
		{
			len_send = LenSend.MISC_SET_FWMODE;
			len_rcvd = (protocol == (ProtocolTypeMan)1) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.MISC_SET_FWMODE;
			// Software-update mode sets the low 3 bits to 7 and puts the 2-bit default firmware
			// index in bits 3–4. For example, idxfw_default 2 gives (2 << 3) + 7 = 23.
			if (fwmode == FWSwitch.FW_SWUPD)
			{
				send_data[1] = (byte)(((idxfw_default & 3) << 3) + 7);
			}
			else
			{
				// Any FWSwitch value not listed in the switch leaves mode at 0. Only the low 3
				// bits are sent.
				int mode = 0;
				switch (fwmode)
				{
				case FWSwitch.FW_RECOVERY:
					mode = 1;
					break;
				case FWSwitch.FW_LOCKED:
					mode = 4;
					break;
				case FWSwitch.FW_DEACTIVATED:
					mode = 5;
					break;
				case FWSwitch.FW_MAIN:
					mode = 2;
					break;
				case FWSwitch.FW_ALLCH:
					mode = 6;
					break;
				}
				send_data[1] = (byte)(mode & 7);
				if (rev >= CommonDef.GetFWRevChange(RevChange.MULTIFW))
				{
					// The stream-off flag in bit 5 is added only for revisions at or past MULTIFW.
					send_data[1] += (byte)(((int)(bStreamOff ? 1 : 0) & 1) << 5);
				}
			}
			return 0;
		}

		public static ErrorLog Create_GetDevicePowerStatus(ref byte[] send_data, ref int len_send, ref int len_rcvd)
		{
			// A request with no arguments, sent under the secondary opcode. Its reply length does
			// not depend on the protocol.
			len_send = LenSend.DEVICE_GET_DSPREADY;
			len_rcvd = LenRcvd.DEVICE_ACK_DSPREADY;
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.SECONDARY_MSG_SET;
			send_data[1] = DevOpcode.DEVICE_GET_DSPREADY;
			return 0;
		}

		/// <summary>
		/// Writes the main board description into one fixed frame. The single-byte model fields go
		/// in bytes 1–8 and 161–162, interface flags in bits 0–4 of byte 9, SN in 11–18 and
		/// manufacturer id in 19–20. The model name takes 21–40, pin tables follow from 41, and the
		/// encoded licence takes 153–160. model_name and the three pin arrays must be non-null.
		/// </summary>
		public static ErrorLog Create_SetDeviceBoardInfo(ProtocolTypeMan protocol, BoardInfo info, ulong lic, ref byte[] send_data, ref int len_send, ref int len_rcvd)
		{
			len_send = LenSend.DEVINFO_SET_BOARDINFO;
			len_rcvd = ((protocol == (ProtocolTypeMan)1) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK);
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.DEVINFO_SET_BOARDINFO;
			send_data[1] = info.CoreVer;
			send_data[2] = info.BoardVer;
			send_data[3] = (byte)info.num_HW_in;
			send_data[4] = (byte)info.num_HW_out;
			send_data[5] = info.DSPModel;
			send_data[6] = info.MCUModel;
			send_data[7] = info.FlashModel;
			send_data[8] = info.clock;
			send_data[161] = info.BTModel;
			send_data[162] = info.BoardFamily;
			send_data[9] += (byte)(Utility.Bool2Int(info.comm_interface.bRS232) & 1);
			send_data[9] += (byte)((Utility.Bool2Int(info.comm_interface.bRS485) & 1) << 1);
			send_data[9] += (byte)((Utility.Bool2Int(info.comm_interface.bEthernet) & 1) << 2);
			send_data[9] += (byte)((Utility.Bool2Int(info.comm_interface.bUSB) & 1) << 3);
			send_data[9] += (byte)((Utility.Bool2Int(info.comm_interface.bBluetooth) & 1) << 4);
			byte[] bytes = BitConverter.GetBytes(info.SN);
			Array.Copy(bytes, 0, send_data, 11, 8);
			ushort value = (ushort)info.manufacturer_id;
			bytes = BitConverter.GetBytes(value);
			Array.Copy(bytes, 0, send_data, 19, 2);
			// Each character is cast to a byte, which keeps only its low 8 bits. Names longer than
			// 20 characters are cut, and shorter ones leave zero bytes.
			char[] name_chars = info.model_name.ToCharArray();
			int count = Math.Min(name_chars.Length, 20);
			for (int i = 0; i < count; i++)
			{
				send_data[21 + i] = (byte)name_chars[i];
			}
			count = Math.Min(CommonDef.NUMCHDSP_MAX, info.pin_amplifier.Length);
			for (int j = 0; j < count; j++)
			{
				value = (ushort)info.pin_amplifier[j].IDtype;
				bytes = BitConverter.GetBytes(value);
				Array.Copy(bytes, 0, send_data, 41 + 2 * j, 2);
				// Channel and index share one byte as nibbles: ch 3 with idx 2 gives 0x23. Values
				// above 15 lose their upper bits.
				send_data[57 + j] = (byte)(info.pin_amplifier[j].ch & 0xF);
				send_data[57 + j] += (byte)((info.pin_amplifier[j].idx & 0xF) << 4);
			}
			count = Math.Min(CommonDef.NUMCHDSP_MAX, info.pin_adc.Length);
			for (int k = 0; k < count; k++)
			{
				value = (ushort)info.pin_adc[k].IDtype;
				bytes = BitConverter.GetBytes(value);
				Array.Copy(bytes, 0, send_data, 65 + 2 * k, 2);
				send_data[81 + k] = (byte)(info.pin_adc[k].ch & 0xF);
				send_data[81 + k] += (byte)((info.pin_adc[k].idx & 0xF) << 4);
			}
			count = Math.Min(CommonDef.NUMCHDSP_MAX, info.pin_dac.Length);
			for (int l = 0; l < count; l++)
			{
				value = (ushort)info.pin_dac[l].IDtype;
				bytes = BitConverter.GetBytes(value);
				Array.Copy(bytes, 0, send_data, 89 + 2 * l, 2);
				send_data[105 + l] = (byte)(info.pin_dac[l].ch & 0xF);
				send_data[105 + l] += (byte)((info.pin_dac[l].idx & 0xF) << 4);
			}
			// The licence is combined with the serial number by LicenceManager before sending, so
			// the device receives the output of CryptLicence, not lic itself.
			ulong value2 = LicenceManager.CryptLicence(info.SN, lic);
			bytes = BitConverter.GetBytes(value2);
			Array.Copy(bytes, 0, send_data, 153, 8);
			return 0;
		}

		/// <summary>
		/// Writes one page of extended board data, selected by page_info, whose low 3 bits go in
		/// byte 1. Pages 0–2 also put the revision's low 16 bits in the last two bytes. Any other
		/// page sends only the copied all_data.
		/// </summary>
		public static ErrorLog Create_SetDeviceAdvancedBoardInfo(ProtocolTypeMan protocol, uint rev, DeviceInfo info, byte[] all_data, int page_info, ref byte[] send_data, ref int len_send, ref int len_rcvd)
		{
			len_send = LenSend.DEVINFO_SET_ADVBOARDINFO;
			len_rcvd = ((protocol == (ProtocolTypeMan)1) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK);
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.DEVINFO_SET_ADVBOARDINFO;
			send_data[1] = (byte)(page_info & 7);
			if (all_data != null)
			{
				// When all_data is given, bytes 2 to the end are first taken from it, so every
				// field a page does not write keeps its earlier value. all_data must be at least
				// len_send bytes long.
				Array.Copy(all_data, 2, send_data, 2, len_send - 2);
			}
			if (page_info == 0)
			{
				ushort value = (ushort)rev;
				byte[] bytes = BitConverter.GetBytes(value);
				Array.Copy(bytes, 0, send_data, len_send - 2, 2);
				send_data[2] = (byte)info.boardInfo.num_aux_in;
				send_data[3] = (byte)info.boardInfo.num_aux_ad;
				send_data[4] = (byte)info.boardInfo.num_aux_out;
				// Null pin arrays are skipped, leaving copied or zero bytes. The aux tables are
				// laid out as input types at 6–21 and channels at 22–37, AD types at 38–53 and
				// channels at 54–69, and output types at 70–85.
				if (info.boardInfo.pin_aux_ad != null)
				{
					int countAd = Math.Min(16, info.boardInfo.pin_aux_ad.Length);
					for (int i = 0; i < countAd; i++)
					{
						send_data[38 + i] = (byte)info.boardInfo.pin_aux_ad[i].IDtype;
						send_data[54 + i] = (byte)info.boardInfo.pin_aux_ad[i].ch;
					}
				}
				if (info.boardInfo.pin_aux_in != null)
				{
					int countIn = Math.Min(16, info.boardInfo.pin_aux_in.Length);
					for (int j = 0; j < countIn; j++)
					{
						send_data[6 + j] = (byte)info.boardInfo.pin_aux_in[j].IDtype;
						send_data[22 + j] = (byte)info.boardInfo.pin_aux_in[j].ch;
					}
				}
				if (info.boardInfo.pin_aux_out != null)
				{
					int countOut = Math.Min(16, info.boardInfo.pin_aux_out.Length);
					for (int k = 0; k < countOut; k++)
					{
						send_data[70 + k] = (byte)info.boardInfo.pin_aux_out[k].IDtype;
						int value2 = info.boardInfo.pin_aux_out[k].ch;
						bytes = BitConverter.GetBytes(value2);
						// Output channels are 4-byte integers at 86 + 4k, so 16 entries fill bytes
						// 86–149 just before the daughter serial number at 150–157.
						Array.Copy(bytes, 0, send_data, 86 + 4 * k, 4);
					}
				}
				bytes = BitConverter.GetBytes(info.boardInfo.daughterSN);
				Array.Copy(bytes, 0, send_data, 150, 8);
			}
			else if (page_info == 1)
			{
				ushort value3 = (ushort)rev;
				byte[] bytes2 = BitConverter.GetBytes(value3);
				Array.Copy(bytes2, 0, send_data, len_send - 2, 2);
				// macaddress needs at least 6 entries. The premic tables use bytes 8–23 for types,
				// 40–55 for indices and 72–87 for channels.
				byte[] mac = new byte[6];
				mac[0] = info.comm_info.macaddress[0];
				mac[1] = info.comm_info.macaddress[1];
				mac[2] = info.comm_info.macaddress[2];
				mac[3] = info.comm_info.macaddress[3];
				mac[4] = info.comm_info.macaddress[4];
				mac[5] = info.comm_info.macaddress[5];
				Array.Copy(mac, 0, send_data, 2, 6);
				int countPremic = Math.Min(16, info.boardInfo.pin_premic.Length);
				for (int l = 0; l < countPremic; l++)
				{
					send_data[8 + l] = (byte)info.boardInfo.pin_premic[l].IDtype;
					send_data[40 + l] = (byte)info.boardInfo.pin_premic[l].idx;
					send_data[72 + l] = (byte)info.boardInfo.pin_premic[l].ch;
				}
				bytes2 = new byte[20];
				// Lock blocks and features are serialized by helper methods into 20- and 10-byte
				// buffers. Those land at 104–123 and 124–133.
				SaveLockBlocksInMemory(bytes2, info.security.lock_functions_manlvl.blocks);
				Array.Copy(bytes2, 0, send_data, 104, 20);
				bytes2 = new byte[10];
				SaveFeaturesInMemory(bytes2, info.security.lock_functions_manlvl.features);
				Array.Copy(bytes2, 0, send_data, 124, 10);
				// Bytes 134–143 are zeroed even if all_data carried values there.
				Array.Clear(send_data, 134, 10);
				bytes2 = BitConverter.GetBytes(info.boardInfo.HWFix_Revision);
				Array.Copy(bytes2, 0, send_data, 154, 4);
			}
			else if (page_info == 2)
			{
				ushort value4 = (ushort)rev;
				byte[] bytes3 = BitConverter.GetBytes(value4);
				Array.Copy(bytes3, 0, send_data, len_send - 2, 2);
				int countAmp = Math.Min(32, info.boardInfo.pin_amplifier.Length);
				for (int m = 0; m < countAmp; m++)
				{
					send_data[2 + m] = (byte)info.boardInfo.pin_amplifier[m].mode;
				}
				// pin_gpio must have at least 32 entries. Unlike pin_amplifier, its length is not
				// capped.
				for (int n = 0; n < 32; n++)
				{
					send_data[34 + n] = (byte)info.boardInfo.pin_gpio[n];
				}
			}
			return 0;
		}

		public static ErrorLog Create_SetDaughterBoardInfo(ProtocolTypeMan protocol, uint rev, DaughterBoardInfo info, byte[] all_data, ref byte[] send_data, ref int len_send, ref int len_rcvd)
		{
			len_send = LenSend.DEVINFO_SET_ADVBOARDINFO;
			len_rcvd = ((protocol == (ProtocolTypeMan)1) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK);
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.DEVINFO_SET_ADVBOARDINFO;
			// Byte 1 is set to 128 here instead of a page number, so this frame uses the same
			// opcode and length as the advanced board frames. all_data is copied the same way as
			// there.
			send_data[1] = 128;
			if (all_data != null)
			{
				Array.Copy(all_data, 2, send_data, 2, len_send - 2);
			}
			ushort value = (ushort)rev;
			byte[] bytes = BitConverter.GetBytes(value);
			// The revision goes in bytes 94–95, board version in byte 2, manufacturer id in 4–5
			// and SN in 6–13. Byte 3 keeps its copied or zero value.
			Array.Copy(bytes, 0, send_data, 94, 2);
			send_data[2] = info.BoardVer;
			bytes = BitConverter.GetBytes((short)info.manufacturer_id);
			Array.Copy(bytes, 0, send_data, 4, 2);
			bytes = BitConverter.GetBytes(info.SN);
			Array.Copy(bytes, 0, send_data, 6, 8);
			return 0;
		}

		public static ErrorLog Create_SetDeviceIOInfo(BoardInfo info, int iPg, ref byte[] send_data, ref int len_send, ref int len_rcvd)
		{
			len_send = LenSend.DEVINFO_SET_IOINFO;
			len_rcvd = LenRcvd.DEVINFO_SET_IOINFO;
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.DEVINFO_SET_IOINFO;
			// Sends one page of NUMCHDSP_MAX pins per table, starting at pin iPg * NUMCHDSP_MAX.
			// When a table is shorter than that start, count is zero or negative and the loop does
			// nothing.
			int first = iPg * CommonDef.NUMCHDSP_MAX;
			int count = Math.Min(CommonDef.NUMCHDSP_MAX, info.pin_amplifier.Length - first);
			for (int i = 0; i < count; i++)
			{
				ushort value = (ushort)info.pin_amplifier[first + i].IDtype;
				byte[] bytes = BitConverter.GetBytes(value);
				Array.Copy(bytes, 0, send_data, 1 + 2 * i, 2);
				// The low nibbles of ch and idx go in one byte and their high nibbles in a second
				// table. ch 0x13 with idx 0x25 gives 0x53 at 17+i and 0x21 at 73+i, so only the
				// low 8 bits of each value are sent.
				send_data[17 + i] = (byte)(info.pin_amplifier[first + i].ch & 0xF);
				send_data[17 + i] += (byte)((info.pin_amplifier[first + i].idx & 0xF) << 4);
				send_data[73 + i] = (byte)((info.pin_amplifier[first + i].ch & 0xF0) >> 4);
				send_data[73 + i] += (byte)(info.pin_amplifier[first + i].idx & 0xF0);
			}
			count = Math.Min(CommonDef.NUMCHDSP_MAX, info.pin_adc.Length - first);
			for (int j = 0; j < count; j++)
			{
				ushort value2 = (ushort)info.pin_adc[first + j].IDtype;
				byte[] bytes2 = BitConverter.GetBytes(value2);
				Array.Copy(bytes2, 0, send_data, 25 + 2 * j, 2);
				send_data[41 + j] = (byte)(info.pin_adc[first + j].ch & 0xF);
				send_data[41 + j] += (byte)((info.pin_adc[first + j].idx & 0xF) << 4);
				send_data[81 + j] = (byte)((info.pin_adc[first + j].ch & 0xF0) >> 4);
				send_data[81 + j] += (byte)(info.pin_adc[first + j].idx & 0xF0);
			}
			count = Math.Min(CommonDef.NUMCHDSP_MAX, info.pin_dac.Length - first);
			for (int k = 0; k < count; k++)
			{
				ushort value3 = (ushort)info.pin_dac[first + k].IDtype;
				byte[] bytes3 = BitConverter.GetBytes(value3);
				Array.Copy(bytes3, 0, send_data, 49 + 2 * k, 2);
				send_data[65 + k] = (byte)(info.pin_dac[first + k].ch & 0xF);
				send_data[65 + k] += (byte)((info.pin_dac[first + k].idx & 0xF) << 4);
				send_data[89 + k] = (byte)((info.pin_dac[first + k].ch & 0xF0) >> 4);
				send_data[89 + k] += (byte)(info.pin_dac[first + k].idx & 0xF0);
			}
			return 0;
		}

		/// <summary>
		/// Newer-layout I/O page: the message id goes in bytes 2–5 and the page number in byte 6.
		/// Each of the NUMCHDSP_MAX channels then gets a 10-byte record starting at byte 13. Each
		/// record holds two bytes each for premic, ADC, DAC and amplifier, the amplifier mode at
		/// +8, and +9 left zero.
		/// </summary>
		public static ErrorLog Create_SetDeviceIOInfo_HL(int idMsg, BoardInfo info, int iPg, ref byte[] send_data, ref int len_send, ref int len_rcvd)
		{
			len_send = LenSend.DEVINFO_SET_IOINFO_HL;
			len_rcvd = LenRcvd.DEVINFO_SET_IOINFO_HL;
			send_data = new byte[len_send];
			send_data[0] = DevOpcode.DEVINFO_SET_IOINFO;
			byte[] bytes = BitConverter.GetBytes(idMsg);
			Array.Copy(bytes, 0, send_data, 2, 4);
			send_data[6] = (byte)iPg;
			for (int i = 0; i < CommonDef.NUMCHDSP_MAX; i++)
			{
				int offset = 13 + i * 10;
				int pin = iPg * CommonDef.NUMCHDSP_MAX + i;
				if (info.pin_premic != null && pin < info.pin_premic.Length)
				{
					// In each pair, the first byte holds the 6-bit type and idx bits 0–1 in its
					// top bits. The second byte holds the 5-bit channel in bits 3–7 and idx bits
					// 2–4 in bits 0–2. For idx 13 and ch 5, the second byte is 40 + 3 = 43, and
					// the first byte gains 0x40.
					send_data[offset] += (byte)((int)info.pin_premic[pin].IDtype & 0x3F);
					send_data[offset] += (byte)((info.pin_premic[pin].idx & 3) << 6);
					send_data[offset + 1] += (byte)((info.pin_premic[pin].ch & 0x1F) << 3);
					send_data[offset + 1] += (byte)((info.pin_premic[pin].idx >> 2) & 7);
				}
				// A null or too-short table leaves that pair zero. Each table is checked
				// separately, so a channel can carry some pin kinds and not others.
				if (info.pin_adc != null && pin < info.pin_adc.Length)
				{
					send_data[offset + 2] += (byte)((int)info.pin_adc[pin].IDtype & 0x3F);
					send_data[offset + 2] += (byte)((info.pin_adc[pin].idx & 3) << 6);
					send_data[offset + 3] += (byte)((info.pin_adc[pin].ch & 0x1F) << 3);
					send_data[offset + 3] += (byte)((info.pin_adc[pin].idx >> 2) & 7);
				}
				if (info.pin_dac != null && pin < info.pin_dac.Length)
				{
					send_data[offset + 4] += (byte)((int)info.pin_dac[pin].IDtype & 0x3F);
					send_data[offset + 4] += (byte)((info.pin_dac[pin].idx & 3) << 6);
					send_data[offset + 5] += (byte)((info.pin_dac[pin].ch & 0x1F) << 3);
					send_data[offset + 5] += (byte)((info.pin_dac[pin].idx >> 2) & 7);
				}
				if (info.pin_amplifier != null && pin < info.pin_amplifier.Length)
				{
					send_data[offset + 6] += (byte)((int)info.pin_amplifier[pin].IDtype & 0x3F);
					send_data[offset + 6] += (byte)((info.pin_amplifier[pin].idx & 3) << 6);
					send_data[offset + 7] += (byte)((info.pin_amplifier[pin].ch & 0x1F) << 3);
					send_data[offset + 7] += (byte)((info.pin_amplifier[pin].idx >> 2) & 7);
					send_data[offset + 8] += (byte)(info.pin_amplifier[pin].mode & 0xF);
				}
			}
			return 0;
		}
	}
}
