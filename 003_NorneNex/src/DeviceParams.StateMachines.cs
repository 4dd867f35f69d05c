/*
 * Starts the device's multi-step state machines and checks whether a firmware image header fits
 * the connected board. Most _Init methods refuse with IO_ALREADY_OPEN while their machine's state
 * is not INACTIVE_STATE. Otherwise they pass their arguments, plus a StateMachineReturnState built
 * from the caller's opcode, return state and device, to that machine's Init.
 * StateMachine_SavePreset_Init uses the same triple directly: it queues one load/save message and
 * then jumps to the parent state itself. VerifyHeader walks the header bytes from a given offset
 * in a fixed order and compares each field with devinfo.boardInfo. It treats all-ones (and, for
 * some wide fields, zero) as "any" and returns the first mismatch or CHECK_OK.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

using CommonDefLibrary;
using NUCoreCommunication;
using CommonMsg;

using veltaVik.DataManager.StateMachine;
using Shared;
using DSPComponent;

namespace veltaVik
{
    public partial class DeviceParams : INotifyPropertyChanged
    {
        #region StateMachine_SyncAndUpload
        /// <summary>
        /// Guarded start. A second call while the sync-and-upload machine is not INACTIVE_STATE
        /// returns IO_ALREADY_OPEN and leaves it as it is. Otherwise Init gets no data and a return
        /// state built from the three parent arguments, which default to opcode 0, state 0 and no
        /// device.
        /// </summary>
        public ErrorLog StateMachine_SyncAndUpload_Init(uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (this.sm_SyncAndUpload.state != StateMachine_SyncAndUpload.INACTIVE_STATE) return IOResult.IO_ALREADY_OPEN;

            return this.sm_SyncAndUpload.Init(null, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }
        #endregion
        #region StateMachine_SpeakerQCTest
        /// <summary>
        /// Same guard as the other starters. The channel iCh, the LED flag and the window are
        /// handed to the QC test machine unchanged, together with the parent return state.
        /// </summary>
        public ErrorLog StateMachine_SpeakerQCTest_Init(int iCh, bool bStartTestLEDatEnd, Window win, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (this.sm_SpeakerQCTest.state != StateMachine_SpeakerQCTest.INACTIVE_STATE) return IOResult.IO_ALREADY_OPEN;

            return this.sm_SpeakerQCTest.Init(iCh, bStartTestLEDatEnd, win, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }
        #endregion
        #region StateMachine_SavePreset
        /// <summary>
        /// There is no machine here and so no busy check, so every call builds and queues a fresh
        /// message. Success is reported as soon as the message is queued.
        /// </summary>
        public ErrorLog StateMachine_SavePreset_Init(int lv, int pr, uint? id, string label, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            byte[] msg = null; int msg_len = 0, len_rcvd = 0;     // the device saves live memory lv into preset pr
            // MsgFactory fills msg, msg_len and len_rcvd through ref, picking the encoding from
            // Protocol and FWRevision. The starting null and zeros only exist to be overwritten.
            MsgFactory.Create_SendLoadSavePreset(Protocol, FWRevision, false, lv, pr, false, ref msg, ref msg_len, ref len_rcvd);
            // The message is queued under this device's ID with the device's async flags, together
            // with the len_rcvd value the factory produced.
            nucore.EnqueueMsg(this, 0, PayloadVerMan.PAYLOADVER_DEFAULT, msg, msg_len, len_rcvd, ID, new AsyncModeMan(devinfo.async.bAllMsg, devinfo.async.bMultiPkg));
            // Opcode 0 means no parent, so a plain call only queues the message. With a parent,
            // the jump follows the enqueue directly within this call.
            if (_parent_opcode != 0)
            {
                // Formats both values as four upper-case hex digits; for example, retstate 18
                // prints as 0012 and opcode 773 as 0305.
                nucore.logman.OutDebugString("... and jump to" + _parent_retstate.ToString("X4") + " [" + _parent_opcode.ToString("X4") + "]");
                // The jump goes to the parent device's state machine when one was given, else to
                // this device's own; the third argument is always 0 here.
                if (_parent_dev != null) _parent_dev.StateMachine_GoTo(_parent_opcode, _parent_retstate, 0);
                else StateMachine_GoTo(_parent_opcode, _parent_retstate, 0);
            }
            return IOResult.OK;
        }
        #endregion
        #region StateMachine_ReconnectDevice
        public void StateMachine_ReconnectDevice_Init(bool bManual, bool bRestartTimeOnError, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            RestartTCP((uint)Opcode.STATEMACHINE_RESTARTTCP);
        }
        #endregion
        #region StateMachine_FastDiscovery
        public void StateMachine_FastDiscovery_Init(uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            nucore.DiscoveryDevice(DiscoveryMode.SINGLE_SN, SN, false);     // found again, as after a factory default
        }
        #endregion
        #region StateMachine_IODiagnostics
        public void StateMachine_IODiagnostics_RecEnd()
        { }
        #endregion
        #region StateMachine_SetStandby
        public ErrorLog StateMachine_SetStandby_Init(bool bStandby, bool bProtection, bool bSendDSP, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            return IOResult.OK;
        }
        #endregion
        #region StateMachine_IOTest_SetValue
        public void StateMachine_IOTest_SetValue(int wParam)
        {
        }
        #endregion

        #region StateMachine_SendFIRCustom [om 175.4.3.1 OK]
        /// <summary>
        /// Same guard pattern. The protocol, tab, live memory, channel mask, custom-only flag and
        /// FIR parameters go to the FIR machine as given.
        /// </summary>
        public ErrorLog StateMachine_SendFIRCustom_Init(ProtocolTypeMan protocol, ApplicationTab tab, int lv, bool[] vch, bool bOnlyCustom, FIRChannelParams param, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (this.sm_SendFIRCustom.state != StateMachine_SendFIRCustom.INACTIVE_STATE) return IOResult.IO_ALREADY_OPEN;

            return this.sm_SendFIRCustom.Init(protocol, tab, lv, vch, bOnlyCustom, param, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }
        #endregion
        #region StateMachine_SetAmpliConfig [om 175.4.3.1 OK]
        /// <summary>
        /// Refuses with IO_ALREADY_OPEN while the amplifier-config machine is busy; otherwise the
        /// matrix and optional window are handed on with the parent return state.
        /// </summary>
        public ErrorLog StateMachine_SetAmpliConfig_Init(AmpliConfigInfo[] matrix, Window hWnd = null, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (this.sm_SetAmpliConfig.state != StateMachine_SetAmpliConfig.INACTIVE_STATE) return IOResult.IO_ALREADY_OPEN;

            return this.sm_SetAmpliConfig.Init(matrix, hWnd, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }
        #endregion

        #region StateMachine_SetHWFixRevision [om 175.4.3.1 OK]
        /// <summary>
        /// Same guard. new_val may be null, and it is passed to the machine unchanged along with
        /// the reconnect and switch flags.
        /// </summary>
        public ErrorLog StateMachine_SetHWFixRevision_Init(uint? new_val, bool bReconnect, bool switchToTarget, Window hWnd = null, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (this.sm_SetHWFixRevision.state != StateMachine_SetHWFixRevision.INACTIVE_STATE) return IOResult.IO_ALREADY_OPEN;
            
            return this.sm_SetHWFixRevision.Init(new_val, bReconnect, switchToTarget, hWnd, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }
        #endregion
        #region StateMachine_SendInModuleMixerAndEnable [om 175.4.3.1 OK]

        /// <summary>
        /// Two-parameter overload. A call with only lv and vch binds here rather than to the
        /// overload below, because C# prefers the candidate that needs no defaulted parameters. It
        /// passes true as the third Init argument, turns mixer and crossover off, and gives no
        /// parent (opcode 0, no device).
        /// </summary>
        public ErrorLog StateMachine_SendInModuleMixerAndEnable_Init(int lv, bool[] vch)
        {
            if (this.sm_SendInModuleMixerAndEnable.state != StateMachine_SendInModuleMixerAndEnable.INACTIVE_STATE) return IOResult.IO_ALREADY_OPEN;

            return this.sm_SendInModuleMixerAndEnable.Init(lv, vch, true, false, false, new StateMachineReturnState(0, 0, null));
        }
        /// <summary>
        /// Passes false as the third Init argument, unlike the short overload. Callers therefore
        /// reach this version only by supplying at least one of bMixer, bXover or the parent
        /// arguments.
        /// </summary>
        public ErrorLog StateMachine_SendInModuleMixerAndEnable_Init(int lv, bool[] vch, bool bMixer = false, bool bXover = false, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (this.sm_SendInModuleMixerAndEnable.state != StateMachine_SendInModuleMixerAndEnable.INACTIVE_STATE) return IOResult.IO_ALREADY_OPEN;

            return this.sm_SendInModuleMixerAndEnable.Init(lv, vch, false, bMixer, bXover, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }
        #endregion

        #region StateMachine_ManProductTest
        /// <summary>
        /// Unlike the other starters this returns nothing, so a call made while the test machine is
        /// busy is dropped without any signal. StateMachine_ManProductTest_IsOn tells the caller
        /// beforehand.
        /// </summary>
        public void StateMachine_ManProductTest_Init(ManTestType type, ManProdTest_FileInfo file_info, WaitingParamsInterface waitbar, Window hWnd, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (this.sm_ManProductTest.state != StateMachine_ManProductTest.INACTIVE_STATE) return;
            
            this.sm_ManProductTest.Init(type, file_info, waitbar, hWnd, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }
        /// <summary>
        /// True whenever the test machine's state is anything but INACTIVE_STATE, which is the same
        /// test that makes StateMachine_ManProductTest_Init do nothing.
        /// </summary>
        public bool StateMachine_ManProductTest_IsOn()
        {
            return (this.sm_ManProductTest.state != StateMachine_ManProductTest.INACTIVE_STATE);
        }
        #endregion

        #region VerifyHeader
        /// <summary>
        /// swrev decides which optional fields are present: each field gated by a RevChange
        /// threshold exists only at or above it. maxch is the per-block channel count for headers
        /// older than NUMCHSW_MAX_OPT. data must hold the whole header from offset on, since every
        /// read indexes it directly. offset is a by-value copy, so the caller's position is not
        /// moved. Fields are read strictly in order and each field's bytes are consumed whether or
        /// not it is checked, so reordering or dropping a step misaligns every later field.
        /// </summary>
        public ErrorUpdateFW VerifyHeader(int swrev, int maxch, byte[] data, int offset)
        {
            // Counts read from the header. -1 stands for a header value of 255 (unspecified),
            // which later makes the matching pin block zero entries long.
            int optHW_in = -1, optHW_out = -1;
            int optAux_AD = -1;
            int optAux_IN = -1;
            int optAux_OUT = -1;

            #region check mask array
            // Headers at LICENCE or later begin with 13 two-byte masks, which move offset 26 bytes
            // further before the core version.
            if (swrev >= RevChange.LICENCE)
            {
                ushort[] mask = new ushort[13];
                for (int i = 0; i < 13; i++)
                {
                    mask[i] = BitConverter.ToUInt16(data, offset);
                    offset += 2;
                }
                for (int i = 0; i < 13; i++)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        byte optMask = (byte)((mask[i] >> (j * 2)) & 3);
                        if (optMask < 2)
                        {
                        }
                    }
                }
            }
            #endregion
            #region verify core_ver
            // Core version rule: 255 accepts any core, 254 announces a list that follows, and any
            // other value must equal CoreVer exactly.
            byte opt2 = data[offset];
            if (opt2 != 255 && opt2 != 254)
            {
                if (opt2 != devinfo.boardInfo.CoreVer)
                {
                    return ErrorUpdateFW.WRONG_CORE_VER;
                }
            }
            // The marker byte is consumed in every case, so after 255 or a plain match the next
            // field starts one byte later.
            offset++;
            // List form: a count byte, then that many candidate versions, all of which are
            // consumed even after a match. For example, FE 03 05 07 09 with CoreVer 7 passes and
            // moves offset by 5 bytes; with CoreVer 8 it fails. A count of 0 always fails because
            // no candidate can match.
            if (opt2 == 0xFE)
            {
                int len = data[offset];
                offset++;
                bool anyo = false;
                for (int i = 0; i < len; i++)
                {
                    opt2 = data[offset];
                    offset++;
                    if (opt2 == devinfo.boardInfo.CoreVer) anyo = true;
                }
                if (!anyo)
                    return ErrorUpdateFW.WRONG_CORE_VER;
            }
            #endregion
            #region verify board_ver 
            // Board version uses the same 255 / 254 / exact-match scheme as the core version,
            // including the counted list.
            opt2 = data[offset];
            if (opt2 != 255 && opt2 != 254)
            {
                if (opt2 != devinfo.boardInfo.BoardVer)
                {
                    return ErrorUpdateFW.WRONG_BOARD_VER;
                }
            }
            offset++;
            if (opt2 == 0xFE)
            {
                int len = data[offset];
                offset++;
                bool anyo = false;
                for (int i = 0; i < len; i++)
                {
                    opt2 = data[offset];
                    offset++;
                    if (opt2 == devinfo.boardInfo.BoardVer) anyo = true;
                }
                if (!anyo)
                    return ErrorUpdateFW.WRONG_BOARD_VER;
            }
            #endregion
            #region verify board_family
            // The board family byte exists only from BOARD_FAMILY on; below that nothing is read
            // and the DSP model comes next. Only 255 is a wildcard here, so 254 is compared
            // literally.
            if (swrev >= RevChange.BOARD_FAMILY)
            {
                opt2 = data[offset];
                if (opt2 != 255)
                {
                    if (opt2 != devinfo.boardInfo.BoardFamily)
                        return ErrorUpdateFW.WRONG_BOARD_FAMILY;
                }
                offset++;
            }
            #endregion

            #region verify dsp_model 
            // The DSP, MCU, flash and clock fields are one byte each and present in every
            // revision, with 255 as the only wildcard.
            opt2 = data[offset];
            if (opt2 != 255)
            {
                if (opt2 != devinfo.boardInfo.DSPModel)
                {
                    return ErrorUpdateFW.WRONG_DSP_MODEL;
                }
            }
            offset++;
            #endregion
            #region verify mcu_model 

            opt2 = data[offset];
            if (opt2 != 255)
            {
                if (opt2 != devinfo.boardInfo.MCUModel)
                {
                    return ErrorUpdateFW.WRONG_MCU_MODEL;
                }
            }
            offset++;
            #endregion
            #region verify flash_model 

            opt2 = data[offset];
            if (opt2 != 255)
            {
                if (opt2 != devinfo.boardInfo.FlashModel)
                {
                    return ErrorUpdateFW.WRONG_FLASH_MODEL;
                }
            }
            offset++;
            #endregion
            #region verify clock 

            opt2 = data[offset];
            if (opt2 != 255)
            {
                if (opt2 != devinfo.boardInfo.clock)
                {
                    return ErrorUpdateFW.WRONG_CLOCK;
                }
            }
            offset++;
            #endregion

            #region verify bt model
            // The Bluetooth model byte is present only from BTMODEL on; otherwise the manufacturer
            // ID follows the clock directly.
            if (swrev >= RevChange.BTMODEL)
            {
                opt2 = data[offset];
                if (opt2 != 255)
                {
                    if (opt2 != devinfo.boardInfo.BTModel)
                    {
                        return ErrorUpdateFW.WRONG_BT_MODEL;
                    }
                }
                offset++;
            }
            #endregion

            #region verify manufacturer_id 

            // Two bytes read in the host's byte order; BitConverter throws if fewer than two bytes
            // remain. 0xFFFF accepts any manufacturer.
            ushort opt = BitConverter.ToUInt16(data, offset);
            if (opt != 65535)
            {
                if (opt != devinfo.boardInfo.manufacturer_id)
                {
                    return ErrorUpdateFW.WRONG_MANUFACTURER_ID;
                }
            }
            offset += 2;

            #endregion

            #region verify num_HW_in 

            opt2 = data[offset];
            // Keeps the header's input count for sizing the ADC and premic blocks. A byte cannot
            // exceed 255, so the >= acts as ==.
            optHW_in = (opt2 >= 255) ? -1 : opt2;
            if (opt2 != 255)
            {
                if (opt2 != devinfo.boardInfo.num_HW_in)
                {
                    return ErrorUpdateFW.WRONG_NUM_HW_IN;
                }
            }
            offset++;

            #endregion

            #region verify num_HW_out 

            opt2 = data[offset];
            // Likewise, the header's output count later sizes both the DAC and the amplifier
            // blocks.
            optHW_out = (opt2 >= 255) ? -1 : opt2;
            if (opt2 != 255)
            {
                if (opt2 != devinfo.boardInfo.num_HW_out)
                {
                    return ErrorUpdateFW.WRONG_NUM_HW_OUT;
                }
            }
            offset++;

            #endregion

            #region verify HWFix_Revision 

            // Four-byte fixed hardware revision. Both 0 and 0xFFFFFFFF mean unspecified, so the
            // check is skipped for either value.
            if (swrev >= RevChange.FIXHWREVISION)
            {
                uint opt3 = BitConverter.ToUInt32(data, offset);
                if ((opt3 != 0) && (opt3 != uint.MaxValue))
                {
                    if (opt3 != devinfo.boardInfo.HWFix_Revision)
                    {
                        return ErrorUpdateFW.WRONG_HWFIX_REVISION;
                    }
                }
                offset += 4;
            }
            #endregion

            #region verify num_aux_ad / in / out

            // Three one-byte auxiliary counts (AD, in, out), present only from AMPLI_PINAUX on.
            // Each value of 255 skips its check and leaves -1 in the matching opt variable.
            if (swrev >= RevChange.AMPLI_PINAUX)
            {
                opt2 = data[offset];
                optAux_AD = (opt2 >= 255) ? -1 : opt2;
                if (opt2 != 255)
                {
                    if (opt2 != devinfo.boardInfo.num_aux_ad)
                    {
                        return ErrorUpdateFW.WRONG_NUM_AUX_AD;
                    }
                }
                offset++;

                opt2 = data[offset];
                optAux_IN = (opt2 >= 255) ? -1 : opt2;
                if (opt2 != 255)
                {
                    if (opt2 != devinfo.boardInfo.num_aux_in)
                    {
                        return ErrorUpdateFW.WRONG_NUM_AUX_IN;
                    }
                }
                offset++;

                opt2 = data[offset];
                optAux_OUT = (opt2 >= 255) ? -1 : opt2;
                if (opt2 != 255)
                {
                    if (opt2 != devinfo.boardInfo.num_aux_out)
                    {
                        return ErrorUpdateFW.WRONG_NUM_AUX_OUT;
                    }
                }
                offset++;
            }
            #endregion


            #region verify serial 

            // Eight-byte serial. 0 and all-ones both skip the check, while any other value ties
            // the image to the one board with that SN.
            if (swrev >= RevChange.SERIAL_CHECKHEADER)
            {
                ulong opt3 = BitConverter.ToUInt64(data, offset);
                if ((opt3 != 0) && (opt3 != ulong.MaxValue))
                {
                    if (opt3 != devinfo.boardInfo.SN)
                    {
                        return ErrorUpdateFW.WRONG_SN;
                    }
                }
                offset += 8;
            }

            #endregion

            #region verify daughter serial

            // The daughter-board serial follows the same 8-byte rule, where 0 or all-ones means
            // any.
            if (swrev >= RevChange.DAUGHTERSN)
            {
                ulong opt3 = BitConverter.ToUInt64(data, offset);
                if ((opt3 != 0) && (opt3 != ulong.MaxValue))
                {
                    if (opt3 != devinfo.boardInfo.daughterSN)
                    {
                        return ErrorUpdateFW.WRONG_DAUGHTER_SN;
                    }
                }
                offset += 8;
            }

            #endregion

            #region comm_interface

            // One 32-bit word packs two bits per interface. A value of 0 or 1 must equal the
            // board's flag as given by Bool2Int, and 2 or 3 skips the check. Bits 0-1 are RS232,
            // 2-3 RS485, 4-5 USB, 6-7 Ethernet and 8-9 Bluetooth. For example, 0x1D gives 1, 3, 1,
            // 0: RS232 and USB must be present, RS485 is unchecked, and Ethernet must be absent.
            uint opt3_2 = BitConverter.ToUInt32(data, offset);
            opt2 = (byte)(opt3_2 & 3);
            if (opt2 < 2)
            {
                if (opt2 != Utility.Bool2Int(devinfo.boardInfo.comm_interface.bRS232))
                {
                    return ErrorUpdateFW.DIFFERENT_RS232;
                }

            }

            opt2 = (byte)((opt3_2 >> 2) & 3);
            if (opt2 < 2)
            {
                if (opt2 != Utility.Bool2Int(devinfo.boardInfo.comm_interface.bRS485))
                {
                    return ErrorUpdateFW.DIFFERENT_RS485;
                }
            }

            opt2 = (byte)((opt3_2 >> 4) & 3);
            if (opt2 < 2)
            {
                if (opt2 != Utility.Bool2Int(devinfo.boardInfo.comm_interface.bUSB))
                {
                    return ErrorUpdateFW.DIFFERENT_USB;
                }
            }
            opt2 = (byte)((opt3_2 >> 6) & 3);
            if (opt2 < 2)
            {

                if (opt2 != Utility.Bool2Int(devinfo.boardInfo.comm_interface.bEthernet))
                {
                    return ErrorUpdateFW.DIFFERENT_ETHERNET;
                }
            }
            // The Bluetooth pair is checked only from BLUETOOTH_CHECKHEADER on, but the word is 4
            // bytes in every revision, so offset moves by 4 either way.
            if (swrev >= RevChange.BLUETOOTH_CHECKHEADER)
            {
                opt2 = (byte)((opt3_2 >> 8) & 3);
                if (opt2 < 2)
                {
                    if (opt2 != Utility.Bool2Int(devinfo.boardInfo.comm_interface.bBluetooth))
                    {
                        return ErrorUpdateFW.DIFFERENT_BLUETOOTH;
                    }
                }

            }
            offset += 4;
            #endregion

            #region verify ADC 

            // Entry count for the ADC block: the header's input count, or maxch for headers older
            // than NUMCHSW_MAX_OPT. A count of -1 makes all three loops read nothing.
            int cmp_adc = optHW_in;
            if (swrev < RevChange.NUMCHSW_MAX_OPT) cmp_adc = maxch;
            // The block is laid out as three parallel arrays rather than per-channel records:
            // first every channel's 2-byte IDtype, then every idx byte, then every ch byte. With 4
            // channels that is 8 + 4 + 4 = 16 bytes.
            for (int ch = 0; ch < cmp_adc; ch++)
            {
                opt = BitConverter.ToUInt16(data, offset);
                if (opt != 65535)
                {
                    // An entry beyond the board's pin_adc length, or a null table, is read and
                    // skipped rather than reported as a mismatch.
                    if (devinfo.boardInfo.pin_adc != null && ch < devinfo.boardInfo.pin_adc.Length)
                    {
                        if (opt != devinfo.boardInfo.pin_adc[ch].IDtype)
                        {
                            return ErrorUpdateFW.WRONG_PIN_ADC_IDTYPE;
                        }
                    }
                }
                offset += 2;
            }
            // Unlike the premic, DAC and amplifier blocks, the ADC idx and ch bytes are compared
            // for every channel, whatever its IDtype.
            for (int ch = 0; ch < cmp_adc; ch++)
            {
                opt2 = data[offset];
                if (opt2 != 255)
                {
                    if (devinfo.boardInfo.pin_adc != null && ch < devinfo.boardInfo.pin_adc.Length)
                    {
                        if (opt2 != devinfo.boardInfo.pin_adc[ch].idx)
                        {
                            return ErrorUpdateFW.WRONG_PIN_ADC_DEV;
                        }
                    }
                }
                offset++;
            }
            for (int ch = 0; ch < cmp_adc; ch++)
            {
                opt2 = data[offset];
                if (opt2 != 255)
                {
                    if (devinfo.boardInfo.pin_adc != null && ch < devinfo.boardInfo.pin_adc.Length)
                    {
                        if (opt2 != devinfo.boardInfo.pin_adc[ch].ch)
                        {
                            return ErrorUpdateFW.WRONG_PIN_ADC_CH;
                        }
                    }
                }
                offset++;
            }


            #endregion

            #region verify PREMICS 
            // Premic pins are present only from PREMIC_LIB on and are sized by the input count,
            // like the ADC block.
            if (swrev >= RevChange.PREMIC_LIB)
            {

                int cmp_premic = optHW_in;
                if (swrev < RevChange.NUMCHSW_MAX_OPT) cmp_premic = maxch;
                for (int ch = 0; ch < cmp_premic; ch++)
                {
                    // IDtype handling matches the ADC block: 0xFFFF skips the check, and so does a
                    // short or null table.
                    opt = BitConverter.ToUInt16(data, offset);
                    if (opt != 65535)
                    {
                        if (devinfo.boardInfo.pin_premic != null && ch < devinfo.boardInfo.pin_premic.Length)
                        {
                            if (opt != devinfo.boardInfo.pin_premic[ch].IDtype)
                            {
                                return ErrorUpdateFW.WRONG_PIN_PREMIC_IDTYPE;
                            }
                        }
                    }
                    offset += 2;
                }
                // idx and ch are compared only for channels whose board IDtype is above 0. The
                // byte is consumed for every channel, so offset stays aligned even when the
                // comparison is skipped or the table is null.
                for (int ch = 0; ch < cmp_premic; ch++)
                {
                    if (devinfo.boardInfo.pin_premic != null && ch < devinfo.boardInfo.pin_premic.Length)
                    {
                        if (devinfo.boardInfo.pin_premic[ch].IDtype > 0)
                        {
                            opt2 = data[offset];
                            if (opt2 != 255)
                            {

                                if (opt2 != devinfo.boardInfo.pin_premic[ch].idx)
                                {
                                    return ErrorUpdateFW.WRONG_PIN_PREMIC_DEV;
                                }
                            }
                        }
                    }
                    offset++;
                }
                for (int ch = 0; ch < cmp_premic; ch++)
                {
                    if (devinfo.boardInfo.pin_premic != null && ch < devinfo.boardInfo.pin_premic.Length)
                    {
                        if (devinfo.boardInfo.pin_premic[ch].IDtype > 0)
                        {
                            opt2 = data[offset];
                            if (opt2 != 255)
                            {
                                if (opt2 != devinfo.boardInfo.pin_premic[ch].ch)
                                {
                                    return ErrorUpdateFW.WRONG_PIN_PREMIC_CH;
                                }
                            }
                        }
                    }
                    offset++;
                }
            }

            #endregion


            #region verify DAC 

            // DAC block: sized by the output count (or by maxch on older headers) and laid out
            // like the premic block.
            int cmp_dac = optHW_out;

            if (swrev < RevChange.NUMCHSW_MAX_OPT) cmp_dac = maxch;
            for (int ch = 0; ch < cmp_dac; ch++)
            {
                opt = BitConverter.ToUInt16(data, offset);
                if (opt != 65535)
                {
                    if (devinfo.boardInfo.pin_dac != null && ch < devinfo.boardInfo.pin_dac.Length)
                    {
                        if (opt != devinfo.boardInfo.pin_dac[ch].IDtype)
                        {
                            return ErrorUpdateFW.WRONG_PIN_DAC_IDTYPE;
                        }
                    }
                }
                offset += 2;
            }
            for (int ch = 0; ch < cmp_dac; ch++)
            {
                if (devinfo.boardInfo.pin_dac != null && ch < devinfo.boardInfo.pin_dac.Length)
                {
                    if (devinfo.boardInfo.pin_dac[ch].IDtype > 0)
                    {
                        opt2 = data[offset];
                        if (opt2 != 255)
                        {
                            if (opt2 != devinfo.boardInfo.pin_dac[ch].idx)
                            {
                                return ErrorUpdateFW.WRONG_PIN_DAC_DEV;
                            }
                        }
                    }
                }
                offset++;
            }
            for (int ch = 0; ch < cmp_dac; ch++)
            {
                if (devinfo.boardInfo.pin_dac != null && ch < devinfo.boardInfo.pin_dac.Length)
                {
                    if (devinfo.boardInfo.pin_dac[ch].IDtype > 0)
                    {
                        opt2 = data[offset];
                        if (opt2 != 255)
                        {
                            if (opt2 != devinfo.boardInfo.pin_dac[ch].ch)
                            {
                                return ErrorUpdateFW.WRONG_PIN_DAC_CH;
                            }
                        }
                    }
                }
                offset++;
            }


            #endregion

            #region verify AMPLIFIERS 

            // Amplifier block: the same size and layout as the DAC block, checked against
            // pin_amplifier instead.
            int cmp_ampli = optHW_out;

            if (swrev < RevChange.NUMCHSW_MAX_OPT) cmp_ampli = maxch;
            for (int ch = 0; ch < cmp_ampli; ch++)
            {
                opt = BitConverter.ToUInt16(data, offset);
                if (opt != 65535)
                {
                    if (devinfo.boardInfo.pin_amplifier != null && ch < devinfo.boardInfo.pin_amplifier.Length)
                    {
                        if (opt != devinfo.boardInfo.pin_amplifier[ch].IDtype)
                        {
                            return ErrorUpdateFW.WRONG_PIN_AMPLI_IDTYPE;
                        }
                    }
                }
                offset += 2;
            }
            for (int ch = 0; ch < cmp_ampli; ch++)
            {
                if (devinfo.boardInfo.pin_amplifier != null && ch < devinfo.boardInfo.pin_amplifier.Length)
                {
                    if (devinfo.boardInfo.pin_amplifier[ch].IDtype > 0)
                    {
                        opt2 = data[offset];
                        if (opt2 != 255)
                        {
                            if (opt2 != devinfo.boardInfo.pin_amplifier[ch].idx)
                            {
                                return ErrorUpdateFW.WRONG_PIN_AMPLI_DEV;
                            }
                        }
                    }
                }
                offset++;
            }
            for (int ch = 0; ch < cmp_ampli; ch++)
            {
                if (devinfo.boardInfo.pin_amplifier != null && ch < devinfo.boardInfo.pin_amplifier.Length)
                {
                    if (devinfo.boardInfo.pin_amplifier[ch].IDtype > 0)
                    {
                        opt2 = data[offset];
                        if (opt2 != 255)
                        {
                            if (opt2 != devinfo.boardInfo.pin_amplifier[ch].ch)
                            {
                                return ErrorUpdateFW.WRONG_PIN_AMPLI_CH;
                            }
                        }
                    }
                }
                offset++;
            }

            #endregion


            #region verify Auxiliary

            // Auxiliary pins follow only from AMPLI_PINAUX on. Headers older than NUMCHSW_MAX_OPT
            // reserve a fixed 16 entries per group instead of using the counts read earlier.
            if (swrev >= RevChange.AMPLI_PINAUX)
            {
                // AD group: a 2-byte IDtype per entry, then a 1-byte ch per entry, with no idx
                // array. For example, 16 entries take 32 + 16 = 48 bytes.
                int cmp_aux_ad = optAux_AD;
                if (swrev < RevChange.NUMCHSW_MAX_OPT) cmp_aux_ad = 16;
                    for (int ch = 0; ch < cmp_aux_ad; ch++)
                    {
                        opt = BitConverter.ToUInt16(data, offset);
                        if (opt != 65535)
                        {
                            if (devinfo.boardInfo.pin_aux_ad != null && ch < devinfo.boardInfo.pin_aux_ad.Length)
                            {
                                if (opt != devinfo.boardInfo.pin_aux_ad[ch].IDtype)
                                {
                                    return ErrorUpdateFW.WRONG_PIN_AUX_AD_IDTYPE;
                                }
                            }
                        }
                        offset += 2;
                    }
                    for (int ch = 0; ch < cmp_aux_ad; ch++)
                    {
                        if (devinfo.boardInfo.pin_aux_ad != null && ch < devinfo.boardInfo.pin_aux_ad.Length)
                        {
                            if (devinfo.boardInfo.pin_aux_ad[ch].IDtype > 0)
                            {
                                opt2 = data[offset];
                                if (opt2 != 255)
                                {
                                    if (opt2 != devinfo.boardInfo.pin_aux_ad[ch].ch)
                                    {
                                        return ErrorUpdateFW.WRONG_PIN_AUX_AD_CH;
                                    }
                                }
                            }
                        }
                        offset++;
                    }
                

                // The input group has the same two-array layout and skip rules as the AD group.
                int cmp_aux_in = optAux_IN;
                if (swrev < RevChange.NUMCHSW_MAX_OPT)  cmp_aux_in = 16;
                    for (int ch = 0; ch < cmp_aux_in; ch++)
                    {
                        opt = BitConverter.ToUInt16(data, offset);
                        if (opt != 65535)
                        {
                            if (devinfo.boardInfo.pin_aux_in != null && ch < devinfo.boardInfo.pin_aux_in.Length)
                            {
                                if (opt != devinfo.boardInfo.pin_aux_in[ch].IDtype)
                                {
                                    return ErrorUpdateFW.WRONG_PIN_AUX_IN_IDTYPE;
                                }
                            }
                        }
                        offset += 2;
                    }
                    for (int ch = 0; ch < cmp_aux_in; ch++)
                    {
                        if (devinfo.boardInfo.pin_aux_in != null && ch < devinfo.boardInfo.pin_aux_in.Length)
                        {
                            if (devinfo.boardInfo.pin_aux_in[ch].IDtype > 0)
                            {
                                opt2 = data[offset];
                                if (opt2 != 255)
                                {
                                    if (opt2 != devinfo.boardInfo.pin_aux_in[ch].ch)
                                    {
                                        return ErrorUpdateFW.WRONG_PIN_AUX_IN_CH;
                                    }
                                }
                            }
                        }
                        offset++;
                    }
                

                // The output group differs: its ch entries are 4 bytes each, with 0xFFFFFFFF
                // meaning any, so 16 entries take 32 + 64 = 96 bytes.
                int cmp_aux_out = optAux_OUT;

                if (swrev < RevChange.NUMCHSW_MAX_OPT) cmp_aux_out = 16;
                for (int ch = 0; ch < cmp_aux_out; ch++)
                {
                    opt = BitConverter.ToUInt16(data, offset);
                    if (opt != 65535)
                    {
                        if (devinfo.boardInfo.pin_aux_out != null && ch < devinfo.boardInfo.pin_aux_out.Length)
                        {
                            if (opt != devinfo.boardInfo.pin_aux_out[ch].IDtype)
                            {
                                return ErrorUpdateFW.WRONG_PIN_AUX_OUT_IDTYPE;
                            }
                        }
                    }
                    offset += 2;
                }
                for (int ch = 0; ch < cmp_aux_out; ch++)
                {
                    if (devinfo.boardInfo.pin_aux_out != null && ch < devinfo.boardInfo.pin_aux_out.Length)
                    {
                        if (devinfo.boardInfo.pin_aux_out[ch].IDtype > 0)
                        {
                            uint opt3 = BitConverter.ToUInt32(data, offset);
                            if (opt3 != uint.MaxValue)
                            {
                                if (opt3 != devinfo.boardInfo.pin_aux_out[ch].ch)
                                {
                                    return ErrorUpdateFW.WRONG_PIN_AUX_OUT_CH;
                                }
                            }
                        }
                    }
                    offset += 4;
                }
            }
            #endregion



            #region gpio info

            // From GPIO_CONFIG on, 32 one-byte GPIO settings follow, each 255 meaning any.
            // pin_gpio is indexed without a null or length test, so the board must have at least
            // 32 entries there whenever this block is read.
            if (swrev >= RevChange.GPIO_CONFIG)
            {
                for (int idx = 0; idx < 32; idx++)
                {
                    opt2 = data[offset];
                    if (opt2 != 255)
                    {
                        if (opt2 != (byte)devinfo.boardInfo.pin_gpio[idx])
                        {
                            return ErrorUpdateFW.WRONG_PIN_GPIO;
                        }
                    }
                    offset++;
                }
            }
            #endregion


            // Reached only when every present field matched or was a wildcard; any bytes after the
            // last block are not examined.
            return ErrorUpdateFW.CHECK_OK;
        } 
        #endregion
    }
}
