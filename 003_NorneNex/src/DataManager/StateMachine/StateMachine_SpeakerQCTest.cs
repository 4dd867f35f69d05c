/*
 * Runs a speaker check on one device. It mutes every output except the one under test, sets a
 * back-panel control position, and clears the gain of the lowest and highest PEQ5 bands on the
 * handheld EQ if either is set. It then sends a pink-noise generator setting to each input pin in
 * turn. With a negative channel the run starts at SendGenerate, routes pins as linear instead of
 * cross and unmutes the outputs at the end. When LED testing is asked for, End chains an LED
 * product test that returns here.
 */
using CommonDefLibrary;
using Microsoft.Win32;
using Shared;
using System;
using System.Windows;
using System.Windows.Threading;

namespace veltaVik.DataManager.StateMachine
{
    public class StateMachine_SpeakerQCTest : StateMachineManager
    {
        enum SpeakerQCTest {
            MuteOutput = 0,
            SendBackPanelVolume,
            GetBackPanelSh,
            SetBackPanelShLP,
            SetBackPanelShHP,
            SendGenerate,
            SendGenerate_EndLoop,
            UnMuteOutput,
            EndSuccess,
            NumState
        }

        /// <summary>
        /// Output under test; a negative value means no single output, which skips the muting and
        /// back-panel states and changes the generator routing.
        /// </summary>
        int ref_ch;
        /// <summary>
        /// Cleared in End before the LED test starts, so the second End that follows EndSuccess
        /// does not start it again.
        /// </summary>
        bool bTestLED;
        /// <summary>
        /// EQ parameters of the current channel, filled in SetBackPanelShLP and reused by
        /// SetBackPanelShHP; null until then.
        /// </summary>
        EQChannelParams param_eq;

        public StateMachine_SpeakerQCTest(NUCoreApp obj, DeviceParams dev, UInt32 _opcode)
            : base(obj, dev, _opcode)
        {
        }

        public ErrorLog Init(int iCh, bool _bTestLED, System.Windows.Window hWnd, StateMachineReturnState _state)
        { 
            ErrorLog err = 0;

            this.Init(18000);
            retstate = _state;
            ref_ch = iCh;
            bTestLED = _bTestLED;
            ref_hWnd = hWnd;
            // Both index fields start at 0, which the EQ read and the generator loop rely on.
            idx_ch = 0;
            idx_lv = 0;
            param_eq = null;

            // Starting at SendGenerate leaves param_eq null, which only the skipped EQ states
            // would read.
            if (ref_ch < 0)
                state = (int)SpeakerQCTest.SendGenerate;

            Process();
            return err;
        }

