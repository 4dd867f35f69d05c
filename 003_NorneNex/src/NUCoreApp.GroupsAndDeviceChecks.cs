/*
 * Runs per-device checks and hands their results to MainWin GUI calls, or starts state machines
 * for firmware update, import-and-sync or device-to-PC sync. The hardware-fix check asks the SP2
 * database server for the board's revision and compares it with the device's own. Group IDs
 * reported by a device are added to GroupsList when no group has that ID yet. SourcesDataManager
 * writes and reads the device's source attack, release and threshold values in a binary file, and
 * skips legacy blocks depending on the file revision.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using Shared;

using System.Security.Cryptography;
using System.IO.Packaging;


using System.IO;

using CommonDefLibrary;
using System.Windows.Threading;




namespace veltaVik{
//------------------ NUCoreApp class -------------------------
//------------------------------------------------------------
	public partial class NUCoreApp{

		public bool CheckForBlankDevice(DeviceParams dev){
		   
		   // a device counts as blank unless live memory CurrLiveMem, index 0, yields FIR params
		   // with bUseCustom set; a null or non-FIR result keeps it blank.
		   bool ret = true;
		   FIRChannelParams firs_blank = dev.GetCurrentParams(CurrLiveMem, 0, ApplicationTab.FIR) as FIRChannelParams;
		   if(firs_blank !=null && firs_blank.bUseCustom == true)
			   ret = false; 
		   return ret;
		}


		public void CheckForHWFixMismatch(DeviceParams dev){
		  // nothing is queried and the GUI is not updated when the SP2 database server is
		  // unreachable.
		  bool bserv = CheckServerConnection(DatabaseEnum.HDD_AMP_SP2, null);   // SP2 DB
		  if(bserv){
			  string sn_str = string.Empty;
			  Shared.Utility.CreateSNString(dev.SN, ref sn_str, true);
			  string sret = string.Empty;
			  byte[] ret_data = null;
			  PostServer(null, true, Shared.ServerMsgType.GET_HW_FIX, new object[] { sn_str }, ref sret, ref ret_data);
			  int rev = -1;
			  // the reply is parsed as base 2, so "101" gives 5; an empty or non-binary reply
			  // throws, leaving rev at -1 and skipping the GUI update.
			  try{ rev = Convert.ToInt32(sret, 2); }catch{ }
			  if(rev >=0){
				bool bupd = false;
				// cleared first so a matching revision leaves no pending value from an earlier
				// check.
				dev.new_HWFixValue = null;
				if(rev != dev.devinfo.boardInfo.HWFix_Revision){
					dev.new_HWFixValue = (uint)rev;
					bupd = true;
				}
				MainWin.UpdateGUI_onCheckHWFix(dev, bupd);
			  }
		  }
		}

		public void CheckForConfigOnDatabase(DeviceParams dev){
				dev.StateMachine_SyncAndUpload_Init(0);
		}


		public void CheckForSpeakerSNOnDatabase(DeviceParams dev){
            if (MainWin.WizardBoardSwapUI_IsVisible) return;
			string sretdb = string.Empty;
            // the speaker SN prompt appears only when the lookup succeeds and returns an empty
            // string.
            if (GetDataBaseInfo(null, ServerON, dev.SN, ref sretdb)){
			    if(sretdb == string.Empty)
				    MainWin.ShowEnterSpeakerSN(dev);
            }
		}


		public void DoRecoveryProcedure(DeviceParams dev) {

			string fw_path = null;
			UpdateFWFunctionFlagInterface ufw = new UpdateFWFunctionFlagInterface();
			ufw.bRemoveDevice = false; 
			ufw.bReconnect = true;
			ufw.bExit_ifChangeFWType = true;
			ufw.bExit_ifReset = false;
			ufw.autoExportImport = 2;
			MainWin.UpdateGUI_onUpdateFirmwareStart(dev);
			// in rescue mode the firmware comes from the device's temporary binary file; outside
			// it fw_path stays null when passed on.
			if(dev.IsInRescueMode){
				fw_path = dev.GetTmpBinaryFWFileName();
				if(!File.Exists(fw_path)) {
					ShowMessageBox(Shared.MessageBoxType.ERROR, MessageBoxButton.OK, lang.GetMsg(MsgID.ERR_MSG_NO_RECOVERY_FW));
					// the GUI has already been told the update started when this error return is
					// taken.
					return;
				}
				// without a temporary export file, automatic export/import is switched off.
				if(!File.Exists(dev.GetTmpExportFileName())) ufw.autoExportImport = 0;
			}

			StateMachine_UpdateFirmware_Init(dev, ufw, fw_path);
		}



		public void ImportConfDevice(){
			Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
			openFileDialog.Filter = "Configuration File (*.dev)|*.dev";
			openFileDialog.Title = "Import Configuration";
			openFileDialog.Multiselect = false;
			Nullable<bool> result = openFileDialog.ShowDialog();
			if (result == true){
				string filename = openFileDialog.FileName;
				// the import always targets CurrentDevice; a cancelled dialog does nothing.
				CurrentDevice.StateMachine_ImportAndSync_Init(filename);
			}
		}

        public void DeviceEditingIPMode(DeviceParams dev, bool bEnable) { }

        public void WizardIdent_SendEndIdent() { }
        public void RemoveSpeakerBlockTmpFile(UInt64 SN) { }

        public int SPDIFDataPresent_State { get; set; }

        // reads the configuration of the connected devices (or of the one with devID) into the PC
        public void InitDevicesConfig(int devID = -1){
            foreach (DeviceParams d in devices_list)
            {
                // non-real devices are skipped, and a given devID limits the sync to that one
                // device.
                if (!d.IsReal || (devID != -1 && d.ID != devID)) continue;
                initconfig_params.dev_tosync.Add(d.SN);
                d.StateMachine_SyncDevPC_Init(SyncDevPCMode.DEV_TO_PC, CurrLiveMem, CurrLiveMem, false, true, true, false);
            }
        }
        public void SaveInFile(string filename, bool bAutoSave = false) { }

        public int GetFirstFreeVID() { return 65536; }
        // the groups a module of a device belongs to (IDs, -1 = none) that the PC doesn't know yet
        public void AddGroups(DeviceParams device, int ch, int[] IDs, string[] group_labels) {
            // IDs and group_labels are parallel arrays; a repeated ID finds the group created on
            // its first occurrence, so only that first label is used.
            for (int i = 0; i < IDs.Length; i++)
                if (IDs[i] != -1 && !GroupsList.Exists(g => g.ID == IDs[i]))
                    CreateGroup(IDs[i], group_labels[i]);
        }
        public GroupParams CreateGroup(int idx, string label) {
            // no duplicate check here, so callers must test GroupsList first, as AddGroups does.
            GroupParams g = new GroupParams();
            g.ID = idx;
            g.label = label;
            GroupsList.Add(g);
            return g;
        }

        public bool IsNOSPerceptFW(DeviceParams dev) { return false; }
        public bool GetDeviceTempString(byte curr_temp, ref string str, ref double dblval) { return false; }

	}

    public class SourcesDataManager{
        NUCoreApp nucore;
        DeviceParams device;

        public SourcesDataManager(NUCoreApp _nucore, DeviceParams _device){
            nucore = _nucore;
            device = _device;
        }

        public void InitParams(){
        }

        public SourceGeneralSettings GeneralSettings { get { return device.genparams.source; } }

        public void SaveInFile(BinaryWriter bw){
            // layout is an int version, then attack, release and threshold as doubles, which
            // LoadFromFile reads back in the same order.
            int version = 0; bw.Write(version);
			SourceGeneralSettings dat = GeneralSettings;
			bw.Write(dat.attack);
			bw.Write(dat.release);
			bw.Write(dat.threshold);
        }

        public void LoadFromFile(BinaryReader br, int rev){
            if(rev >= RevChange.SOURCESnMORE) {
                // the version is read to advance the stream but not checked.
                int version = br.ReadInt32();
                int numch = CommonDef.NUMCHSW_MAX;
                if(rev < RevChange._32CHANNEL) numch = 16;
                // older files carry 6 ints plus 6 × numch ints that are read and discarded; with
                // 16 channels that is 102 ints, or 408 bytes.
                if(rev < RevChange.SOURCEPARAMS_onZONE){
                    int bi = 0;
                    for(int k = 0; k<6; k++) bi = br.ReadInt32();
                    for(int j = 0; j<6; j++){
                        for(int i = 0; i<numch; i++) bi = br.ReadInt32();
                    }
                }
				SourceGeneralSettings dat = GeneralSettings;
				dat.attack = br.ReadDouble();
				dat.release = br.ReadDouble();
				dat.threshold = br.ReadDouble();
            }
            else{
                // files older than SOURCESnMORE hold no source block, so nothing is read from the
                // stream.
                InitParams();
            }
        }

        public SourceParams GetParams(int lv, int ID){
            return null;
        }


    }


}
