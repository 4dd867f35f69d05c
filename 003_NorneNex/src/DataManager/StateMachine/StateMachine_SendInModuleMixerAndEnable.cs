/*
 * For each flagged channel, sends an input-module enable and configuration message, then the
 * channel's mixer map and crossover map, each split into blocks of NUMCHDSP_MAX_HL entries. Init
 * copies the channel flags and the three option flags and starts Process, whose states loop over
 * channels with idx_ch and over blocks with idx_i. bOnlyEnables skips both maps, a false bMixer
 * jumps straight to the crossover states, and a false bXover ends the channel after the mixer. The
 * crossover map is rebuilt into xomap for each channel from the device's per-filter input maps.
 */
using System;
using System.Collections.Generic;
using Shared;
using DSPComponent;
using NUCoreCommunication;
using CommonDefLibrary;
using CommonMsg;

namespace veltaVik.DataManager.StateMachine
{
    internal class StateMachine_SendInModuleMixerAndEnable : StateMachineManager
    {
        private bool bOnlyEnables;
        private bool bMixer;
        private bool bXover;
        private bool[] vch;
        /// <summary>
        /// Start of the current block in the mixer or crossover loop, stepped by NUMCHDSP_MAX_HL
        /// and reset to 0 before each loop.
        /// </summary>
        private int idx_i;
        /// <summary>
        /// Crossover map for the current channel, one slot per output module; it is replaced at the
        /// start of every crossover loop.
        /// </summary>
        private MixerMap xomap;

        /// <summary>
        /// Each sending state is declared just before the state that continues from it, e.g.
        /// SendEnable before SendMixer_InitLoop and SendMixer before SendMixer_EndLoop.
        /// </summary>
        private enum SendInModuleMixerAndEnable : int
        {
            SendEnable,
            SendMixer_InitLoop,
            SendMixer,
            SendMixer_EndLoop,
            SendXover_InitLoop,
            SendXover,
            SendXover_EndLoop,
            EndLoop,
            EndSuccess,
            NumState,
        }
        public StateMachine_SendInModuleMixerAndEnable(NUCoreApp obj, DeviceParams dev, uint _opcode) : base(obj, dev, _opcode) { }

        public ErrorLog Init(int lv, bool[] _vch, bool _bOnlyEnables, bool _bMixer, bool _bXover, StateMachineReturnState _state)
        {
            ErrorLog e = ErrorLog.NO_ERROR;
            Init(18000);
            retstate = _state;
            vch = new bool[_vch.Length];
            Array.Copy(_vch, vch, vch.Length);
            idx_lv = lv;
            bOnlyEnables = _bOnlyEnables;
            bMixer = _bMixer;
            bXover = _bXover;

            // Sized by NumModOut; SendXover_InitLoop rebuilds it the same way for each channel.
            xomap = new MixerMap(device.NumModOut);

            Process();
            return e;
        }