        public override void Process(byte[] rcvd = null, int len = 0)
        {
            switch ((SpeakerQCTest)state)
            {
                case SpeakerQCTest.MuteOutput:
                    {
                        // Flags are per output, true meaning muted, and entries not set by a model
                        // branch stay false. For a GEN2 model with ref_ch 1 the array is {true,
                        // false, true, true}, so only output 1 plays. GEN3 models set three
                        // entries, and any other model sends all outputs unmuted.
                        bool[] param = new bool[device.NumModOut];
                        if ((device.solnerex_model == SOLNEREXModel.GEN1_STD) || (device.solnerex_model == SOLNEREXModel.GEN1_JAPAN))
                        {
                            param[0] = (ref_ch != 0);
                            param[1] = (ref_ch != 1);
                            param[2] = true;
                            param[3] = true;
                        }
                        else if ((device.solnerex_model == SOLNEREXModel.GEN2_STD) || (device.solnerex_model == SOLNEREXModel.GEN2_JAPAN))
                        {
                            param[0] = (ref_ch != 0);
                            param[1] = (ref_ch != 1);
                            param[2] = (ref_ch != 2);
                            param[3] = true;
                        }
                        else if ((device.solnerex_model == SOLNEREXModel.GEN3_JAPAN) || (device.solnerex_model == SOLNEREXModel.GEN3_STD))
                        {
                            param[0] = (ref_ch != 0);
                            param[1] = true;
                            param[2] = true;
                        }

                        byte[] ctrlBuff;
                        int ctrlBuffLen, dataBuffLen;
                        PayloadVerMan ref_ver;

                        MsgFactory.Create_SendPinMute(device.Protocol, device.FWRevision, device.count_msg, 0, 1, param, out ctrlBuff, out ctrlBuffLen, out dataBuffLen, out ref_ver);
                        nucore.EnqueueMsg(device, opcode, ref_ver, ctrlBuff, ctrlBuffLen, dataBuffLen, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, nucore.CurrLiveMem, DevicePauseStreaming.PAUSE_ALL, 5000);
                    }
                    break;

                case SpeakerQCTest.SendBackPanelVolume:
                    // Only entry 5 of the shared control position array is changed; the whole
                    // array is then sent as the current hardware preset selection, so the other
                    // positions are sent as they stand.
                    device.extHWctr.curr_pos[5] = 12;

                    {
                        byte[] ctrlBuff = null;
                        int ctrlBuffLen = 0, dataBuffLen = 0;
    
                        MsgFactory.Create_SendCurrSelHWPreset(device.Protocol, device.extHWctr.curr_pos, false, true, ref ctrlBuff, ref ctrlBuffLen, ref dataBuffLen);
                        nucore.EnqueueMsg(device, opcode, 0, ctrlBuff, ctrlBuffLen, dataBuffLen, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.PAUSE_ALL, 5000);
                    }
                    break;

                case SpeakerQCTest.GetBackPanelSh:

                    // The EQ read and both band writes act on input channel 0.
                    idx_ch = 0;
                    {
                        byte[] ctrlBuff;
                        int ctrlBuffLen, dataBuffLen;
                        PayloadVerMan ref_ver = PayloadVerMan.NONE;

                        MsgFactory.Create_GetEQParams(device.FWRevision, device.count_msg, ApplicationTab.SPE_HANDHELD, idx_lv, idx_ch, out ctrlBuff, out ctrlBuffLen, out dataBuffLen, ref ref_ver);
                        // Unlike the other requests here, this one is sent with the all-messages
                        // async flag forced off.
                        nucore.EnqueueMsg(device, opcode, ref_ver, ctrlBuff, ctrlBuffLen, dataBuffLen, device.ID, new AsyncModeMan(false, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.PAUSE_ALL, 5000);
                    }
                    break;

                case SpeakerQCTest.SetBackPanelShLP:
                    ErrorLog ret = 0;
                    param_eq = device.GetCurrentParams(idx_lv, idx_ch, ApplicationTab.SPE_HANDHELD) as EQChannelParams;
                    EQChannelParams list_eq = null;

                    bool state_ref = false;

                    // rcvd is parsed as the reply to the GetEQParams request made in the previous
                    // state, and param_eq is filled in place from the device's current parameters.
                    ret = MsgParser.Parse_GetEQParams(device.FWRevision, idx_lv, idx_ch, device.GetSampleRate(FSSRGet.FS_DEVSET), rcvd, len, ref param_eq, ref list_eq, ref state_ref);
                    // Only a non-zero gain on the first band needs a write; otherwise the state is
                    // skipped and no message goes out.
                    if (param_eq.peq5[0].gain != 0)
                    {
                        param_eq.peq5[0].gain = 0;

                        bool[] demux = new bool[device.NumModIn];
                        // Selects just the one input channel; demux has NumModIn entries, of which
                        // only idx_ch is set.
                        demux[idx_ch] = true;

                        bool[] bands = new bool[CommonDef.NUMBAND_EQDSP];
                        // Only band 0 is flagged in the band mask, so only the first band is
                        // marked for sending.
                        bands[0] = true;

                        byte[] ctrlBuff = null;
                        int ctrlBuffLen = 0, dataBuffLen = 0;

                        MsgFactory.Create_SendMultiEQFilter(device.Protocol, device.FWRevision, demux, demux.Length, bands, CommonDef.NUMBAND_EQDSP, ApplicationTab.SPE_HANDHELD, param_eq.curr_eq, param_eq,
                            ref ctrlBuff, ref ctrlBuffLen, ref dataBuffLen);

                        nucore.EnqueueMsg(device, opcode, 0, ctrlBuff, ctrlBuffLen, dataBuffLen, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.PAUSE_ALL, 5000);
                    }
                    else
                        GoToNextStep();
                    break;

                case SpeakerQCTest.SetBackPanelShHP:
                    // Same check for the highest PEQ5 band; the index NUMBAND_PEQ5 - 1 is used
                    // both in peq5 and in the EQ band mask.
                    if (param_eq.peq5[CommonDef.NUMBAND_PEQ5 - 1].gain != 0)
                    {
                        param_eq.peq5[CommonDef.NUMBAND_PEQ5 - 1].gain = 0;

                        bool[] demux = new bool[device.NumModIn];
                        demux[idx_ch] = true;

                        bool[] bands = new bool[CommonDef.NUMBAND_EQDSP];
                        bands[CommonDef.NUMBAND_PEQ5 - 1] = true;

                        byte[] ctrlBuff = null;
                        int ctrlBuffLen = 0, dataBuffLen = 0;

                        MsgFactory.Create_SendMultiEQFilter(device.Protocol, device.FWRevision, demux, demux.Length, bands, CommonDef.NUMBAND_EQDSP, ApplicationTab.SPE_HANDHELD, param_eq.curr_eq, param_eq,
                            ref ctrlBuff, ref ctrlBuffLen, ref dataBuffLen);

                        nucore.EnqueueMsg(device, opcode, 0, ctrlBuff, ctrlBuffLen, dataBuffLen, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.PAUSE_ALL, 5000);
                    }
                    else
                        GoToNextStep();
                    break;

                case SpeakerQCTest.SendGenerate:
                    {
                        // idx_ch is split into a pair index and a channel within the pair; were
                        // NUMCHDSP_MAX 2, idx_ch 3 would give pair 1 and preset channel 1.
                        int idx_pair = (idx_ch / CommonDef.NUMCHDSP_MAX);
                        int idx_preset_ch = (idx_ch % CommonDef.NUMCHDSP_MAX);
                        GenerateParams generateParam = new GenerateParams(device.NumPinIn);
                        generateParam.type = GenerateType.PINKNOISE;
                        generateParam.gain = -20;
                        // With no output under test all four pins route as LINEARPIN, otherwise as
                        // CROSSPIN; four entries are set whatever NumPinIn is.
                        if (ref_ch < 0)
                        { 
                            generateParam.typech[0] = GenerateChannelType.LINEARPIN;
                            generateParam.typech[1] = GenerateChannelType.LINEARPIN;
                            generateParam.typech[2] = GenerateChannelType.LINEARPIN;
                            generateParam.typech[3] = GenerateChannelType.LINEARPIN;
                        }
                        else
                        {
                            generateParam.typech[0] = GenerateChannelType.CROSSPIN;
                            generateParam.typech[1] = GenerateChannelType.CROSSPIN;
                            generateParam.typech[2] = GenerateChannelType.CROSSPIN;
                            generateParam.typech[3] = GenerateChannelType.CROSSPIN;
                        }
                        
                        byte[] ctrlBuff = null;
                        int ctrlBuffLen = 0, dataBuffLen = 0;

                        MsgFactory.Create_SendGenerateParams(device.Protocol, device.FWRevision, 0, idx_preset_ch, idx_ch, generateParam, false, ref ctrlBuff, ref ctrlBuffLen, ref dataBuffLen);
                        // Only the first pin passes a pair index to EnqueueMsg; since idx_ch 0
                        // always gives pair 0, idx_pg is 0 for that message and -1 for every later
                        // one.
                        idx_pg = (idx_ch == 0) ? idx_pair : -1;
                        nucore.EnqueueMsg(device, opcode, 0, ctrlBuff, ctrlBuffLen, dataBuffLen, device.devinfo.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), idx_pg, -1, DevicePauseStreaming.PAUSE_ALL, 5000);
                    }
                    break;

                case SpeakerQCTest.SendGenerate_EndLoop:
                    // Loops SendGenerate once per input pin: with NumPinIn 4 the generator is sent
                    // for idx_ch 0, 1, 2 and 3, and after the increment to 4 the run moves on.
                    idx_ch++;
                    if (idx_ch < device.NumPinIn)
                    {
                        state = (int)SpeakerQCTest.SendGenerate;
                        Process();
                    }
                    else
                    {
                        GoToNextStep();
                    }
                    break;

                case SpeakerQCTest.UnMuteOutput:
                    // Outputs are unmuted only in the run without a test channel; otherwise the
                    // single-output muting from MuteOutput stays in place when the test ends.
                    if (ref_ch < 0)
                    {
                        // Same per-model pattern as MuteOutput with no output singled out: on
                        // GEN1, outputs 0 and 1 play while 2 and 3 stay muted; on GEN2, only
                        // output 3 stays muted.
                        bool[] param = new bool[device.NumModOut];
                        if ((device.solnerex_model == SOLNEREXModel.GEN1_STD) || (device.solnerex_model == SOLNEREXModel.GEN1_JAPAN))
                        {
                            param[0] = false;
                            param[1] = false;
                            param[2] = true;
                            param[3] = true;
                        }
                        else if ((device.solnerex_model == SOLNEREXModel.GEN2_STD) || (device.solnerex_model == SOLNEREXModel.GEN2_JAPAN))
                        {
                            param[0] = false;
                            param[1] = false;
                            param[2] = false;
                            param[3] = true;
                        }
                        else if ((device.solnerex_model == SOLNEREXModel.GEN3_JAPAN) || (device.solnerex_model == SOLNEREXModel.GEN3_STD))
                        {
                            param[0] = false;
                            param[1] = false;
                            param[2] = false;
                        }

                        byte[] ctrlBuff;
                        int ctrlBuffLen, dataBuffLen;
                        PayloadVerMan ref_ver;

                        MsgFactory.Create_SendPinMute(device.Protocol, device.FWRevision, device.count_msg, 0, 1, param, out ctrlBuff, out ctrlBuffLen, out dataBuffLen, out ref_ver);
                        nucore.EnqueueMsg(device, opcode, ref_ver, ctrlBuff, ctrlBuffLen, dataBuffLen, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, nucore.CurrLiveMem, DevicePauseStreaming.PAUSE_ALL, 5000);
                    }
                    else
                        GoToNextStep();
                    break;

                case SpeakerQCTest.EndSuccess:
                    End(ErrorLog.ERROR_NONE);
                    break;
            }
        }

        /// <summary>
        /// base.End runs first; when an LED test was asked for, the flag is cleared and the LED
        /// product test starts, resuming at EndSuccess, whose End call then finds the flag false.
        /// Always returns 0.
        /// </summary>
        public override ErrorLog End(ErrorLog err)
        {
            base.End(err);

            if (bTestLED)
            {
                bTestLED = false;
                device.StateMachine_ManProductTest_Init(ManTestType.LED, null, null, ref_hWnd, opcode, (int)SpeakerQCTest.EndSuccess, device);
            }
            return 0;
        }
    }
}
