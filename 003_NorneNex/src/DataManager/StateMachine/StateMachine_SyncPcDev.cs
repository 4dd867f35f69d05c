/*
 * Pushes a device's PC-side project to the device as a long chain of messages, driven by one
 * integer state that Process switches on. Init records the request in InitData, suspends
 * keep-alive and runs the first state. Each state then either enqueues one message and returns
 * without changing state, or skips ahead through GoToNextStep or by setting state and calling
 * Process again. The chain runs a configuration pass and a data pass per live memory, then device
 * settings, groups and hardware presets, with loops sharing the cursors idx_lv, idx_ch, idx_pg and
 * idx_i. End unfreezes the display, restores keep-alive and logs the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonDefLibrary;
using CommonMsgManager;
using System.Windows.Threading;

using veltaVik.DataBlocks;
namespace veltaVik.DataManager.StateMachine
{
	/// <summary>
	/// Builds on StateMachineManager and uses its state, device, nucore, opcode and retstate
	/// members. A nonzero retstate.opcode makes Init start at InitAll instead of the power-status
	/// states, and stops End from closing the wait bar.
	/// </summary>
	public class StateMachine_SyncPcDev : StateMachineManager
	{
		/// <summary>
		/// Parameters of one sync run. Init rebuilds this object on every call, so no value carries
		/// over from a previous run.
		/// </summary>
		public class InitData
		{
			/// <summary>
			/// Selects the branch taken at many states. PRESET_RESTORE sends only preset data in a
			/// single live-memory pass, and ALL_LIVEMEM_AUDIO skips the device-wide settings.
			/// AUTHENTICATION stops after the configuration pass, LIVE_AUDIO starts straight at
			/// OutModuleConfig, and POWERCYCLE omits the board name.
			/// </summary>
			public Shared.SyncDevPCMode mode;
			/// <summary>
			/// Whether the device was streaming when Init ran. InitAll stops the stream only in
			/// that case and not for PRESET_RESTORE, and RestartStreaming starts it again only in
			/// that case.
			/// </summary>
			public bool bRestartStreaming;
			/// <summary>
			/// Software live memory requested, or -1 for every live memory. It sets startLive and
			/// stopLive in Init, and InitSync sends its message only when it is -1.
			/// </summary>
			public int swlv;
			/// <summary>
			/// Live memory number sent to the device in the select messages. A value of -1 means
			/// the live memory currently being iterated (idx_lv) is sent instead.
			/// </summary>
			public int dsplv;
			/// <summary>
			/// First channel of every channel loop, where -1 means channel 0; see InitIdxChannel.
			/// </summary>
			public int startCh;
			/// <summary>
			/// Exclusive upper bound of the channel loops, where -1 means each loop's own count;
			/// see GetMaxChannel.
			/// </summary>
			public int stopCh;
			/// <summary>
			/// Half-open range of live memories walked by both the configuration pass and the data
			/// pass, derived from swlv in Init.
			/// </summary>
			public int startLive;
			public int stopLive;
			/// <summary>
			/// True only for PRESET_RESTORE. AudioSettings, BoardIDName, DeviceGain, LCDPassword
			/// and Bluetooth skip their message when it is set.
			/// </summary>
			public bool bOnlyPrData;
			/// <summary>
			/// When set, End writes the sync result to the event log together with the device
			/// address, serial and name.
			/// </summary>
			public bool bShowInEventView;
			/// <summary>
			/// Groups whose presets SendGroupData sends. Init falls back to nucore.GroupsList when
			/// the caller passes null.
			/// </summary>
			public List<GroupParams> group_list; 
		};

		/// <summary>
		/// Steps of the sync in execution order. Many states jump by adding a fixed count to state
		/// (+2, +3, +7) or by state++, so the declared order is part of the logic: inserting,
		/// removing or reordering members moves where those jumps land. Each *_EndLoop member
		/// follows its send state and either loops back by name or moves one step on.
		/// </summary>
		private enum SyncPCDevState
		{
			ReqPowerStatus = 0,
			ReturnPowerStatus,
			InitAll,
			FreezeDisplay,
			InitSync,
			SetLiveMemData,
			SetLiveMemDataInfo,
			EnableAsyncComm,
			InitLoopLv_Config,
			FirstEntryLoopLv_Config,
			SourceSettings,
			EndLoop_SourceSettings,
			RemoveAllZone,
			SetZoneParams,
			SetZoneParams_EndLoop,
			PinInputSettings,
			PinInputLabel,
			InputCodecData,
			EndLoop_PinInput,
			InModuleSettings,
			EndLoop_InModule,
			OutModuleSettings,
			EndLoop_OutModule,
			PinOutputSettings,
			PinOutputLabel,
			OutputCodecData,
			OutputHWLimtier,
			EndLoop_PinOutput,
			EndLoopLv_Config,
			AmpliConfig,
			AmpliConfig_EndLoop,
			AudioSettings,
			BoardIDName,
			DeviceGain,
			LCDPassword,
			Bluetooth,
			SetGPIO_InitLoop,
			SetGPIO,
			SetGPIO_EndLoop,
			EndSyncConfig,
			InitSyncData,
			InitLoopLv_Data,
			FirstEntryLoopLv_Data,
			ClearLiveMem,
			ClearLiveMem_Return,
			LiveMemInfo,
			SetCurrLiveMem,
			SourceLiveParams,
			EndLoop_SourceLiveParams,
			InModuleConfig,
			EndLoop_InModuleConfig,
			OutModuleConfig,
			SpeakerBlock_Params,
			EndLoop_OutModuleConfig,
			XOFilter,
			EndLoop_XOFilter,
			EqIn1_Params,
			EqIn1_Params_EndLoop,
			EqIn2_Params,
			EqIn2_Params_EndLoop,
			EqOut1_Params,
			EqOut1_Params_EndLoop,
			EqOut2_Params,
			EqOut2_Params_EndLoop,
			DelayIn_Params,
			DelayIn_Params_EndLoop,
			DelayOut_Params,
			DelayOut_Params_EndLoop,
			GainIn_Params,
			GainIn_Params_EndLoop,
			GainOut_Params,
			GainOut_Params_EndLoop,
			Compressor_Params,
			Compressor_Params_EndLoop,
			EqDyn_Params,
			EqDyn_Params_EndLoop,
			IIR_Params,
			IIR_Params_EndLoop,
			VirtualBass_Params,
			VirtualBass_Params_EndLoop,
			PhaseInv_Params,
			PhaseInv_Params_EndLoop,
			Limiter_Params,
			Limiter_Params_EndLoop,
			MultiLimiter_Params,
			MultiLimiter_Params_EndLoop,
			FIRIn_Params,
			FIRIn_Params_EndLoop,
			FIRCustomIn_Params,
			FIRCustomIn_Params_EndLoop,
			FIROut_Params,
			FIROut_Params_EndLoop,
			FIRCustomOut_Params,
			FIRCustomOut_Params_EndLoop,
			PerceptBlock_Params,
			PerceptBlock_Params_EndLoop,
			PerceptBlockFilter_Params,
			PerceptBlockFilter_Params_EndLoop,
			NoiseMasking_Params,
			NoiseMasking_Params_EndLoop,
			NMPath_Params,
			NMPath_Params_EndLoop,
			ANC_Params,
			ANC_Params_EndLoop,
			ANCPath_Params,
			ANCPath_Params_EndLoop,
			ANCPathREF_Params,
			ANCPathREF_Params_EndLoop,
			ANCFilter_Params,
			ANCFilter_Params_EndLoop,
			Audio3D_Params,
			Audio3D_Params_EndLoop,
			SendGroupData,
			EndLoopLv_Data,
			RestoreCurrLiveMem,
			HWPreset_FirstEntry,
			HWPreset_SendFIRIn,
			HWPreset_SendFIRInCustom,
			HWPreset_FIRIn_Save,
			HWPreset_FIRIn_EndLoop,
			HWPreset_SendEQIn1,
			HWPreset_EQIn1_Save,
			HWPreset_EQIn1_EndLoop,
			HWPreset_SendEQOut,
			HWPreset_EQOut_Save,
			HWPreset_EQOut_EndLoop,
			HWPreset_SendDelayOut,
			HWPreset_DelayOut_Save,
			HWPreset_DelayOut_EndLoop,
			HWPreset_SendGainIn,
			HWPreset_GainIn_Save,
			HWPreset_GainIn_EndLoop,
			HWPreset_SendXover_InitLoop,
			HWPreset_SendXover,
			HWPreset_XoverBand_EndLoop,
			HWPreset_Xover_Save,
			HWPreset_Xover_EndLoop,
			HWPreset_EndLoop,
			HWPreset_SendSelection,
			DisableAsyncComm,
			RestartStreaming,
			EndSuccess,
			NumState,
		};

		/// <summary>
		/// Gives the fields starting values before any Init: an empty InitData, no keep-alive
		/// restart, zeroed cursors, idx_out_ch -1 meaning no output channel, no output selection,
		/// and an eight-slot preset selection.
		/// </summary>
		public StateMachine_SyncPcDev(NUCoreApp obj, DeviceParams dev, uint _opcode)
			: base(obj, dev, _opcode)
		{
			init_data = new InitData();
			bRestartKeepAlive = false;
			idx_i = 0;
			idx_iBand = 0;
			idx_out_ch = -1;
			ch_sel = null;
			hwpreset_curr_sel = new int[8];
		}

		/// <summary>
		/// Starts a sync run and executes its first state at once. Virtual or admin devices return
		/// NoError before anything is touched. The two range checks also return NoError with
		/// nothing sent, but only after the base Init, retstate and the InitData fields above them
		/// have been set. The wait bar and keep-alive are not touched in that case.
		/// </summary>
		public ErrorLog Init(Shared.SyncDevPCMode mode, int swlv, int dsplv, int start_iCh, int stop_iCh, List<GroupParams> group_list, bool bShowInEventView, StateMachineReturnState _state)
		{
			if (device.IsVirtual_or_Admin) return ErrorLog.NoError;

			// Calls the base overload before any field is set. The state it leaves is therefore
			// the starting point unless it is changed further down.
			Init(284000);
			retstate = _state;
			idx_i = 0;
			idx_iBand = 0;
			idx_out_ch = -1;
			init_data = new InitData();
			init_data.mode = mode;
			// Clearing the queue makes SendGroupData build a fresh one on its first entry in this
			// run.
			group_msgs = null;
			// Sampled now, before InitAll stops the stream, so that RestartStreaming later knows
			// whether to start it again.
			init_data.bRestartStreaming = device.IsStreaming;
			init_data.bShowInEventView = bShowInEventView;
			init_data.swlv = swlv;
			init_data.dsplv = dsplv;
			init_data.startCh = start_iCh;
			init_data.stopCh = stop_iCh;
			// A start channel above the stop channel ends Init with NoError and nothing sent. Both
			// at -1 passes, since the two values are then equal.
			if (init_data.stopCh < init_data.startCh) return ErrorLog.NoError;
			// With swlv -1 every live memory from 0 up to NumLiveMem is walked. Otherwise only the
			// given one is walked: swlv 2 gives startLive 2 and stopLive 3, a single pass.
			if (swlv == -1)
			{
				init_data.startLive = 0;
				init_data.stopLive = device.NumLiveMem;
			}
			else
			{
				init_data.startLive = swlv;
				init_data.stopLive = swlv + 1;
			}
			if (init_data.stopLive < init_data.startLive) return ErrorLog.NoError;
			if (group_list == null) init_data.group_list = nucore.GroupsList;
			else init_data.group_list = group_list;
			init_data.bOnlyPrData = (mode == Shared.SyncDevPCMode.PRESET_RESTORE);
				
			// The wait bar opens here and End closes it, but only when no caller opcode is set.
			device.waitbar.StartWaitBar();
			// Keep-alive is suspended for the run. End re-enables it only when this call returned
			// true.
			bRestartKeepAlive = device.DisableKeepAlive(true, opcode);
			tmpfir_param = new Shared.FIRChannelParams(0, device.GetSampleRate(Shared.FSSRGet.PROJECT));

			// The one-second timer is started only by InitAll, when a mock is loaded for a real
			// device. Its tick ends the run in place of any message exchange.
			timer_mock = new DispatcherTimer();
			timer_mock.Interval = new TimeSpan(0, 0, 1);
			timer_mock.Tick += Timer_mock_Tick;

			// A nonzero caller opcode skips ReqPowerStatus and ReturnPowerStatus and begins at
			// InitAll.
			if (retstate.opcode != 0) state = (int)SyncPCDevState.InitAll;

			//DEBUG LIVE
			if (mode == Shared.SyncDevPCMode.LIVE_AUDIO)
			{
				// LIVE_AUDIO skips every state before OutModuleConfig and runs from there onward,
				// with the channel cursor set to startCh.
				state = (int)SyncPCDevState.OutModuleConfig;
				idx_ch = init_data.startCh;
			}

			// Runs the first state synchronously. The NoError returned here does not reflect the
			// outcome of the sync, which End reports.
			Process();
			return ErrorLog.NoError;
		}

		InitData init_data;
		bool bRestartKeepAlive;
		int idx_i, idx_iBand, idx_out_ch;
		bool[] ch_sel;
		int[] hwpreset_curr_sel;

		/// <summary>
		/// Start of every channel loop: startCh, or 0 when startCh is -1.
		/// </summary>
		int InitIdxChannel()
		{
			return init_data.startCh == -1 ? 0 : init_data.startCh;
		}

		/// <summary>
		/// Exclusive end of a channel loop: stopCh when it is set, otherwise the count passed in.
		/// With stopCh -1 and val 12 a loop covers 0 to 11, while stopCh 4 stops any loop after
		/// channel 3 whatever val is.
		/// </summary>
		int GetMaxChannel(int val)
		{
			return init_data.stopCh == -1 ? val : init_data.stopCh;
		}

		//Gestione simulazione multi dispositivo
		DispatcherTimer timer_mock;
		Shared.FIRChannelParams tmpfir_param;
		/// <summary>
		/// Ends the mocked run one second after InitAll. The timer is stopped first so the tick
		/// fires only once.
		/// </summary>
		void Timer_mock_Tick(object sender, EventArgs e)
		{
			timer_mock.Stop();
			End(ErrorLog.NoError);
		}

		/// <summary>
		/// Runs the current state once; rcvd and len are not read here. States that enqueue a
		/// message return without touching state. States that only skip or branch set state and
		/// call Process recursively, so a run of skipped states completes within one call.
		/// </summary>
		public override void Process(byte[] rcvd = null, int len = 0)
		{
			switch ((SyncPCDevState)state)
			{
				case SyncPCDevState.ReqPowerStatus:
					{
						// Hands control to the device's wait-for-DSP-ready helper under this
						// machine's opcode. The state is not changed here, and ReturnPowerStatus
						// only advances.
						device.StateMachine_WaitForDSPReady_Init(120000, opcode);
					}
					break;
				case SyncPCDevState.ReturnPowerStatus:
					{
						GoToNextStep();
					}
					break;

				case SyncPCDevState.InitAll:
					// With a mock loaded and a real device nothing is sent. The device is only
					// marked synchronized, and the timer ends the run a second later.
					if (nucore.mock.IsLoaded && device.IsReal)		//Mock loaded, update only device structure
					{
						device.devinfo.IsSync = true;
						timer_mock.Start();
					}
					else
					{
						// Streaming is stopped first unless this is a preset restore. The stop
						// request leaves the state unchanged.
						if (init_data.bRestartStreaming && (init_data.mode != Shared.SyncDevPCMode.PRESET_RESTORE))
						{
							device.DevMsg_StopStreaming(opcode);
						}
						else
						{
							GoToNextStep();
						}
					}
					break;
				case SyncPCDevState.FreezeDisplay:
					{
						// Freezes the device display for the run, and End unfreezes it. Only an
						// errFirmware_ANSWER result advances here; any other result leaves the
						// state as it is.
						ErrorLog err = device.DevMsg_SendFreezeDisplay(true, opcode);
						if (err == ErrorLog.errFirmware_ANSWER) GoToNextStep();
					}
					break;

				//Send Common Messages before sending all configurations
				case SyncPCDevState.InitSync:
					// Sends a message only for an offline device syncing all live memories. Any
					// other case advances straight on.
					if (!device.IsOnline && init_data.swlv == -1)
					{
						// A current live memory at or past NumLiveMem gets no InitSync message.
						// The device is instead marked YOURS with an ALLCONFIG inconsistency,
						// which End turns into BOUND.
						if (nucore.CurrLiveMem >= device.NumLiveMem)
						{
							device.devinfo.Gender = Shared.DeviceGender.YOURS;
							device.devinfo.Inconsistent = Shared.InconsistentState.ALLCONFIG;
							GoToNextStep();
						}
						else
						{
							// Only the first of the six modified flags is set for the InitSync
							// message.
							bool[] modified = new bool[6] { true, false, false, false, false, false };
							byte[] msg = null; int msg_len = 0, noack = 0;
							MsgFactory.Create_InitSync(device.Protocol, device.FWRevision, modified, nucore.CurrLiveMem, out msg, out msg_len, out noack);
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
						}
					}
					else GoToNextStep();
					break;
				case SyncPCDevState.SetLiveMemData:
					// Preset restore only: selects the target live memory, which is dsplv or
					// idx_lv when dsplv is -1, with swlv passed as the software live memory.
					if (init_data.mode == Shared.SyncDevPCMode.PRESET_RESTORE)
					{
						byte[] msg = null; int msg_len = 0, noack = 0;
						int lv = (init_data.dsplv == -1) ? idx_lv : init_data.dsplv;
						MsgFactoryWrap.Create_SendCurrLiveMem(device.Protocol, device.FWRevision,
							init_data.swlv, lv, ref msg, ref msg_len, ref noack);
						nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					}
					else GoToNextStep();
					break;

				case SyncPCDevState.SetLiveMemDataInfo:
					if (init_data.mode == Shared.SyncDevPCMode.PRESET_RESTORE)
					{
						// Sends a copy with IsWizardDataValid cleared, so the flag in the stored
						// live_info entry stays untouched.
						Shared.LiveInfo copy = new Shared.LiveInfo();
						copy.Copy(device.devinfo.live_info[nucore.CurrLiveMem]);
						copy.IsWizardDataValid = false;
						byte[] msg = null; int msg_len = 0, noack = 0;
						int lv = (init_data.dsplv == -1) ? idx_lv : init_data.dsplv;
						MsgFactory.Create_SendCurrentLiveMemInfo(device.Protocol, device.FWRevision, lv, copy, out msg, out msg_len, out noack);
						nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					}
					else GoToNextStep();
					break;

				case SyncPCDevState.EnableAsyncComm:
					{
						// Follows the same rule as FreezeDisplay: only errFirmware_ANSWER
						// advances. DisableAsyncComm turns this setting off again near the end.
						ErrorLog err = device.DevMsg_EnableAsyncComm(true, opcode);
						if (err == ErrorLog.errFirmware_ANSWER) GoToNextStep();
					}
					break;
						
				//CONFIG MSG
				case SyncPCDevState.InitLoopLv_Config:	//Loop Live_mem
							// Start of the configuration pass. EndLoopLv_Config increments idx_lv
							// up to stopLive.
							idx_lv = init_data.startLive;
							GoToNextStep();
					break;
				case SyncPCDevState.FirstEntryLoopLv_Config:
							idx_ch = InitIdxChannel();
							// Empty live memories get no configuration. The jump to
							// EndLoopLv_Config moves on to the next live memory.
							if (nucore.IsLiveMemEmpty(idx_lv))
							{
								state = (int)SyncPCDevState.EndLoopLv_Config;
								Process();
								break;
							}

							// Outside preset restore, each live memory is selected on the device
							// before its configuration is sent. Preset restore already selected it
							// in SetLiveMemData.
							if (init_data.mode != Shared.SyncDevPCMode.PRESET_RESTORE)
							{
								byte[] msg = null; int msg_len = 0, noack = 0;
								int lv = (init_data.dsplv == -1) ? idx_lv : init_data.dsplv;
								MsgFactoryWrap.Create_SendCurrLiveMem(device.Protocol, device.FWRevision,
								nucore.CurrLiveAudio, lv, ref msg, ref msg_len, ref noack);
								nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
							}
							else GoToNextStep();
						break;

				case SyncPCDevState.SourceSettings:		//Loop_dev_ch
					// Source settings exist only from the SOURCESnMORE firmware revision. Older
					// firmware jumps to RemoveAllZone and skips EndLoop_SourceSettings.
					if (device.devinfo.fwInfo.version.Revision >= CommonDef.GetFWRevChange(RevChange.SOURCESnMORE))
					{
						byte[] msg = null; int msg_len = 0, noack = 0;
						int i_ch = idx_ch;
						Shared.SourceParams p = device.sources.GetParams(idx_lv, i_ch);
						// ich is the position inside a page of NUMCHDSP_MAX_HL channels. pg is
						// four times the page number and is passed as the page argument of
						// EnqueueMsg.
						int ich = i_ch % CommonDef.NUMCHDSP_MAX_HL;
						int pg = 4 * (i_ch / CommonDef.NUMCHDSP_MAX_HL);

						MsgFactory.Create_SendSourceSettings(device.Protocol, ich, p, false, out msg, out msg_len, out noack);
						nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), pg, -1);
					}
					else
					{
						state = (int)SyncPCDevState.RemoveAllZone;
						Process();
					}
					break;
				case SyncPCDevState.EndLoop_SourceSettings:
							// Loops over every input pin up to NumPinIn. Unlike the other channel
							// loops, this bound ignores stopCh.
							if (++idx_ch < device.NumPinIn)
							{
								state = (int)SyncPCDevState.SourceSettings;
								Process();
							}
							else GoToNextStep();
						break;

				case SyncPCDevState.RemoveAllZone:
					idx_ch = InitIdxChannel();
					// When retstate.opcode equals 57370, no zones are removed or sent. Adding 3
					// lands on PinInputSettings, passing over both zone-parameter states.
					if (retstate.opcode == 57370)
					{
						state += 3;
						Process();
					}
					//not restore, i cancel current zone parameters
					else
					{
						// Zones are cleared on the device before SetZoneParams resends them.
						// Firmware before REMOVEZONES advances without clearing.
						if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.REMOVEZONES))
						{
							byte[] msg = null; int msg_len = 0, noack = 0;
							MsgFactory.Create_SendRemoveAllZones(device.Protocol, ref msg, ref msg_len, ref noack);
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
						}
						else GoToNextStep();
					}
					break;

				case SyncPCDevState.SetZoneParams:
					// Firmware before MATRIX_MOD has no zone messages, and +2 lands on
					// PinInputSettings.
					if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
					{
						bool bSkipZone = true;
						// Here idx_ch indexes ZonesList, not a channel. Zones past the list or
						// belonging to another live memory are passed over through GoToNextStep,
						// which reaches the loop end without a message.
						if (idx_ch < device.zones.ZonesList.Count)
						{
							if (device.zones.ZonesList[idx_ch].live == idx_lv)
							{
								byte[] msg = null; int msg_len = 0, noack = 0;
								MsgFactory.Create_SendZoneParam(device.zones.ZonesList[idx_ch].ID, true, false, idx_lv, device.zones.ZonesList[idx_ch], ref msg, ref msg_len, ref noack);
								nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
								bSkipZone = false;
							}
						}
						if (bSkipZone) GoToNextStep(); //End loop
					}
					else
					{
						state += 2;
						Process();
					}
					break;						
				case SyncPCDevState.SetZoneParams_EndLoop:		//Loop i_ch
					// The bound is the zone count unless stopCh caps it. The cursor is reset
					// before the pin loops start.
					if (++idx_ch < GetMaxChannel(device.zones.ZonesList.Count))
					{
						state = (int)SyncPCDevState.SetZoneParams;
						Process();
					}
					else
					{
						idx_ch = InitIdxChannel();
						GoToNextStep();
					}
					break;

				case SyncPCDevState.PinInputSettings:
					{
							int i_lv = idx_lv;
							int i_ch = idx_ch;
							// N_AD_DA is the page of NUMCHDSP_MAX channels and ch_mod is the
							// position in it. The page goes to EnqueueMsg only for a page's first
							// channel, and -1 otherwise. With a page width of 8, channel 8 gives
							// page 1 at position 0 and keeps the page, while channel 9 gives
							// position 1 and sends -1.
							int N_AD_DA = idx_ch / CommonDef.NUMCHDSP_MAX;
							int ch_mod = idx_ch % CommonDef.NUMCHDSP_MAX;
							// The factory also picks the payload version and returns it in
							// wildcard, which replaces PV_DEFINED for this message.
							byte[] msg = null; int msg_len = 0, noack = 0; PayloadVerMan wildcard = 0;
							MsgFactory.Create_SendInputPinSettings(device.Protocol, device.FWRevision, device.count_msg, i_lv, i_ch, ch_mod,
							device.pin_input[i_lv][i_ch],
							out msg, out msg_len, out noack,
							out wildcard);
							if(ch_mod != 0) N_AD_DA = -1;
							nucore.EnqueueMsg(device, opcode, wildcard, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), N_AD_DA, -1);
					}
					break;
				case SyncPCDevState.PinInputLabel:
					{
							int ch_mod = idx_ch % CommonDef.NUMCHDSP_MAX;
							int i_lv = idx_lv;
							int i_ch = idx_ch;
							byte[] msg = null; int msg_len = 0, noack = 0;
							// The second argument selects the pin side: 0 for inputs here and 1
							// for outputs in PinOutputLabel.
							MsgFactory.Create_SendPinLabel(device.Protocol, 0, i_lv, ch_mod, device.pin_input[i_lv][i_ch].label.ToCharArray(),
								out msg, out msg_len, out noack);
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
						
					}
					break;

				case SyncPCDevState.InputCodecData:
					{
							int ch_mod = idx_ch % CommonDef.NUMCHDSP_MAX;
							int i_lv = idx_lv;
							int i_ch = idx_ch;
							int adcnum = -1;
							// A channel without ADC parameters gets no codec message. adcnum
							// receives the ADC index used for the deprecation check below.
							Shared.ADCChannelParams adc_p = nucore.GetDeviceADCParams(device, i_ch, ref adcnum);
							if(adc_p != null)
							{
								// The preamp flag comes from the deprecated ADC field, unless that
								// ADC is not the deprecated kind and separate pre-mic parameters
								// exist, in which case those win. Both flags are sent as true only
								// when their value equals 1.
								int mic_preamplifier_use = adc_p.phgain_deprecated.UMsec;
								if(!nucore.IsDeprecatedADCwPRE(adcnum))
								{
									Shared.PreMicChannelParams pre_p = nucore.GetDevicePreMicParams(device, i_ch);
									if(pre_p != null) mic_preamplifier_use = pre_p.phgain.UMsec;
								}

								byte[] msg = null; int msg_len = 0, noack = 0;
								MsgFactory.Create_SendInputCodecData(device.Protocol, device.FWRevision,
								i_lv, ch_mod, device.pin_input[i_lv][i_ch].codec,
								 adc_p.gain.UMsec == 1 ? true : false,
								 mic_preamplifier_use == 1 ? true : false,
								 out msg, out msg_len, out noack);
								nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
							}
							else GoToNextStep();
					}
					break;

				case SyncPCDevState.EndLoop_PinInput:		//Loop i_ch
							// At the end of the input loop, the page cursor is zeroed for the
							// input-module page loop that follows.
							if (++idx_ch < GetMaxChannel(device.NumPinIn))
							{
								state = (int)SyncPCDevState.PinInputSettings;
								Process();
							}
							else
							{
								idx_pg = 0;
								idx_ch = InitIdxChannel();
								GoToNextStep();
							}
						break;

				case SyncPCDevState.InModuleSettings:
					{
							int lv = idx_lv;
							// One message covers a whole page: entry i is channel
							// idx_pg*NUMCHDSP_MAX+i. A channel without a mixer map is sent as a
							// default map sized to NumPinIn.
							Shared.MixerMap[] in_map = new Shared.MixerMap[CommonDef.NUMCHDSP_MAX];
							for (int i = 0; i < CommonDef.NUMCHDSP_MAX; ++i)
							{
								int ch = idx_pg * CommonDef.NUMCHDSP_MAX + i;
								in_map[i] = new Shared.MixerMap(device.NumPinIn, null);
								Shared.MixerMap tmp = device.GetMixerMap(lv, ch);
								if (tmp != null) in_map[i].Copy(tmp, false);
							}
							byte[] msg = null; int msg_len = 0, noack = 0;
							MsgFactory.Create_SendInModuleSettings(device.Protocol, device.FWRevision, idx_pg, in_map, device.module_input[lv], ref msg, ref msg_len, ref noack);
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), idx_pg, -1);
						
					}
					break;				
				case SyncPCDevState.EndLoop_InModule:		//Loop i_ch
					{
							idx_pg++;
							// The page count rounds up: 12 modules over pages of 8 give 2 pages.
							// Firmware before _16CHANNEL forces 0, so only page 0 is ever sent.
							int maxPages = (int)Math.Ceiling(device.NumModIn / (double)CommonDef.NUMCHDSP_MAX);
							if (device.FWRevision < CommonDef.GetFWRevChange(RevChange._16CHANNEL)) maxPages = 0;
							if (idx_pg < maxPages)
							{
								state = (int)SyncPCDevState.InModuleSettings;
								Process();
							}
							else
							{
								idx_pg = 0;
								idx_ch = InitIdxChannel();
								GoToNextStep();
							}
						break;
					}

				case SyncPCDevState.OutModuleSettings:
					{
							int lv = idx_lv;
							byte[] msg = null; int msg_len = 0, noack = 0;
							// Every output module's crossover map goes into each page's message.
							// Only the solo-derived mutes are per page, taken from the channel
							// offset idx_pg*NUMCHDSP_MAX.
							int n_modout = device.GetNumModuleFromTab(CommonDefLibrary.ApplicationTab.SPK_MAP);
							Shared.XoverMap[] xo_map = new Shared.XoverMap[n_modout];
							for (int i = 0; i < n_modout; ++i)
							{
								xo_map[i] = new Shared.XoverMap(device.NumModOut, null);
								Shared.XoverMap tmp = device.GetXoOutMap(lv, i);
								if (tmp != null) xo_map[i].Copy(tmp);
							}
							bool[] phantom_mute = new bool[CommonDef.NUMCHDSP_MAX];
							device.GetOutModuleMuteDueToSolo(lv, phantom_mute, CommonDef.NUMCHDSP_MAX, idx_pg * CommonDef.NUMCHDSP_MAX);
							MsgFactory.Create_SendOutModuleSettings(device.Protocol, device.FWRevision, xo_map, phantom_mute, idx_pg, out msg, out msg_len, out noack);
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), idx_pg, -1);
						break;
					}
				case SyncPCDevState.EndLoop_OutModule:		//Loop i_ch
						idx_pg++;
						// Uses the same page rule as EndLoop_InModule, counted on NumModOut.
						int maxPagesOut = (int)Math.Ceiling(device.NumModOut / (double)CommonDef.NUMCHDSP_MAX);
						if (device.FWRevision < CommonDef.GetFWRevChange(RevChange._16CHANNEL)) maxPagesOut = 0;
						if (idx_pg < maxPagesOut)
						{
							state = (int)SyncPCDevState.OutModuleSettings;
							Process();
						}
						else
						{
							idx_pg = 0;
							idx_ch = InitIdxChannel();
							GoToNextStep();
						}
						break;

				case SyncPCDevState.PinOutputSettings:
					{
							int N_AD_DA = idx_ch / CommonDef.NUMCHDSP_MAX;
							int ch_mod = idx_ch % CommonDef.NUMCHDSP_MAX;
							int i_lv = idx_lv;
							int i_ch = idx_ch;
							byte[] msg = null; int msg_len = 0, noack = 0; PayloadVerMan wildcard = 0;
							// Besides the pin's own settings, the amplifier entry with the same
							// channel index is sent. pin_amplifier is indexed by output channel
							// alone, without a live memory.
							MsgFactory.Create_SendOutputPinSettings(device.Protocol, device.FWRevision, device.count_msg,
							i_lv, ch_mod, i_ch,
							device.pin_output[i_lv][i_ch],
							device.pin_amplifier[i_ch],
							out msg, out msg_len, out noack,
							out wildcard);
							if (ch_mod != 0) N_AD_DA = -1;
							nucore.EnqueueMsg(device, opcode, wildcard, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), N_AD_DA, -1);
					}
					break;
				case SyncPCDevState.PinOutputLabel:
					{
							int ch_mod = idx_ch % CommonDef.NUMCHDSP_MAX;
							int i_lv = idx_lv;
							int i_ch = idx_ch;
							byte[] msg = null; int msg_len = 0, noack = 0;
							MsgFactory.Create_SendPinLabel(device.Protocol, 1, i_lv, ch_mod,
							device.pin_output[i_lv][i_ch].label.ToCharArray(),
								out msg, out msg_len, out noack);
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					}
					break;

				case SyncPCDevState.OutputCodecData:
					{
							int ch_mod = idx_ch % CommonDef.NUMCHDSP_MAX;
							int i_lv = idx_lv;
							int i_ch = idx_ch;
							// The DAC parameters only decide whether the message is sent: outputs
							// without them skip codec data. The codec values sent come from the
							// pin itself.
							Shared.DACChannelParams dac_p = nucore.GetDeviceDACParams(device, i_ch);
							if (dac_p != null)
							{
								byte[] msg = null; int msg_len = 0, noack = 0;
								MsgFactory.Create_SendOutputCodecData(device.Protocol, device.FWRevision, i_lv, ch_mod, device.pin_output[i_lv][i_ch].codec,
									 out msg, out msg_len, out noack);
								nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
							}
							else GoToNextStep();						
					}
					break;
				case SyncPCDevState.OutputHWLimtier:
					{
							int ch_mod = idx_ch % CommonDef.NUMCHDSP_MAX;
							int i_lv = idx_lv;
							int i_ch = idx_ch;
							byte[] msg = null; int msg_len = 0, noack = 0;
							PayloadVerMan wildcard = 0;
							// Unlike the other pin messages, this passes the full channel index
							// instead of the position within a page, and uses no page argument.
							MsgFactory.Create_SendOutputHWLimiter(device.Protocol, device.FWRevision, device.count_msg,
							idx_ch, device.pin_output[i_lv][i_ch].ampl.limiter,
							out msg, out msg_len, out noack, out wildcard);
							nucore.EnqueueMsg(device, opcode, wildcard, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
						
					}
					break;
				case SyncPCDevState.EndLoop_PinOutput:		//Loop i_ch
							if (++idx_ch < GetMaxChannel(device.NumPinOut))
							{
								state = (int)SyncPCDevState.PinOutputSettings;
								Process();
							}
							else
							{
								idx_pg = 0;
								idx_ch = InitIdxChannel();
								GoToNextStep();
							}
						break;

				case SyncPCDevState.EndLoopLv_Config:	//Loop Live_mem
						// After the last live memory, PRESET_RESTORE and ALL_LIVEMEM_AUDIO jump to
						// EndSyncConfig and skip the amplifier, device-wide and GPIO states. Other
						// modes continue with AmpliConfig.
						if (++idx_lv < init_data.stopLive)
						{
							state = (int)SyncPCDevState.FirstEntryLoopLv_Config;
							Process();
						}
						else
						{
							//DEBUG LIVE
							if (init_data.mode == Shared.SyncDevPCMode.PRESET_RESTORE || init_data.mode == Shared.SyncDevPCMode.ALL_LIVEMEM_AUDIO)
							{
								state = (int)SyncPCDevState.EndSyncConfig;
								Process();
							}
							else GoToNextStep();
						}
					break;
				case SyncPCDevState.AmpliConfig:
					{
							// Amplifier configuration is sent per output pin, outside any live
							// memory. The page number is passed only on a page's first channel, as
							// in PinInputSettings.
							int ch_mod = idx_ch % CommonDef.NUMCHDSP_MAX;
							int i_N_AD_DA = -1;
							int i_lv = idx_lv;
							int i_ch = idx_ch;
							if (ch_mod == 0) i_N_AD_DA = idx_ch / CommonDef.NUMCHDSP_MAX;
							byte[] msg = null; int msg_len = 0, noack = 0; PayloadVerMan wildcard = 0;
							MsgFactory.Create_SendPinAmpliConfig(device.Protocol, device.FWRevision, device.count_msg,
							false, false, i_ch, ch_mod,
							device.pin_amplifier[i_ch],
							out msg, out msg_len, out noack,
							out wildcard);
							nucore.EnqueueMsg(device, opcode, wildcard, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), i_N_AD_DA, -1);	
					}
					break;
				case SyncPCDevState.AmpliConfig_EndLoop:		//Loop i_ch
							if (++idx_ch < GetMaxChannel(device.NumPinOut))
							{
								state = (int)SyncPCDevState.AmpliConfig;
								Process();
							}
							else
							{
								idx_pg = 0;
								idx_ch = InitIdxChannel();
								GoToNextStep();
							}

					break;

				case SyncPCDevState.AudioSettings:
					if (!init_data.bOnlyPrData)
					{
						byte[] msg = null; int msg_len = 0, noack = 0;
						MsgFactory.Create_SendAudioSettings(device.Protocol, device.FWRevision, false, device.devinfo.audio_settings,
							device.GetFIRAlignment(), device.GetLimiterAlignment(), device.GetHWLimiterAlignment(), device.GetSourcesGeneralSettings(),
							ref msg, ref msg_len, ref noack);
						nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					}
					else GoToNextStep();
					break;

				case SyncPCDevState.BoardIDName:
					// Skipped for preset restore and for POWERCYCLE, so a power-cycle sync does
					// not resend the board name.
					if (!init_data.bOnlyPrData &&
						init_data.mode != Shared.SyncDevPCMode.POWERCYCLE)
					{
						byte[] msg = null; int msg_len = 0, noack = 0;
						MsgFactory.Create_SendBoardIDName(device.Protocol, device.SN, device.ID,
								 device.devinfo.Name.ToCharArray(),
							ref msg, ref msg_len, ref noack);
						nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					}
					else GoToNextStep();
					break;
				case SyncPCDevState.DeviceGain:
					// Sent only when the run is not a preset restore and the firmware is at least
					// the DEVICEGAIN revision.
					if (!init_data.bOnlyPrData &&
						device.FWRevision >= CommonDef.GetFWRevChange(RevChange.DEVICEGAIN))
					{
						byte[] msg = null; int msg_len = 0, noack = 0;
						MsgFactory.Create_SendDeviceMasterGain(
							device.Protocol,
							device.devinfo.master_gain,
							out msg, out msg_len, out noack);
						nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));	
					}
					else GoToNextStep();
					break;
				case SyncPCDevState.LCDPassword:
					// Only devices whose firmware info reports an LCD get the password.
					if (!init_data.bOnlyPrData && device.devinfo.fwInfo.available_LCD)
					{
						byte[] msg = null; int msg_len = 0, noack = 0;
						MsgFactory.Create_SendLCDPassword(
							device.Protocol,
							device.devinfo.security.LCDpswd,
							out msg, out msg_len, out noack);
						nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					}
					else GoToNextStep();
					break;
				case SyncPCDevState.Bluetooth:
					if (!init_data.bOnlyPrData && device.HasBluetooth)
					{
						byte[] msg = null; int msg_len = 0, noack = 0;
						MsgFactory.Create_SendBluetothParams(
							device.Protocol,
							device.FWRevision,
							device.bluetooth,
							false,
							out msg, out msg_len, out noack);
						nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					}
					else GoToNextStep();
					break;
				case SyncPCDevState.SetGPIO_InitLoop:
					// The GPIO loop covers 32 pins: idx_ch is the pin and idx_i is the offset into
					// that pin's ch_list. Firmware before GPIO_CONFIG adds 3 and lands on
					// EndSyncConfig.
					idx_ch = 0;
					idx_pg = 0;
					idx_i = 0;
					if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.GPIO_CONFIG))
					{
						state += 3;
						Process();
					}
					else GoToNextStep();
					break;
				case SyncPCDevState.SetGPIO:
					//Inizio ciclo for
					if ((device.devinfo.boardInfo.pin_gpio[idx_ch] != Shared.PinGPIO.NO_PIN)
						&& (idx_ch < 32))
					{
						byte[] msg = null; int msg_len = 0, noack = 0;
						PayloadVerMan wildcard = 0;
						MsgFactory.Create_SendGPIOParams(
							device.Protocol,
							device.FWRevision,
							device.count_msg,
							idx_ch, idx_i,
							device.gpio.pin[idx_ch],
							ref msg, ref msg_len, ref noack, ref wildcard);
						// The first AsyncModeMan flag is forced to false here, where every other
						// message passes bAllMsg.
						nucore.EnqueueMsg(device, opcode, wildcard, msg, msg_len, noack, device.ID, new AsyncModeMan(false, device.devinfo.async.bMultiPkg));
					}
					else
					{
						// A pin that is NO_PIN, or an index of 32 or more, ends the whole GPIO
						// loop. Adding 2 lands on EndSyncConfig, so pins after the first NO_PIN
						// are not sent.
						idx_ch = 0;
						idx_pg = 0;
						idx_i = 0;
						state += 2;
						Process();
					}
					break;
				case SyncPCDevState.SetGPIO_EndLoop:
							// Walks ch_list in steps of NUMCHDSP_MAX_HL, one message per step.
							// With a step of 16, a 40-entry list is sent at offsets 0, 16 and 32
							// before the loop moves to the next pin.
							idx_i += CommonDef.NUMCHDSP_MAX_HL;
							if (idx_i < device.gpio.pin[idx_ch].ch_list.Length)
							{
								state = (int)SyncPCDevState.SetGPIO;
								Process();
							}
							else
							{
								idx_i = 0;
								if (++idx_ch < 32)
								{
									state = (int)SyncPCDevState.SetGPIO;
									Process();
								}
								else
								{
									idx_pg = 0;
									idx_ch = 0;
									GoToNextStep();
								}
							}
						break;
				case SyncPCDevState.EndSyncConfig:
					// AUTHENTICATION ends here: the data pass, groups and hardware presets are
					// skipped, and EndSuccess runs at once.
					if (init_data.mode == Shared.SyncDevPCMode.AUTHENTICATION)
					{
						state = (int)SyncPCDevState.EndSuccess;
						Process();
					}
					else GoToNextStep();
					break;

				//DATA MSG
				case SyncPCDevState.InitSyncData:
					// Start of the data pass.
					idx_pg = 0;
					idx_ch = InitIdxChannel();
					GoToNextStep();
					break;

				case SyncPCDevState.InitLoopLv_Data:
					// Restarts the live-memory range for the data pass, since the configuration
					// pass left idx_lv at stopLive.
					idx_lv = init_data.startLive;
					idx_ch = InitIdxChannel();
					GoToNextStep();
					break;
				case SyncPCDevState.FirstEntryLoopLv_Data:
							// Preset restore skips clearing and info and goes to SetCurrLiveMem.
							// Otherwise an empty live memory advances to ClearLiveMem, which
							// clears it on the device and returns through ClearLiveMem_Return to
							// the loop end. A filled live memory jumps to LiveMemInfo.
							if (init_data.mode == Shared.SyncDevPCMode.PRESET_RESTORE)
							{
								state = (int)SyncPCDevState.SetCurrLiveMem;
								Process();
							}
							else
							{
								if (nucore.IsLiveMemEmpty(idx_lv))
								{
									GoToNextStep();
								}
								else
								{
									idx_ch = InitIdxChannel();
									state = (int)SyncPCDevState.LiveMemInfo;
									Process();
								}
							}
						break;
				case SyncPCDevState.ClearLiveMem:
					{
						byte[] msg = null; int msg_len = 0, noack = 0;
						MsgFactory.Create_SendClearLiveMem(device.Protocol, idx_lv, ref msg, ref msg_len, ref noack);
						nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					}
					break;
				case SyncPCDevState.ClearLiveMem_Return:
					// Jumps past every block state, so a cleared live memory gets no parameters.
					state = (int)SyncPCDevState.EndLoopLv_Data;
					Process();
					break;
				case SyncPCDevState.LiveMemInfo:
					{
							int lv = idx_lv;
							byte[] msg = null; int msg_len = 0, noack = 0;
							//Se il device è stato resettato via software questo flag non viene abbassato e contiene sempre il valore true.
							//Imposto il flag modified a true per mandare il nome di tutte le live memory dopo un cancella impostazioni
							device.devinfo.live_info[lv].bModified = true;
							MsgFactory.Create_SendCurrentLiveMemInfo(device.Protocol, device.FWRevision, lv, device.devinfo.live_info[lv], out msg, out msg_len, out noack);
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					}
					break;
				case SyncPCDevState.SetCurrLiveMem:
					// idx_i is the source-list offset used by SourceLiveParams and its loop end.
					idx_i = 0;
					if (init_data.mode != Shared.SyncDevPCMode.PRESET_RESTORE)
					{
						byte[] msg = null; int msg_len = 0, noack = 0;
						int lv = (init_data.dsplv == -1) ? idx_lv : init_data.dsplv;
						MsgFactoryWrap.Create_SendCurrLiveMem(device.Protocol, device.FWRevision,
							nucore.CurrLiveAudio, lv, ref msg, ref msg_len, ref noack);
						nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					}
					else GoToNextStep();
					break;
				case SyncPCDevState.SourceLiveParams:	//LoopChannels&ZonesList
					// idx_ch indexes ZonesList here. Firmware before SOURCEPARAMS_onZONE, or
					// running past the last zone, resets the cursor and jumps to InModuleConfig,
					// skipping this loop's end state.
					if (device.devinfo.fwInfo.version.Revision >= CommonDef.GetFWRevChange(RevChange.SOURCEPARAMS_onZONE)
						&& idx_ch < device.zones.ZonesList.Count)
					{
						int ch = idx_ch;
						int akb_mem = idx_lv;
						byte[] msg = null; int msg_len = 0, noack = 0;
						PayloadVerMan wildcard = 0;
						MsgFactory.Create_SendSourceParam(device.Protocol, 
							device.FWRevision,
							device.count_msg, 
							device.zones.ZonesList[ch].ID,
							device.zones.ZonesList[ch].data,
							idx_i,
							ref msg, ref msg_len, ref noack, ref wildcard);
						nucore.EnqueueMsg(device, opcode, wildcard, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					}
					else
					{
						idx_ch = InitIdxChannel();
						state = (int)SyncPCDevState.InModuleConfig;
						Process();
					}
					break;
				case SyncPCDevState.EndLoop_SourceLiveParams:
							idx_i += CommonDef.NUMCHDSP_MAX_HL;
							// Each zone's source_list is sent in slices of NUMCHDSP_MAX_HL
							// starting at offset idx_i. Once the offset passes the end of the
							// list, the next zone starts at offset 0.
							if (!(idx_i < device.zones.ZonesList[idx_ch].data.source_list.Count))
							{
								idx_i = 0;
								if (++idx_ch < GetMaxChannel(device.zones.ZonesList.Count))
								{
									state = (int)SyncPCDevState.SourceLiveParams;
									Process();
								}
								else
								{
									idx_ch = InitIdxChannel();
									GoToNextStep();
								}
							}
							else
							{
								state = (int)SyncPCDevState.SourceLiveParams;
								Process();
							}

					break;
				case SyncPCDevState.InModuleConfig:			//Loop i_ch
					{
							int ich = idx_ch;
							int lv = idx_lv;
							// Firmware before HLMSG gets one combined message per input module,
							// built here. Newer firmware hands this channel to the device's
							// mixer-and-enable state machine, which returns to
							// EndLoop_InModuleConfig.
							if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.HLMSG))
							{
								bool[] block_bypass = null;
								device.GetInModuleBlockBypass(lv, ich, ref block_bypass);
								//Pre-mixer mapping
								Shared.MixerMap dummymix = new Shared.MixerMap(device.NumModOut, null);
								for (int i = 0; i < dummymix.input.Length; ++i)
								{
									dummymix.input[i] = false;
									dummymix.mixer_val[i] = 100;
									dummymix.mixer_sub[i] = false;
								}

								int n_modout = device.GetNumModuleFromTab(ApplicationTab.SPK_MAP);
								for (int i = 0; i < n_modout; ++i)
								{
									Shared.MixerMap outmap_curr = device.GetXoInMap(lv, i);
									if (outmap_curr != null)
										if (outmap_curr.input[ich])
										{
											dummymix.input[i] = true;
											dummymix.mixer_val[i] = outmap_curr.mixer_val[ich];
											dummymix.mixer_sub[i] = outmap_curr.mixer_sub[ich];
										}
								}

								// The bank enables stay false unless the firmware is FW2019.
								// Entries 0-1 come from DYN_EQ_IN1 and entries 2-3 from MOD_A, and
								// each pair stays false when that block has no parameters.
								bool[] module_enable = new bool[4];
								if (device.FWType == FWType.FW2019) // availability of banks to disable them in primaryConfig classic (no available on lite)
								{
									Shared.EQChannelParams eq_params;
									eq_params = (Shared.EQChannelParams)device.GetCurrentParams(lv, ich, ApplicationTab.DYN_EQ_IN1);
									if (eq_params != null)
									{
										module_enable[0] = eq_params.bEnable_peq10_v15b;
										module_enable[1] = eq_params.bEnable_pheq_v15b;
									}
									eq_params = (Shared.EQChannelParams)device.GetCurrentParams(lv, ich, ApplicationTab.MOD_A);
									if (eq_params != null)
									{
										module_enable[2] = eq_params.bEnable_peq10_v15b;
										module_enable[3] = eq_params.bEnable_pheq_v15b;
									}
								}

								List<int> link_block = new List<int>();
								device.GetLinkBlocks(lv, ich, 0, ref link_block);
								List<bool> hidden_block = new List<bool>();
								device.GetHiddenBlocks(0, ref hidden_block);

								byte[] msg = null; int msg_len = 0, noack = 0;
								PayloadVerMan wildcard = 0;
								int ich_mod = ich / CommonDef.NUMCHDSP_MAX;
								int i_tmp = ich % CommonDef.NUMCHDSP_MAX;
								MsgFactory.Create_SendInModuleEnableAndConfig_deprecated(
								device.Protocol, device.FWRevision,
								ich,
								device.GetMixerMap(lv, ich), dummymix,
								device.module_input[lv][ich],
								block_bypass,
								module_enable,
								link_block, hidden_block,
								ref msg, ref msg_len, ref noack);
								if (i_tmp != 0) ich_mod = -1;
								nucore.EnqueueMsg(device, opcode, wildcard, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), ich_mod, -1);
							}
							else
							{
								//Force Send All Bands and all related blocks
								bool[] used_band_list = new bool[ich + 1];
								used_band_list[ich] = true;
								device.StateMachine_SendInModuleMixerAndEnable_Init(idx_lv, used_band_list,
									true, true, opcode, (int)SyncPCDevState.EndLoop_InModuleConfig, device);
							}
						
						}
					break;
				case SyncPCDevState.EndLoop_InModuleConfig:      //Loop i_ch
					{
							// Loops over input modules up to NumModIn or stopCh. OutModuleConfig
							// then restarts from startCh.
							if (++idx_ch < GetMaxChannel(device.NumModIn))
							{
								state = (int)SyncPCDevState.InModuleConfig;
								Process();
							}
							else
							{
								idx_ch = InitIdxChannel();
								GoToNextStep();
							}
					}
					break;
				case SyncPCDevState.OutModuleConfig:			//Loop i_ch
					{
							int ch = idx_ch;
							int lv = idx_lv;
							bool[] block_bypass = null;
							device.GetOutModuleBlockBypass(lv, ch, ref block_bypass);

							// Same bank-enable rule as the input side: entries 0-1 come from MOD_C
							// and entries 2-3 from MOD_D, and only on FW2019.
							bool[] module_enable = new bool[4];
							if (device.FWType == FWType.FW2019) // availability of banks to disable them in primaryConfig classic (no available on lite)
							{
								Shared.EQChannelParams eq_params;
								eq_params = (Shared.EQChannelParams)device.GetCurrentParams(lv, ch, ApplicationTab.MOD_C); //MOD C
								if (eq_params != null)
								{
									module_enable[0] = eq_params.bEnable_peq10_v15b;
									module_enable[1] = eq_params.bEnable_pheq_v15b;
								}
								eq_params = (Shared.EQChannelParams)device.GetCurrentParams(lv, ch, ApplicationTab.MOD_D); //MOD D
								if (eq_params != null)
								{
									module_enable[2] = eq_params.bEnable_peq10_v15b;
									module_enable[3] = eq_params.bEnable_pheq_v15b;
								}
							}
							// band_ch and band_idx identify the crossover band feeding this
							// output. They stay -1 when GetXoOutChBand finds none.
							int band_ch = -1;
							int band_idx = -1;
							device.GetXoOutChBand(lv, ch, ref band_ch, ref band_idx);

							byte[] msg = null; int msg_len = 0, noack = 0;
							int ch_mod = ch / CommonDef.NUMCHDSP_MAX;
							int i_tmp = ch % CommonDef.NUMCHDSP_MAX;
							PayloadVerMan wildcard = 0;
							bool phantom_onoff_solo = false;
							// Solo is sent as phantom on/off only before MATRIX_MOD firmware, and
							// only for channels that also exist as output pins.
							if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.MATRIX_MOD) && ch < device.NumPinOut) phantom_onoff_solo = device.pin_output[lv][ch].solo;

							List<int> link_block = new List<int>();
							device.GetLinkBlocks(lv, ch, 1, ref link_block);

							List<bool> hidden_block = new List<bool>();
							device.GetHiddenBlocks(1, ref hidden_block);

							MsgFactory.Create_SendOutModuleEnable(
								device.Protocol, device.FWRevision,
								device.count_msg,
									i_tmp, ch,
									block_bypass,
									phantom_onoff_solo,
									device.module_output[lv][ch],
									band_ch, band_idx,
									module_enable,
									link_block,
									hidden_block,
									ref msg, ref msg_len, ref noack,
									ref wildcard);
							// In LIVE_AUDIO mode the page number is kept for every channel, not
							// only for a page's first one.
							if (i_tmp != 0 && init_data.mode != Shared.SyncDevPCMode.LIVE_AUDIO) ch_mod = -1;
							nucore.EnqueueMsg(device, opcode, wildcard, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), ch_mod, -1);			
						
					}
					break;

				case SyncPCDevState.SpeakerBlock_Params:
					{
							int ch = idx_ch;
							int lv = idx_lv;

							// Advances without a message when the channel has no speaker-block
							// parameters or the firmware predates SPEAKERBLOCK. Otherwise only
							// this channel's flag is set in the page-wide channel mask.
							Shared.SpeakerBlockChannelParams spk_params = device.GetCurrentParams(lv, ch, ApplicationTab.SPK_BLOCK) as Shared.SpeakerBlockChannelParams;
							if (spk_params == null) GoToNextStep();
							else
							{
								if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.SPEAKERBLOCK)) GoToNextStep();

								else
								{
									bool[] w_channels = new bool[CommonDef.NUMCHDSP_MAX];
									int ich = idx_ch % CommonDef.NUMCHDSP_MAX;
									int N_AD_DA = idx_ch / CommonDef.NUMCHDSP_MAX;
									w_channels[ich] = true;

									byte[] msg = null; int msg_len = 0, noack = 0;
									MsgFactory.Create_SendSpeakerBlockParams(device.Protocol, device.FWRevision, w_channels, w_channels.Length, spk_params, ref msg, ref msg_len, ref noack);
									nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), N_AD_DA, -1);
								}
							}
					}
					break;

				case SyncPCDevState.EndLoop_OutModuleConfig:		//Loop i_ch
							// Loops over output modules up to NumModOut or stopCh. XOFilter then
							// walks the same channels again from startCh.
							if (++idx_ch < GetMaxChannel(device.NumModOut))
							{
								state = (int)SyncPCDevState.OutModuleConfig;
								Process();
							}
							else
							{
								idx_ch = InitIdxChannel();
								GoToNextStep();
							}
						
					break;

				case SyncPCDevState.XOFilter:
					{
							int ch = idx_ch;
							int lv = idx_lv;
							int band_ch = -1;
							int band_idx = -1;
							device.GetXoOutChBand(lv, ch, ref band_ch, ref band_idx);

							byte[] msg = null; int msg_len = 0, noack = 0;

							int ch_mod = ch / CommonDef.NUMCHDSP_MAX;
							int i_tmp = ch % CommonDef.NUMCHDSP_MAX;
							Shared.XOVERBandParams filters = new Shared.XOVERBandParams();
							// Outputs not fed by a crossover band get no filter message. If the
							// band's channel has no crossover parameters, a default-constructed
							// band is sent instead.
							if (band_ch >= 0 && band_idx >= 0)
							{
								Shared.XOVERChannelParams channel_params = (Shared.XOVERChannelParams)device.GetCurrentParams(lv, band_ch, ApplicationTab.SPK_MAP);
								// The band is copied using the project sample rate.
								if (channel_params != null) filters.Copy(channel_params.bands[band_idx], device.GetSampleRate(Shared.FSSRGet.PROJECT));
								MsgFactory.Create_SendXOVERFilter(
									device.Protocol,
										i_tmp, band_idx,
										filters,
										ref msg, ref msg_len, ref noack);
								if (i_tmp != 0) ch_mod = -1;
								nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), ch_mod, -1);
							}
							else GoToNextStep();
						
					}
					break;
				case SyncPCDevState.EndLoop_XOFilter:		//Loop 2* i_ch
							if (++idx_ch < GetMaxChannel(device.NumModOut))
							{
								state = (int)SyncPCDevState.XOFilter;
								Process();
							}
							else
							{
								idx_pg = 0;
								idx_ch = InitIdxChannel();
								GoToNextStep();
							}
						
					break;

				// Every block state follows one pattern. SyncBlockData enqueues this channel's
				// message and returns false, leaving the state alone. When it returns true it has
				// already moved state, and Process runs the new state at once.
				case SyncPCDevState.EqIn1_Params:
						if (SyncBlockData(ApplicationTab.DYN_EQ_IN1)) Process();
					break;
				case SyncPCDevState.EqIn1_Params_EndLoop:
						// End-loop states always rerun Process. SyncBlockData_EndLoop either
						// points state back at the send state for the next channel, or moves it
						// one past the end state.
						SyncBlockData_EndLoop(ApplicationTab.DYN_EQ_IN1, SyncPCDevState.EqIn1_Params);
						Process();
					break;

				case SyncPCDevState.EqIn2_Params:
						if (SyncBlockData(ApplicationTab.MOD_A)) Process();
					break;
				case SyncPCDevState.EqIn2_Params_EndLoop:
						SyncBlockData_EndLoop(ApplicationTab.DYN_EQ_IN1, SyncPCDevState.EqIn2_Params);
						Process();
					break;

				case SyncPCDevState.EqOut1_Params:
						if (SyncBlockData(ApplicationTab.MOD_C)) Process();
					break;
				case SyncPCDevState.EqOut1_Params_EndLoop:
						SyncBlockData_EndLoop(ApplicationTab.MOD_C, SyncPCDevState.EqOut1_Params);
						Process();
					break;

				case SyncPCDevState.EqOut2_Params:
						if (SyncBlockData(ApplicationTab.MOD_D)) Process();
					break;
				case SyncPCDevState.EqOut2_Params_EndLoop:
						SyncBlockData_EndLoop(ApplicationTab.MOD_D, SyncPCDevState.EqOut2_Params);
						Process();
					break;

				case SyncPCDevState.DelayIn_Params:
						if (SyncBlockData(ApplicationTab.DELAY_IN)) Process();
					break;
				case SyncPCDevState.DelayIn_Params_EndLoop:
						SyncBlockData_EndLoop(ApplicationTab.DELAY_IN, SyncPCDevState.DelayIn_Params);
						Process();
					break;

				case SyncPCDevState.DelayOut_Params:
						if (SyncBlockData(ApplicationTab.DELAY_OUT)) Process();
					break;
				case SyncPCDevState.DelayOut_Params_EndLoop:
						SyncBlockData_EndLoop(ApplicationTab.DELAY_OUT, SyncPCDevState.DelayOut_Params);
						Process();
					break;

				case SyncPCDevState.GainIn_Params:
						if (SyncBlockData(ApplicationTab.GAIN_IN)) Process();
					break;
				case SyncPCDevState.GainIn_Params_EndLoop:
						SyncBlockData_EndLoop(ApplicationTab.GAIN_IN, SyncPCDevState.GainIn_Params);
						Process();
					break;

				case SyncPCDevState.GainOut_Params:
						if (SyncBlockData(ApplicationTab.GAIN_OUT)) Process();
					break;
				case SyncPCDevState.GainOut_Params_EndLoop:
						SyncBlockData_EndLoop(ApplicationTab.GAIN_OUT, SyncPCDevState.GainOut_Params);
						Process();
					break;

				case SyncPCDevState.Compressor_Params:
						if (SyncBlockData(ApplicationTab.COMPRESSOR)) Process();
					break;
				case SyncPCDevState.Compressor_Params_EndLoop:
						SyncBlockData_EndLoop(ApplicationTab.COMPRESSOR, SyncPCDevState.Compressor_Params);
						Process();
					break;

				case SyncPCDevState.EqDyn_Params:
						if (SyncBlockData(ApplicationTab.DYN_EQ_OUT)) Process();
					break;
				case SyncPCDevState.EqDyn_Params_EndLoop:
						SyncBlockData_EndLoop(ApplicationTab.DYN_EQ_OUT, SyncPCDevState.EqDyn_Params);
						Process();
					break;
				case SyncPCDevState.IIR_Params:
						if (SyncBlockData(ApplicationTab.IIR_OUT)) Process();
					break;
				case SyncPCDevState.IIR_Params_EndLoop:
						SyncBlockData_EndLoop(ApplicationTab.IIR_OUT, SyncPCDevState.IIR_Params);
						Process();
					break;
				case SyncPCDevState.VirtualBass_Params:
						if (SyncBlockData(ApplicationTab.VIRTUAL_BASS)) Process();
					break;
				case SyncPCDevState.VirtualBass_Params_EndLoop:
						SyncBlockData_EndLoop(ApplicationTab.VIRTUAL_BASS, SyncPCDevState.VirtualBass_Params);
						Process();
					break;

				case SyncPCDevState.PhaseInv_Params:
						if (SyncBlockData(ApplicationTab.PHINV)) Process();
					break;
				case SyncPCDevState.PhaseInv_Params_EndLoop:
						// Phase inversion loops over pages, not channels. SyncBlockData sends
						// nothing for PHINV and steps straight onto this end state for each page.
						SyncBlockData_EndLoop(ApplicationTab.PHINV, SyncPCDevState.PhaseInv_Params, true);
						Process();
					break;

				case SyncPCDevState.Limiter_Params:
						if (SyncBlockData(ApplicationTab.THRESHOLD)) Process();
					break;
				case SyncPCDevState.Limiter_Params_EndLoop:
						SyncBlockData_EndLoop(ApplicationTab.THRESHOLD, SyncPCDevState.Limiter_Params);
						Process();
					break;

				case SyncPCDevState.MultiLimiter_Params:
						if (SyncBlockData(ApplicationTab.MULTIBAND_LIMITER)) Process();
					break;
				case SyncPCDevState.MultiLimiter_Params_EndLoop:
						// n_molt multiplies the channel count by NUMBAND_LIMITER. This only takes
						// effect when stopCh is -1, because GetMaxChannel otherwise returns
						// stopCh.
						SyncBlockData_EndLoop(ApplicationTab.MULTIBAND_LIMITER, SyncPCDevState.MultiLimiter_Params, false, CommonDef.NUMBAND_LIMITER);
						Process();
					break;

				case SyncPCDevState.FIRIn_Params:
						if (SyncBlockData(ApplicationTab.FIR_IN)) Process();
					break;
				case SyncPCDevState.FIRIn_Params_EndLoop:
						SyncBlockData_EndLoop(ApplicationTab.FIR_IN, SyncPCDevState.FIRIn_Params);
						Process();
					break;

				case SyncPCDevState.FIRCustomIn_Params:
					{
							// Custom FIR coefficients go through the device's custom-FIR state
							// machine, which returns to FIRCustomIn_Params_EndLoop. Channels
							// without custom data advance to that end state directly, and a null
							// FIR_IN block jumps two states to FIROut_Params.
							FIRFilterParams block_params = (FIRFilterParams)device.GetBlock(ApplicationTab.FIR_IN);
							if (block_params != null)
							{
								int ch = idx_ch;
								int akb_mem = idx_lv;
								int ch_mod = ch / CommonDef.NUMCHDSP_MAX;
								int iCh = ch % CommonDef.NUMCHDSP_MAX;

								Shared.FIRChannelParams fir_params = (Shared.FIRChannelParams)block_params.GetParams(akb_mem, ch);
								if (fir_params != null && fir_params.bUseCustom == true && fir_params.custom.len > 0)
								{
									bool[] w_ch = new bool[ch + 1];
									w_ch[ch] = true;
									device.StateMachine_SendFIRCustom_Init(device.Protocol, ApplicationTab.FIR_IN, -1, w_ch,
										true, fir_params, opcode, (int)SyncPCDevState.FIRCustomIn_Params_EndLoop, device);
								}
								else GoToNextStep(); //skip block
							}
							else
							{
								state += 2;
								Process();
							}
						}
					break;

				case SyncPCDevState.FIRCustomIn_Params_EndLoop:
						FIRFilterParams block_params3 = (FIRFilterParams)device.GetBlock(ApplicationTab.FIR_IN);
						if (block_params3 != null)
						{
							int N_block = 0;
							// The channel count follows the block direction: UP means input
							// modules, otherwise output modules, both in their classic count.
							if (block_params3.direction == (int)UpDown.UP) N_block = device.NumModInClassic;
							else N_block = device.NumModOutClassic;

							if (++idx_ch < GetMaxChannel(N_block)) state = (int)SyncPCDevState.FIRCustomIn_Params;
							else
							{
								idx_ch = InitIdxChannel();
								// state++ moves past this end state to FIROut_Params.
								state++;
							}
							Process();
						}
						else
						{
							idx_ch = InitIdxChannel();
							GoToNextStep();
						}
					break;

				case SyncPCDevState.FIROut_Params:
						if (SyncBlockData(ApplicationTab.FIR_OUT)) Process();
					break;
				case SyncPCDevState.FIROut_Params_EndLoop:
						SyncBlockData_EndLoop(ApplicationTab.FIR_OUT, SyncPCDevState.FIROut_Params);
						Process();
					break;

				case SyncPCDevState.FIRCustomOut_Params:
					{
							// Same flow as FIRCustomIn_Params, but for FIR_OUT. A null block jumps
							// two states to PerceptBlock_Params.
							FIRFilterParams block_params = (FIRFilterParams)device.GetBlock(ApplicationTab.FIR_OUT);
							if (block_params != null)
							{
								int ch = idx_ch;
								int akb_mem = idx_lv;

								int ch_mod = ch / CommonDef.NUMCHDSP_MAX;
								int iCh = ch % CommonDef.NUMCHDSP_MAX;
								Shared.FIRChannelParams fir_params = (Shared.FIRChannelParams)block_params.GetParams(akb_mem, ch);

								if (fir_params != null && fir_params.bUseCustom == true && fir_params.custom.len > 0)
								{
									bool[] w_ch = new bool[ch + 1];
									w_ch[ch] = true;
									device.StateMachine_SendFIRCustom_Init(device.Protocol, ApplicationTab.FIR_OUT, -1, w_ch,
										true, fir_params, opcode, (int)SyncPCDevState.FIRCustomOut_Params_EndLoop, device);
								}
								else GoToNextStep(); //skip block
							}
							else
							{
								state += 2;
								Process();
							}
						}
					break;

				case SyncPCDevState.FIRCustomOut_Params_EndLoop:
						FIRFilterParams block_params4 = (FIRFilterParams)device.GetBlock(ApplicationTab.FIR_OUT);
						if (block_params4 != null)
						{
							int N_block = 0;
							if (block_params4.direction == (int)UpDown.UP) N_block = device.NumModInClassic;
							else N_block = device.NumModOutClassic;

							if (++idx_ch < GetMaxChannel(N_block)) state = (int)SyncPCDevState.FIRCustomOut_Params;
							else
							{
								idx_ch = InitIdxChannel();
								// state++ moves on to PerceptBlock_Params.
								state++;
							}
							Process();
						}
						else
						{
							idx_ch = InitIdxChannel();
							GoToNextStep();
						}
					break;

				case SyncPCDevState.PerceptBlock_Params:
						if (SyncBlockData(ApplicationTab.PERCEPTUAL_DIALOG)) Process();
					break;
				case SyncPCDevState.PerceptBlock_Params_EndLoop:
						SyncBlockData_EndLoop(ApplicationTab.PERCEPTUAL_DIALOG, SyncPCDevState.PerceptBlock_Params);
						Process();
					break;

				// Perceptual filters are not sent, and +2 lands on NoiseMasking_Params.
				case SyncPCDevState.PerceptBlockFilter_Params://LoopChannel skipped
					state += 2;
					Process();
					break;
				case SyncPCDevState.PerceptBlockFilter_Params_EndLoop:
					idx_ch = InitIdxChannel();
					GoToNextStep();
					break;

				case SyncPCDevState.NoiseMasking_Params:
						// SyncBlockData sends nothing for NOISE_MASKING and adds 2, landing on
						// NMPath_Params.
						if (SyncBlockData(ApplicationTab.NOISE_MASKING)) Process();
					break;
				case SyncPCDevState.NoiseMasking_Params_EndLoop:
					idx_ch = InitIdxChannel();
					GoToNextStep();
					break;

				case SyncPCDevState.NMPath_Params://LoopChannel skipped
						// The flag is always true, so this state always adds 2 and lands on
						// ANC_Params.
						bool bSyncNM_Path = true;
						if (bSyncNM_Path)
						{
							state += 2;
							Process();
						}
					break;
				case SyncPCDevState.NMPath_Params_EndLoop:
					idx_ch = InitIdxChannel();
					GoToNextStep();
					break;

				case SyncPCDevState.ANC_Params://LoopChannel skipped
					// Adding 7 passes over ANC_Params_EndLoop and the ANCPath, ANCPathREF and
					// ANCFilter pairs, landing on ANCFilter_Params_EndLoop. That state resets the
					// channel cursor and moves on to Audio3D_Params.
					state += 7;
					Process();
					break;
				case SyncPCDevState.ANC_Params_EndLoop:
					idx_ch = InitIdxChannel();
					GoToNextStep();
					break;

				case SyncPCDevState.ANCPath_Params://LoopChannel skipped
						bool bSyncANCPath = true;
						if (bSyncANCPath)
						{
							state += 2;
							Process();
						}
					break;
				case SyncPCDevState.ANCPath_Params_EndLoop:
					idx_ch = InitIdxChannel();
					GoToNextStep();
					break;

				case SyncPCDevState.ANCPathREF_Params://LoopChannel skipped
					state += 2;
					Process();
					break;
				case SyncPCDevState.ANCPathREF_Params_EndLoop:
					idx_ch = InitIdxChannel();
					GoToNextStep();
					break;
				case SyncPCDevState.ANCFilter_Params://LoopChannel skipped
					state += 2;
					Process();
					break;
				case SyncPCDevState.ANCFilter_Params_EndLoop:
					idx_ch = InitIdxChannel();
					GoToNextStep();
					break;

				case SyncPCDevState.Audio3D_Params:
					// 3D audio is not sent, and +2 lands on SendGroupData.
					state += 2;
					Process();
					break;
				case SyncPCDevState.Audio3D_Params_EndLoop:
					SyncBlockData_EndLoop(ApplicationTab._3D_AUDIO, SyncPCDevState.Audio3D_Params, false, 5);
					GoToNextStep();
					break;

				case SyncPCDevState.SendGroupData:		//Update Relative Level
					{
						// the group messages name no level: the groups of the current level, one message a reply
						if (group_msgs == null)
						{
							group_msgs = new Queue<Tuple<byte[], int>>();
							// Groups are sent only in the pass for the current live memory. In
							// other passes the queue stays empty and the state advances at once.
							// Each group adds its label, enables, gain, delay and every PEQ band.
							if (idx_lv == nucore.CurrLiveMem)
								foreach (GroupParams g in init_data.group_list)
									GroupDataMsgs(g, g.live[idx_lv]);
						}
						if (group_msgs.Count == 0)
						{
							group_msgs = null;
							GoToNextStep();
							break;
						}
						// One queue entry is sent per visit. The stored reply length goes in as
						// the ack argument, and the array length as the message length.
						Tuple<byte[], int> m = group_msgs.Dequeue();
						nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, m.Item1, m.Item1.Length, m.Item2, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					}
					break;
				case SyncPCDevState.EndLoopLv_Data:	//Check if to cycle on all Live, return to first or end
							// This state is reached after each group message while the queue is
							// still set, and it goes back to SendGroupData for the next entry.
							// Only a drained queue, reset to null, lets the live-memory loop
							// continue. Preset restore never loops to another live memory.
							if (group_msgs != null) { state = (int)SyncPCDevState.SendGroupData; Process(); break; }
							if (++idx_lv < init_data.stopLive && init_data.mode != Shared.SyncDevPCMode.PRESET_RESTORE)
							{
								state = (int)SyncPCDevState.FirstEntryLoopLv_Data;
								Process();
							}
							else
							{
								idx_ch = InitIdxChannel();
								GoToNextStep();
							}
						break;
				case SyncPCDevState.RestoreCurrLiveMem:
					// After the per-live-memory pass, reselects the current live memory on the
					// device. Preset restore skips this.
					if (init_data.mode != Shared.SyncDevPCMode.PRESET_RESTORE)
					{
						byte[] msg = null; int msg_len = 0, noack = 0;
						MsgFactoryWrap.Create_SendCurrLiveMem(device.Protocol, device.FWRevision,
							nucore.CurrLiveAudio, nucore.CurrLiveMem, ref msg, ref msg_len, ref noack);
						nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					}
					else GoToNextStep(); 
					break;

				//HW PRESET
				case SyncPCDevState.HWPreset_FirstEntry: 
					//Device HWPreset Not available or EXT_CTLR is OFF so skip
					if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.HWPRESET) ||
						!device.devinfo.fwInfo.bLiveDataPreset ||
						!device.extHWctr.IsValid)
					{
						state = (int)SyncPCDevState.HWPreset_EndLoop;
						Process();
					}
					else
					{
						// Presets are written channel by channel, starting at startCh with preset
						// index 0 and a fresh eight-slot selection. The live memory one past the
						// last user one is selected for these writes.
						idx_ch = InitIdxChannel();
						idx_i = 0;
						hwpreset_curr_sel = new int[8];
						idx_lv = device.NumLiveMem; //Save PreSets always on LiveMem_5

						byte[] msg = null; int msg_len = 0, noack = 0;
						int lv = (init_data.dsplv == -1) ? idx_lv : init_data.dsplv;
						MsgFactoryWrap.Create_SendCurrLiveMem(device.Protocol, device.FWRevision,
								nucore.CurrLiveAudio, idx_lv, ref msg, ref msg_len, ref noack);
						nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					}
					break;
				case SyncPCDevState.HWPreset_SendFIRIn:
					{
						int ch = idx_ch;
						int akb_mem = idx_lv;
						int ch_mod = ch / CommonDef.NUMCHDSP_MAX;
						int iCh = ch % CommonDef.NUMCHDSP_MAX;
						bool[] w_channels = new bool[CommonDef.NUMCHDSP_MAX];
						w_channels[iCh] = true;
						// The preset chosen by hwpreset_curr_sel for this channel is sent with
						// direction 0. When there is no preset, the state advances to the
						// custom-FIR state.
						Shared.FIRChannelParams hwParams = device.GetCurrentHWPreset(ch, hwpreset_curr_sel, ApplicationTab.FIR_IN) as Shared.FIRChannelParams;
						if (hwParams != null)
						{
							byte[] msg = null; int msg_len = 0, noack = 0;
							MsgFactory.Create_SendFIRFilter(device.Protocol, device.FWRevision,
								0, w_channels, CommonDef.NUMCHDSP_MAX,
								hwParams,
								ref msg, ref msg_len, ref noack);
							if (iCh != 0) ch_mod = -1;
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID,
								new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), ch_mod, -1);
						}
						else GoToNextStep();
					}
					break;
				case SyncPCDevState.HWPreset_SendFIRInCustom:
					{
						FIRFilterParams block_params = (FIRFilterParams)device.GetBlock(ApplicationTab.FIR_IN);
						if (block_params != null)
						{
							int ch = idx_ch;
							int akb_mem = idx_lv;
							int ch_mod = ch / CommonDef.NUMCHDSP_MAX;
							int iCh = ch % CommonDef.NUMCHDSP_MAX;

							Shared.FIRChannelParams hwParams = device.GetCurrentHWPreset(ch, hwpreset_curr_sel, ApplicationTab.FIR_IN) as Shared.FIRChannelParams;
							// Custom coefficients go through the custom-FIR state machine, which
							// returns to HWPreset_FIRIn_Save. Otherwise GoToNextStep reaches the
							// save directly.
							if (hwParams != null && hwParams.bUseCustom == true && hwParams.custom.len > 0)
							{
								bool[] w_channels = new bool[ch + 1];
								w_channels[ch] = true;
								device.StateMachine_SendFIRCustom_Init(device.Protocol, ApplicationTab.FIR_IN,
									-1, w_channels, true, hwParams, opcode, (int)SyncPCDevState.HWPreset_FIRIn_Save, device);
							}
							else GoToNextStep(); //skip block
						}
						else GoToNextStep();								
					}
					break;
				case SyncPCDevState.HWPreset_FIRIn_Save:
					// Saves the values just sent into the selected preset. ch_sel has idx_ch+1
					// entries with only idx_ch set. Its argument slot names the block: the first
					// slot for FIR in, and the next slots for EQ in, EQ out, delay out, gain in
					// and crossover in the later saves.
					ch_sel = new bool[idx_ch + 1];
					ch_sel[idx_ch] = true;
					byte[] msg1 = null; int msg1_len = 0, noack1 = 0;
					MsgFactory.Create_SendSaveHWPreset(device.Protocol, device.FWRevision,
						hwpreset_curr_sel, ch_sel, null, null, null, null, null,
						ref msg1, ref msg1_len, ref noack1);
					nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg1, msg1_len, noack1, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					break;
				case SyncPCDevState.HWPreset_FIRIn_EndLoop:
						// HWPreset_UpdateIndex returns true while this block has a preset or
						// channel left, after it has already moved idx_i or idx_ch and refilled
						// hwpreset_curr_sel. When it returns false, the cursors and the selection
						// are reset for the next block.
						bool bDone = HWPreset_UpdateIndex(ApplicationTab.FIR_IN);
						if (bDone)
						{
							state = (int)SyncPCDevState.HWPreset_SendFIRIn;
							Process();
						}
						else
						{
							idx_ch = InitIdxChannel();
							idx_i = 0;
							hwpreset_curr_sel = new int[8];
							GoToNextStep();
						}
					break;

				case SyncPCDevState.HWPreset_SendEQIn1:
					{
						int ch = idx_ch;
						int akb_mem = idx_lv;
						int ch_mod = ch / CommonDef.NUMCHDSP_MAX;
						int iCh = ch % CommonDef.NUMCHDSP_MAX;
						bool[] w_channels = new bool[CommonDef.NUMCHDSP_MAX];
						w_channels[iCh] = true;
						// Every EQ band is written, with all bands flagged in write_band.
						bool[] write_band = new bool[CommonDef.NUMBAND_EQDSP];
						for (int i = 0; i < write_band.Length; ++i) write_band[i] = true;

						Shared.EQChannelParams hwParams = device.GetCurrentHWPreset(ch, hwpreset_curr_sel, ApplicationTab.DYN_EQ_IN1) as Shared.EQChannelParams;
						if (hwParams != null)
						{
							byte[] msg2 = null; int msg2_len = 0, noack2 = 0;
							MsgFactory.Create_SendMultiEQFilter(device.Protocol, device.FWRevision,
								 w_channels, CommonDef.NUMCHDSP_MAX,
								write_band, CommonDef.NUMBAND_EQDSP,
								ApplicationTab.DYN_EQ_IN1, hwParams.curr_eq, hwParams,
								 ref msg2, ref msg2_len, ref noack2);
							if (iCh != 0) ch_mod = -1;
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg2, msg2_len, noack2, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), ch_mod, -1);
						}
						else GoToNextStep();							
					}
					break;
				case SyncPCDevState.HWPreset_EQIn1_Save:
					ch_sel = new bool[idx_ch + 1];
					ch_sel[idx_ch] = true;
					byte[] msg15 = null; int msg15_len = 0, noack15 = 0;
					MsgFactory.Create_SendSaveHWPreset(device.Protocol, device.FWRevision,
						hwpreset_curr_sel, null, ch_sel, null, null, null, null,
						ref msg15, ref msg15_len, ref noack15);
					nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg15, msg15_len, noack15, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					break;
				case SyncPCDevState.HWPreset_EQIn1_EndLoop:
						bool bDone11 = HWPreset_UpdateIndex(ApplicationTab.DYN_EQ_IN1);
						if (bDone11)
						{
							state = (int)SyncPCDevState.HWPreset_SendEQIn1;
							Process();
						}
						else
						{
							idx_ch = InitIdxChannel();
							idx_i = 0;
							hwpreset_curr_sel = new int[8];
							GoToNextStep();
						}
					break;

				case SyncPCDevState.HWPreset_SendEQOut:
					{
						int ch = idx_ch;
						int akb_mem = idx_lv;
						int mod_ch = ch / CommonDef.NUMCHDSP_MAX;
						int iCh = ch % CommonDef.NUMCHDSP_MAX;
						bool[] w_channels = new bool[CommonDef.NUMCHDSP_MAX];
						w_channels[iCh] = true;
						bool[] write_band = new bool[CommonDef.NUMBAND_EQDSP];
						for (int i = 0; i < write_band.Length; ++i) write_band[i] = true;
						Shared.EQChannelParams hwParams = device.GetCurrentHWPreset(ch, hwpreset_curr_sel, ApplicationTab.MOD_C) as Shared.EQChannelParams;
						if (hwParams != null)
						{
							byte[] msg3 = null; int msg3_len = 0, noack3 = 0;
							MsgFactory.Create_SendMultiEQFilter(device.Protocol, device.FWRevision,
								w_channels, CommonDef.NUMCHDSP_MAX,
								write_band, CommonDef.NUMBAND_EQDSP,
								ApplicationTab.MOD_C, hwParams.curr_eq, hwParams,
								 ref msg3, ref msg3_len, ref noack3);
							if (iCh != 0) mod_ch = -1;
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg3, msg3_len, noack3, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), mod_ch, -1);
						}
						else GoToNextStep();							
					}
					break;
				case SyncPCDevState.HWPreset_EQOut_Save:
					ch_sel = new bool[idx_ch + 1];
					ch_sel[idx_ch] = true;
					byte[] msg18 = null; int msg18_len = 0, noack18 = 0;
					MsgFactory.Create_SendSaveHWPreset(device.Protocol, device.FWRevision,
						hwpreset_curr_sel, null, null, ch_sel, null, null, null,
						ref msg18, ref msg18_len, ref noack18);
					nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg18, msg18_len, noack18, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					break;
				case SyncPCDevState.HWPreset_EQOut_EndLoop:
						bool bDone14 = HWPreset_UpdateIndex(ApplicationTab.MOD_C);
						if (bDone14)
						{
							state = (int)SyncPCDevState.HWPreset_SendEQOut;
							Process();
						}
						else
						{
							idx_ch = InitIdxChannel();
							idx_i = 0;
							hwpreset_curr_sel = new int[8];
							GoToNextStep();
						}
					break;

				case SyncPCDevState.HWPreset_SendDelayOut:
					{
						int ch = idx_ch;
						int akb_mem = idx_lv;
						int ch_mod = ch / CommonDef.NUMCHDSP_MAX;
						int iCh = ch % CommonDef.NUMCHDSP_MAX;
						bool[] w_channels = new bool[CommonDef.NUMCHDSP_MAX];
						w_channels[iCh] = true;
						Shared.DelayChannelParams hwParams = device.GetCurrentHWPreset(ch, hwpreset_curr_sel, ApplicationTab.DELAY_OUT) as Shared.DelayChannelParams;
						if (hwParams != null)
						{
							byte[] msg4 = null; int msg4_len = 0, noack4 = 0;
							MsgFactory.Create_SendGainDelay(device.Protocol,
							w_channels, CommonDef.NUMCHDSP_MAX,
							 hwParams.delay_time,
							false, 1, // always write delay
							 ref msg4, ref msg4_len, ref noack4);
							if (iCh != 0) ch_mod = -1;
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg4, msg4_len, noack4, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), ch_mod, -1);
						}
						else GoToNextStep();							
					}
					break;
				case SyncPCDevState.HWPreset_DelayOut_Save:
					ch_sel = new bool[idx_ch + 1];
					ch_sel[idx_ch] = true;
					byte[] msg26 = null; int msg26_len = 0, noack26 = 0;
					MsgFactory.Create_SendSaveHWPreset(device.Protocol, device.FWRevision,
						hwpreset_curr_sel, null, null, null, ch_sel, null, null,
						ref msg26, ref msg26_len, ref noack26);
					nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg26, msg26_len, noack26, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					break;
				case SyncPCDevState.HWPreset_DelayOut_EndLoop:
						bool bDone18 = HWPreset_UpdateIndex(ApplicationTab.DELAY_OUT);
						if (bDone18)
						{
							state = (int)SyncPCDevState.HWPreset_SendDelayOut;
							Process();
						}
						else
						{
							idx_ch = InitIdxChannel();
							idx_i = 0;
							hwpreset_curr_sel = new int[8];
							GoToNextStep();
						}
					break;

				case SyncPCDevState.HWPreset_SendGainIn:
					{
						int ch = idx_ch;
						int akb_mem = idx_lv;
						int ch_mod = ch / CommonDef.NUMCHDSP_MAX;
						int iCh = ch % CommonDef.NUMCHDSP_MAX;
						bool[] w_channels = new bool[CommonDef.NUMCHDSP_MAX];
						w_channels[iCh] = true;
						Shared.GainChannelParams hwParams = device.GetCurrentHWPreset(ch, hwpreset_curr_sel, ApplicationTab.GAIN_IN) as Shared.GainChannelParams;
						if (hwParams != null)
						{
							// Gain is converted from decibels to a linear factor, 10^(gain/20),
							// and negated for phase inversion: a value of 20 gives 10, or -10 with
							// bPhaseInv.
							double gain = Math.Pow(10, hwParams.gain / 20);
							if (hwParams.bPhaseInv) gain *= -1;

							byte[] msg5 = null; int msg5_len = 0, noack5 = 0;
							MsgFactory.Create_SendGainDelay(device.Protocol,
							w_channels, CommonDef.NUMCHDSP_MAX,
							 gain,
							 true, 0, // always write gain
							 ref msg5, ref msg5_len, ref noack5);
							if (iCh != 0) ch_mod = -1;
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg5, msg5_len, noack5, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), ch_mod, -1);
						}
						else GoToNextStep();							
					}
					break;
				case SyncPCDevState.HWPreset_GainIn_Save:
					ch_sel = new bool[idx_ch + 1];
					ch_sel[idx_ch] = true;
					byte[] msg37 = null; int msg37_len = 0, noack37 = 0;
					MsgFactory.Create_SendSaveHWPreset(device.Protocol, device.FWRevision,
						hwpreset_curr_sel, null, null, null, null, ch_sel, null,
						ref msg37, ref msg37_len, ref noack37);
					nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg37, msg37_len, noack37, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					break;
				case SyncPCDevState.HWPreset_GainIn_EndLoop:
						bool bDone25 = HWPreset_UpdateIndex(ApplicationTab.GAIN_IN);
						if (bDone25)
						{
							state = (int)SyncPCDevState.HWPreset_SendGainIn;
							Process();
						}
						else
						{
							idx_ch = InitIdxChannel();
							idx_i = 0;
							hwpreset_curr_sel = new int[8];
							GoToNextStep();
						}
					break;

				case SyncPCDevState.HWPreset_SendXover_InitLoop:
					{
						// ch_sel collects every output channel written for this input channel
						// across all its bands, so they can be saved in one combined message.
						ch_sel = new bool[device.NumModOut];
						idx_iBand = 0;
						GoToNextStep();
					}
					break;
				case SyncPCDevState.HWPreset_SendXover:
						XoverFilterParams blockIn = device.GetBlock(ApplicationTab.SPK_MAP) as XoverFilterParams;
						if (blockIn != null)
						{
							// The band's output channel comes from the crossover output map of the
							// current live memory, not idx_lv. A negative value means the band is
							// unmapped, and the state advances without a message.
							idx_out_ch = blockIn.GetOutMap(nucore.CurrLiveMem, idx_ch).band_outch[idx_iBand];
							if (idx_out_ch >= 0)
							{
								int mod_ch = idx_out_ch / CommonDef.NUMCHDSP_MAX;
								int iCh = idx_out_ch % CommonDef.NUMCHDSP_MAX;

								bool[] w_channels = new bool[CommonDef.NUMCHDSP_MAX];
								w_channels[iCh] = true;

								// Preset parameters are looked up for the input channel idx_ch,
								// and the filter of band idx_iBand is sent to output position iCh.
								Shared.XOVERChannelParams hwParams = device.GetCurrentHWPreset(idx_ch, hwpreset_curr_sel, ApplicationTab.SPK_MAP) as Shared.XOVERChannelParams;
								if (hwParams != null)
								{
									byte[] msg38 = null; int msg38_len = 0, noack38 = 0;
									MsgFactory.Create_SendXOVERFilter(device.Protocol,
									iCh, idx_iBand,
									hwParams.bands[idx_iBand],
									ref msg38, ref msg38_len, ref noack38);
									if (iCh != 0) mod_ch = -1;
									nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg38, msg38_len, noack38, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), mod_ch, -1);	
								}
								else GoToNextStep();
							}
							else GoToNextStep();
						}
						else GoToNextStep();
					break;
				// The band loop stops at the first unmapped band as well as after NumModOut bands.
				// With bands 0 and 1 mapped and band 2 at -1, two filters are sent and two outputs
				// marked.
				case SyncPCDevState.HWPreset_XoverBand_EndLoop://Loop2
					//Save out_band_ch indicating used out_channels
					if (idx_out_ch >= 0) ch_sel[idx_out_ch] = true;
					//End Loop out_channel
					if (++idx_iBand < device.NumModOut && idx_out_ch >= 0)
					{
						state = (int)SyncPCDevState.HWPreset_SendXover;
						Process();
					}
					else
					{
						idx_iBand = 0;
						GoToNextStep();
					}
					break;
				case SyncPCDevState.HWPreset_Xover_Save:
					byte[] msg371 = null; int msg371_len = 0, noack371 = 0;
					//Send all save at once
					MsgFactory.Create_SendSaveHWPreset(device.Protocol, device.FWRevision,
						hwpreset_curr_sel, null, null, null, null, null, ch_sel,
						ref msg371, ref msg371_len, ref noack371);
					nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg371, msg371_len, noack371, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					break;
				case SyncPCDevState.HWPreset_Xover_EndLoop:
					// The output selection is cleared before the next preset or channel, so
					// outputs used earlier do not carry into the next save.
					System.Array.Clear(ch_sel, 0, ch_sel.Length);
					//End Loop per_preset
					bool bDone27 = HWPreset_UpdateIndex(ApplicationTab.SPK_MAP);
					if (bDone27)
					{
						state = (int)SyncPCDevState.HWPreset_SendXover;
						Process();
					}
					else
					{
						idx_ch = InitIdxChannel();
						idx_i = 0;
						GoToNextStep();
					}
					break;

				case SyncPCDevState.HWPreset_EndLoop:
						// Reselects the current live memory after the preset writes, and is also
						// reached straight from HWPreset_FirstEntry when presets are skipped. Only
						// firmware before HWPRESET advances without a message.
						if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.HWPRESET)) GoToNextStep();
						else
						{
							byte[] msg = null; int msg_len = 0, noack = 0;
							int lv = (init_data.dsplv == -1) ? idx_lv : init_data.dsplv;
							MsgFactoryWrap.Create_SendCurrLiveMem(device.Protocol, device.FWRevision,
									nucore.CurrLiveAudio, nucore.CurrLiveMem, ref msg, ref msg_len, ref noack);
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
						}
					break;

				case SyncPCDevState.HWPreset_SendSelection:
					//Device HWPreset Not available or EXT_CTLR is OFF so skip
						if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.HWPRESET) || !device.extHWctr.IsValid) GoToNextStep();
						else
						{

							byte[] msg = null; int msg_len = 0, noack = 0;
							// Tells the device which preset position the external controller
							// currently has.
							MsgFactory.Create_SendCurrSelHWPreset(device.Protocol, device.extHWctr.curr_pos, false, false, ref msg, ref msg_len, ref noack);
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.devinfo.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
						}
					break;

				case SyncPCDevState.DisableAsyncComm:
					{
						ErrorLog err = device.DevMsg_EnableAsyncComm(false, opcode);
						if (err == ErrorLog.errFirmware_ANSWER) GoToNextStep();
					}
					break;
				case SyncPCDevState.RestartStreaming:
					// Restarts streaming only if it was running when Init ran. The request leaves
					// the state unchanged.
					if (init_data.bRestartStreaming)
							device.DevMsg_StartStreaming(opcode);
					else GoToNextStep();
					break;
				case SyncPCDevState.EndSuccess:
					//use to unmute outputs and refresh
					if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.ENDSYNCMSG))
					{
						byte[] msg = null; int msg_len = 0, noack = 0;
						MsgFactory.Create_SendConnectionFlag(device.Protocol, device.FWRevision, false, true, ref msg, ref msg_len, ref noack);
						nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg));
					}
					// End runs whether or not the connection flag was sent.
					End(ErrorLog.NoError);
					break;
			}
		}

		#region HELP FUNCTIONS
		/// <summary>
		/// Pending group messages, each with its reply length. Null means the queue has not been
		/// built for this pass yet, and SendGroupData resets it to null once it is drained.
		/// </summary>
		private Queue<Tuple<byte[], int>> group_msgs;

		// a group's label, enables, gain, delay and PEQ bands, each with the length of its reply
		private void GroupDataMsgs(GroupParams g, Shared.GroupPresetParams p)
		{
			// len is discarded, because SendGroupData takes the length from the array and keeps
			// only len_rcvd beside each message.
			byte[] msg; int len, len_rcvd;
			MsgFactory.Create_SendGroupLabel(device.Protocol, g.ID, g.label, out msg, out len, out len_rcvd);
			group_msgs.Enqueue(Tuple.Create(msg, len_rcvd));
			MsgFactory.Create_SendGroupParamsEnable(device.Protocol, device.FWRevision, false, g.ID, p, out msg, out len, out len_rcvd);
			group_msgs.Enqueue(Tuple.Create(msg, len_rcvd));
			MsgFactory.Create_SendGroupGainDelay(device.Protocol, device.FWRevision, false, g.ID, p.group_gain.gain, true, out msg, out len, out len_rcvd);
			group_msgs.Enqueue(Tuple.Create(msg, len_rcvd));
			MsgFactory.Create_SendGroupGainDelay(device.Protocol, device.FWRevision, false, g.ID, p.group_delay.delay_time, false, out msg, out len, out len_rcvd);
			group_msgs.Enqueue(Tuple.Create(msg, len_rcvd));
			for (int b = 0; b < p.group_peq.Length; b++)
			{
				MsgFactory.Create_SendGroupEQ(device.Protocol, device.FWRevision, false, g.ID, b, p.group_peq[b], out msg, out len, out len_rcvd);
				group_msgs.Enqueue(Tuple.Create(msg, len_rcvd));
			}
		}

		/// <summary>
		/// Sends one channel of the given block for the current live memory and returns false once
		/// a message is enqueued. It returns true after moving state itself: +2 passes the block's
		/// end state when the block or the channel's parameters are null or the tab is not sent,
		/// and +1 for PHINV reaches its page-loop end. Tabs matched by no case return false with
		/// nothing sent.
		/// </summary>
		private bool SyncBlockData(ApplicationTab tab)
		{
			GenericBlockParams block_params = device.GetBlock(tab);
			if(block_params == null)
			{
				state += 2;
				return true;
			}
			else
			{
				switch (tab)
				{
					//EQ BLOCKS
					case ApplicationTab.DYN_EQ_IN1:
					case ApplicationTab.MOD_A:
					case ApplicationTab.MOD_C:
					case ApplicationTab.MOD_D:
						int ch = idx_ch;
						int akb_mem = idx_lv;
						// Same page and position split as elsewhere: the page goes to EnqueueMsg
						// only at position 0.
						int ch_mod = ch / CommonDef.NUMCHDSP_MAX;
						int i_ch = ch % CommonDef.NUMCHDSP_MAX;
						bool[] w_ch = new bool[CommonDef.NUMCHDSP_MAX];
						w_ch[i_ch] = true;
						bool[] w_bands = new bool[CommonDef.NUMBAND_EQDSP];
						for (int i = 0; i < w_bands.Length; i++) w_bands[i] = true;
						Shared.EQChannelParams eq_params =
							(Shared.EQChannelParams)((EQFilterParams)block_params).GetParams(akb_mem,ch);
						if (eq_params != null)
						{
							byte[] msg = null; int msg_len = 0, noack = 0;
							MsgFactory.Create_SendMultiEQFilter(device.Protocol, 
							device.FWRevision,
							 w_ch, CommonDef.NUMCHDSP_MAX,
							w_bands, CommonDef.NUMBAND_EQDSP,
							tab, eq_params.curr_eq, eq_params,
							 ref msg, ref msg_len, ref noack);
							if (i_ch != 0) ch_mod = -1;
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), ch_mod, -1);
						}
						else
						{
							state += 2;
							return true;
						}
						break;
					case ApplicationTab.DELAY_IN:
					case ApplicationTab.DELAY_OUT:
						int ch2 = idx_ch;
						int akb_mem2 = idx_lv;
						int ch_mod2 = ch2 / CommonDef.NUMCHDSP_MAX;
						int iCh2 = ch2 % CommonDef.NUMCHDSP_MAX;
						bool[] w_channels2 = new bool[CommonDef.NUMCHDSP_MAX];
						w_channels2[iCh2] = true;
						Shared.DelayChannelParams delaychannelparams_param =
							(Shared.DelayChannelParams)((veltaVik.DataBlocks.DelayParams)block_params).GetParams(akb_mem2, ch2);
						if (delaychannelparams_param != null)
						{
							byte[] msg = null; int msg_len = 0, noack = 0;
							// Delay and gain share one message builder. The boolean selects gain
							// (true) or delay (false), and the block direction is passed along.
							MsgFactory.Create_SendGainDelay(device.Protocol, 
							w_channels2, CommonDef.NUMCHDSP_MAX,
							delaychannelparams_param.delay_time,
							false, block_params.direction,
							ref msg, ref msg_len, ref noack);
							if (iCh2 != 0) ch_mod2 = -1;
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), ch_mod2, -1);
						}
						else
						{
							state += 2;
							return true;
						}
						break;
					case ApplicationTab.GAIN_IN:
					case ApplicationTab.GAIN_OUT:
						int ch3 = idx_ch;
						int akb_mem3 = idx_lv;
						int ch_mod3 = ch3 / CommonDef.NUMCHDSP_MAX;
						int iCh3 = ch3 % CommonDef.NUMCHDSP_MAX;
						bool[] w_channels3 = new bool[CommonDef.NUMCHDSP_MAX];
						w_channels3[iCh3] = true;
						Shared.GainChannelParams gainchannelparams_param =
							(Shared.GainChannelParams)((veltaVik.DataBlocks.GainParams)block_params).GetParams(akb_mem3, ch3);
						if (gainchannelparams_param != null)
						{
							// Converts decibels to linear and negates for phase inversion, as in
							// HWPreset_SendGainIn.
							double gain = Math.Pow(10, gainchannelparams_param.gain / 20);
							if (gainchannelparams_param.bPhaseInv) gain *= -1;
							byte[] msg = null; int msg_len = 0, noack = 0;
							MsgFactory.Create_SendGainDelay(device.Protocol,
							w_channels3, CommonDef.NUMCHDSP_MAX,
							gain,
							true, block_params.direction,
							ref msg, ref msg_len, ref noack);
							if (iCh3 != 0) ch_mod3 = -1;
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), ch_mod3, -1);
						}
						else
						{
							state += 2;
							return true;
						}
						break;
					// These tabs send nothing in this pass, and +2 passes over their send and end
					// states.
					case ApplicationTab.PERCEPTUAL_DIALOG:
						state += 2;
						return true;
					case ApplicationTab.PHINV:
						// PHINV sends nothing but steps once onto its end state, which loops over
						// pages.
						state++;
						return true;
					case ApplicationTab.THRESHOLD:
						int ch4 = idx_ch;
						int akb_mem4 = idx_lv;
						int ch_mod4 = ch4 / CommonDef.NUMCHDSP_MAX;
						int iCh4 = ch4 % CommonDef.NUMCHDSP_MAX;
						bool[] w_ch4 = new bool[CommonDef.NUMCHDSP_MAX];
						w_ch4[iCh4] = true;
						byte[] msg1 = null; int msg1_len = 0, noack1 = 0;
						Shared.LimiterChannelParams limit_param =
							(Shared.LimiterChannelParams)((veltaVik.DataBlocks.LimiterParams)block_params).GetParams(akb_mem4, ch4);
						if (limit_param != null)
						{
							MsgFactory.Create_SendSingleLimiter(device.Protocol, device.FWRevision, iCh4, limit_param,
								ref msg1, ref msg1_len, ref noack1);
							if (iCh4 != 0) ch_mod4 = -1;
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg1, msg1_len, noack1, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), ch_mod4, -1);
						}
						else
						{
							state += 2;
							return true;
						}
						break;
					case ApplicationTab.MULTIBAND_LIMITER:
						state += 2;
						return true;
					case ApplicationTab.COMPRESSOR:
						state += 2;
						return true;
					case ApplicationTab.DYN_EQ_OUT:
						state += 2;
						return true;
					//FIR
					case ApplicationTab.FIR_OUT:
					case ApplicationTab.FIR_IN:
						int ch5 = idx_ch;
						int akb_mem5 = idx_lv;
						// FIR direction comes from the tab, unlike delay and gain, which use the
						// block's direction field.
						int dir = device.GetDirectionFromTab(tab);
						int ch_mod5 = ch5 / CommonDef.NUMCHDSP_MAX;
						int iCh5 = ch5 % CommonDef.NUMCHDSP_MAX;
						bool[] w_channels5 = new bool[CommonDef.NUMCHDSP_MAX];
						w_channels5[iCh5] = true;
						Shared.FIRChannelParams fir_param =
							(Shared.FIRChannelParams)((veltaVik.DataBlocks.FIRFilterParams)block_params).GetParams(akb_mem5,ch5);
						if (fir_param != null)
						{
							byte[] msg = null; int msg_len = 0, noack = 0;
							MsgFactory.Create_SendFIRFilter(device.Protocol, device.FWRevision,
								dir, w_channels5, CommonDef.NUMCHDSP_MAX,
								fir_param,
								ref msg, ref msg_len, ref noack);
							if (iCh5 != 0) ch_mod5 = -1;
							nucore.EnqueueMsg(device, opcode, PayloadVerMan.PV_DEFINED, msg, msg_len, noack, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), ch_mod5, -1);
						}
						else
						{
							state += 2;
							return true;
						}					
						break;
					//IIR - NestedFilter
					case ApplicationTab.IIR_OUT:
					case ApplicationTab.VIRTUAL_BASS:
					case ApplicationTab.NOISE_MASKING:
					case ApplicationTab.ANC_PATH_REF:
					case ApplicationTab._3D_AUDIO:
						state += 2;
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Advances the channel or page cursor of a block loop. It then sets state either back to
		/// loop_state for another round, or to one past this end state when the loop is done; the
		/// caller runs Process next. It always returns true, and a null block ends the loop at
		/// once.
		/// </summary>
		private bool SyncBlockData_EndLoop(ApplicationTab tab, SyncPCDevState loop_state, bool bLoopOnPages = false, int n_molt = 1)
		{
			int N_block = 0;
			GenericBlockParams block_params = device.GetBlock(tab);
			if (block_params != null)
			{
				// The channel count depends on whether the tab is in the device's light list.
				// Light tabs use NumModIn or NumModOut and the others use the classic counts, with
				// direction UP picking inputs.
				if(device.IsBlockTabInLightList(tab))
				{
					if (block_params.direction == (int)UpDown.UP) N_block = device.NumModIn;
					else N_block = device.NumModOut;
				}
				else
				{
					if (block_params.direction == (int)UpDown.UP) N_block = device.NumModInClassic;
					else N_block = device.NumModOutClassic;
				}

				if (bLoopOnPages)
				{
					idx_pg++;
					// Pages round up: 12 channels over pages of 8 give 2. Firmware before
					// _16CHANNEL gives 0, so only page 0 runs.
					int max_Pages = (int)Math.Ceiling(N_block / (double)CommonDef.NUMCHDSP_MAX);
					if (device.FWRevision < CommonDef.GetFWRevChange(RevChange._16CHANNEL)) max_Pages = 0;
					if (idx_pg < max_Pages) state = (int)loop_state;
					else
					{
						idx_pg = 0;
						idx_ch = InitIdxChannel();
						state++;
					}
				}
				else
				{
					// With stopCh -1 the bound is N_block * n_molt, so 4 outputs and n_molt 5 give
					// indexes 0 to 19. A set stopCh overrides the product.
					if (++idx_ch < GetMaxChannel(N_block * n_molt)) state = (int)loop_state;
					else
					{
						idx_pg = 0;
						idx_ch = InitIdxChannel();
						state++;
					}
				}
			}
			else
			{
				idx_pg = 0;
				idx_ch = InitIdxChannel();
				state++;
			}
			return true;
		}

		#endregion
		
		/// <summary>
		/// Finishes the run whatever err is. It closes the wait bar unless a caller opcode is set,
		/// records the failure flag, and marks the device synchronized except after AUTHENTICATION.
		/// It then reports the result, unfreezes the display, restores keep-alive and refreshes the
		/// GUI before base.End, and returns NoError regardless of err.
		/// </summary>
		public override ErrorLog End(ErrorLog err)
		{
			if (retstate.opcode == 0) device.waitbar.StopWaitBar();

			// Set from whether err casts to a nonzero value.
			device.devinfo.rcxn_flag.bLastReconnectionFailed = ((UInt32)err != 0);

			//Dispositivo passato in stato Bonded
			if (init_data.mode != Shared.SyncDevPCMode.AUTHENTICATION)
			{
				device.devinfo.IsSync = true;
				device.devinfo.bWaitFirstSync = false;
				// A device that was YOURS becomes BOUND with no inconsistency; other genders are
				// left as they are.
				if (device.Gender == Shared.DeviceGender.YOURS)
				{
					device.devinfo.Gender = Shared.DeviceGender.BOUND;
					device.devinfo.Inconsistent = Shared.InconsistentState.NONE;
				}
			}
			//Send SW result
			device.DevMsg_SendSWLog(32834, (int)err, (int)(retstate.opcode == 0 ? opcode : retstate.opcode));
			//Unfreeze Display
			device.DevMsg_SendFreezeDisplay(false, 0);
			//restart timeout keep_alive
			if (bRestartKeepAlive) device.DisableKeepAlive(false, opcode);
			//Show Event
			if (init_data.bShowInEventView)
			{
				// For the event entry, the address is read as its first four bytes and the serial
				// is split into its high and low 32 bits.
				UInt64 serial = device.SN;
				UInt32 ip = BitConverter.ToUInt32(device.devinfo.comm_info.Address, 0);
				nucore.logman.Log(32834, (int)ip, (UInt32)err, 0, device.ID, 0, (int)(serial >> 32), (int)serial, device.devinfo.Name);
			}

			//Sync Modified
			if (device.IsCurrent) nucore.MainWin.UpdateMainGUI(false, false);
			nucore.MainWin.WizardIdent_SendSyncEnd();

			base.End(err);
			return ErrorLog.NoError;
		}
		
		#region Hardware Preset
		/// <summary>
		/// Steps the preset cursor: first to the next preset of the same channel, then to the next
		/// channel's first preset, up to GetMaxChannel of the block's channel count. When it
		/// returns true, hwpreset_curr_sel has been recomputed for idx_ch and idx_i. With 3 presets
		/// on channel 0, idx_i goes to 1 and then 2 with true returned; at 3 it resets to 0, idx_ch
		/// becomes 1, and true is returned again if channel 1 is in range.
		/// </summary>
		private bool HWPreset_UpdateIndex(ApplicationTab tab)
		{
			bool bCycle = false;
			//see if cycle has completed all hwparams file for that block
			idx_i++;
			// The preset count is read for the channel before any move. A channel with 0 or 1
			// presets moves on to the next channel on the first call.
			int n_sel = device.GetNumHWPreset(idx_ch, tab);

			if (idx_i >= n_sel)
			{
				idx_i = 0;

				//one completed, check channels or proceed with next block
				idx_ch++;
				if (idx_ch < GetMaxChannel(device.GetBlockNumCh(tab)))
				{
					bCycle = true;
				}
				else
				{
					//proceed with next block and load its sel
					bCycle = false;
				}
			}
			else
			{
				//same block, same channel, cycle again with next block HW preset
				bCycle = true;
			}

			if (bCycle)
			{
				//calculate curr_sel for that channel and load hwparams for blocks using that 
				bool[] used_list = device.GetHWPresetUsedList(idx_ch, tab);
				device.GetHWPresetPos(idx_i, used_list, hwpreset_curr_sel);
			}

			return bCycle;
		}
		#endregion
	}
}
