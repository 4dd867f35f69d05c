/*
 * Serialises a device's configuration into a BinaryWriter as a fixed sequence of fields, so the
 * order of the writes is the file layout a reader must mirror. SaveSystemSetup writes the counts
 * first, then settings for each live memory, optionally hardware, firmware, network and security
 * data, the hardware preset maps, scene info for each memory, bypass and hidden flags for each
 * block, and finally sources and zones. The other three methods walk block_list and hand each
 * matching block the writer, using the same ApplicationTab filter. Booleans are stored as int 1 or
 * 0 throughout.
 */
using System;
using System.IO;
using System.Windows;


using NUCoreCommunication;
using Shared;
using CommonMsg;
using CommonDefLibrary;
using DSPComponent;
using veltaVik.DataBlocks;
using System.ComponentModel;

namespace veltaVik
{
    public partial class DeviceParams : INotifyPropertyChanged
    {
        /// <summary>
        /// Writes the whole system setup in one pass. With bOnlyPrData true, the firmware and board
        /// block and the network, security and state block are skipped. Preset info, scene info,
        /// bypass and hidden flags, sources and zones are written in both modes. mainid is only
        /// passed on to zones.SaveInFile.
        /// </summary>
        public void SaveSystemSetup(BinaryWriter bw, int mainid, bool bOnlyPrData = false)
        {
            // get the hardware limits
            int NUM_LIVEMEM = NumLiveMem;

            // num memories
            bw.Write(NUM_LIVEMEM);

            // num input pin connections
            bw.Write(NumPinIn);

            // num output pin connections
            bw.Write(NumPinOut);

            // num input modules
            bw.Write(NumModIn);

            // num output modules
            bw.Write(NumModOut);

            // These board counts are written here in both modes. In full mode the input and output
            // counts are written again in the system block and the aux counts again before the aux
            // maps.
            bw.Write(this.devinfo.boardInfo.num_HW_in);
            bw.Write(this.devinfo.boardInfo.num_HW_out);
            bw.Write(this.devinfo.boardInfo.num_aux_ad);
            bw.Write(this.devinfo.boardInfo.num_aux_in);
            bw.Write(this.devinfo.boardInfo.num_aux_out);

            // input pin informations
            for (int lv = 0; lv < NUM_LIVEMEM; lv++)
            {
                // Everything for memory lv is written before memory lv+1 starts: input pins,
                // output pins, input modules, output modules, then the extra codec fields for
                // input and output pins. pin_input and pin_output are indexed [lv][i], so each
                // needs NUM_LIVEMEM rows of at least NumPinIn or NumPinOut entries.
                for (int i = 0; i < NumPinIn; i++)
                {
                    // control parameters
                    bw.Write(this.pin_input[lv][i].enable ? 1 : 0);
                    // Mute and solo follow enable in the same 1/0 int form, then the codec gain in
                    // its own type.
                    bw.Write(this.pin_input[lv][i].mute ? 1 : 0);
                    bw.Write(this.pin_input[lv][i].solo ? 1 : 0);
                    bw.Write(this.pin_input[lv][i].codec.gain);
                    bw.Write(this.pin_input[lv][i].codec.bLineBoost ? 1 : 0);

                    // The label is written by Utility.SaveStringInFile with DSPNAME_MAXLEN as its
                    // length argument; the same call and limit are used for every label and name
                    // in this file except model_name.
                    Utility.SaveStringInFile(bw, this.pin_input[lv][i].label, CommonDef.DSPNAME_MAXLEN);

                    bw.Write(this.pin_input[lv][i].source_idx);
                    // The enum is cast to int so it takes the same int slot whatever its
                    // underlying type.
                    bw.Write((int)this.pin_input[lv][i].source_side);
                }

                for (int i = 0; i < NumPinOut; i++)
                {
                    // control parameters
                    bw.Write(this.pin_output[lv][i].enable ? 1 : 0);
                    bw.Write(this.pin_output[lv][i].mute ? 1 : 0);
                    bw.Write(this.pin_output[lv][i].solo ? 1 : 0);

                    // output pin informations
                    Utility.SaveStringInFile(bw, this.pin_output[lv][i].label, CommonDef.DSPNAME_MAXLEN);

                    // The limiter flag, then the peak and RMS thresholds.
                    bw.Write(this.pin_output[lv][i].ampl.bLimiterEnable ? 1 : 0);
                    bw.Write(this.pin_output[lv][i].ampl.limiter.thPeak);
                    bw.Write(this.pin_output[lv][i].ampl.limiter.thRMS);

                    // release time : ms to sec
                    double tmp_release_time = Utility.ConvertDelay(UMType.milli_sec, this.pin_output[lv][i].ampl.limiter.release_time, UMType.sec, 0);
                    // Each limiter time is written twice: first as a double converted from
                    // milliseconds to seconds by ConvertDelay, then as the stored millisecond
                    // value. A reader has to consume both. The same temporary holds the lookahead
                    // and attack conversions below.
                    bw.Write(tmp_release_time);
                    bw.Write(this.pin_output[lv][i].ampl.limiter.release_time);

                    // lookahead time : ms to sec
                    tmp_release_time = Utility.ConvertDelay(UMType.milli_sec, this.pin_output[lv][i].ampl.limiter.lookahead_time, UMType.sec, 0);
                    bw.Write(tmp_release_time);
                    bw.Write(this.pin_output[lv][i].ampl.limiter.lookahead_time);

                    // attack time : ms to sec
                    tmp_release_time = Utility.ConvertDelay(UMType.milli_sec, this.pin_output[lv][i].ampl.limiter.attack_time, UMType.sec, 0);
                    bw.Write(tmp_release_time);
                    bw.Write(this.pin_output[lv][i].ampl.limiter.attack_time);

                    // Output module and pt_index end the per-pin record.
                    bw.Write(this.pin_output[lv][i].outmod);
                    bw.Write(this.pin_output[lv][i].pt_index);
                }

                // input module informations
                for (int i = 0; i < NumModIn; i++)
                {
                    // Each input module record is the mute flag, zone id, zone type and crossover
                    // type, the last two as ints.
                    bw.Write(this.module_input[lv][i].bMute ? 1 : 0);
                    bw.Write(this.module_input[lv][i].zone_id);
                    bw.Write((int)this.module_input[lv][i].zone_type);
                    bw.Write((int)this.module_input[lv][i].zone_xotype);
                }

                // output module informations
                for (int i = 0; i < NumModOut; i++)
                {
                    // Output module records use the same four-field shape as input modules.
                    bw.Write(this.module_output[lv][i].bMute ? 1 : 0);
                    bw.Write(this.module_output[lv][i].zone_id);
                    bw.Write((int)this.module_output[lv][i].zone_type);
                    bw.Write((int)this.module_output[lv][i].zone_xotype);
                }

                // These codec fields for input pins come after the module records, not inside the
                // first input pin loop. A reader must follow this split order.
                for (int i = 0; i < NumPinIn; i++)
                {
                    bw.Write(this.pin_input[lv][i].codec.phGain);
                    bw.Write(this.pin_input[lv][i].codec.bPhantom ? 1 : 0);
                    bw.Write(this.pin_input[lv][i].codec.bPhReduction ? 1 : 0);
                    bw.Write(this.pin_input[lv][i].codec.bSPDIFtoslink ? 1 : 0);
                    bw.Write(this.pin_input[lv][i].codec.bBalanced ? 1 : 0);
                }

                // The output pin codec gain and flags also come in this second pass.
                for (int i = 0; i < NumPinOut; i++)
                {
                    bw.Write(this.pin_output[lv][i].codec.gain);
                    bw.Write(this.pin_output[lv][i].codec.bSPDIFtoslink ? 1 : 0);
                    bw.Write(this.pin_output[lv][i].codec.bBalanced ? 1 : 0);
                }
            }

            // other system informations
            if (!bOnlyPrData)
            {
                // The full-data block starts with the hardware limiter alignment flag, as reported
                // by GetHWLimiterAlignment.
                bw.Write(GetHWLimiterAlignment() ? 1 : 0);

                // pin_amplifier is indexed by output pin only, not by memory, so one set of
                // amplifier settings is written for all memories.
                for (int i = 0; i < NumPinOut; i++)
                {
                    bw.Write(this.pin_amplifier[i].gain);
                    bw.Write(this.pin_amplifier[i].maxvolt);
                    bw.Write(this.pin_amplifier[i].mode);
                    bw.Write(this.pin_amplifier[i].resistance);
                    bw.Write(this.pin_amplifier[i].impedance);
                    bw.Write(this.pin_amplifier[i].powermute ? 1 : 0);
                    bw.Write(this.pin_amplifier[i].powerdown ? 1 : 0);
                    bw.Write(this.pin_amplifier[i].enable ? 1 : 0);
                }

                // Identity and sync state: two enums as ints, then the sync flag.
                bw.Write((int)this.devinfo.Gender);
                bw.Write((int)this.devinfo.Inconsistent);
                bw.Write(this.devinfo.IsSync ? 1 : 0);

                // The firmware version writes its own fields through Save before the revision
                // numbers.
                this.devinfo.fwInfo.version.Save(bw);

                bw.Write(this.devinfo.fwInfo.patch_rev);
                bw.Write(this.devinfo.fwInfo.bootloader_rev);
                bw.Write(this.devinfo.boardInfo.SN);
                bw.Write(this.devinfo.boardInfo.daughterSN);

                // The pin and module counts are repeated here. Only here are the light module
                // counts included.
                bw.Write(this.devinfo.boardInfo.num_HW_in);
                bw.Write(this.devinfo.boardInfo.num_HW_out);
                bw.Write(NumPinIn);
                bw.Write(NumPinOut);
                bw.Write(NumModIn);
                bw.Write(NumModOut);
                bw.Write(NumModInLight);
                bw.Write(NumModOutLight);

                // Firmware capability values are written in their own types, except
                // available_perceptblock, which is cast to int.
                bw.Write(this.devinfo.fwInfo.available_LCD);
                bw.Write(this.devinfo.fwInfo.available_standBy_manual);
                bw.Write(this.devinfo.fwInfo.available_standBy_auto);
                bw.Write(this.devinfo.fwInfo.available_amplistandBy_auto);
                bw.Write(this.devinfo.fwInfo.available_LowPowerRTInfo);
                bw.Write(this.devinfo.fwInfo.available_thermalMonitor);
                bw.Write(this.devinfo.fwInfo.available_logevent);
                bw.Write((int)this.devinfo.fwInfo.available_perceptblock);
                bw.Write(this.devinfo.fwInfo.available_HLProtocol);
                bw.Write(this.devinfo.fwInfo.num_preset);
                bw.Write(this.devinfo.fwInfo.fir_ordermax);
                bw.Write(this.devinfo.fwInfo.maxsweep_len);
                bw.Write(this.devinfo.fwInfo.testloopIO_maxpath);
                bw.Write(this.devinfo.fwInfo.out_level_deprecated);
                // Codec reference entries write themselves. The arrays need at least NumPinIn and
                // NumPinOut entries.
                for (int i = 0; i < NumPinIn; i++) this.devinfo.fwInfo.incodec_ref[i].SaveInFile(bw);
                for (int i = 0; i < NumPinOut; i++) this.devinfo.fwInfo.outcodec_ref[i].SaveInFile(bw);

                bw.Write(this.devinfo.boardInfo.CoreVer);
                bw.Write(this.devinfo.boardInfo.BoardVer);
                bw.Write(this.devinfo.boardInfo.BoardFamily);
                bw.Write(this.devinfo.boardInfo.HWFix_Revision);
                // FWType is cast to int, then the device ID and name follow.
                bw.Write((int)this.FWType);
                bw.Write(this.devinfo.ID);
                Utility.SaveStringInFile(bw, this.devinfo.Name, CommonDef.DSPNAME_MAXLEN);
                bw.Write((int)this.devinfo.audio_settings.SampleRate);
                bw.Write(this.devinfo.master_gain);
                bw.Write(this.devinfo.boardInfo.DSPModel);
                bw.Write(this.devinfo.boardInfo.MCUModel);
                bw.Write(this.devinfo.boardInfo.FlashModel);
                bw.Write(this.devinfo.boardInfo.clock);
                bw.Write(this.devinfo.boardInfo.BTModel);
                bw.Write(this.devinfo.boardInfo.manufacturer_id);
                // model_name is written with a length argument of 20, not DSPNAME_MAXLEN.
                Utility.SaveStringInFile(bw, this.devinfo.boardInfo.model_name, 20);
                // Each communication interface flag becomes 1 or 0. The comparison with true gives
                // the same result as the bare flag.
                bw.Write((this.devinfo.boardInfo.comm_interface.bRS232 == true) ? 1 : 0);
                bw.Write((this.devinfo.boardInfo.comm_interface.bRS485 == true) ? 1 : 0);
                bw.Write((this.devinfo.boardInfo.comm_interface.bUSB == true) ? 1 : 0);
                bw.Write((this.devinfo.boardInfo.comm_interface.bEthernet == true) ? 1 : 0);
                bw.Write((this.devinfo.boardInfo.comm_interface.bBluetooth == true) ? 1 : 0);
                // The board pin maps write IDtype, idx and ch for every array element. No count is
                // written right before these loops, so the element counts are not in this part of
                // the stream.
                for (int i = 0; i < this.devinfo.boardInfo.pin_amplifier.Length; i++)
                {
                    bw.Write(this.devinfo.boardInfo.pin_amplifier[i].IDtype);
                    bw.Write(this.devinfo.boardInfo.pin_amplifier[i].idx);
                    bw.Write(this.devinfo.boardInfo.pin_amplifier[i].ch);
                }
                // The DAC, ADC and mic preamp maps use the same three-field record as the
                // amplifier map.
                for (int i = 0; i < this.devinfo.boardInfo.pin_dac.Length; i++)
                {
                    bw.Write(this.devinfo.boardInfo.pin_dac[i].IDtype);
                    bw.Write(this.devinfo.boardInfo.pin_dac[i].idx);
                    bw.Write(this.devinfo.boardInfo.pin_dac[i].ch);
                }
                for (int i = 0; i < this.devinfo.boardInfo.pin_adc.Length; i++)
                {
                    bw.Write(this.devinfo.boardInfo.pin_adc[i].IDtype);
                    bw.Write(this.devinfo.boardInfo.pin_adc[i].idx);
                    bw.Write(this.devinfo.boardInfo.pin_adc[i].ch);
                }
                for (int i = 0; i < this.devinfo.boardInfo.pin_premic.Length; i++)
                {
                    bw.Write(this.devinfo.boardInfo.pin_premic[i].IDtype);
                    bw.Write(this.devinfo.boardInfo.pin_premic[i].idx);
                    bw.Write(this.devinfo.boardInfo.pin_premic[i].ch);
                }

                // GPIO, external hardware control and both standby configurations serialise
                // themselves here, in this fixed order.
                this.gpio.SaveInFile(bw);
                this.extHWctr.SaveInFile(bw);
                this.devinfo.audio_settings.standby.SaveInFile(bw);
                this.devinfo.audio_settings.amplistandby.SaveInFile(bw);
                bw.Write((int)this.devinfo.audio_settings.FrameSize);
                // Exactly 20 flags are written for frame sizes and 20 for sample rates. Each array
                // must hold at least 20 entries.
                for (int i = 0; i < 20; i++) bw.Write(this.devinfo.fwInfo.availableFS[i] ? 1 : 0);
                for (int i = 0; i < 20; i++) bw.Write(this.devinfo.fwInfo.availableSR[i] ? 1 : 0);

                bw.Write(this.devinfo.audio_settings.bMicFront ? 1 : 0);
                bw.Write(this.devinfo.audio_settings.bSRDante ? 1 : 0);

                // auxiliary pin informations
                bw.Write(this.devinfo.boardInfo.num_aux_ad);
                bw.Write(this.devinfo.boardInfo.num_aux_in);
                bw.Write(this.devinfo.boardInfo.num_aux_out);
                // The aux maps follow the aux counts and store only IDtype and ch, with no idx,
                // unlike the main pin maps.
                for (int i = 0; i < this.devinfo.boardInfo.pin_aux_in.Length; i++)
                {
                    bw.Write(this.devinfo.boardInfo.pin_aux_in[i].IDtype);
                    bw.Write(this.devinfo.boardInfo.pin_aux_in[i].ch);
                }
                for (int i = 0; i < this.devinfo.boardInfo.pin_aux_out.Length; i++)
                {
                    bw.Write(this.devinfo.boardInfo.pin_aux_out[i].IDtype);
                    bw.Write(this.devinfo.boardInfo.pin_aux_out[i].ch);
                }
                for (int i = 0; i < this.devinfo.boardInfo.pin_aux_ad.Length; i++)
                {
                    bw.Write(this.devinfo.boardInfo.pin_aux_ad[i].IDtype);
                    bw.Write(this.devinfo.boardInfo.pin_aux_ad[i].ch);
                }

                // The position values end the full-data block.
                bw.Write(this.devinfo.PositionLeft);
                bw.Write(this.devinfo.PositionTop);
			}

            // save HW preset number
            if(devinfo.preset_info == null) bw.Write((int)0); 
            else
            {
                // When preset_info is null, a single 0 is written instead. Otherwise the count
                // comes from fwInfo.num_preset, not from preset_info.Length, so preset_info must
                // hold at least num_preset entries.
                bw.Write(devinfo.fwInfo.num_preset);
                for(int i=0; i<devinfo.fwInfo.num_preset; i++)
                {
                    Utility.SaveStringInFile(bw, devinfo.preset_info[i].label, CommonDef.DSPNAME_MAXLEN);
                    bw.Write(devinfo.preset_info[i].bEmpty ? 1 : 0);
                    bw.Write(devinfo.preset_info[i].id);
                    // map_size is written and then drives the loop. Each map entry holds four
                    // arrays, each written as its length followed by its items. For example, a
                    // mixer input array of 8 flags writes 8 and then eight 1/0 ints.
                    bw.Write(devinfo.preset_info[i].map_size);
                    for(int j=0; j<devinfo.preset_info[i].map_size; j++)
                    {
                        int num_array = devinfo.preset_info[i].map[j].mixer.input.Length;
                        bw.Write(num_array);
                        for(int k=0; k<num_array; k++) bw.Write(devinfo.preset_info[i].map[j].mixer.input[k] ? 1 : 0);

                        num_array = devinfo.preset_info[i].map[j].xo_out.band_outch.Length;
                        bw.Write(num_array);
                        // band_outch items are written as stored values, not converted to 1/0 like
                        // the other three arrays.
                        for(int k=0; k<num_array; k++) bw.Write(devinfo.preset_info[i].map[j].xo_out.band_outch[k]);

                        num_array = devinfo.preset_info[i].map[j].xo_out.output.Length;
                        bw.Write(num_array);
                        for(int k=0; k<num_array; k++) bw.Write(devinfo.preset_info[i].map[j].xo_out.output[k] ? 1 : 0);

                        num_array = devinfo.preset_info[i].map[j].xo_in.input.Length;
                        bw.Write(num_array);
                        for(int k=0; k<num_array; k++) bw.Write(devinfo.preset_info[i].map[j].xo_in.input[k] ? 1 : 0);
                    }
                }
            }

            // scene in each memory
            for (int lv = 0; lv < NUM_LIVEMEM; lv++)
            {
                // Scene info for each memory is the preset, modified flag and empty flag. It is
                // written in both modes.
                bw.Write(this.devinfo.live_info[lv].preset);
                bw.Write(this.devinfo.live_info[lv].bModified ? 1 : 0);
                bw.Write(this.devinfo.live_info[lv].bEmpty ? 1 : 0);
            }

            if (!bOnlyPrData)
            {
                // A fixed value of 2 is written ahead of the network fields. It is not taken from
                // device state.
                bw.Write(2);
                // The handle and each of the four address entries are cast to UInt32 before
                // writing.
                bw.Write((UInt32)this.devinfo.comm_info.handle);
                for (int i = 0; i < 4; i++) bw.Write((UInt32)this.devinfo.comm_info.Address[i]);
                bw.Write(this.devinfo.comm_info.subnetmask);
                bw.Write(this.devinfo.comm_info.gateway);
                bw.Write(this.devinfo.comm_info.bUseDHCP ? 1 : 0);
                bw.Write(this.devinfo.comm_info.macaddress);

                bw.Write(this.devinfo.security.Password);
                // The lock state is written as 1/0 after the password.
                bw.Write(this.devinfo.security.IsLocked ? 1 : 0);

                // Exactly 20 tab positions are written whatever the firmware tab list holds.
                // Positions that map to ApplicationTab.NULL get LockType.NONE without calling
                // GetBlockLock, so each position is one int.
                for (int i = 0; i < 20; i++)
                {
                    ApplicationTab block = nucore.GetCurrentFWTAbList_byPos(this, i);
                    LockType lt = LockType.NONE;
                    if (block != ApplicationTab.NULL)
                        lt = this.GetBlockLock(block, true);
                    bw.Write((int)lt);
                }

                // The speaker block lock level is cast to int, then the feature locks serialise
                // themselves.
                bw.Write((int)this.devinfo.security.lock_functions_pswdlvl.blocks.speakerblock);
                this.devinfo.security.lock_functions_pswdlvl.features.SaveInFile(bw);

                // The same 20 positions are walked again for the manufacturer-level block locks.
                // The block is passed through even when it is NULL, and SaveInFile decides what to
                // write for it.
                for (int i = 0; i < 20; i++)
                {
                    ApplicationTab block = nucore.GetCurrentFWTAbList_byPos(this, i);
                    this.devinfo.security.lock_functions_manlvl.blocks.SaveInFile(bw, block);
                }
                this.devinfo.security.lock_functions_manlvl.features.SaveInFile(bw);

                // The firmware lock features, the LCD password and the Bluetooth settings follow
                // the manufacturer-level features.
                this.devinfo.fwInfo.lock_features.SaveInFile(bw);

                bw.Write(this.devinfo.security.LCDpswd);

                bw.Write(this.bluetooth.pincode);
                bw.Write(this.bluetooth.bEnable ? 1 : 0);
                bw.Write(this.bluetooth.bAutoVisible ? 1 : 0);

                // The runtime state flags are mixed with bFinalized and keepalive.Disabled in one
                // run of 1/0 ints. cpu_load is written last in its own type.
                bw.Write(this.devinfo.state.bRTInfo_LowPower ? 1 : 0);
                bw.Write(this.devinfo.state.bCPUOverload ? 1 : 0);
                bw.Write(this.devinfo.state.bStreaming ? 1 : 0);
                bw.Write(this.devinfo.bFinalized ? 1 : 0);
                bw.Write(this.devinfo.state.bSPDIF_datapresent ? 1 : 0);
                bw.Write(this.devinfo.state.bIdentify ? 1 : 0);
                bw.Write(this.keepalive.Disabled ? 1 : 0);
                bw.Write(this.devinfo.state.bExtConnected ? 1 : 0);
                bw.Write(this.devinfo.state.cpu_load);

                // Exactly 13 license entries are written. lic_array must hold at least 13.
                for(int i=0; i<13; i++)
                {
                    bw.Write(devinfo.lic_array[i]);
                }
            }

            // save block parameters
            foreach (GenericBlockParams p in block_list)
            {
                // Bypass flags form one int for each block, memory and module slot. With 2
                // memories and NumModMax 8, that is 16 ints per block. All blocks' bypass flags
                // come before any hidden flags.
                for (int lv = 0; lv < NUM_LIVEMEM; lv++)
                {
                    for (int i = 0; i < NumModMax; i++)
                    {
                        bool bypassed = p.GetBypass(lv, i);
                        bw.Write(bypassed ? 1 : 0);
                    }
                }
            }
            // Hidden flags repeat the same block, memory and module layout as the bypass pass.
            foreach (GenericBlockParams p in block_list)
            {
                for (int lv = 0; lv < NUM_LIVEMEM; lv++)
                {
                    for (int i = 0; i < NumModMax; i++)
                    {
                        bool hidden = p.GetHidden(lv, i);
                        bw.Write(hidden ? 1 : 0);
                    }
                }
            }

            // Sources are written before zones. Only zones receives mainid.
            this.sources.SaveInFile(bw);
            this.zones.SaveInFile(bw, mainid);
        }
        
