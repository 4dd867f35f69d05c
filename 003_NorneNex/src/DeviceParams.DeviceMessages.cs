/*
 * Handles a device's messages and derived identity in this part of DeviceParams. The send methods
 * share one pattern: they return early for EBU and COAX devices or for firmware below a RevChange
 * threshold, build the bytes with a message factory, and queue them through nucore.EnqueueMsg. The
 * FIR reply parser picks an old or new decoder by firmware revision and writes into the channel
 * parameter objects it is given. SetSOLNEREXModel must run before Name, because Name only reads
 * the solnerex_model field it sets. UpdateNewParams and GetNoDelayFIR prepare state to push to the
 * device.
 */
using System;
using System.Linq;

using System.ComponentModel;																//INotifyPropertyChanged

using CommonDefLibrary;
using Shared;
using veltaVik.DataBlocks;

namespace veltaVik
{
	#region DEVICE INSTANCE
	/*********************************
	 * CLASS DEVICE PARAM
	 *********************************/
	public partial class DeviceParams : INotifyPropertyChanged
	{
        #region Return Method
        /// <summary>
        /// Decodes a custom FIR filter reply into the input and output channel parameters. If
        /// param_ext is given, it becomes the target for both input and output; otherwise each
        /// target is looked up by level and channel in firin or firout, and stays null when that
        /// container is null. With new-format firmware it returns CONTINUE_MSG whenever the parser
        /// leaves iPkg at zero or above, instead of the parser's error.
        /// </summary>
        public ErrorLog DevMsg_GetFIRFIlterCustom_Return(ApplicationTab tab, uint sm_opcode, int lv, int ch, byte[] msg, int len, ref int iPkg, ref FIRChannelParams param_ext, ref FIRChannelParams param_percept)
        {
            ErrorLog e = ErrorLog.OK;

            // The device sample rate is passed to either parser as an int.
            SYVIZOSampleRate devSR = (SYVIZOSampleRate)(GetSampleRate(FSSRGet.DEVICE));
            FIRChannelParams param = null;
            FIRChannelParams param_o = null;
            if (firin != null)
            {
                if (param_ext == null)
                    param = firin.GetParams(lv, ch) as FIRChannelParams;
                else
                    param = param_ext;
            }
            if (firout != null)
            {
                if (param_ext == null)
                    param_o = firout.GetParams(lv, ch) as FIRChannelParams;
                else
                    param_o = param_ext;
            }


            int _ch = ch;
            // Older firmware, below HWPRESET, numbers channels modulo NUMCHDSP_MAX. For example,
            // channel NUMCHDSP_MAX + 2 is sent to the parser as 2; the original ch is still used
            // for the lookups above.
            if (this.FWRevision < CommonDef.GetFWRevChange(RevChange.HWPRESET)) _ch %= CommonDef.NUMCHDSP_MAX;

            #region INSIDE NEW, NORMAL MESSAGE
            if (this.FWRevision >= CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                // iPkg is cleared before each parse, and the parser updates it by ref.
                iPkg = 0;
                e = MsgParser.Parse_GetFIRFilterCustom(this.FWRevision, _ch, (int)devSR, msg, len, ref iPkg, ref param, ref param_o, ref param_percept, nucore.lang.GetLabel(LabelID.LABEL_FILTERNAME));
                if (iPkg >= 0)
                {
                    return ErrorLog.CONTINUE_MSG;
                }
            }
            #endregion
            #region INSIDE deprecate
            else
            {
                // Firmware below HLMSG uses the deprecated parser, which takes no package counter,
                // so its error code is returned directly.
                e = MsgParser.Parse_GetFIRFilterCustom_deprecated(this.FWRevision, _ch, (int)devSR, msg, len, ref param, ref param_o, ref param_percept, nucore.lang.GetLabel(LabelID.LABEL_FILTERNAME));
            }
            #endregion
            #region HW PRESET
            bool bAnalogue = false;
            if (param_percept != null)
            {
                if (param_percept.bUseCustom == true)
                    bAnalogue = true;
            }
            #endregion

            return e;
        }
        #endregion
        #region Send Method
        /// <summary>
        /// Sends a software log entry to the device. For EBU or COAX devices, or firmware below
        /// SWLOGonDEVICE, it returns OK without sending anything, so OK does not prove that a
        /// message was queued.
        /// </summary>
        public ErrorLog DevMsg_SendSWLog(int logid, int err, int wParam)
        {
            ErrorLog e = ErrorLog.OK;

            #region // FILTER
            if (devinfo.Gender == DeviceGender.EBU ||
                devinfo.Gender == DeviceGender.COAX||
                this.FWRevision < CommonDef.GetFWRevChange(RevChange.SWLOGonDEVICE))
            {
                return e;
            }

            // The log payload is an 8-byte buffer that Utility.CreateSWLogData_forDSP fills from
            // logid, err and wParam before the factory wraps it.
            byte[] data = new byte[8];
            Utility.CreateSWLogData_forDSP(logid, err, wParam, data);

            byte[] msg = null;
            int packet = 0;
            int len = 0;
            MsgFactory.Create_SendSWLog(this.Protocol, logid, data, ref msg, ref packet, ref len);

            // Queued with opcode 0 and the device's current bAllMsg and bMultiPkg async flags,
            // with the same trailing arguments that the other send methods here use.
            nucore.EnqueueMsg(this, 0, PayloadVerMan.PAYLOAD_0, msg, packet, len
                , this.devinfo.ID
                , new AsyncModeMan(this.devinfo.async.bAllMsg, this.devinfo.async.bMultiPkg, false), -1, -1, default(DevicePauseStreaming), 5000);
            #endregion

            return e;
        }
        #endregion
        #region Send Method
        /// <summary>
        /// Switches the device's asynchronous messaging on or off. EBU and COAX devices get OK with
        /// no message. DEVICE_DONT_SUPPORT_COMMAND comes back when the firmware is below ASYNCMSG,
        /// when the flag already equals bEnableAsync, or when the admin DisableAsync setting is on.
        /// In those cases devinfo.async is left unchanged.
        /// </summary>
        public ErrorLog DevMsg_EnableAsyncComm(bool bEnableAsync, uint sm_opcode = 0)
        {
            ErrorLog e = ErrorLog.OK;

            #region // FILTER
            if ( this.devinfo.Gender == DeviceGender.EBU   ||
                 this.devinfo.Gender == DeviceGender.COAX)
            { 
                    return e;
                }

            // This check reads devinfo.fwInfo.version.Revision, where the other send methods read
            // this.FWRevision.
            if (this.devinfo.fwInfo.version.Revision < CommonDef.GetFWRevChange(RevChange.ASYNCMSG))
            {
                return ErrorLog.DEVICE_DONT_SUPPORT_COMMAND;
            }
            
            if (devinfo.async.bAllMsg == bEnableAsync)
            {
                return ErrorLog.DEVICE_DONT_SUPPORT_COMMAND;
            }

            //// SET ASYNC INFORMATION: IN ADMIN CASE
            if (nucore.admin.DisableAsync) 
            {
                e = ErrorLog.DEVICE_DONT_SUPPORT_COMMAND;
                return e;
            }

            // The new flag is stored before the factory call, because Create_EnableAsyncComm
            // builds the message from devinfo.async, so the bytes sent carry the requested state.
            devinfo.async.bAllMsg = bEnableAsync;

            byte[] msg = null;
            int packet = 0, len = 0;
            CommonMsgManager.MsgFactoryWrap.Create_EnableAsyncComm(this.Protocol, this.FWRevision, this.devinfo.async, ref msg, ref packet, ref len);
            // The toggle message itself is queued with every async mode flag false, whatever mode
            // the device is in now.
            nucore.EnqueueMsg(this, sm_opcode, PayloadVerMan.PAYLOAD_0, msg, packet, len, this.devinfo.ID
                           , new AsyncModeMan(false, false, false)
                , -1, -1, default(DevicePauseStreaming), 5000);

            #endregion

            return e;
        }

       
        #endregion
        #region Send Method
        /// <summary>
        /// Asks the device to freeze or unfreeze its display. EBU and COAX devices get OK with
        /// nothing sent, and firmware below FREEZEDISPLAY gets DEVICE_DONT_SUPPORT_COMMAND.
        /// </summary>
        public ErrorLog DevMsg_SendFreezeDisplay(bool bFreeze, uint sm_opcode = 0)
        {
            if (devinfo.Gender == DeviceGender.EBU ||
                devinfo.Gender == DeviceGender.COAX)
            {
                return ErrorLog.OK;
            }


            ErrorLog e = ErrorLog.OK;

            if (this.devinfo.fwInfo.version.Revision >= CommonDef.GetFWRevChange(RevChange.FREEZEDISPLAY))
            {
                byte[] msg = null;
                int packet=0, len=0;
                MsgFactory.Create_SendFreezeDisplay(this.Protocol, bFreeze, out msg, out packet, out len);
                nucore.EnqueueMsg(this, sm_opcode, PayloadVerMan.PAYLOAD_0, msg, packet, len, this.ID, new AsyncModeMan(devinfo.async.bAllMsg, devinfo.async.bMultiPkg, false), -1, -1, default(DevicePauseStreaming), 5000);
            }
            else 
            {
                e = ErrorLog.DEVICE_DONT_SUPPORT_COMMAND;
            }

            return e;
        }


