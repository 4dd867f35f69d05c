/*
 * Keeps a device's stored board description and network connection in step with what the device
 * reports and what the user edits. Board details arrive as a partial record in which sentinel
 * values (0xff, -1, all ones, empty) mean "no value", and CreateNewBoardInfo merges them into
 * devinfo.boardInfo, resizing the pin tables before it fills them. An address change runs in two
 * steps. DevMsg_SendNewAddress_Req queues the request and produces the bMulticast and
 * bChangeOnlyDHCP values that DevMsg_SendNewAddress_Return takes as arguments; that method parses
 * the reply and may reopen the TCP link, or else finishes through RestartTCP_Return. The other
 * methods build protocol messages from devinfo state and hand them to nucore's queue, several of
 * them returning early for male-gender devices.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Net.Sockets;

namespace veltaVik
{
	public partial class DeviceParams : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Merges a partially filled board description into devinfo.boardInfo and returns true when
		/// any field carried a value. A field replaces the stored one only when it is not its
		/// sentinel: 0xff for bytes, all ones for SN, -1 for ints and empty for model_name. changed
		/// turns true even when the new value equals the old one.
		/// </summary>
		public bool CreateNewBoardInfo(int maxch, Shared.BoardInfo new_info, ushort[] new_licarray)
		{

			byte _byte;
			int _int32;
			bool changed = false;

			_byte = new_info.CoreVer;
			if (_byte != 0xff) { devinfo.boardInfo.CoreVer = new_info.CoreVer; changed = true; }

			_byte = new_info.BoardVer;
			if (_byte != 0xff) { devinfo.boardInfo.BoardVer = new_info.BoardVer; changed = true; }
			_byte = new_info.BoardFamily;
			if (_byte != 0xff) { devinfo.boardInfo.BoardFamily = new_info.BoardFamily; changed = true; }
			_byte = new_info.DSPModel;
			if (_byte != 0xff) { devinfo.boardInfo.DSPModel = new_info.DSPModel; changed = true; }

			_byte = new_info.MCUModel;
			if (_byte != 0xff) { devinfo.boardInfo.MCUModel = new_info.MCUModel; changed = true; }

			_byte = new_info.FlashModel;
			if (_byte != 0xff) { devinfo.boardInfo.FlashModel = new_info.FlashModel; changed = true; }

			_byte = new_info.clock;
			if (_byte != 0xff) { devinfo.boardInfo.clock = new_info.clock; changed = true; }

			_byte = new_info.BTModel;
			if (_byte != 0xff) { devinfo.boardInfo.BTModel = new_info.BTModel; changed = true; }

			ulong _uint64;
			_uint64 = new_info.SN;
			if (_uint64 != 0xffffffffffffffff) { devinfo.boardInfo.SN = new_info.SN; changed = true; }

			_int32 = new_info.manufacturer_id;
			if (_int32 != -1) { devinfo.boardInfo.manufacturer_id = new_info.manufacturer_id; changed = true; }

			if (new_info.model_name != string.Empty) { devinfo.boardInfo.model_name = new_info.model_name; changed = true; }

			// A new input count reallocates both pin_adc and pin_premic with fresh default
			// entries, which drops the per-pin data held so far. An equal count keeps the arrays.
			// Unlike the output and aux blocks below, a null array with an unchanged count is not
			// rebuilt here.
			_int32 = new_info.num_HW_in;
			if (_int32 != -1)
			{
				if (devinfo.boardInfo.num_HW_in != new_info.num_HW_in)
				{
					devinfo.boardInfo.num_HW_in = new_info.num_HW_in;
					devinfo.boardInfo.pin_adc = new Shared.LibraryElemInfo[devinfo.boardInfo.num_HW_in];
					devinfo.boardInfo.pin_premic = new Shared.LibraryElemInfo[devinfo.boardInfo.num_HW_in];
					for (int i = 0; i < devinfo.boardInfo.num_HW_in; i++)
					{
						devinfo.boardInfo.pin_adc[i] = new Shared.LibraryElemInfo();
						devinfo.boardInfo.pin_premic[i] = new Shared.LibraryElemInfo();
					}
				}
				changed = true;
			}

			_int32 = new_info.num_HW_out;
			if (_int32 != -1)
			{
				// Outputs are also rebuilt when either pin array is still null. A first report
				// whose count matches the stored default therefore still allocates pin_amplifier
				// and pin_dac.
				if (devinfo.boardInfo.num_HW_out != new_info.num_HW_out || devinfo.boardInfo.pin_amplifier == null || devinfo.boardInfo.pin_dac == null)
				{
					devinfo.boardInfo.num_HW_out = new_info.num_HW_out;
					devinfo.boardInfo.pin_amplifier = new Shared.LibraryElemInfo[devinfo.boardInfo.num_HW_out];
					devinfo.boardInfo.pin_dac = new Shared.LibraryElemInfo[devinfo.boardInfo.num_HW_out];

					for (int i = 0; i < devinfo.boardInfo.num_HW_out; i++)
					{
						devinfo.boardInfo.pin_amplifier[i] = new Shared.LibraryElemInfo();
						devinfo.boardInfo.pin_dac[i] = new Shared.LibraryElemInfo();
					}
				}
				changed = true;
			}

			_int32 = new_info.HWFix_Revision;
			if (_int32 != -1) { devinfo.boardInfo.HWFix_Revision = new_info.HWFix_Revision; changed = true; }

			_int32 = new_info.num_aux_ad;
			if (_int32 != -1)
			{
				// Each aux table follows the same rule: reallocate on a new count or a missing
				// array, using PinAuxInfo entries instead of LibraryElemInfo.
				if (devinfo.boardInfo.num_aux_ad != new_info.num_aux_ad || devinfo.boardInfo.pin_aux_ad == null)
				{
					devinfo.boardInfo.num_aux_ad = new_info.num_aux_ad;
					devinfo.boardInfo.pin_aux_ad = new Shared.PinAuxInfo[devinfo.boardInfo.num_aux_ad];
					for (int i = 0; i < devinfo.boardInfo.num_aux_ad; i++) devinfo.boardInfo.pin_aux_ad[i] = new Shared.PinAuxInfo();
				}
				changed = true;
			}
			_int32 = new_info.num_aux_in;
			if (_int32 != -1)
			{
				if (devinfo.boardInfo.num_aux_in != new_info.num_aux_in || devinfo.boardInfo.pin_aux_in == null)
				{
					devinfo.boardInfo.num_aux_in = new_info.num_aux_in;
					devinfo.boardInfo.pin_aux_in = new Shared.PinAuxInfo[devinfo.boardInfo.num_aux_in];
					for (int i = 0; i < devinfo.boardInfo.num_aux_in; i++) devinfo.boardInfo.pin_aux_in[i] = new Shared.PinAuxInfo();
				}
				changed = true;
			}
			_int32 = new_info.num_aux_out;
			if (_int32 != -1)
			{
				if (devinfo.boardInfo.num_aux_out != new_info.num_aux_out || devinfo.boardInfo.pin_aux_out == null)
				{
					devinfo.boardInfo.num_aux_out = new_info.num_aux_out;
					devinfo.boardInfo.pin_aux_out = new Shared.PinAuxInfo[devinfo.boardInfo.num_aux_out];
					for (int i = 0; i < devinfo.boardInfo.num_aux_out; i++) devinfo.boardInfo.pin_aux_out[i] = new Shared.PinAuxInfo();
				}
				changed = true;
			}

			_int32 = Shared.Utility.Bool2Int(new_info.comm_interface.bRS232);
			if (_int32 == 0 || _int32 == 1) { devinfo.boardInfo.comm_interface.bRS232 = new_info.comm_interface.bRS232; changed = true; }
			_int32 = Shared.Utility.Bool2Int(new_info.comm_interface.bRS485);
			if (_int32 == 0 || _int32 == 1) { devinfo.boardInfo.comm_interface.bRS485 = new_info.comm_interface.bRS485; changed = true; }
			_int32 = Shared.Utility.Bool2Int(new_info.comm_interface.bUSB);
			if (_int32 == 0 || _int32 == 1) { devinfo.boardInfo.comm_interface.bUSB = new_info.comm_interface.bUSB; changed = true; }
			_int32 = Shared.Utility.Bool2Int(new_info.comm_interface.bEthernet);
			if (_int32 == 0 || _int32 == 1) { devinfo.boardInfo.comm_interface.bEthernet = new_info.comm_interface.bEthernet; changed = true; }
			_int32 = Shared.Utility.Bool2Int(new_info.comm_interface.bBluetooth);
			if (_int32 == 0 || _int32 == 1) { devinfo.boardInfo.comm_interface.bBluetooth = new_info.comm_interface.bBluetooth; changed = true; }

			// Per-pin merging runs after the counts above, so the stored arrays already have the
			// reported size. Indexes past the stored length are ignored, so new_info may carry
			// longer or shorter arrays. IDtype, idx and ch are merged separately, and -1 keeps the
			// stored value. Example: with stored length 4 and incoming length 6, entries 4 and 5
			// are skipped and entries 0 to 3 take any value that is not -1.
			if (new_info.pin_adc != null && devinfo.boardInfo.pin_adc != null)
			{
				for (int ch = 0; ch < new_info.pin_adc.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_adc.Length)
					{
						_int32 = new_info.pin_adc[ch].IDtype;
						if (_int32 != -1) { devinfo.boardInfo.pin_adc[ch].IDtype = new_info.pin_adc[ch].IDtype; changed = true; }
					}
				}

				for (int ch = 0; ch < new_info.pin_adc.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_adc.Length)
					{
						_int32 = new_info.pin_adc[ch].idx; if (_int32 != -1) { devinfo.boardInfo.pin_adc[ch].idx = new_info.pin_adc[ch].idx; changed = true; }
					}
				}

				for (int ch = 0; ch < new_info.pin_adc.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_adc.Length)
					{
						_int32 = new_info.pin_adc[ch].ch; if (_int32 != -1) { devinfo.boardInfo.pin_adc[ch].ch = new_info.pin_adc[ch].ch; changed = true; }
					}
				}
			}

			if (new_info.pin_premic != null && devinfo.boardInfo.pin_premic != null)
			{
				for (int ch = 0; ch < new_info.pin_premic.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_premic.Length)
					{
						_int32 = new_info.pin_premic[ch].IDtype; if (_int32 != -1) { devinfo.boardInfo.pin_premic[ch].IDtype = new_info.pin_premic[ch].IDtype; changed = true; }
					}
				}

				for (int ch = 0; ch < new_info.pin_premic.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_premic.Length)
					{
						_int32 = new_info.pin_premic[ch].idx; if (_int32 != -1) { devinfo.boardInfo.pin_premic[ch].idx = new_info.pin_premic[ch].idx; changed = true; }
					}
				}

				for (int ch = 0; ch < new_info.pin_premic.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_premic.Length)
					{
						_int32 = new_info.pin_premic[ch].ch; if (_int32 != -1) { devinfo.boardInfo.pin_premic[ch].ch = new_info.pin_premic[ch].ch; changed = true; }
					}
				}
			}

			if (new_info.pin_dac != null && devinfo.boardInfo.pin_dac != null)
			{
				for (int ch = 0; ch < new_info.pin_dac.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_dac.Length)
					{
						_int32 = new_info.pin_dac[ch].IDtype; if (_int32 != -1) { devinfo.boardInfo.pin_dac[ch].IDtype = new_info.pin_dac[ch].IDtype; changed = true; }
					}
				}

				for (int ch = 0; ch < new_info.pin_dac.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_dac.Length)
					{
						_int32 = new_info.pin_dac[ch].idx; if (_int32 != -1) { devinfo.boardInfo.pin_dac[ch].idx = new_info.pin_dac[ch].idx; changed = true; }
					}
				}

				for (int ch = 0; ch < new_info.pin_dac.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_dac.Length)
					{
						_int32 = new_info.pin_dac[ch].ch; if (_int32 != -1) { devinfo.boardInfo.pin_dac[ch].ch = new_info.pin_dac[ch].ch; changed = true; }
					}
				}
			}

			if (new_info.pin_amplifier != null && devinfo.boardInfo.pin_amplifier != null)
			{
				for (int ch = 0; ch < new_info.pin_amplifier.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_amplifier.Length)
					{
						_int32 = new_info.pin_amplifier[ch].IDtype; if (_int32 != -1) { devinfo.boardInfo.pin_amplifier[ch].IDtype = new_info.pin_amplifier[ch].IDtype; changed = true; }
					}
				}

				for (int ch = 0; ch < new_info.pin_amplifier.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_amplifier.Length)
					{
						_int32 = new_info.pin_amplifier[ch].idx; if (_int32 != -1) { devinfo.boardInfo.pin_amplifier[ch].idx = new_info.pin_amplifier[ch].idx; changed = true; }
					}
				}

				for (int ch = 0; ch < new_info.pin_amplifier.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_amplifier.Length)
					{
						_int32 = new_info.pin_amplifier[ch].ch; if (_int32 != -1) { devinfo.boardInfo.pin_amplifier[ch].ch = new_info.pin_amplifier[ch].ch; changed = true; }
					}
				}
			}

			// Aux pins carry only IDtype and ch, so these blocks merge two fields instead of
			// three.
			if (new_info.pin_aux_ad != null && devinfo.boardInfo.pin_aux_ad != null)
			{
				for (int ch = 0; ch < new_info.pin_aux_ad.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_aux_ad.Length)
					{
						_int32 = new_info.pin_aux_ad[ch].IDtype;
						if (_int32 != -1) { devinfo.boardInfo.pin_aux_ad[ch].IDtype = new_info.pin_aux_ad[ch].IDtype; changed = true; }
					}
				}

				for (int ch = 0; ch < new_info.pin_aux_ad.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_aux_ad.Length)
					{
						_int32 = new_info.pin_aux_ad[ch].ch; if (_int32 != -1) { devinfo.boardInfo.pin_aux_ad[ch].ch = new_info.pin_aux_ad[ch].ch; changed = true; }
					}
				}
			}

			if (new_info.pin_aux_in != null && devinfo.boardInfo.pin_aux_in != null)
			{
				for (int ch = 0; ch < new_info.pin_aux_in.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_aux_in.Length)
					{
						_int32 = new_info.pin_aux_in[ch].IDtype;
						if (_int32 != -1) { devinfo.boardInfo.pin_aux_in[ch].IDtype = new_info.pin_aux_in[ch].IDtype; changed = true; }
					}
				}

				for (int ch = 0; ch < new_info.pin_aux_in.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_aux_in.Length)
					{
						_int32 = new_info.pin_aux_in[ch].ch; if (_int32 != -1) { devinfo.boardInfo.pin_aux_in[ch].ch = new_info.pin_aux_in[ch].ch; changed = true; }
					}
				}
			}

			if (new_info.pin_aux_out != null && devinfo.boardInfo.pin_aux_out != null)
			{
				for (int ch = 0; ch < new_info.pin_aux_out.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_aux_out.Length)
					{
						_int32 = new_info.pin_aux_out[ch].IDtype; if (_int32 != -1) { devinfo.boardInfo.pin_aux_out[ch].IDtype = new_info.pin_aux_out[ch].IDtype; changed = true; }
					}
				}

				for (int ch = 0; ch < new_info.pin_aux_out.Length; ch++)
				{
					if (ch < devinfo.boardInfo.pin_aux_out.Length)
					{
						_int32 = new_info.pin_aux_out[ch].ch; if (_int32 != -1) { devinfo.boardInfo.pin_aux_out[ch].ch = new_info.pin_aux_out[ch].ch; changed = true; }
					}
				}
			}

			// new_licarray must hold at least 13 entries. Each 16-bit entry packs 8 two-bit
			// states, read by shifting j*2 bits and masking with 3. A state of 2 or 3 means no new
			// value; 0 or 1 marks the licence block as changed. Example: 0xFFF7 has 11 in bits 0-1
			// and 01 in bits 2-3, so j = 1 gives state 1 and sets isChangedLic.
			ulong[] tmplic_array = new ulong[13];
			bool isChangedLic = false;
			for (int index = 0; index < 13; index++)
			{
				for (int j = 0; j < 8; j++)
				{
					byte _state = (byte)((new_licarray[index] >> j * 2) & 0x3);
					if (_state < 2)
					{
						isChangedLic = true;
					}
				}
			}
			if (isChangedLic) { Array.Copy(tmplic_array, devinfo.lic_array, 13); changed = true; }

			return changed;
		}
		/// <summary>
		/// Parses a board description stored in an older layout, choosing the parser by the saved
		/// software revision. The checks run top to bottom and the first threshold above swrev
		/// wins. For example, a revision between AMPLI_PINAUX and PREMIC_LIB uses FromBytes_r515.
		/// When swrev is at or above NUMCHSW_MAX_OPT, it returns false without reading data.
		/// </summary>
		public bool LoadBoardInfoOldData(uint swrev, ref Shared.BoardInfo info, byte[] data, int offset)
		{
			if (swrev < CommonDefLibrary.RevChange._16CHANNEL) { info.FromBytes_r323(data, offset); return true; }
			else if (swrev < CommonDefLibrary.RevChange.AMPLI_PINAUX) { info.FromBytes_r434(data, offset); return true; }
			else if (swrev < CommonDefLibrary.RevChange.PREMIC_LIB) { info.FromBytes_r515(data, offset); return true; }
			else if (swrev < CommonDefLibrary.RevChange.BTMODEL) { info.FromBytes_r545(data, offset); return true; }
			else if (swrev < CommonDefLibrary.RevChange._32CHANNEL) { info.FromBytes_r613(data, offset); return true; }
			else if (swrev < CommonDefLibrary.RevChange.NUMCHSW_MAX_OPT) { info.FromBytes_r955(swrev, data, offset); return true; }
			else return false;
		}

		// [PROTOCOL] : Init Async Message (UDP Streaming) - For Editing (no rev. board), 61_0000
		public CommonDefLibrary.ErrorLog DevMsg_InitAsyncMessage(uint sm_opcode = 0)
		{
			// Male-gender devices return NO_ERROR without sending anything. An admin switch or
			// firmware older than NEWASYNCMANAGEMENT yields UNSUPPORT_CMD_FUNCTION, also before
			// devinfo.async is touched.
			CommonDefLibrary.ErrorLog ret = CommonDefLibrary.ErrorLog.NO_ERROR;
			if (devinfo.Gender == Shared.DeviceGender.GENDER_MALE_LEGACY) return ret; // not required
			else if (devinfo.Gender == Shared.DeviceGender.GENDER_MALE_CONN) return ret; // not required
			else if (nucore.admin.DisableAsync) return CommonDefLibrary.ErrorLog.UNSUPPORT_CMD_FUNCTION;
			else if (FWRevision < CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.NEWASYNCMANAGEMENT)) return CommonDefLibrary.ErrorLog.UNSUPPORT_CMD_FUNCTION;

			// These flags must be set before Create_EnableAsyncComm, which builds the message from
			// devinfo.async. The streaming methods below also copy bAllMsg and bMultiPkg from here
			// into their AsyncModeMan.
			devinfo.@async.bChangePage = true;
			devinfo.@async.bMultiPkg = true;
			devinfo.@async.bAllMsg = false; // only channel status

			byte[] send_msg = null;
			int msg_len = 0;
			int pkg_len = 0;
			CommonMsgManager.MsgFactoryWrap.Create_EnableAsyncComm(this.Protocol, this.FWRevision, devinfo.async, ref send_msg, ref msg_len, ref pkg_len);
			nucore.EnqueueMsg(this, sm_opcode, CommonDefLibrary.PayloadVerMan.VERSION_LOCAL, send_msg, msg_len, pkg_len, ID, new CommonDefLibrary.AsyncModeMan(false, false, false), -1, -1, Shared.DevicePauseStreaming.NOT_SUPPORT);
			return ret;
		}

		// [Editing Page] Send New Address - 05_0002
		// [NetworkDevice - Send Address]
		public CommonDefLibrary.ErrorLog DevMsg_SendNewAddress_Req(byte[] newIP, bool bDHCP, ref bool bChangeOnlyDHCP, ref bool bMultiCast, uint sm_opcode)
		{
			// bChangeOnlyDHCP becomes true only when the DHCP choice flips while newIP equals the
			// stored address. The stored bUseDHCP is updated here, before any reply arrives.
			bChangeOnlyDHCP = false;

			if (devinfo.comm_info.bUseDHCP != bDHCP)
			{
				devinfo.comm_info.bUseDHCP = bDHCP;
				if (newIP[0] == devinfo.comm_info.Address[0] && newIP[1] == devinfo.comm_info.Address[1] && newIP[2] == devinfo.comm_info.Address[2] && newIP[3] == devinfo.comm_info.Address[3]) bChangeOnlyDHCP = true;
			}

			byte[] msg = null;
			int msg_len = 0;
			int pkg_len = 0;
			byte[] submask = new byte[4];
			byte[] gateway = new byte[4];

			// The subnet mask and gateway come from the host network info, with the device's own
			// values as fallback when the host values are unusable.
			GetValidIP(nucore.network_info, submask, gateway);
			CommonDefLibrary.ErrorLog ret = MsgFactory.Create_SendNewIP(devinfo.boardInfo.SN, newIP, submask, gateway, bDHCP, false, ref msg, ref msg_len, ref pkg_len);

			// bMultiCast is true only when a message was queued. DevMsg_SendNewAddress_Return uses
			// it to locate the serial number in the reply.
			bMultiCast = false;
			if (ret == CommonDefLibrary.ErrorLog.NO_ERROR)
			{
				bMultiCast = true;
				// An sm_opcode of 0 falls back to BROADCAST_SET_ETHINFO. Firmware at UNICAST_MSG
				// or later inside the software's subnet gets the message addressed to its current
				// IP; otherwise a null address is passed to the multicast queue.
				uint sm_op = sm_opcode == 0 ? CommonDefLibrary.DevOpcode.BROADCAST_SET_ETHINFO : sm_opcode;
				if (FWRevision >= CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.UNICAST_MSG) && IMInSWSubnetwork())
					nucore.EnqueueMulticastMsg(GetHashCode(), sm_op, devinfo.comm_info.Address, msg, msg_len, pkg_len);
				else  // only legacy
					nucore.EnqueueMulticastMsg(GetHashCode(), sm_op, null, msg, msg_len, pkg_len);
			}
			else ret = CommonDefLibrary.ErrorLog.UNSUPPORT_CMD_FUNCTION;
			return ret;
		}
		/// <summary>
		/// Handles the reply to a new-address request and returns the outcome code. bMulticast and
		/// bChangeOnlyDHCP are the values DevMsg_SendNewAddress_Req produced, and currIP is
		/// compared with the address carried in the reply.
		/// </summary>
		public CommonDefLibrary.ErrorLog DevMsg_SendNewAddress_Return(bool bMulticast, byte[] msg, int len, byte[] currIP, bool bChangeOnlyDHCP, uint sm_opcode, bool bShowMessageBox)
		{
			byte[] updated_ip = new byte[4];
			bool dhcp = false;
			// Stored for RestartTCP_Return, which reads it to decide whether to show an error box.
			bShowMessageBox_onRestartTCP = bShowMessageBox;
			CommonDefLibrary.ErrorLog ret = CommonDefLibrary.ErrorLog.RESPONSE_ERROR;
			// A reply whose first two bytes are zero counts as success without parsing. The wait
			// bar is stopped here only when sm_opcode is 0.
			if (len > 1 && msg[0] == 0 && msg[1] == 0) { if (sm_opcode == 0) waitbar.StopWaitBar(); ret = CommonDefLibrary.ErrorLog.NO_ERROR; return ret; }

			ret = (CommonDefLibrary.ErrorLog)CommonMsgManager.MsgParserWrap.Parse_SendNewIP(bMulticast, this.devinfo.boardInfo.SN, msg, len, updated_ip, ref dhcp);
			// The serial number sits at byte 6 in a multicast reply and at byte 1 otherwise. A
			// mismatch returns DIFFERENT_DEVICE whatever the parse result, before any stored state
			// changes.
			ulong sn = BitConverter.ToUInt64(msg, bMulticast ? 6 : 1);
			if (sn != devinfo.boardInfo.SN) return CommonDefLibrary.ErrorLog.DIFFERENT_DEVICE;

			bool bRestartTCP = false;
			if (ret == CommonDefLibrary.ErrorLog.NO_ERROR)
			{
				bool bChangedIP = true;
				if ((currIP[0] != updated_ip[0] || currIP[1] != updated_ip[1] || currIP[2] != updated_ip[2]) || currIP[3] != updated_ip[3])
				{
					if (!bChangeOnlyDHCP)
					{
						ret = CommonDefLibrary.ErrorLog.SET_NEW_ADDRESS;
					}
					bRestartTCP = true;
				}
				// The reply address is stored before RestartTCP runs, because RestartTCP connects
				// to devinfo.comm_info.Address. Unless IsFast is set, the keep-alive is disabled
				// first, the link is reopened, and DISCONNECT_DEVICE replaces the earlier code.
				if (bRestartTCP || (devinfo.comm_info.Address[0] != updated_ip[0] || devinfo.comm_info.Address[1] != updated_ip[1] || devinfo.comm_info.Address[2] != updated_ip[2]) || devinfo.comm_info.Address[3] != updated_ip[3])
				{
					devinfo.comm_info.Address = updated_ip;
					if (!IsFast)
					{
						DisableKeepAlive(true, (uint)CommonDefLibrary.DevOpcode.BROADCAST_SET_ETHINFO);
						bRestartTCP = true;
						RestartTCP(sm_opcode);
						ret = CommonDefLibrary.ErrorLog.DISCONNECT_DEVICE;
					}
				}
				if (!bChangedIP) ret = CommonDefLibrary.ErrorLog.SET_NEW_ADDRESS_SAME;
			}
			else if (ret == CommonDefLibrary.ErrorLog.RESPONSE_ERROR) ret = CommonDefLibrary.ErrorLog.NO_ERROR; //Legacy - old firmware don't send return msg - 200216
			// RestartTCP_Return is called here only when no reconnect was started and sm_opcode is
			// 0 or 57392. Otherwise this method just returns ret.
			if (!bRestartTCP && (sm_opcode == 0 || sm_opcode == 57392u))
					RestartTCP_Return(ret);

			return ret;
		}
		public void GetValidIP(CommonDefLibrary.NetworkInfoMan network_info, byte[] submask, byte[] gateway)
		{
			Array.Copy(network_info.Submask, submask, 4);
			bool v = false;
			if (submask[0] == 0 && submask[1] == 0 && submask[2] == 0 && submask[3] == 0) { }
			else if (submask[0] == 255 && submask[1] == 255 && submask[2] == 255 && submask[3] == 255) { }
			else { v = true; }
			if (!v) Array.Copy(devinfo.comm_info.subnetmask, submask, 4);

			Array.Copy(network_info.Gateway, gateway, 4);
			v = false;
			if (gateway[0] == 0 && gateway[1] == 0 && gateway[2] == 0 && gateway[3] == 0) { }
			else if (gateway[0] == 255 && gateway[1] == 255 && gateway[2] == 255 && gateway[3] == 255) { }
			else if (gateway[0] == 127 && gateway[1] == 0 && gateway[2] == 0 && gateway[3] == 1) { }
			else { v = true; }
			if (!v) Array.Copy(devinfo.comm_info.gateway, gateway, 4);
		}
		/// <summary>
		/// Reconnects to the stored address on the default device port with the maximum attempt
		/// count, so the address must be updated before this call.
		/// </summary>
		public void RestartTCP(uint sm_opcode)
		{
			// [NetworkCallBack]
			nucore.DevMsg_ConnectDevice(SN, devinfo.comm_info.Address, CommonDefLibrary.CommonDef.DEFAULT_DEVPORT_COMM, devinfo.Name, CommonDefLibrary.CommonDef.CONNECTSOCKET_MAXATTEMPT, this, sm_opcode, true, true, true);
		}
		/// <summary>
		/// Finishes an address change: it stops the wait bar and returns ret unchanged. On NO_ERROR
		/// it calls nucore.SetUnsaved and runs FindConflicts with 0 when IsFast is set and -1
		/// otherwise. For any other code, a message box appears only if the last
		/// DevMsg_SendNewAddress_Return call asked for it.
		/// </summary>
		public CommonDefLibrary.ErrorLog RestartTCP_Return(CommonDefLibrary.ErrorLog ret)
		{
			waitbar.StopWaitBar();
			bool bError = false;

			if (ret == CommonDefLibrary.ErrorLog.NO_ERROR)
			{
				nucore.SetUnsaved();
				nucore.FindConflicts(null, IsFast ? 0 : -1);
			}
			else { bError = true; }

			if (bError && bShowMessageBox_onRestartTCP)
			{
				// SET_NEW_ADDRESS with DHCP on shows the network-address settings message. Every
				// other error shows the not-found message with the numeric code.
				if (ret == CommonDefLibrary.ErrorLog.SET_NEW_ADDRESS && devinfo.comm_info.bUseDHCP)
					nucore.ShowMessageBox(Shared.MessageBoxType.NORMAL, MessageBoxButton.OK, nucore.lang.GetMsg(Shared.MsgID.SETTINGFORNETADDRESS));
				else
					nucore.ShowMessageBox(Shared.MessageBoxType.NORMAL, MessageBoxButton.OK, nucore.lang.GetMsg(Shared.MsgID.NOTFOUND_RESPONSE), new int[] { (int)ret });
			}

			// reconnect
			if (ret == CommonDefLibrary.ErrorLog.NO_ERROR && IsIncompatible && Inconsistent == Shared.InconsistentState.IncompatibleDevice)
			{
				// Runs only after a successful change on a device marked IncompatibleDevice. The
				// discovery buffer is 8 bytes, with the IPv4 address in the first 4 and zeros
				// after.
				byte[] address = new byte[8];
				Array.Copy(devinfo.comm_info.Address, address, 4);
				nucore.DiscoveryDevice(CommonDefLibrary.DiscoveryMode.IPADDRESS, address, bFromUI: false);
			}
			return ret;
		}

		// [PROTOCOL] : Set Offline - For Editing Page
		public CommonDefLibrary.ErrorLog DevMsg_SetOffline()
		{
			// Only clears the local sync flags and always returns NO_ERROR; no message is sent,
			// which is why DevMsg_Disconnect can call it after queuing the disconnect.
			CommonDefLibrary.ErrorLog ret = CommonDefLibrary.ErrorLog.NO_ERROR;

			devinfo.IsSync = false;
			devinfo.bFirstChangeLive = false;
			return ret;
		}
		// [PROTOCOL] : Set Start Streaming - 05_0008
		public CommonDefLibrary.ErrorLog DevMsg_StartStreaming(uint sm_opcode = 0)
		{
			CommonDefLibrary.ErrorLog ret = CommonDefLibrary.ErrorLog.NO_ERROR;
			if (devinfo.Gender == Shared.DeviceGender.GENDER_MALE_LEGACY) return ret; // not required
			else if (devinfo.Gender == Shared.DeviceGender.GENDER_MALE_CONN) return ret; // not required

			// The third AsyncModeMan flag is fixed to false, while the other two follow
			// devinfo.async as set by DevMsg_InitAsyncMessage.
			CommonDefLibrary.AsyncModeMan async = new CommonDefLibrary.AsyncModeMan(devinfo.async.bAllMsg, devinfo.async.bMultiPkg, false); // Editing page 과 동일한 셋팅 사용
			byte[] send_msg = null;
			int msg_len = 0;
			int pkg_len = 0;
			CommonMsgManager.MsgFactoryWrap.Create_SetStartStreaming(Protocol, ref send_msg, ref msg_len, ref pkg_len);
			nucore.EnqueueMsg(this, sm_opcode, CommonDefLibrary.PayloadVerMan.VERSION_LOCAL, send_msg, msg_len, pkg_len, devinfo.ID, async, -1, -1, Shared.DevicePauseStreaming.NOT_SUPPORT);

			return ret;
		}
		// [PROTOCOL] : Send Stop Streaming - 05_0009
		public CommonDefLibrary.ErrorLog DevMsg_StopStreaming(uint sm_opcode = 0)
		{
			CommonDefLibrary.ErrorLog ret = CommonDefLibrary.ErrorLog.NO_ERROR;
			if (devinfo.Gender == Shared.DeviceGender.GENDER_MALE_LEGACY) return ret; // not required
			else if (devinfo.Gender == Shared.DeviceGender.GENDER_MALE_CONN) return ret; // not required

			// Built the same way as in DevMsg_StartStreaming; only the factory call differs.
			CommonDefLibrary.AsyncModeMan async = new CommonDefLibrary.AsyncModeMan(devinfo.async.bAllMsg, devinfo.async.bMultiPkg, false); // Editing page 과 동일한 셋팅 사용
			byte[] send_msg = null;
			int msg_len = 0;
			int pkg_len = 0;
			CommonMsgManager.MsgFactoryWrap.Create_SetStopStreaming(Protocol, ref send_msg, ref msg_len, ref pkg_len);
			nucore.EnqueueMsg(this, sm_opcode, CommonDefLibrary.PayloadVerMan.VERSION_LOCAL, send_msg, msg_len, pkg_len, devinfo.ID, async, -1, -1, Shared.DevicePauseStreaming.NOT_SUPPORT);

			return ret;
		}

		// Disconnect Message
		public CommonDefLibrary.ErrorLog DevMsg_Disconnect(bool bPostEvent = false, bool bCleraARP = false)
		{
			if (devinfo.Gender == Shared.DeviceGender.GENDER_MALE_LEGACY) return CommonDefLibrary.ErrorLog.NO_ERROR; // not required
			else if (devinfo.Gender == Shared.DeviceGender.GENDER_MALE_CONN) return CommonDefLibrary.ErrorLog.NO_ERROR; // not required

			CommonDefLibrary.ErrorLog ret = CommonDefLibrary.ErrorLog.NO_ERROR;
			// bPostEvent selects one of two opcodes. The keep-alive is disabled with that opcode
			// before the disconnect is queued.
			uint sm_opcode = bPostEvent ? 32833u : 32820u; // Disable postSM for 0x24_001C (Don't Disc. event) => used only reset network info (2020-02-14)
			DisableKeepAlive(true, sm_opcode);
			nucore.EnqueueDisconnectDevice(GetHashCode());

			// The log is written before the handle is cleared, so it records the handle being
			// closed.
			nucore.logman.Log((uint)sm_opcode, (int)SN, 0, 0, 0, 0, 0, (uint)devinfo.comm_info.handle, devinfo.Name);
			devinfo.comm_info.handle = UIntPtr.Zero;
			

			DevMsg_SetOffline();
			return ret;
		}


		//----- Get FIR Filter Custom Message (07_000B) (Receive:07_0014) ------
		// 200908 not used - instead DevMsg_GetFIRCoefAddrMultiCh_Req
		public CommonDefLibrary.ErrorLog DevMsg_GetFIRFIlterCustom_Req(CommonDefLibrary.ApplicationTab tab, int lv, int ch, int iPkg, uint sm_opcode)
		{
			// Every path returns NO_ERROR, so this value never reflects how message building went.
			if (devinfo.Gender == Shared.DeviceGender.GENDER_MALE_LEGACY) return CommonDefLibrary.ErrorLog.NO_ERROR; // not required
			else if (devinfo.Gender == Shared.DeviceGender.GENDER_MALE_CONN) return CommonDefLibrary.ErrorLog.NO_ERROR; // not required

			// Before HWPRESET firmware, ch is split by NUMCHDSP_MAX into num_74Lv (quotient) and
			// num_6Lv (remainder). Newer firmware takes ch whole with num_74Lv at 0. Example: with
			// a divisor of 8, ch 13 gives num_74Lv 1 and num_6Lv 5.
			int num_74Lv = 0;
			int num_6Lv = ch;
			if (FWRevision < CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.HWPRESET))
			{
				num_74Lv = ch / CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
				num_6Lv = ch % CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
			}


			byte[] send_msg = null;
			int msg_len = 0;
			int pkg_len = 0;
			// HLMSG firmware gets num_74Lv and count_msg inside a VERSION1 message. Older firmware
			// gets a local-version message without them, and num_74Lv goes to EnqueueMsg as an
			// argument instead. CROSSOVER maps to 0 and any other tab maps to 1.
			if (FWRevision >= CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.HLMSG))
			{
				MsgFactory.Create_GetFIRFIlterCustom_HL(FWRevision, count_msg, false, tab == CommonDefLibrary.ApplicationTab.CROSSOVER ? 0 : 1, lv, num_6Lv, num_74Lv, iPkg, out send_msg, out msg_len, out pkg_len);
				nucore.EnqueueMsg(this, sm_opcode, CommonDefLibrary.PayloadVerMan.VERSION1, send_msg, msg_len, pkg_len, devinfo.ID, new CommonDefLibrary.AsyncModeMan(false, devinfo.async.bMultiPkg, false), -1, -1, Shared.DevicePauseStreaming.NOT_SUPPORT, 10000u);
			}
			else
			{
				MsgFactory.Create_GetFIRFIlterCustom(FWRevision, tab == CommonDefLibrary.ApplicationTab.CROSSOVER ? 0 : 1, lv, num_6Lv, out send_msg, out msg_len, out pkg_len);
				nucore.EnqueueMsg(this, sm_opcode, CommonDefLibrary.PayloadVerMan.VERSION_LOCAL, send_msg, msg_len, pkg_len, devinfo.ID, new CommonDefLibrary.AsyncModeMan(false, devinfo.async.bMultiPkg, false), num_74Lv, -1, Shared.DevicePauseStreaming.NOT_SUPPORT, 10000u);
			}
			return CommonDefLibrary.ErrorLog.NO_ERROR;
		}
	}
	
}
