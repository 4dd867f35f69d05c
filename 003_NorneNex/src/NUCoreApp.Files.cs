using System;
using System.IO;
using System.Windows;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // Device files: a header (the file revision the program writes, the manufacturer, the channels of the
    // legacy layout) followed by the device's setup as DeviceParams.SaveSystemSetup writes it and
    // DeviceParams.LoadSystemSetup reads it, its blocks' data, HW presets and links, and the program's groups.
    public partial class NUCoreApp
    {
        /// <summary>
        /// null when no device in devices_list has that ID; SaveDeviceInFile then falls back to
        /// curr_device, and LoadDeviceFromFile answers ERRDEV_NULLDEVICE
        /// </summary>
        private DeviceParams GetDeviceFromID(int devID)
        {
            foreach (DeviceParams d in devices_list)
                if (d.ID == devID)
                    return d;
            return null;
        }

        // the setup, then each block's data of each live memory, the blocks' HW presets and their links
        private void WriteDevice(BinaryWriter bw, DeviceParams device, bool bOnlyPrData)
        {
            // the header order (revision, manufacturer ID, channel count) must stay the order
            // ReadDevice reads it in; a file whose revision is above the one written here is
            // refused on load
            bw.Write(SWCompVersion.GetSWRevChange(CompVersion.FILEDEVICE, man.ID));
            bw.Write(man.ID);
            bw.Write(CommonDef.NUMCHDSP_MAX);
            device.SaveSystemSetup(bw, man.ID, bOnlyPrData);
            for (int lv = 0; lv < device.NumLiveMem; lv++)
                device.SaveLiveMemDataInFile(bw, lv, GenericBlockParams.ALLCHANNELDEFINE);
            device.SaveHWPresetDataInFile(bw, GenericBlockParams.ALLCHANNELDEFINE);
            device.SaveLinkBlockInFile(bw);
        }

        /// <summary>
        /// returns the file's revision so whatever follows the device part, such as the groups, can
        /// be read with that same revision
        /// </summary>
        private int ReadDevice(BinaryReader br, DeviceParams device, bool bOnlyPrData)
        {
            int rev = br.ReadInt32();
            int mainid = br.ReadInt32();
            // throws rather than returning a code; LoadDeviceFromFile turns this into WRONGFILE,
            // while CopyDevice writes the current revision and man.ID just before reading, so it
            // passes here
            if (mainid != man.ID || rev > SWCompVersion.GetSWRevChange(CompVersion.FILEDEVICE, man.ID))
                throw new InvalidDataException("not a device file of this program");     // LoadDeviceFromFile: WRONGFILE
            // the channel count the file was written with, so LoadSystemSetup can read per-channel
            // data laid out for that count
            int maxch_legacy = br.ReadInt32();
            device.LoadSystemSetup(br, rev, mainid, maxch_legacy, bOnlyPrData);
            for (int lv = 0; lv < device.NumLiveMem; lv++)
                device.LoadLiveMemDataFromFile(rev, br, lv, GenericBlockParams.ALLCHANNELDEFINE, device.NumModMax);
            device.LoadHWPresetDataFromFile(rev, br, GenericBlockParams.ALLCHANNELDEFINE);
            device.LoadLinkBlockFromFile(rev, br);
            return rev;
        }

        public bool SaveDeviceInFile(string filename, int devID)
        {
            // a device missing from devices_list can still be saved when it is the current device
            DeviceParams device = GetDeviceFromID(devID) ?? (curr_device.ID == devID ? curr_device : null);
            if (device == null || string.IsNullOrEmpty(filename))
                return false;
            try
            {
                using (BinaryWriter bw = new BinaryWriter(new FileStream(filename, FileMode.Create, FileAccess.Write)))
                {
                    WriteDevice(bw, device, false);
                    // the groups come after the device part, and LoadDeviceFromFile reads them
                    // with the revision ReadDevice returns
                    groups.SaveInFile(bw);
                }
                return true;
            }
            catch (Exception e)
            {
                logman.OutDebugString(e.Message);
                return false;
            }
        }

        // loads a device file into the device devID (or into target); bOnlyPrData: only the presets' data, the device
        // keeps its own identity (the whole file is read into a device of its own, then its presets' data copied)
        public ErrorLog LoadDeviceFromFile(string filename, int devID, DeviceParams target = null, Window hWnd = null,
            WaitingParamsInterface progress = null, int lv = 0, bool bOnlyPrData = false)
        {
            DeviceParams device = target ?? GetDeviceFromID(devID);
            if (device == null)
                return ErrorLog.ERRDEV_NULLDEVICE;
            if (!File.Exists(filename))
                return ErrorLog.ERRPATH_FILE;
            try
            {
                if (progress != null) progress.StartWaitBar();
                // for presets only, the file goes into a device of its own so the target's
                // identity is never overwritten; only the presets' data is copied across
                // afterwards
                DeviceParams file_dev = bOnlyPrData ? new DeviceParams(this, DeviceGender.NONE, 0) : device;
                using (BinaryReader br = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read)))
                    groups.LoadFromFile(br, ReadDevice(br, file_dev, false));
                if (bOnlyPrData) CopyDevice(file_dev, device, lv, true, false, false);
                SetUnsaved();
                return ErrorLog.OK;
            }
            catch (Exception e)
            {
                logman.OutDebugString(e.Message);
                return ErrorLog.WRONGFILE;
            }
            finally
            {
                if (progress != null) progress.StopWaitBar();
            }
        }

        // copies the setup of src into dst (as a device file would carry it), then sends it or shows it as asked
        public ErrorLog CopyDevice(DeviceParams src, DeviceParams dst, int lv, bool bOnlyPrData, bool bSendDSP, bool bUpdateUI)
        {
            if (src == null || dst == null)
                return ErrorLog.ERRDEV_NULLDEVICE;
            using (MemoryStream ms = new MemoryStream())
            {
                // leaveOpen is true so disposing the writer leaves the stream open, to be rewound
                // and read back into dst
                using (BinaryWriter bw = new BinaryWriter(ms, System.Text.Encoding.UTF8, true))
                    WriteDevice(bw, src, bOnlyPrData);
                ms.Position = 0;
                using (BinaryReader br = new BinaryReader(ms))
                    ReadDevice(br, dst, bOnlyPrData);
            }
            // the copy only changes dst in the PC; nothing reaches the device unless bSendDSP is
            // set
            if (bSendDSP)
                dst.StateMachine_SendAllParams_Init(false);
            if (bUpdateUI && MainWin != null)
                MainWin.UpdateMainGUI(true);
            return ErrorLog.OK;
        }
    }
}