        #endregion




        /// <summary>
        /// Derives the model from the firmware type, the IDtype of the first amplifier pin and, for
        /// some types, the device name. It stores the result in solnerex_model and returns it, and
        /// the field is reset to UNKNOWN first so that unmatched combinations read as UNKNOWN.
        /// Example: firmware NA805M, amplifier NA805M and a name containing "07" give NA805M07; any
        /// other name gives NA805M30.
        /// </summary>
        public SOLNEREXModel SetSOLNEREXModel()
        {
            this.solnerex_model = SOLNEREXModel.UNKNOWN;
            if (this.devinfo.fwInfo.type == (FWType)FWTAG.NA807 || this.devinfo.fwInfo.type == (FWType)FWTAG.NA807C)
            {
                // Under NA807 firmware, an NA805NC amplifier maps to NA807NC.
                if (this.devinfo.boardInfo.pin_amplifier[0].IDtype == (uint)AmplifierType.NA807N)
                {
                    this.solnerex_model = SOLNEREXModel.NA807N;
                }
                else if (this.devinfo.boardInfo.pin_amplifier[0].IDtype == (uint)AmplifierType.NA805NC)
                {
                    this.solnerex_model = SOLNEREXModel.NA807NC;
                }
            }
            else if (this.devinfo.fwInfo.type == (FWType)FWTAG.NA805M ||this.devinfo.fwInfo.type == (FWType)FWTAG.NA805NC)
            {
                if (this.devinfo.boardInfo.pin_amplifier[0].IDtype == (uint)AmplifierType.NA805M)
                {
                    if (this.devinfo.Name.Contains("07"))
                        this.solnerex_model = SOLNEREXModel.NA805M07;
                    else
                        this.solnerex_model = SOLNEREXModel.NA805M30;
                } if (this.devinfo.boardInfo.pin_amplifier[0].IDtype == (uint)AmplifierType.NA805NC)
                {
                    if (this.devinfo.Name.Contains("30"))
                        this.solnerex_model = SOLNEREXModel.NA805NC30;
                    else
                        this.solnerex_model = SOLNEREXModel.NA805NC07;
                }
            }
            else if (this.devinfo.boardInfo.manufacturer_id == MANID.SOLNEREX && this.devinfo.fwInfo.type == FWType.NONE)
            {
                if (this.devinfo.boardInfo.pin_amplifier[0].IDtype == (uint)AmplifierType.NA807N)
                {
                    this.solnerex_model = SOLNEREXModel.NA807N;
                }
                else if (this.devinfo.boardInfo.pin_amplifier[0].IDtype == (uint)AmplifierType.NA805M)
                {
                    if (this.devinfo.Name.Contains("07"))
                        this.solnerex_model = SOLNEREXModel.NA805M07;
                    else
                        this.solnerex_model = SOLNEREXModel.NA805M30;
                }
                else if (this.devinfo.boardInfo.pin_amplifier[0].IDtype == (uint)AmplifierType.NA805NC && this.devinfo.boardInfo.pin_amplifier[1].IDtype == 0)
                {
                    this.solnerex_model = SOLNEREXModel.NA807NC;
                }
                else if (this.devinfo.boardInfo.pin_amplifier[0].IDtype == (uint)AmplifierType.NA805NC)
                {
                    if (this.devinfo.Name.Contains("30"))
                        this.solnerex_model = SOLNEREXModel.NA805NC30;
                    else
                        this.solnerex_model = SOLNEREXModel.NA805NC07;
                }
            }


            return this.solnerex_model;
        }