        /// <summary>
        /// Writes live-memory data for memory lv and channel ch by block. With ALL, every block is
        /// written. With INPUT or OUTPUT, every block whose direction matches is written and the
        /// loop goes on. For a block that does not pass that test, it is written only when its
        /// my_tab equals tab, and then the loop stops. If nothing matches, nothing is written.
        /// </summary>
        public void SaveLiveMemDataInFile(BinaryWriter bw, int lv, int ch, ApplicationTab tab = ApplicationTab.ALL)
        {
            foreach (GenericBlockParams p in block_list)
            {
                if(tab == ApplicationTab.ALL || (tab == ApplicationTab.INPUT && p.direction == Direction.IN) || (tab == ApplicationTab.OUTPUT && p.direction == Direction.OUT))
                {
                    p.SaveLiveMemDataInFile_Binary(bw, lv, ch);
                } else
                {
                    if(p.my_tab == tab)
                    {
                        p.SaveLiveMemDataInFile_Binary(bw, lv, ch);
                        // The break means only the first block with this tab is written.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same tab filter as SaveLiveMemDataInFile for hardware preset data. There is no
        /// memory index, only the channel.
        /// </summary>
        public void SaveHWPresetDataInFile(BinaryWriter bw, int ch, ApplicationTab tab = ApplicationTab.ALL)
        {
            foreach (GenericBlockParams p in block_list)
            {
                if(tab == ApplicationTab.ALL || (tab == ApplicationTab.INPUT && p.direction == Direction.IN) || (tab == ApplicationTab.OUTPUT && p.direction == Direction.OUT))
                {
                    p.SaveHWPresetDataInFile_Binary(bw, ch);
                } else
                {
                    if (p.my_tab == tab)
                    {
                        p.SaveHWPresetDataInFile_Binary(bw, ch);
                        // As above, only the first block whose my_tab matches is written.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same tab filter to write each selected block's link manager state through
        /// linkman.SaveInFile_Binary.
        /// </summary>
        public void SaveLinkBlockInFile(BinaryWriter bw, ApplicationTab tab = ApplicationTab.ALL)
        {
            foreach (GenericBlockParams p in block_list)
            {
                if (tab == ApplicationTab.ALL || (tab == ApplicationTab.INPUT && p.direction == Direction.IN) || (tab == ApplicationTab.OUTPUT && p.direction == Direction.OUT))
                {
                    p.linkman.SaveInFile_Binary(bw);
                } else
                {
                    if (p.my_tab == tab)
                    {
                        p.linkman.SaveInFile_Binary(bw);
                        // Stops after the first block whose my_tab matches.
                        break;
                    }
                }
            }
        }
    }
}