        public override void Process(byte[] rcvd = null, int len = 0)
        {
            switch ((SendInModuleMixerAndEnable)state)
            {
                case SendInModuleMixerAndEnable.SendEnable:
                    // An unflagged channel goes to EndLoop and gets none of the three kinds of
                    // message.
                    if (vch[idx_ch])
                    {
                        bool[] benables = null;
                        device.GetInModuleBlockBypass(idx_lv, idx_ch, ref benables);    // size 4

                        // Four EQ enable flags: slots 0-1 come from the IPEQ parameters and 2-3
                        // from the CHEQ parameters, filled only on ZERO firmware; otherwise, or
                        // when a tab has no current parameters, they stay false.
                        bool[] ab = new bool[4] { false, false, false, false };
                        {
                            EQChannelParams param;
                            if (device.FWType == FWType.ZERO)
                            {
                                param = (EQChannelParams)device.GetCurrentParams(idx_lv, idx_ch, ApplicationTab.IPEQ);
                                if (param != null)
                                {
                                    ab[0] = param.bEnable_peq10_v15b;
                                    ab[1] = param.bEnable_pheq_v15b;
                                }
                                param = (EQChannelParams)device.GetCurrentParams(idx_lv, idx_ch, ApplicationTab.CHEQ);
                                if (param != null)
                                {
                                    ab[2] = param.bEnable_peq10_v15b;
                                    ab[3] = param.bEnable_pheq_v15b;
                                }
                            }
                        }

                        List<int> linkedblocks = new List<int>();
                        device.GetLinkBlocks(idx_lv, idx_ch, 0, ref linkedblocks);

                        List<bool> hiddenblocks = new List<bool>();
                        device.GetHiddenBlocks(0, ref hiddenblocks);

                        byte[] enmtrxmsg = null;
                        int len1 = 0, stuffingBytes = 0;
                        // verCmd is passed by ref, so the factory can replace the V2 default, and
                        // the queued message uses the version it returns.
                        CommonDefLibrary.PayloadVerMan verCmd = CommonDefLibrary.PayloadVerMan.V2;
                        MsgFactory.Create_SendInModuleEnableAndConfig(device.Protocol, device.FWRevision, device.count_msg, idx_ch, device.GetMixerMap(idx_lv, idx_ch), device.module_input[idx_lv][idx_ch], benables, ab, linkedblocks, hiddenblocks,
                            ref enmtrxmsg, ref len1, ref stuffingBytes, ref verCmd);

                        nucore.EnqueueMsg(device, this.opcode, verCmd, enmtrxmsg, len1, stuffingBytes, device.devinfo.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, DevicePauseStreaming.RESTART,
                                5000);
                    }
                    else
                    {   // skip to next
                        state = (int)SendInModuleMixerAndEnable.EndLoop;
                        Process();
                    }
                    break;
                // mixer
                case SendInModuleMixerAndEnable.SendMixer_InitLoop:
                    // bOnlyEnables ends the channel here, skipping both the mixer and the
                    // crossover loops.
                    if (bOnlyEnables)
                    {
                        state = (int)SendInModuleMixerAndEnable.EndLoop;
                        Process();
                    }
                    else
                    {
                        idx_i = 0;
                        GoToNextStep();
                    }
                    break;
                case SendInModuleMixerAndEnable.SendMixer:
                    // With bMixer false the mixer loop is skipped and the channel goes on to the
                    // crossover, if bXover allows it.
                    if (bMixer)
                    {
                        byte[] mixmsg = null;
                        int len1 = 0, stuffingBytes = 0;
                        PayloadVerMan verCmd = CommonDefLibrary.PayloadVerMan.V2;
                        // Apart from the map passed, the false flag here and true in SendXover are
                        // the only differences between the mixer and crossover calls.
                        MsgFactory.Create_SendInModuleMixerXoMap(device.Protocol, device.FWRevision, device.count_msg, idx_ch, idx_i, false, device.GetMixerMap(idx_lv, idx_ch), ref mixmsg, ref len1, ref stuffingBytes, ref verCmd);
                        nucore.EnqueueMsg(device, this.opcode, verCmd, mixmsg, len1, stuffingBytes, device.devinfo.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, DevicePauseStreaming.RESTART,
                                5000);
                    }
                    else
                    {   // skip to xover
                        state = (int)SendInModuleMixerAndEnable.SendXover_InitLoop;
                        Process();
                    }
                    break;
                case SendInModuleMixerAndEnable.SendMixer_EndLoop:
                    // Example: if NUMCHDSP_MAX_HL is 8 and NumPinIn is 20, blocks start at 0, 8
                    // and 16, and the loop ends when idx_i reaches 24, after three mixer messages.
                    idx_i += CommonDef.NUMCHDSP_MAX_HL;
                    if (idx_i >= device.NumPinIn)
                    {
                        GoToNextStep();
                    }
                    else
                    {
                        state = (int)SendInModuleMixerAndEnable.SendMixer;
                        Process();
                    }
                    break;
                // xover
                case SendInModuleMixerAndEnable.SendXover_InitLoop:
                    if (bXover)
                    {
                        idx_i = 0;
                        // xover mtrx
                        xomap = new MixerMap(device.NumModOut);
                        // Every slot defaults to no input, 100.0 and no sub flag, so filters that
                        // do not take this channel are sent in that state.
                        for (int i = 0; i < xomap.input.Length; i++)
                        {
                            xomap.input[i] = false;
                            xomap.mixer_val[i] = 100.0;
                            xomap.mixer_sub[i] = false;
                        }

                        // Each filter module's input map is read at column idx_ch, turning
                        // per-filter maps into a per-channel map where slot i stands for filter i;
                        // a null map leaves the slot at its default, and nFir must not exceed the
                        // NumModOut length of xomap.
                        int nFir = device.GetNumModuleFromTab(ApplicationTab.HA_FILTERS);
                        for (int i = 0; i < nFir; i++)
                        {
                            MixerMap map = device.GetXoInMap(idx_lv, i);
                            if (map != null && map.input[idx_ch] == true)
                            {
                                xomap.input[i] = true;
                                xomap.mixer_val[i] = map.mixer_val[idx_ch];
                                xomap.mixer_sub[i] = map.mixer_sub[idx_ch];
                            }
                        }

                        GoToNextStep();
                    }
                    else
                    {
                        // With bXover false the channel ends after the mixer.
                        state = (int)SendInModuleMixerAndEnable.EndLoop;
                        Process();
                    }
                    break;
                // This state runs no skip test: it is reached only from SendXover_InitLoop with
                // bXover true, or again from SendXover_EndLoop.
                case SendInModuleMixerAndEnable.SendXover:
                    {
                        byte[] mixmsg = null;
                        int len1 = 0, stuffingBytes = 0;
                        PayloadVerMan verCmd = CommonDefLibrary.PayloadVerMan.V2;
                        MsgFactory.Create_SendInModuleMixerXoMap(device.Protocol, device.FWRevision, device.count_msg, idx_ch, idx_i, true, xomap, ref mixmsg, ref len1, ref stuffingBytes, ref verCmd);
                        nucore.EnqueueMsg(device, this.opcode, verCmd, mixmsg, len1, stuffingBytes, device.devinfo.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, DevicePauseStreaming.RESTART,
                                5000);
                    }
                    break;
                case SendInModuleMixerAndEnable.SendXover_EndLoop:
                    // Same block step as the mixer loop, but bounded by the HA_FILTERS module
                    // count instead of NumPinIn; that count is read again on each pass.
                    idx_i += CommonDef.NUMCHDSP_MAX_HL;
                    {
                        int nFir = device.GetNumModuleFromTab(ApplicationTab.HA_FILTERS);
                        if (idx_i >= nFir)
                        {
                            GoToNextStep();
                        }
                        else
                        {
                            state = (int)SendInModuleMixerAndEnable.SendXover;
                            Process();
                        }
                    }
                    break;
                // end loop
                case SendInModuleMixerAndEnable.EndLoop:
                    // The next channel starts again at SendEnable; after the last channel the
                    // machine leaves the loop.
                    idx_ch++;
                    if (idx_ch < vch.Length) // check all channels
                    {
                        state = (int)SendInModuleMixerAndEnable.SendEnable;
                        Process();
                    }
                    else GoToNextStep();
                    break;
                case SendInModuleMixerAndEnable.EndSuccess:
                    End(ErrorLog.NO_ERROR);
                    break;
            }
        }

        public override ErrorLog End(ErrorLog err)
        {
            // Nothing is done beyond base.End, and the return value is NO_ERROR whatever err is.
            base.End(err);
            return ErrorLog.NO_ERROR;
        }
    }
}
