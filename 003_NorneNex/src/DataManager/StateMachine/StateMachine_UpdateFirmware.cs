/*
 * Runs a device firmware update as a chain of states. Init reads the update file, checks its
 * signature, byte-sum checksum, revisions and compatibility with the firmware the device reports,
 * and rebuilds board info from the file header. It then stores the section lengths and offsets,
 * the file bytes and the flags in init_data and custom_data and starts Process. Process walks the
 * enum states, each either moving on at once or sending a message or starting a sub state machine
 * that names the state to resume at. The micro and DSP sections for up to two slots are streamed
 * as parsed records, and a bundled or exported device configuration may then be restored. End
 * reports the result and deletes the temporary files, including the per-device snapshot of target
 * firmware info that lets a device in rescue mode recover it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq; //per usare Sequence Equal
using CommonDefLibrary;
using Shared;
using System.Windows;
using System.Diagnostics; //to use Stopwatch
using System.Media; //per il retro nello show warning
using System.Globalization; //per poter inserire la virgola e il punto;
using NUCoreCommunication;

namespace veltaVik.DataManager.StateMachine
{
	/// <summary>
	/// UpdateFirmware entry point
	/// params : 
	///		uint opcode : the opcode of the state machine
	///		DeviceParams dev : the device parameters
	///		filename : the file that contains the firmware
    ///     flag : true if the firmware must be forced
	/// </summary>

	public class StateMachine_UpdateFirmware : StateMachineManager
	{
		
		/// <summary>
		/// Results of parsing the update file, filled by Init and read by the states in Process;
		/// every array has two entries, one per firmware slot.
		/// </summary>
		public class InitData
		{
			/// <summary>
			/// True when the board reports an MCU model above zero; without it the bootloader
			/// switch and micro sections are skipped.
			/// </summary>
			public bool bHasMicro;
			/// <summary>
			/// Lowest bootloader revision allowed, or -1 for no lower bound; checked in
			/// GoneInBootloader.
			/// </summary>
			public int bootloaderrev_min;
			/// <summary>
			/// Highest bootloader revision allowed, or -1 for no upper bound.
			/// </summary>
			public int bootloaderrev_max;
			/// <summary>
			/// Result of CreateNewBoardInfo; gates the board info and licence writes.
			/// </summary>
			public bool bChangeBoardInfo;
			/// <summary>
			/// Byte lengths of the DSP section per slot; slot 1 stays 0 for files older than the
			/// multi-firmware revision.
			/// </summary>
			public int[] dsp_len;
			public int[] micro_len;
			/// <summary>
			/// Start indexes into all_data of each slot's DSP section.
			/// </summary>
			public int[] dsp_offset;
			/// <summary>
			/// Start indexes into all_data of each slot's micro section.
			/// </summary>
			public int[] micro_offset;
			/// <summary>
			/// Firmware type read from the file; values at or above 1000 make records carry a slot
			/// index (see SendMicro).
			/// </summary>
			public FWType fwtype;
			/// <summary>
			/// File contents after the signature: the checksum sits at index 0, and the header and
			/// sections are transformed in place before use.
			/// </summary>
			public byte[] all_data;
			public string filename;
			/// <summary>
			/// Caller's option object; it holds the wait bar, the confirmation rules and the
			/// restore flags, and Init changes several of them.
			/// </summary>
			public UpdateFWFunctionFlagInterface flag;
			public InitData()
			{
				dsp_len = new int[2];
				micro_len = new int[2];
				dsp_offset = new int[2];
				micro_offset = new int[2];
			}
		}

		/// <summary>
		/// State for a custom firmware file, which carries a device configuration after the last
		/// firmware section.
		/// </summary>
		public class CustomData
		{
			/// <summary>
			/// Set from bit 0 of the file's flag byte, and cleared if the extracted configuration
			/// fails to load.
			/// </summary>
			public bool bIsCustomFW;
			/// <summary>
			/// Set from bit 1 of the flag byte, or forced on for auto-init callers; selects factory
			/// default instead of a firmware switch in CustomFW_ResetMem.
			/// </summary>
			public bool bResetMem;
			/// <summary>
			/// Device loaded from the extracted configuration; CustomFW_CopyDevice copies it into
			/// the local image.
			/// </summary>
			public DeviceParams device;
			//custom fw part
			public int bl_rev;
			/// <summary>
			/// Live memory index used both for syncing and for saving the preset.
			/// </summary>
			public int dsp_lv;

			public CustomData()
			{
			}
		}

		/// <summary>
		/// Loop counters for sending the firmware slots in turn.
		/// </summary>
		public class LoopFW
		{
			/// <summary>
			/// Current slot, 0 then 1; MultiFW_EndLoop increments it and stops at 2.
			/// </summary>
			public int iFW;
			/// <summary>
			/// Slot index sent with the records: 0 for plain types, iFW + 1 when the file type
			/// value is 1000 or more.
			/// </summary>
			public int tmp_idxFW;
			/// <summary>
			/// True while DSP records are sent, false for micro records.
			/// </summary>
			public bool bDSP;
			public bool bAsync;
			public LoopFW()
			{
			}
		}

		/// <summary>
		/// States are listed in run order; states that call GoToNextStep rely on the next enum
		/// entry being the intended successor, so inserting or moving entries changes the flow.
		/// </summary>
		enum UpdateFirmwareState { SendLogDev, DisableDHCP, GoToBootloader, GoneInBootloader, SetDeviceBoardInfo, SetLicence, InitMultiFWLoop, SendMicro, SendDSP, ReqSendRecords, ReturnSendRecords, MultiFW_EndLoop, ManualReset, StartSecondaryFW, StartTargetFW,
			CustomFW_CopyDevice, CustomFW_StopStreaming, CustomFW_EnableFactoryDef, CustomFW_SyncDevice, CustomFW_SendGenConf, CustomFW_SavePreset, CustomFW_DisableFactoryDef, CustomFW_ResetMem, CustomFW_StartStreaming, CustomFW_End,  
			AfterMemReset_FirstEntry, AfterMemReset_MutePin, AfterMemReset_MutePin_Endloop, AfterMemReset_FinalizeMute, AfterMemReset_ImportDev, AfterMemReset_SyncDev, AfterMemReset_Finalize, AfterMemReset_ResetOPFlag, AfterMemReset_RestartStreaming, AfterMemReset_End, 
			BootloaderMismatch, EndSuccess, NumState };

		/// <summary>
		/// Allocates the working containers, so that Process can run on the null-filename path
		/// without a parsed file.
		/// </summary>
		public StateMachine_UpdateFirmware(NUCoreApp obj, DeviceParams dev, UInt32 _opcode)
			: base(obj, dev, _opcode)
		{
			init_data = new InitData();
			custom_data = new CustomData();
            loop_fw = new LoopFW();
			sendrecord_exitstate = 0;
			curr_record_list = new List<FWRecordMan>();
			bStopWaitBar = false;
			count_record = 0;
			t_pre = new Double[10000];
		}

		InitData init_data;
		CustomData custom_data;

		/// <summary>
		/// Returns OK only when the state machine was started; any other value means nothing was
		/// sent, and OpenFileFAIL also covers a declined confirmation and a hand-over to the export
		/// variant.
		/// </summary>
		public ErrorLog Init(UpdateFWFunctionFlagInterface flag, string filename, Window hWnd, StateMachineReturnState _state)
		{
			// Kept so that sub machines and End know whether this run is chained to a caller's
			// state machine (non-zero opcode) or standalone.
			retstate = _state;
			init_data = new InitData();
			bUpdate_wChangeFW = false; //IMPORTANTE per il check che avviene dopo. Se non resetto arrivo con il valore che è rimasto da prima
            // Without a file nothing is parsed and the device keeps its current firmware; the run
            // jumps straight to the post-reset restore states, which only read init_data.flag.
            if (filename == null)
            {
				//use the one that is already on device in rescue mode!
                init_data.flag = flag;
                Init(74000);
                // Keep alive is turned off for the whole operation and turned back on in End, but
                // only for standalone runs.
                device.DisableKeepAlive(true, opcode);
                state = (int)UpdateFirmwareState.AfterMemReset_FirstEntry;
                Process();
                return ErrorLog.OK;
            }

            // In rescue mode with no valid target info, the snapshot saved before an earlier
            // update is read back; otherwise the current target info is saved, so the checks below
            // compare against real firmware.
            if (device.IsInRescueMode && (device.devinfo.fwInfo.target[0].rev == 0 || device.devinfo.fwInfo.target[0].type == FWType.NONE))
            {
                RecoveyPrevTmpUpdateFWFile(device);
            }
            else
            {
                CreateTmpUpdateFWFile(device);
            }
            // Default result; the success path overwrites it, and early exits that assign nothing
            // (such as extract-only) return it.
            ErrorLog ret = ErrorLog.OpenFileFAIL;

			//Parse the table
			FileStream fs = null;

			// Any open failure is swallowed and leaves fs null, which is reported as WRONGFILE.
			try
			{
				fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
			}
			catch
			{
			}

			if (fs == null)
			{
				ret = ErrorLog.WRONGFILE;
			}
			else
			{
				init_data.filename = filename;
				init_data.flag = flag;
				this.ref_hWnd = hWnd;

				// Falls back to the device's own wait bar when the caller gave none; later code
				// uses hWaitBar without further null checks.
				if (init_data.flag.hWaitBar == null)
				{
					init_data.flag.hWaitBar = device.waitbar;
				}

				int offset = 0;

				nucore.logman.Log(LogID.UPDFW_START, (int)device.SN, LogTab.OPERATION, filename);
				bool bHasMicro = device.devinfo.boardInfo.MCUModel > 0;
				init_data.flag.hWaitBar.IsWaitBar = false;
				// Phase count starts at 4 with a micro and 2 without. Example: micro board, no
				// restore on target, slot 1 empty gives 4 - 1 = 3.
				init_data.flag.hWaitBar.TotPhase = bHasMicro ? 4 : 2;
				init_data.flag.hWaitBar.CurrPhase = 1;
				count_record = 0;

				BinaryReader reader = new BinaryReader(fs);
				//read the file signature
				Int32 start_idx_sgn = (int)"NUCOREOEMSPEAKER_FWFILE".Length;
				Char[] buf = new Char[start_idx_sgn + 1];
				buf = reader.ReadChars((int)start_idx_sgn);
				if (!buf.SequenceEqual("NUCOREOEMSPEAKER_FWFILE".ToCharArray()))
				{
					reader.Close();
					fs.Close();
					ret = ErrorLog.WRONGFILE;
				}
				else
				{
					// Bytes left after the signature; all_data index 0 is the first byte after it.
					Int32 sizefile = (Int32)fs.Length;
					sizefile -= start_idx_sgn;

					//read all bytes
					byte[] all_data = new byte[sizefile];
					all_data = reader.ReadBytes(sizefile);

					reader.Close();
					fs.Close();

					//check size del file
					int sum = 0;
					// Checksum is the plain sum of every byte from index 4 to the end, compared
					// with the little-endian Int32 at index 0. Example: trailing bytes 01 02 FF
					// sum to 258, so the first four bytes must be 02 01 00 00.
					for (int i = 4; i < sizefile; i++) sum += all_data[i];
					int rline = 0;
					rline = BitConverter.ToInt32(all_data, 0);
					if ((sum != rline))
					{
						ret = ErrorLog.CHECKSUM_FAIL;
					}
					else
					{
						offset += 4;

						//file version
						int ufw_rev = BitConverter.ToInt32(all_data, offset); offset += 4;
						// Files below the minimum update-file revision are rejected before any
						// further field is read.
						if (ufw_rev < RevChange.UPDATEFIRMWARE)
						{
							ret = ErrorLog.INVALID_FILE_VERSION;
						}
						else
						{
							// check on Backward Compatibility file
							if (ufw_rev >= RevChange.UPDFW_COMPATIBILITYREV)
							{
								int MinSWRevisionAllowedFromFile = BitConverter.ToInt32(all_data, offset);
								offset += 4;
								if (MinSWRevisionAllowedFromFile > nucore.SWRevision)
								{
									ret = ErrorLog.INVALID_FILE_VERSION;
									goto end_update;
								}
							}
							else
							{
								if (ufw_rev > nucore.SWRevision)
								{
									ret = ErrorLog.INVALID_FILE_VERSION;
									goto end_update;
								}
							}
							//flag file custom
							bool bIsCustomFW = false;
							bool bResetMem = false;
							// The flag byte exists from the admin level revision on: bit 0 marks a
							// custom file and bit 1 asks for a memory reset. A custom file always
							// restores the target firmware and reconnects afterwards.
							if (ufw_rev >= RevChange.ADMINMANLEVEL)
							{
								bIsCustomFW = ((all_data[offset] & 0x01) == 0x01);
								if (bIsCustomFW)
								{
									bResetMem = (((all_data[offset] >> 1) & 0x01) == 0x01);
									if (init_data.flag.bFromAutoInit) bResetMem = true; //astratto... nella GUI abbiamo un flag che mi corrisponde; se questo arriva da autoInit devo forzare...
									init_data.flag.bRestorOnTarget = true;
									init_data.flag.bReconnect = true;
								}
								offset++;
							}
							// Without the restore-on-target step, one wait bar phase is dropped on
							// micro boards.
							if (!init_data.flag.bRestorOnTarget && bHasMicro) init_data.flag.hWaitBar.TotPhase--;
							//find the dsp and micro size
							int[] dsplen = new int[2];
							int[] microlen = new int[2];
							// Each slot stores its micro length, then its DSP length. Older files
							// hold only slot 0, so the loop stops after one pass; for slot 1,
							// every non-empty section adds a wait bar phase.
							for (int i = 0; i < 2; i++)
							{
								microlen[i] = BitConverter.ToInt32(all_data, offset); offset += 4;
								dsplen[i] = BitConverter.ToInt32(all_data, offset); offset += 4;
								if (ufw_rev < RevChange.MULTIFW)
								{
									break;
								}
								else
								{
									//controlla se c'è micro o dsp per la port2
									if (i > 0)
									{
										if (microlen[i] > 0) init_data.flag.hWaitBar.TotPhase++;
										if (dsplen[i] > 0) init_data.flag.hWaitBar.TotPhase++;
									}
								}
							}
							//read the file version
							var fwver = new VersType();
							fwver.Major = BitConverter.ToUInt32(all_data, offset); offset += 4;
							fwver.Minor = BitConverter.ToUInt32(all_data, offset); offset += 4;
							fwver.Build = BitConverter.ToUInt32(all_data, offset); offset += 4;
							fwver.Revision = BitConverter.ToUInt32(all_data, offset); offset += 4;

							//file check FW
							bool bFWCheck = false;
							FWType fwtype = FWType.Generic;
							FWType[] fwtypeList = new FWType[2];
							// -1 disables the module count check for that slot; 0 is the default
							// when the device has light modules, and newer files overwrite both
							// with their own counts.
							int[] nModIn = new int[2]; nModIn[0] = device.NumModInLight > 0 ? 0 : -1; nModIn[1] = device.NumModInLight > 0 ? 0 : -1;
							int[] nModOut = new int[2]; nModOut[0] = device.NumModOutLight > 0 ? 0 : -1; nModOut[1] = device.NumModOutLight > 0 ? 0 : -1;
							for (int i = 0; i < 2; i++)
							{
								// 0xFFFF marks a slot the file carries no firmware for.
								fwtypeList[i] = (FWType)0xFFFF;
								nModIn[i] = device.NumModInLight > 0 ? 0 : -1;
								nModOut[i] = device.NumModOutLight > 0 ? 0 : -1;
							}
							int dsp_memmap_rev = 0;
							// Files older than this revision carry no type or memory-map data, so
							// bFWCheck stays false and the type defaults to Generic.
							if (ufw_rev >= RevChange.FWREVCOMPATIBILITY)
							{
								fwtype = (FWType)BitConverter.ToInt32(all_data, offset); offset += 4;
								dsp_memmap_rev = BitConverter.ToInt32(all_data, offset); offset += 4;
								if (ufw_rev >= RevChange.OUTMODULELIGHT)
								{
									nModIn[0] = BitConverter.ToInt32(all_data, offset); offset += 4;
									nModOut[0] = BitConverter.ToInt32(all_data, offset); offset += 4;
									nModIn[1] = BitConverter.ToInt32(all_data, offset); offset += 4;
									nModOut[1] = BitConverter.ToInt32(all_data, offset); offset += 4;
								}
								// Combined types name one firmware per slot; any other type fills
								// slot 0 only.
								if (fwtype == FWType.HP1_HP2)
								{
									fwtypeList[0] = FWType.HP1;
									fwtypeList[1] = FWType.HP2;
								}
								else if (fwtype == FWType.HSFREE_HPRSFREE)
								{
									fwtypeList[0] = FWType.HSFREE;
									fwtypeList[1] = FWType.HPRSFREE;
								}
								else
								{
									fwtypeList[0] = fwtype;
								}
								for (int i = 0; i < 2; i++)
								{
									if (fwtypeList[i] != (FWType)0xFFFF)
									{
										// Old rule (no device memory-map revision, or an old
										// file): any revision below the device's flags. New rule:
										// flag only if the file revision is below the device's
										// memory-map revision or the file's memory-map revision is
										// above the device's revision. Example: device rev 500,
										// memmap 480, file rev 490, memmap 470 passes.
										if (device.devinfo.fwInfo.target[i].memmap_rev == 0 || fwver.Revision < CommonDef.GetFWRevChange(RevChange.FWDWNGRADECOMP))
										{
											if (fwver.Revision < device.devinfo.fwInfo.target[i].rev) bFWCheck = true;
										}
										else
										{
											//nel nuovo caso la revision DEVE essere maggiore o uguale alla DSP, ma non necessariamente deve essere maggiore
											if (fwver.Revision < device.devinfo.fwInfo.target[i].memmap_rev) bFWCheck = true;

											//se la revision DEL FILE è maggiore o uguale, l'importante è che non ci sia una "rottura"
											if (dsp_memmap_rev > (int)device.devinfo.fwInfo.target[i].rev) bFWCheck = true;
										}
										// A type change in a slot the file fills always counts.
										if (fwtypeList[i] != device.devinfo.fwInfo.target[i].type)
											bFWCheck = true;
									}
									else
									{
										// A slot the file leaves empty is flagged when the device
										// has firmware there, because the sentinel never equals a
										// real type.
										if (device.devinfo.fwInfo.target[i].type != FWType.NONE && fwtypeList[i] != device.devinfo.fwInfo.target[i].type)
											bFWCheck = true;
									}
									// Input and output module counts are compared only when the
									// device slot runs HP1 and the file gave a count.
									if (device.devinfo.fwInfo.target[i].type == FWType.HP1)
									{
										if (nModIn[i] != -1)
										{
											if (nModIn[i] != device.devinfo.fwInfo.target[i].nModIN)
												bFWCheck = true;
										}
										if (nModOut[i] != -1)
										{
											if (nModOut[i] != device.devinfo.fwInfo.target[i].nModOUT)
												bFWCheck = true;
										}
									}
									// The first flagged slot is enough; the second slot is not
									// checked.
									if (bFWCheck)
									{
										break;
									}
								}

							}

							// Bootloader bounds: newer files carry min and max; older files set
							// one from revision 445 on certain core versions. Example: file
							// revision 450 gives min 445, so a bootloader below 445 is refused.
							int minblfw = -1, maxblfw = -1;
							if (ufw_rev >= RevChange.UPDFW_COMPATIBILITYREV)
							{
								// GESTIONE PER BOOTLOADERREV MAIN. Solo su versioni di Update Nuove
								minblfw = BitConverter.ToInt32(all_data, offset); offset += 4;
								maxblfw = BitConverter.ToInt32(all_data, offset); offset += 4;
							}
							else
							{
								//se scelgo il file vecchio di update sulla sp2, allora devo controllare se il blfw è vecchio
								if (device.devinfo.boardInfo.CoreVer == 64 || device.devinfo.boardInfo.CoreVer == 65 || device.devinfo.boardInfo.CoreVer == 67 || device.devinfo.boardInfo.CoreVer == 70)
								{
									//3075-3071 non posso andare in update per motivi di incompatibilità BLFW
									if (fwver.Revision >= 445)
										minblfw = 445;
									if (fwver.Revision < 445)
										maxblfw = 445;
								}
							}

							// With this option, changing slot 0's firmware type needs the admin
							// mode; otherwise the caller gets CONFIRM_REQUESTED_FAIL.
							if (init_data.flag.bExit_ifChangeFWType)
							{
								if (fwtypeList[0] != device.devinfo.fwInfo.target[0].type)
								{
									if (!nucore.admin.IsManAdminON)
									{
										ret = ErrorLog.CONFIRM_REQUESTED_FAIL;
										goto end_update;
									}
								}
							}
							// With a model reference set (not -1), certain firmware types are
							// refused for the listed models, using the same return code as above.
							if (init_data.flag.bExit_ifChangeFWType)
							{
								if (init_data.flag.model_ref != (SOLNEREXModel)(-1))
								{
									if ((fwtypeList[0] == FWType.ONYX_RX || fwtypeList[0] == FWType.PRO3_RX) &&
										(init_data.flag.model_ref == SOLNEREXModel.DC104 || init_data.flag.model_ref == SOLNEREXModel.DC108 || init_data.flag.model_ref == SOLNEREXModel.DC116 ||
										init_data.flag.model_ref == SOLNEREXModel.DC102))
									{
										ret = ErrorLog.CONFIRM_REQUESTED_FAIL;
										goto end_update;
									}
									else if ((fwtypeList[0] == FWType.ONYX_PRO3 || fwtypeList[0] == FWType.PRO3_ONLY) &&
										(init_data.flag.model_ref == SOLNEREXModel.DC100 || init_data.flag.model_ref == SOLNEREXModel.None))
									{
										ret = ErrorLog.CONFIRM_REQUESTED_FAIL;
										goto end_update;
									}
								}
							}
							// se decido che requisemento per update è downgrade
							if (init_data.flag.bExit_ifReset && bFWCheck)
							{
								ret = ErrorLog.UPDFW_NEEDRESET;
								goto end_update;
							}

							// Upgrade rules apply only to unflagged updates outside rescue mode:
							// only-upgrade refuses an equal or older slot 0 revision, and
							// only-downgrade refuses an equal one.
							if (init_data.flag.bOnlyUpgrade != UpdateFW_UpgradeRuleEnum.NONE && !bFWCheck)
							{
								if (init_data.flag.bOnlyUpgrade == UpdateFW_UpgradeRuleEnum.PERMIT_ONLY_UPGRADE && !device.IsInRescueMode && device.devinfo.fwInfo.target[0].rev >= fwver.Revision)
								{
									ret = ErrorLog.OpenFileFAIL;
									goto end_update;

								}
								if (init_data.flag.bOnlyUpgrade == UpdateFW_UpgradeRuleEnum.PERMIT_ONLY_DOWNGRADE && !device.IsInRescueMode && device.devinfo.fwInfo.target[0].rev == fwver.Revision)
								{
									ret = ErrorLog.OpenFileFAIL;
									goto end_update;

								}
							}

							// A flagged update with warnings on either hands over to the export
							// variant (value 1), goes on without asking (above 1), or asks for
							// confirmation (0). The flag is then cleared on the caller's object so
							// it is not asked again.
							if (bFWCheck && init_data.flag.bShowWarning)
							{
								if (init_data.flag.autoExportImport > 0)
								{
									if (init_data.flag.autoExportImport == 1) // export command reimport file
									{
										// The export variant is given this run's return state, so
										// the caller resumes where it would have after this
										// machine.
										device.StateMachine_UpdateFirmware_wExport_Init(init_data.flag, init_data.filename, this.ref_hWnd, this.retstate.opcode, this.retstate.state, this.retstate.dev);
										ret = ErrorLog.OpenFileFAIL; // lo metto OpenFileFAIL per distinguere i ritorni di questa funzione. Non è un errore
										goto end_update;
									}
									//altrimenti non chiedo nulla, forzo
								}
								else
								{
                                    MessageBoxResult r_box = MessageBoxResult.OK;
									r_box = nucore.ShowMessageBox(ref_hWnd, MessageBoxType.CONFIRMATION, MessageBoxButton.OKCancel, nucore.lang.GetMsg((MsgID)162), null, false);
									if (r_box != MessageBoxResult.OK)
									{
										ret = ErrorLog.OpenFileFAIL; // lo metto OpenFileFAIL per distinguere i ritorni di questa funzione. Non è un errore
										goto end_update;
									}
								}
								if (flag != null) flag.bShowWarning = false;
							}
							else
							{
								//se il mio flag di autoexport è = 1, vuol dire che questo macchinone è chiamato direttamente da gui senza passare per quello di export, per cui devo avvisare di non richiamarlo dopo
								if (init_data.flag.autoExportImport == 1)
									init_data.flag.autoExportImport = 0;
							}

							//qui chiamo un update solo per dire a GUI di allungare il wait bar. Questa operazione dura molto
							if (init_data.flag.bShowWaitBar)
							{
								// Marquee mode covers the long header and board info work;
								// bStopWaitBar tells later states that they own stopping it.
								init_data.flag.hWaitBar.IsEnabled = true;
								init_data.flag.hWaitBar.IsMarquee = true;
								bStopWaitBar = true;	//per non fare l'update piu volte quando fa la transizione dei vari stati
							}

							// Channel count assumed by the header layout grows with file revision:
							// 8, 16, 32, then the current maximum.
							int MaxMasterExpCh = CommonDef.NUMCHSW_MAX;
							if (ufw_rev < RevChange._16CHANNEL)
								MaxMasterExpCh = 8;
							else if (ufw_rev < RevChange._32CHANNEL)
								MaxMasterExpCh = 16;
							else if (ufw_rev < RevChange.NUMCHSW_MAX_OPT)
								MaxMasterExpCh = 32;

							//controllo ulteriore sull'header dopo checksum
							var error_header = device.VerifyHeader(ufw_rev, MaxMasterExpCh, all_data, offset);
							if ((UInt32)error_header != 0)
							{
								ret = (ErrorLog)((UInt32)ErrorLog.ERROR_UPDFW_HEADER + (UInt32)error_header);
								flag.bShowWarning = true; // in caso di errore di offset... perché non mi riallerto se è andata male la flashatura?...
							}
							else // this "else" has been added since the length of the whole packet may be different for older file versions
							{
								// start from header
								offset = ((int)ufw_rev >= RevChange._16CHANNEL) ? 4100 : 304;
								if (ufw_rev >= RevChange._16CHANNEL && ufw_rev < RevChange.AMPLI_PINAUX)
									offset = 604;
								//From previous version GUI, to trim source array. Deve essere fatto per caricare le informazioni qui sotto
								int HeaderLen = ((int)ufw_rev >= RevChange._16CHANNEL) ? 4096 : 500;
								if (ufw_rev >= RevChange._16CHANNEL && ufw_rev < RevChange.AMPLI_PINAUX)
									HeaderLen = 1000;

								//the header and the dsp/micro sections must lie inside the file data
								long fw_end = (long)offset + HeaderLen;
								for (int i = 0; i < 2; i++) fw_end += (long)dsplen[i] + (long)microlen[i];
								if (dsplen.Any(l => l < 0) || microlen.Any(l => l < 0) || fw_end > sizefile)
								{
									ret = ErrorLog.WRONGFILE;
									goto end_update;
								}

								// The header bytes are transformed in place before parsing;
								// ParseAndSendFirmwareData applies the same pair to each section.
								Utility.ForwardBytes(all_data, offset, (int)HeaderLen);
								Utility.ForwardBits(all_data, offset, (int)HeaderLen);

								//boardinfo (se il file è stato creato per una scheda diversa rimetto il mio boardinfo)
								BoardInfo new_boardinfo = new BoardInfo();

								//sblocco tutti i lock della scheda prima di caricare i dati dal file
								//in tal modo i campi che in quella scheda non sono inizializzati sono sbloccati
								//dopo non a tutti campi in memoria viene data la possibilità di essere sbloccati
								ushort[] UnlockMaskArray = new ushort[13];
								for (int n = 0; n < 13; n++) UnlockMaskArray[n] = 0xAAAA;

								// When the old-format loader does not handle this revision, the
								// header is parsed directly, and only then are the masks read from
								// the file.
								if (!device.LoadBoardInfoOldData((uint)ufw_rev, ref new_boardinfo, all_data, offset))
								{
									new_boardinfo.FromBytes((uint)ufw_rev, all_data, offset);

									//update lock status only if coming from LICENCE FW Update version
									if (ufw_rev >= RevChange.LICENCE)
									{
										for (int n = 0; n < UnlockMaskArray.Length; n++)
										{
											int mask_offset = offset + (int)HeaderLen - 2 * UnlockMaskArray.Length + 2 * n;
											UnlockMaskArray[n] = BitConverter.ToUInt16(all_data, mask_offset);
										}
									}
								}

								// decido a prescindere se non sarà mai richiesto un export... decido a prescindere di preservare lic e HWFix_Revision => Richiesta per Target
								if (flag.CheckHWFix == UpdateFW_CheckHWFixEnum.CHECK_THROUGH_SERVER)
								{
									bool bConn = nucore.CheckServerConnection(DatabaseEnum.LocalDatabase, ref_hWnd);
									if (bConn)
									{
										//qui faccio solo una lettura/verifica, non una scrittura, per cui il parametro da mandare è solo il SN formattato
										string strSN = string.Empty; byte[] retbuf = null;
										Utility.CreateSNString(device.SN, ref strSN, true);
										string ret_str = string.Empty;
										nucore.PostServer(ref_hWnd, bConn, ServerMsgType.PRODUCT_INFO_REQ, new object[] { strSN }, ref ret_str, ref retbuf);

										int ret_int = -1;
										try
										{
											ret_int = Convert.ToInt32(ret_str);
										}
										catch
										{
										}

										if (ret_int != device.devinfo.boardInfo.HWFix_Revision)
											new_boardinfo.HWFix_Revision = ret_int;
									}
									else
									{
										nucore.ShowMessageBox(ref_hWnd, MessageBoxType.ERROR_MESSAGE, MessageBoxButton.OK,
											nucore.lang.GetMsg((MsgID)182), null, false);
									}
								}
								else if (flag.CheckHWFix == UpdateFW_CheckHWFixEnum.CHECK_THROUGH_DEVICE)
								{
									new_boardinfo.HWFix_Revision = device.devinfo.boardInfo.HWFix_Revision;
								}

								//Update Mem and Functions Lock from Old Lock array -> bisogna passarci PRIMA di generare i nuovi valori LOCK...
								//guardando il codice infatti si vede che il vecchio array viene sostituito in toto dai nuovi...
								//per cui deve stare prima che venga chiamata questa funzione
								bool bChangeBoardInfo = false;
								// Returns whether board info must be rewritten; SetDeviceBoardInfo
								// and SetLicence act on that.
								bChangeBoardInfo = device.CreateNewBoardInfo(MaxMasterExpCh, new_boardinfo, UnlockMaskArray);

								offset += (int)HeaderLen;

								//load the dsp and micro offsets
								int[] dspoffset = new int[2];
								int[] microoffset = new int[2];
								int intOffsetTemp = offset;
								for (int i = 0; i < 2; i++)
								{
									dspoffset[i] = intOffsetTemp;
									intOffsetTemp += dsplen[i];
									microoffset[i] = intOffsetTemp;
									intOffsetTemp += microlen[i];
								}

								//if this file has to be backup on disk
								if (bIsCustomFW)
								{
									// The bytes after slot 1's micro section, up to the end of the
									// file, are the bundled device configuration; they are written
									// to a temporary file behind a device-file signature so the
									// normal device loader can read them.
									string tmp_fw = Path.Combine(Path.GetTempPath(), "adev.dat");
									int start_idx_all = microoffset[1] + microlen[1];
									try
									{
										FileStream fs_new = new FileStream(tmp_fw, FileMode.Create, FileAccess.Write);
										BinaryWriter writer_new = new BinaryWriter(fs_new);

										//write signature
										Char[] sgn = new Char[2 * "NUCOREDEVICE".Length];
										Utility.String2TCHAR("NUCOREDEVICE", "NUCOREDEVICE".Length, ref sgn);
										writer_new.Write(sgn);

										//write pan matrix and live volume
										writer_new.Write(all_data, start_idx_all, sizefile - start_idx_all);

										//close the bw
										writer_new.Close();
										fs_new.Close();
									}
									catch (Exception exc)
									{
										nucore.logman.OutDebugString(exc.Message);
									}

									// Extract-only callers stop with the temporary file left on
									// disk and the default result, which also stops the wait bar.
									if (init_data.flag.bOnlyExtractAdminDev)
										goto end_update;

									custom_data.device = new DeviceParams(nucore);
									//read custom device file
                                    ErrorLog ret_file = nucore.LoadDeviceFromFile(tmp_fw, -1, custom_data.device, null, null, 0, true);
									// A configuration that fails to load turns the run into a
									// plain firmware update.
									if (ret_file != ErrorLog.OK) bIsCustomFW = false;
									try
									{
										if (File.Exists(tmp_fw)) File.Delete(tmp_fw);
									}
									catch (Exception exc)
									{
										nucore.logman.OutDebugString(exc.Message);
									}

									if (bIsCustomFW)
									{
										// Model name, all auxiliary and amplifier pin settings
										// come from the configuration; its password-level function
										// locks become manufacturer-level ones and the password
										// level is cleared.
										device.devinfo.boardInfo.model_name = custom_data.device.devinfo.boardInfo.model_name;

										for (int i = 0; i < device.devinfo.boardInfo.pin_aux_ad.Length; i++)
											device.devinfo.boardInfo.pin_aux_ad[i].Copy(custom_data.device.devinfo.boardInfo.pin_aux_ad[i]);

										for (int i = 0; i < device.devinfo.boardInfo.pin_aux_in.Length; i++)
											device.devinfo.boardInfo.pin_aux_in[i].Copy(custom_data.device.devinfo.boardInfo.pin_aux_in[i]);

										for (int i = 0; i < device.devinfo.boardInfo.pin_aux_out.Length; i++)
											device.devinfo.boardInfo.pin_aux_out[i].Copy(custom_data.device.devinfo.boardInfo.pin_aux_out[i]);

										for (int i = 0; i < device.devinfo.boardInfo.pin_amplifier.Length; i++)
											device.devinfo.boardInfo.pin_amplifier[i].Copy(custom_data.device.devinfo.boardInfo.pin_amplifier[i]);

										device.devinfo.security.lock_functions_manlvl.CopyFrom(custom_data.device.devinfo.security.lock_functions_pswdlvl);
										device.devinfo.security.lock_functions_pswdlvl = new LockStruct();
									}
								}
								// Parsed values are committed to init_data and custom_data only
								// after every check passed, right before the machine starts.
								Init(74000);
								init_data.bHasMicro = bHasMicro;
								init_data.bootloaderrev_min = minblfw;
								init_data.bootloaderrev_max = maxblfw;
								init_data.bChangeBoardInfo = bChangeBoardInfo;
								custom_data.bIsCustomFW = bIsCustomFW;
								custom_data.bResetMem = bResetMem;
								init_data.fwtype = fwtype;
								Array.Copy(dsplen, init_data.dsp_len, 2);
								Array.Copy(microlen, init_data.micro_len, 2);
								Array.Copy(dspoffset, init_data.dsp_offset, 2);
								Array.Copy(microoffset, init_data.micro_offset, 2);

								init_data.all_data = all_data;
								if (init_data.flag.man_info != null) init_data.flag.man_info.Status = OpManagerState.INPROGRESS;

								// The device is listed as updating before the first message is
								// sent.
								nucore.updfw_list.Add(device);

								//disable the keep alive for the operation
								device.DisableKeepAlive(true, opcode);

								//start the state machine
								this.Process();

								ret = ErrorLog.OK;
							}
						}
					}
				}
			}
		// Every failure path stops the wait bar; when the file could not be opened, flag is still
		// null and this is skipped.
		end_update:
			if (ret != ErrorLog.OK && init_data.flag != null) init_data.flag.hWaitBar.StopWaitBar();
			return ret;
		}

		/// <summary>
		/// State that ReturnSendRecords resumes after a section's records were sent.
		/// </summary>
		int sendrecord_exitstate;
		/// <summary>
		/// Parsed records of the section being sent, cleared before each section.
		/// </summary>
		List<FWRecordMan> curr_record_list;
		/// <summary>
		/// True once this machine started the wait bar, so states know they must stop it.
		/// </summary>
		bool bStopWaitBar;
		/// <summary>
		/// Cleared in Init; when set, ImportDev skips reimport and sync and only sets the model.
		/// </summary>
		public Boolean bUpdate_wChangeFW;
		LoopFW loop_fw;
		Double[] t_pre = new Double[10000];
		/// <summary>
		/// Number of times ReqSendRecords ran for the current section; drives the progress value.
		/// </summary>
		int count_record = 0;

		/// <summary>
		/// States that send a message or start a sub machine return and wait for the next call; the
		/// others move on through GoToNextStep or by setting state and calling Process again.
		/// </summary>
		public override void Process(Byte[] rcvd = null, int len = 0)
		{
			nucore.logman.OutDebugString("UpdateFirmware Enter state " + (UpdateFirmwareState)state);
			switch ((UpdateFirmwareState)state)
			{
                //step 0
				case UpdateFirmwareState.SendLogDev:
                    // The log message goes only to real devices with a known type and firmware new
                    // enough to take it; it carries the caller's opcode when chained, else this
                    // one.
                    if (device.IsReal &&
                        device.FWType != (FWType)(-1) &&
						device.FWRevision >= CommonDef.GetFWRevChange(RevChange.SWLOGonDEVICE))
                    {
                        //send the payload and log flag
                        byte[] payload = new byte[8];
						Utility.CreateSWLogData_forDSP(32850, 0, (int)(retstate.opcode == 0 ? opcode : retstate.opcode), payload);

                        //get buffer
                        Byte[] buf = null; int size = 0;
                        int len1 = 0;
                        MsgFactory.Create_SendSWLog(device.Protocol, 32850, payload, ref buf, ref size, ref len1);

                        //put the msg and set the state
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.V0, buf, size, len1, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false));
                    }
                    else GoToNextStep();
                    break;
				// With DHCP on, a fixed-address message is sent and the step waits for its reply;
				// if the send fails, or DHCP is off, the run moves on at once.
				case UpdateFirmwareState.DisableDHCP:
                    bool bDSPAccepted = true;

					//su nucore dsp, abbiamo disabilitato comando funzionale, però se abbiamo in upload un fw vecchio noi dobbiamo disabitare l'ip key... quindi forzo manualmente
					if (device.devinfo.comm_info.bUseDHCP)
					{
						bool b1 = false, b2 = false;
						if (device.DevMsg_SendNewAddress_Req(device.devinfo.comm_info.Address, false, ref b1, ref b2, opcode) == ErrorLog.OK)
							bDSPAccepted = false;
					}
					if (bDSPAccepted)
					{
						GoToNextStep();
					}
					break;
				// Boards without a micro go straight to SetDeviceBoardInfo and skip the bootloader
				// bounds. A micro board with restore forces the bootloader and returns in
				// GoneInBootloader, and without restore it checks the running revision.
				case UpdateFirmwareState.GoToBootloader:
					if (init_data.bHasMicro)
					{
						if (init_data.flag.bRestorOnTarget)
						{
							ErrorLog ret = device.StateMachine_SwitchFirmware_Init(FWSwitch.ReqSwitchFirmwareForce, ref_hWnd, true, true, false, true, false, opcode, (Int32)UpdateFirmwareState.GoneInBootloader);
							if (ret != ErrorLog.OK) End(ret);
						}
						else
						{
							GoToNextStep();
						}
					}
					else
					{
						state = (int)UpdateFirmwareState.SetDeviceBoardInfo;
						Process();
					}
					break;
				// The running revision must lie within the file's bounds, where -1 skips a bound.
				// Example: min 445 and revision 440 fails.
				case UpdateFirmwareState.GoneInBootloader:
					bool bBootOK = true;
					if (init_data.bootloaderrev_min >= 0)
					{
						if ((int)device.FWRevision < init_data.bootloaderrev_min) bBootOK = false;
					}
					if (bBootOK && init_data.bootloaderrev_max >= 0)
					{
						if ((int)device.FWRevision > init_data.bootloaderrev_max) bBootOK = false;
					}
					if (!bBootOK)
					{
						//RESTORE the target FW
						if (init_data.flag.bRestorOnTarget)
						{
							device.StateMachine_SwitchFirmware_Init(FWSwitch.ReqSwitchFirmware, ref_hWnd, true, true, false, true, false, opcode,
								(Int32)UpdateFirmwareState.BootloaderMismatch);
							if (bStopWaitBar)
								init_data.flag.hWaitBar.StopWaitBar();
						}
						else
						{
							state = (int)UpdateFirmwareState.BootloaderMismatch;
							Process();
						}
					}
					else
					{
						GoToNextStep();
					}
					break;
				// Board info is written when it changed or for custom files; the sub machine
				// resumes in SetLicence.
				case UpdateFirmwareState.SetDeviceBoardInfo:
					if (init_data.bChangeBoardInfo || custom_data.bIsCustomFW) // copiato da FP che aveva 4 bit di flag invece che uno
					{
						device.StateMachine_SetBoardInfo_Init(SetBoardInfoEnum.BOARDINFO_SETMEM_ONLY_INIT, init_data.bChangeBoardInfo, false, false, null, null, opcode, (Int32)UpdateFirmwareState.SetLicence);
					}
					else
					{
						GoToNextStep();
					}
					break;
				case UpdateFirmwareState.SetLicence:
					// Sends twelve licence words taken from lic_array starting at index 1, and
					// only to firmware that knows licences.
					if (init_data.bChangeBoardInfo && device.FWRevision >= CommonDef.GetFWRevChange(RevChange.LICENCE))
					{
						Byte[] buf = null; int size = 0; int len1 = 0;
						UInt64[] arr = new UInt64[12];
						Array.Copy(device.devinfo.lic_array, 1, arr, 0, 12);
						MsgFactory.Create_SendLicenceArray(device.Protocol, device.SN, arr, 12, ref buf, ref size, ref len1);
						nucore.EnqueueMsg(device, opcode, PayloadVerMan.V0, buf, size, len1, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false));
					}
					else
					{
						GoToNextStep();
					}
					break;
				// The wait bar left in marquee by Init is stopped, and the slot loop restarts at
				// slot 0.
				case UpdateFirmwareState.InitMultiFWLoop:
					if (bStopWaitBar)
						init_data.flag.hWaitBar.StopWaitBar();
					loop_fw = new LoopFW();
					GoToNextStep();
					break;
				case UpdateFirmwareState.SendMicro:
					loop_fw.tmp_idxFW = 0;
					// Example: fwtype 1000 on slot 1 sends records with index 2; lower types
					// always send 0.
					if ((int)init_data.fwtype >= 1000)
						loop_fw.tmp_idxFW = loop_fw.iFW + 1;

					curr_record_list.Clear();
					loop_fw.bAsync = true;
					// Micro sections are sent only on boards with a micro and with a non-empty
					// section; otherwise DSP follows at once.
					if (init_data.bHasMicro && init_data.micro_len[loop_fw.iFW] > 0)
					{
						loop_fw.bDSP = false;
						count_record = 0;
						init_data.flag.hWaitBar.CurrPhase++;
						if (init_data.flag.bShowWaitBar)
						{
							init_data.flag.hWaitBar.IsWaitBar = false;	// per permettere di fare setString sotto...
							init_data.flag.hWaitBar.IsMarquee = false;
							init_data.flag.hWaitBar.IsEnabled = true;
							bStopWaitBar = true;
						}
						// The section is parsed into curr_record_list in one pass; all records are
						// queued in ReqSendRecords, then DSP follows.
						ErrorLog ret = ParseAndSendFirmwareData(init_data.all_data, init_data.micro_offset[loop_fw.iFW], init_data.micro_len[loop_fw.iFW], device, false, loop_fw.tmp_idxFW, ref curr_record_list);
						if (ret != ErrorLog.OK)
						{
							End(ret);
						}
						else
						{
							this.sendrecord_exitstate = (int)UpdateFirmwareState.SendDSP;
							state = (int)UpdateFirmwareState.ReqSendRecords;
							Process();
						}
					}
					else
					{
						state = (int)UpdateFirmwareState.SendDSP;
						Process();
					}
					break;
				case UpdateFirmwareState.SendDSP:
					curr_record_list.Clear();
					// An empty DSP section skips directly to the end of the slot loop.
					if (init_data.dsp_len[loop_fw.iFW] > 0)
					{
						loop_fw.bDSP = true;
						count_record = 0;
						init_data.flag.hWaitBar.CurrPhase++;
						if (init_data.flag.bShowWaitBar)
						{
							init_data.flag.hWaitBar.IsWaitBar = false;	// per permettere di fare setString sotto...
							init_data.flag.hWaitBar.IsMarquee = false;
							init_data.flag.hWaitBar.IsEnabled = true;
							bStopWaitBar = true;
						}
						ErrorLog ret = ParseAndSendFirmwareData(init_data.all_data, init_data.dsp_offset[loop_fw.iFW], init_data.dsp_len[loop_fw.iFW], device, true, loop_fw.tmp_idxFW, ref curr_record_list);
						if (ret != ErrorLog.OK)
						{
							End(ret);
						}
						else
						{
							this.sendrecord_exitstate = (int)UpdateFirmwareState.MultiFW_EndLoop;
							state = (int)UpdateFirmwareState.ReqSendRecords;
							Process();
						}
					}
					else
					{
						state = (int)UpdateFirmwareState.MultiFW_EndLoop;
						Process();
					}
					break;
				case UpdateFirmwareState.ReqSendRecords:
					// Queues every record of the section at once. Progress is count_record over
					// the record count: example, 50 of 200 shows 25 percent.
					nucore.EnqueueUpdFWRecords(device, opcode, device.ID, loop_fw.bDSP, loop_fw.tmp_idxFW, loop_fw.bAsync, curr_record_list);
					if (init_data.flag.bShowWaitBar)
					{
						init_data.flag.hWaitBar.Value = (double)count_record / (double)curr_record_list.Count * 100.0;
						count_record++;
					}
					break;
				case UpdateFirmwareState.ReturnSendRecords:
					// Resumes at SendDSP or MultiFW_EndLoop, whichever the sending state stored.
					state = sendrecord_exitstate;
					Process();
					break;
				case UpdateFirmwareState.MultiFW_EndLoop:
					loop_fw.iFW++;
					// Slot 1 always runs its micro and DSP states, which skip empty sections.
					if (loop_fw.iFW < 2)
					{
						//routine init if not fw for second port
						state = (int)UpdateFirmwareState.SendMicro;
						Process();
					}
					else
					{
						GoToNextStep();
					}
					break;
				case UpdateFirmwareState.ManualReset:
					// A manual reset runs factory defaults and resumes in StartSecondaryFW; the
					// wait bar is stopped once that sub machine has been started.
					if (init_data.flag.bManualReset)
					{
						init_data.flag.hWaitBar.CurrPhase++;
						if (init_data.flag.bShowWaitBar)
						{
							init_data.flag.hWaitBar.StartWaitBar();
							//non è detto che sia la fine della macchina a stati sicuramente, per cui facciamolo
							bStopWaitBar = true;
						}
						device.StateMachine_FactoryDef_Init(false, false, -1, ref_hWnd, opcode, (Int32)UpdateFirmwareState.StartSecondaryFW);
						if (bStopWaitBar)
							init_data.flag.hWaitBar.StopWaitBar();
					}
					else
					{
						GoToNextStep();
					}
					break;
				case UpdateFirmwareState.StartSecondaryFW:
					// Saves the revision running at this point; CustomFW_StartStreaming compares
					// it with the multi-firmware revision.
					custom_data.bl_rev = (int)device.FWRevision;

					//dopo aver fatto fattory default comando lo switch, altrimenti se fallisce l'update resto in fattory default
					if (init_data.bHasMicro && !init_data.flag.bManualReset && init_data.flag.bRestorOnTarget)
					{
						init_data.flag.hWaitBar.CurrPhase++;
						if (init_data.flag.bShowWaitBar)
						{
							init_data.flag.hWaitBar.IsMarquee = true;
							init_data.flag.hWaitBar.IsEnabled = true;
							bStopWaitBar = true;
						}
						// A slot 1 micro section needs a backup switch first, which resumes in
						// StartTargetFW; otherwise StartTargetFW follows directly.
						if (init_data.micro_len[1] > 0)
						{
							device.StateMachine_SwitchFirmware_Init(FWSwitch.ReqSwitchFirmwareBackup, ref_hWnd, true, init_data.flag.bReconnect, true, true, false, opcode, (Int32)UpdateFirmwareState.StartTargetFW);
						}
						else
						{
							GoToNextStep();
						}
					}
					else
					{
						state = (int)UpdateFirmwareState.EndSuccess;
						Process();
					}
					break;
				case UpdateFirmwareState.StartTargetFW:
					//startup state copy local image into DSP FW
					FWSwitch switch_type = FWSwitch.ReqSwitchFirmware;
					// The switch kind depends on slot 1's micro section, and the custom flag
					// passes two opposite options to the sub machine; it resumes in
					// CustomFW_CopyDevice.
					if (init_data.micro_len[1] > 0)
						switch_type = FWSwitch.ReqSwitchFirmwareBackup;
					device.StateMachine_SwitchFirmware_Init(switch_type, ref_hWnd, true, init_data.flag.bReconnect, custom_data.bIsCustomFW, !custom_data.bIsCustomFW, false, opcode, (Int32)UpdateFirmwareState.CustomFW_CopyDevice);
					break;
				case UpdateFirmwareState.CustomFW_CopyDevice:
					if (custom_data.bIsCustomFW)
					{
						// The configuration is copied only when the device reports a factory
						// default preset; otherwise the update ends with DSPCANTLOAD.
						if (device.devinfo.fwInfo.bFactoryDefaultPreset)
						{
							//load the user device into local image
							nucore.CopyDevice(custom_data.device, device, nucore.CurrLiveMem, false, false, false);
							GoToNextStep();
						}
						else
						{
							End(ErrorLog.DSPCANTLOAD);
						}
					}
					else
					{
						state = (int)UpdateFirmwareState.CustomFW_End;
						Process();
					}
					break;
				case UpdateFirmwareState.CustomFW_StopStreaming:
					device.DevMsg_StopStreaming(opcode);
					break;
				case UpdateFirmwareState.CustomFW_EnableFactoryDef:
					//send the msg from the image
					Byte[] buf1 = null; int size1 = 0; int len2 = 0;
					MsgFactory.Create_SendEnableCustomDeviceConf(device.Protocol, true, ref buf1, ref size1, ref len2);
					nucore.EnqueueMsg(device, opcode, PayloadVerMan.V0, buf1, size1, len2, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, default(DevicePauseStreaming), 30000);
					break;
				case UpdateFirmwareState.CustomFW_SyncDevice:
					// Live data devices save into the slot numbered NumLiveMem instead of the
					// current live memory.
					this.custom_data.dsp_lv = nucore.CurrLiveMem;
					if (device.devinfo.fwInfo.bLiveDataPreset) this.custom_data.dsp_lv = device.NumLiveMem;
					device.StateMachine_SyncPCDev_Init(SyncDevPCMode.DSP_FROM_LOCAL, nucore.CurrLiveMem, this.custom_data.dsp_lv, -1, -1, null, false, opcode, (Int32)UpdateFirmwareState.CustomFW_SavePreset);
					break;
				case UpdateFirmwareState.CustomFW_SavePreset:
					// Saves into the preset numbered num_preset, then resumes in
					// CustomFW_DisableFactoryDef.
					device.StateMachine_SavePreset_Init(this.custom_data.dsp_lv, device.devinfo.fwInfo.num_preset, null, null, opcode, (Int32)UpdateFirmwareState.CustomFW_DisableFactoryDef);
					break;
				case UpdateFirmwareState.CustomFW_DisableFactoryDef:
					//send the msg from the image
					Byte[] buf2 = null; int size2 = 0; int len3 = 0;
					MsgFactory.Create_SendEnableCustomDeviceConf(device.Protocol, false, ref buf2, ref size2, ref len3);
					nucore.EnqueueMsg(device, opcode, PayloadVerMan.V0, buf2, size2, len3, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, default(DevicePauseStreaming), 30000);
					break;
				// Both branches resume in CustomFW_StartStreaming, by either a factory default run
				// or another firmware switch.
				case UpdateFirmwareState.CustomFW_ResetMem:
					//in this state I send a device with flash reset value
					if (custom_data.bResetMem)
					{
						device.StateMachine_FactoryDef_Init(false, false, -1, ref_hWnd, opcode, (Int32)UpdateFirmwareState.CustomFW_StartStreaming);
					}
					else
					{
						FWSwitch fw_switch_type = FWSwitch.ReqSwitchFirmware;
						if (init_data.micro_len[1] > 0)
							fw_switch_type = FWSwitch.ReqSwitchFirmwareBackup;
						device.StateMachine_SwitchFirmware_Init(fw_switch_type, ref_hWnd, true, init_data.flag.bReconnect, custom_data.bIsCustomFW, true, false, opcode, (Int32)UpdateFirmwareState.CustomFW_StartStreaming);
					}
					break;
				case UpdateFirmwareState.CustomFW_StartStreaming:
					// Streaming is restarted explicitly only on firmware older than the
					// multi-firmware revision without a memory reset; otherwise the run ends.
					if (custom_data.bl_rev < CommonDef.GetFWRevChange(RevChange.MULTIFW) && !custom_data.bResetMem)
					{
						device.DevMsg_StartStreaming(opcode);
					}
					else
					{
						state = (int)UpdateFirmwareState.EndSuccess;
						Process();
					}
					break;
				case UpdateFirmwareState.CustomFW_End:
					// The next enum entry is AfterMemReset_FirstEntry, so non-custom runs also
					// reach the restore states.
					GoToNextStep();
					break;

				case UpdateFirmwareState.AfterMemReset_FirstEntry:
					this.idx_pg = 0;
					// idx_pg is the first output pin of the next mute page. With no export and
					// reimport requested, nothing needs restoring and the run ends.
					if (init_data.flag.autoExportImport == 0) // se mi viene chiesto di fare un export + import file, dopo che ha fatto il reset di tutto salto quelli sotto per rimettere le impostazioni precedenti (quelle preservabili intendo)
					{
						state = (int)UpdateFirmwareState.AfterMemReset_End;
						Process();
					}
					else
					{
						GoToNextStep();
					}
					break;
				// ********* attenzione!!! se tolgo commenti a mute su FW al completamento dell'upgrade mi dice che questa parte manca!!!
				case UpdateFirmwareState.AfterMemReset_MutePin:
					
					// Firmware without all-pin mute skips both the mute loop and FinalizeMute and
					// goes to ImportDev.
					if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.MUTEALLPIN))
					{
						//send the msg from the image
						Byte[] buf = null; int size = 0; int len4 = 0;
						PayloadVerMan pver = PayloadVerMan.V0;
						MsgFactory.Create_SendAllPinMute(device.Protocol, device.FWRevision, device.count_msg, idx_pg / 8, 1, true, out buf, out size, out len4, out pver);
						nucore.EnqueueMsg(device, opcode, pver, buf, size, len4, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false));
					}
					else
					{
						state = (int)UpdateFirmwareState.AfterMemReset_ImportDev;
						Process();
					}
					break;
				case UpdateFirmwareState.AfterMemReset_MutePin_Endloop:
					
					// Pages advance by NUMCHDSP_MAX_HL pins until NumPinOut is covered, so
					// ceil(NumPinOut / NUMCHDSP_MAX_HL) mute messages are sent.
					idx_pg += CommonDef.NUMCHDSP_MAX_HL;
					if (idx_pg >= device.NumPinOut)
					{
						GoToNextStep();
					}
					else
					{
						state = (int)UpdateFirmwareState.AfterMemReset_MutePin;
						Process();
					}
					break;
				case UpdateFirmwareState.AfterMemReset_FinalizeMute:
					device.StateMachine_Finalize_Init(false, false, false, false, ref_hWnd, opcode, (Int32)UpdateFirmwareState.AfterMemReset_ImportDev);
					break;
				case UpdateFirmwareState.AfterMemReset_ImportDev:
					// When no exported file exists, it is fetched from the local database server:
					// a version request first, then a read whose bytes become the file.
					string filename_dev = device.GetTmpExportFileName();
					if (!File.Exists(filename_dev))
					{
						bool bConn = nucore.CheckServerConnection(DatabaseEnum.LocalDatabase, ref_hWnd);
						bool res = false;
						//check db
						if (bConn)
						{
							string strSN = string.Empty;
							Utility.CreateSNString(device.SN, ref strSN, true);
							String result = string.Empty;
							byte[] retbuf = null;
							ErrorLog ret1 = nucore.PostServer(ref_hWnd, bConn, ServerMsgType.PRODUCT_WRITEONLY_DEVPARAM_VERSION, new Object[] { strSN }, ref result, ref retbuf);
							if (ret1 == ErrorLog.OK)
							{
								ret1 = nucore.PostServer(ref_hWnd, bConn, ServerMsgType.PRODUCT_READ_DEVPARAM, new Object[] { strSN }, ref result, ref retbuf);
								if (ret1 == ErrorLog.OK)
								{
									//create the file and save
									FileStream fs_res = null; BinaryWriter bw_res = null;
									try
									{
										fs_res = new FileStream(filename_dev, FileMode.Create, FileAccess.Write);
										if (fs_res == null) goto err_filewrite;
										bw_res = new BinaryWriter(fs_res);
										if (bw_res == null) goto err_filewrite;
										bw_res.Write(retbuf);
										res = true;
									}
									catch (Exception ex)
									{
										nucore.logman.OutDebugString(ex.Message);
									}
								err_filewrite:
									try
									{
										// Closing is done after both success and exception, and
										// close errors are only logged.
										if (bw_res != null) bw_res.Close();
										if (fs_res != null) fs_res.Close();
									}
									catch (Exception ex)
									{
										nucore.logman.OutDebugString(ex.Message);
									}
								}
							}
						}
					}

					//reimport after
					if (init_data.flag.autoExportImport >= 1 && File.Exists(filename_dev))
					{
						if (bUpdate_wChangeFW)
						{
							device.SetSOLNEREXModel();
							state = (int)UpdateFirmwareState.AfterMemReset_ResetOPFlag;
							Process();
						}
						else
						{
							device.devinfo.IsSync = true;
							nucore.LoadDeviceFromFile(filename_dev, device.ID, null, null, null, 0, true);
							GoToNextStep();
						}
					}
					else
					{
						state = (int)UpdateFirmwareState.EndSuccess;
						Process();
					}
					break;
				case UpdateFirmwareState.AfterMemReset_SyncDev:
					//update the DEV file with the physical if this is the case
					device.SetUnfinalized(false); //DEVICESCAN-1118
					device.StateMachine_SyncPCDev_Init(SyncDevPCMode.DSP_FROM_LOCAL, nucore.CurrLiveMem, nucore.CurrLiveMem, -1, -1, null, false, opcode, (Int32)UpdateFirmwareState.AfterMemReset_Finalize);
					break;
				case UpdateFirmwareState.AfterMemReset_Finalize:
					device.StateMachine_Finalize_Init(false, false, false, false, ref_hWnd, opcode, (Int32)UpdateFirmwareState.AfterMemReset_ResetOPFlag);
					break;
				case UpdateFirmwareState.AfterMemReset_ResetOPFlag:
					Byte[] buf3 = null; int size3 = 0; int len5 = 0;
					// Trim removes '*' only at both ends of the name, which is then sent back to
					// the board.
					device.devinfo.Name = device.devinfo.Name.Trim(new char[] { '*' });
					MsgFactory.Create_SendBoardIDName(device.Protocol, device.SN, device.ID, device.devinfo.Name.ToCharArray(), ref buf3, ref size3, ref len5);
					nucore.EnqueueMsg(device, opcode, PayloadVerMan.V0, buf3, size3, len5, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false));
					break;
				case UpdateFirmwareState.AfterMemReset_RestartStreaming:
					device.DevMsg_StartStreaming(opcode);
					break;
				case UpdateFirmwareState.AfterMemReset_End:
					End(ErrorLog.OK);
					break;
				case UpdateFirmwareState.BootloaderMismatch:
					if (bStopWaitBar)
						init_data.flag.hWaitBar.StopWaitBar();
					nucore.ShowMessageBox(ref_hWnd, MessageBoxType.WARNING_MESSAGE, MessageBoxButton.OK,
						nucore.lang.GetMsg((MsgID)15), null, false);
					// A bootloader outside the file's bounds ends with OpenFileFAIL after the
					// warning.
					End(ErrorLog.OpenFileFAIL);
					break;
				case UpdateFirmwareState.EndSuccess:
					End(ErrorLog.OK);
					break;
			}
		}

		/// <summary>
		/// Always returns OK; the outcome is carried by err into the log, the operation status and
		/// the final notification.
		/// </summary>
		public override ErrorLog End(ErrorLog err)
		{
			// Chained runs leave the wait bar and keep alive to their caller.
			if (retstate.opcode == 0)
			{
				if (init_data.flag.hWaitBar != null) init_data.flag.hWaitBar.StopWaitBar();
				device.DisableKeepAlive(false, opcode);
			}
			string strLog = "0x" + device.SN.ToString("X8") + " Update FW Exit with " + err.ToString();
			nucore.logman.OutDebugString(strLog);
			nucore.logman.Log(LogID.UPDFW_END, (int)device.SN, (UInt32)err, init_data.filename);

			if (init_data.flag.man_info != null)
			{
				if (err == ErrorLog.OK)
				{
					init_data.flag.man_info.Status = OpManagerState.DONE_OK;
					init_data.flag.man_info.SetFWInfo(device.devinfo.fwInfo);
				}
				else
				{
					init_data.flag.man_info.Status = OpManagerState.DONE_ERROR;
				}
			}

			// Only success deletes the snapshot and the export and binary temporary files, so
			// after a failure the snapshot can still be recovered in rescue mode.
			if (err == ErrorLog.OK)
			{
				RemoveTmpUpdateFWFile(device);
				//clean
				string filename = device.GetTmpExportFileName();
				try
				{
					if (File.Exists(filename)) File.Delete(filename);
				}
				catch (Exception exc)
				{
					nucore.logman.OutDebugString(exc.Message);
				}

				filename = device.GetTmpBinaryFWFileName();
				try
				{
					if (File.Exists(filename)) File.Delete(filename);
				}
				catch (Exception exc)
				{
					nucore.logman.OutDebugString(exc.Message);
				}

			}
			// The last argument is false only for auto-init callers; base.End runs after the
			// notification.
			nucore.UpdateFirmware_EndOperations(device, err, init_data.flag, init_data.bHasMicro, retstate.opcode != (uint)ReturnState.NU_DSP_380_AUTO_INIT);
			base.End(err);
			return ErrorLog.OK;
		}

		/// <summary>
		/// Parses one firmware section as Intel HEX style text lines into records and checks each
		/// record's checksum. Returns the first error met; records parsed before it stay in
		/// record_list.
		/// </summary>
		private ErrorLog ParseAndSendFirmwareData(byte[] data, int offset, int len, DeviceParams device, Boolean bDSP, int idxFW, ref List<FWRecordMan> record_list)
		{
			ErrorLog ret = ErrorLog.OK;
			int i, j, k;
			int tmp_len, idx;
			Boolean bEOF = false;
			bool bIsColonFound = false;
			// The section is transformed in place in the shared buffer before it is read as text.
			Utility.ForwardBytes(data, offset, len);
			Utility.ForwardBits(data, offset, len);

			string filename = Path.Combine(Path.GetTempPath(), "tmp.dat");
			TextWriter tw = new StreamWriter(filename);
			if (tw != null)
			{
				//Write everything
				char[] temp = new char[len];
				Array.Copy(data, offset, temp, 0, len);
				tw.Write(temp);
				tw.Close();
			}
			
			char[] line = new char[256];
			i = 0;
			j = 0;
			TextReader tr = new StreamReader(filename);

			if (tr != null)
			{
				//Read everything
				while (!bEOF)
				{
					tmp_len = tr.Read(line, j, 1);
					if (tmp_len <= 0)
					{
						bEOF = true;
					}
					else
					{
						// Spaces are dropped anywhere, so they never reach the line buffer.
						if (line[j] != ' ')
						{
							if (j == 0)
							{
								// Only lines starting with ':' become records; other lines are
								// read and discarded.
								bIsColonFound = line[0] == ':';
								j++;
							}
							else
							{
								//riga completata
								if (line[j - 1] == '\r' && line[j] == '\n')
								{
									if (bIsColonFound)
									{
										FWRecordMan rec = new FWRecordMan();
										rec.len = Utility.Hex2Byte(line, 1);
										//the line must hold the whole record: ':' + header + data + checksum + "\r\n"
										if (j < 2 * (int)rec.len + 12)
										{
											ret = ErrorLog.WRONGFILE;
										}
										else
										{
											rec.address = Utility.Hex2Short(line, 3);
											rec.type = Utility.Hex2Byte(line, 7);
											// The checksum is the two hex digits just before "\r".
											rec.checksum = Utility.Hex2Byte(line, j - 3);

											ulong bytesum = 0;
											// Sums length, both address bytes, type and data; the
											// low byte of the two's complement must match.
											// Example: 03 00 30 00 02 33 7A sum to 0xE2, giving
											// 0x1E.
											for (idx = 0; idx < (rec.len + 4); idx++)
											{
												Byte b = Utility.Hex2Byte(line, idx * 2 + 1);
												if (idx >= 4) rec.data[idx - 4] = b;
												bytesum += b;
											}
											bytesum = ~bytesum + 1;
											if ((bytesum & 0xFF) == rec.checksum)
											{
												record_list.Add(rec);
											}
											else
											{
												ret = ErrorLog.CHECKSUM_FAIL;
											}
										}
									}
									j = 0;
									i++;
									if (ret != ErrorLog.OK) break;
								}
								else
								{
									j += tmp_len;
									// Lines longer than the 256-char buffer stop parsing with
									// WRONGFILE.
									if (j >= line.Length)
									{
										ret = ErrorLog.WRONGFILE;
										break;
									}
								}
							}
						}
					}
				}
				//file done
				tr.Close();
				File.Delete(filename);
			}
			return ret;
		}

		/// <summary>
		/// Reads back the six values in the order CreateTmpUpdateFWFile writes them; with no file,
		/// the target info is left as is.
		/// </summary>
		private void RecoveyPrevTmpUpdateFWFile(DeviceParams dev)
		{
			// The file name is the serial number as 16 hex digits, so each device has its own
			// snapshot.
			string filename = nucore.logman.AppDataFolder + "\\" + dev.SN.ToString("X16") + ".dat";
			if (!File.Exists(filename)) return;
			FileStream fs = new FileStream(filename, FileMode.Open);
			BinaryReader reader = new BinaryReader(fs);
			dev.devinfo.fwInfo.target[0].type = (FWType)reader.ReadInt32();
			dev.devinfo.fwInfo.target[0].rev = reader.ReadUInt32();
			dev.devinfo.fwInfo.target[0].memmap_rev = reader.ReadUInt32();
			dev.devinfo.fwInfo.target[1].type = (FWType)reader.ReadInt32();
			dev.devinfo.fwInfo.target[1].rev = reader.ReadUInt32();
			dev.devinfo.fwInfo.target[1].memmap_rev = reader.ReadUInt32();
			reader.Close();
			fs.Close();
		}

		/// <summary>
		/// Overwrites any previous snapshot with the target type, revision and memory-map revision
		/// of both slots.
		/// </summary>
		private void CreateTmpUpdateFWFile(DeviceParams dev)
		{
			string filename = nucore.logman.AppDataFolder + "\\" + dev.SN.ToString("X16") + ".dat";
			FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
			BinaryWriter writer = new BinaryWriter(fs);
			writer.Write((Int32)dev.devinfo.fwInfo.target[0].type);
			writer.Write(dev.devinfo.fwInfo.target[0].rev);
			writer.Write(dev.devinfo.fwInfo.target[0].memmap_rev);
            writer.Write((Int32)dev.devinfo.fwInfo.target[1].type);
			writer.Write(dev.devinfo.fwInfo.target[1].rev);
			writer.Write(dev.devinfo.fwInfo.target[1].memmap_rev);
			writer.Close();
			fs.Close();
		}

		/// <summary>
		/// Deletion errors are ignored, so a locked file cannot fail a successful update.
		/// </summary>
		private void RemoveTmpUpdateFWFile(DeviceParams dev)
		{
			string filename = nucore.logman.AppDataFolder + "\\" + dev.SN.ToString("X16") + ".dat";
			if (File.Exists(filename))
			{
				try
				{
					File.Delete(filename);
				}
				catch
				{
				}
			}
		}
	}
}