        /// <summary>
        /// Returns a localized label for each recognised model, and otherwise the raw device name,
        /// including while solnerex_model is still UNKNOWN.
        /// </summary>
        public string Name
        {
            get 
            { 
                string name = this.devinfo.Name;
                switch (solnerex_model)
                {
                    case SOLNEREXModel.NA807NC: name = nucore.lang.GetLabel(LabelID.LABEL_NA807NC); break;
                    case SOLNEREXModel.NA807N: name = nucore.lang.GetLabel(LabelID.LABEL_NA807N); break;
                    case SOLNEREXModel.NA805M07: name = nucore.lang.GetLabel(LabelID.LABEL_NA805M07); break;
                    case SOLNEREXModel.NA805M30: name = nucore.lang.GetLabel(LabelID.LABEL_NA805M30); break;
                    case SOLNEREXModel.NA805NC07: name = nucore.lang.GetLabel(LabelID.LABEL_NA805NC07); break;
                    case SOLNEREXModel.NA805NC30: name = nucore.lang.GetLabel(LabelID.LABEL_NA805NC30); break;
                }
                return name;
            }
        }
        /// <summary>
        /// Reconciles the pending parameters with the device and returns true when a reload is
        /// needed. If new_params is not valid it returns false at once and changes nothing. A
        /// reload is flagged when the hardware fix revision differs from new_HWFixValue, when the
        /// standby setting changes, or when the FIR or standby defaults are not yet marked as on
        /// the device.
        /// </summary>
        public bool UpdateNewParams(bool bStandBy_chk)
        {
            bool bReload = false;

            if (this.new_params.bValid == false) return false;

            if (this.devinfo.boardInfo.HWFix_Revision != this.new_HWFixValue) 
                bReload = true;

            // ResetFlag runs before the flags below are raised, so it does not undo them.
            this.new_params.ResetFlag();
            #region MUTE

            if (bStandBy_chk != this.devinfo.audio_settings.standby.bEnable)
            {
                // The device's standby state and the pending standby flag are both set to the
                // requested value.
                this.devinfo.audio_settings.standby.bEnable = bStandBy_chk;
                this.new_params.bStandby = bStandBy_chk;
                bReload = true;
            }
            #endregion
            #region FIR

            // The first call that finds FIR not yet on the device marks it as on the device and
            // raises bFIR, so later calls skip this block.
            if (this.new_params.bFIR_onDevice == false)
            {
                this.new_params.bFIR_onDevice = true;
                this.new_params.bFIR = true;
                bReload = true;
            }
            #endregion
            #region FIR

            if (this.new_params.bStandbyDefParams_onDevice == false)
            {
                this.new_params.bStandbyDefParams = true;
                this.new_params.bStandbyDefParams_onDevice = true;
                bReload = true;
            }
            #endregion

            return bReload;
        }
        /// <summary>
        /// Builds FIR parameters at the device's current sample rate. When bOn is true, it is an
        /// 8-tap custom filter whose only non-zero tap is the first one, an impulse of 1, so the
        /// designed filter passes the signal through without added delay. When bOn is false, it is
        /// a 512-tap FIRWIN2 lowpass system design.
        /// </summary>
        public FIRChannelParams GetNoDelayFIR(bool bOn)
        {
            SYVIZOSampleRate _sr = (SYVIZOSampleRate)this.GetSampleRate(FSSRGet.DEVICE);

            FIRChannelParams param = new FIRChannelParams(0, (int)_sr);

            if (bOn)
            {
                param.bUseCustom = true;
                param.custom.original_decf = FIRFilterDec.DEC1;
                param.system.method = FIRFilterDesign.FIRWIN2;
                param.custom.file_name = "nodelay";
                param.custom.filter_name = "nodelay";
                param.custom.len = 8;
                // A new float array is zero-filled, so only taps_loaded[0] is non-zero.
                param.custom.taps_loaded = new float[param.custom.len];
                param.custom.taps_loaded[0] = 1;
                Utility.DesignFIRFilter(param, (int)_sr);
            }
            else
            {
                param.bUseCustom = false;
                param.system.method = FIRFilterDesign.FIRWIN2;
                param.system.shape = FilterShape.LOWPASS;
                param.system.len = FIRFilterLen.LEN512;
                Utility.DesignFIRFilter(param, (int)_sr);
            }

            return param;
        }
    }
	#endregion
}
