/*
 * Reads a saved device setup from a binary stream in the exact order it was written, and uses the
 * file revision rev to decide which fields exist, which are read and discarded, and which get
 * defaults. Channel counts are read first and size the loops that follow. Then come
 * per-live-memory pin, module and codec data, the device and board section, preset info, live
 * info, communication and security data, per-block bypass and hidden flags, and finally sources
 * and zones. The device-level sections are skipped entirely when bOnlyPrData is true. Every read
 * moves the stream forward, so one missing or extra read shifts every field after it.
 */
using Shared;
using CommonDefLibrary;
using CommonMsg;
using System;
using System.IO;
using System.ComponentModel;
using System.Windows;

namespace veltaVik
{
    public partial class DeviceParams : INotifyPropertyChanged
    {
        /// <summary>
        /// rev gates each field by comparison with RevChange constants. maxch_legacy is the channel
        /// count used by layouts that predate stored counts. mainid is only passed on to
        /// zones.LoadFromFile. The reader must be positioned at the start of this setup record, and
        /// on return it sits just past the zone data.
        /// </summary>
        public void LoadSystemSetup(BinaryReader br, int rev, int mainid, int maxch_legacy, bool bOnlyPrData = false)
        {
            // These locals only receive values read to move the stream past fields that are no
            // longer used; their contents are never consulted.
            int dummy;
            double dummy_d;
            // The live-memory count is always read so the stream stays aligned. For files older
            // than M22COMPATIBILITY the stored value is then replaced by 6, so a file holding 4
            // still loads six live memories.
            int ipmax = br.ReadInt32();
            if (rev < RevChange.M22COMPATIBILITY) ipmax = 6;
            // Every per-live-memory loop below runs ipmax times, covering pin data, module data,
            // bypass and hidden flags, zone creation and live_info.
            devinfo.fwInfo.num_livemem = ipmax;
            // Number of internal elements
            int tmp_pinin = Math.Min(32, maxch_legacy);
            // Like tmp_pinin above, these defaults apply only when the file has no stored counts.
            // Each is maxch_legacy capped at 32, so 16 gives 16 and 48 gives 32.
            int tmp_pinout = Math.Min(32, maxch_legacy);
            int tmp_inmod = Math.Min(32, maxch_legacy);
            int tmp_outmod = Math.Min(32, maxch_legacy);
            int tmp_hw_in = Math.Min(32, maxch_legacy);
            int tmp_hw_out = Math.Min(32, maxch_legacy);
            // The aux counts default to 16 whatever maxch_legacy is.
            int tmp_aux_ad = 16;
            int tmp_aux_in = 16;
            int tmp_aux_out = 16;
            // From NUMCHSW_MAX_OPT the nine counts are stored in this fixed order and replace the
            // defaults.
            if (rev >= RevChange.NUMCHSW_MAX_OPT)
            {
                tmp_pinin = br.ReadInt32();
                tmp_pinout = br.ReadInt32();
                tmp_inmod = br.ReadInt32();
                tmp_outmod = br.ReadInt32();
                tmp_hw_in = br.ReadInt32();
                tmp_hw_out = br.ReadInt32();
                tmp_aux_ad = br.ReadInt32();
                tmp_aux_in = br.ReadInt32();
                tmp_aux_out = br.ReadInt32();
            }
            // The counts are copied into devinfo here. When the device section is read later, some
            // of them are overwritten again, but the local tmp_ values keep sizing the loops in
            // this method.
            devinfo.fwInfo.num_pinin = tmp_pinin;
            devinfo.fwInfo.num_pinout = tmp_pinout;
            devinfo.fwInfo.num_inmod = tmp_inmod;
            devinfo.fwInfo.num_outmod = tmp_outmod;
            devinfo.boardInfo.num_HW_in = tmp_hw_in;
            devinfo.boardInfo.num_HW_out = tmp_hw_out;
            devinfo.boardInfo.num_aux_ad = tmp_aux_ad;
            devinfo.boardInfo.num_aux_in = tmp_aux_in;
            devinfo.boardInfo.num_aux_out = tmp_aux_out;
            // Reallocation happens only when bNUMCHSW_MAX_default is set. It sits after the counts
            // are stored in devinfo and before the loops below write into pin_input, pin_output
            // and the module arrays.
            if (bNUMCHSW_MAX_default)
            {
                InitAlloc_NUMCHSW_MAX_Depending();
                devinfo.fwInfo.InitAllocVect();
                devinfo.boardInfo.InitAllocVect();
            }

            // PIN params
            for (int ipr = 0; ipr < ipmax; ipr++)
            {
                // Each input record holds enable, mute, solo, codec gain, line boost, an unused
                // int in older files, the label, the source index and the source side. Fields that
                // a given revision lacks get fixed defaults.
                for (int ich = 0; ich < tmp_pinin; ich++)
                {
                    // Booleans are stored as 32-bit ints, and only the value 1 reads as true; 0 or
                    // any other value gives false. The same convention applies throughout this
                    // method.
                    pin_input[ipr][ich].enable = (br.ReadInt32() == 1) ? true : false;
                    pin_input[ipr][ich].mute = (br.ReadInt32() == 1) ? true : false;
                    if (rev >= RevChange.MATRIX_MOD) pin_input[ipr][ich].solo = (br.ReadInt32() == 1) ? true : false;
                    else pin_input[ipr][ich].solo = false;
                    pin_input[ipr][ich].codec.gain = br.ReadDouble();
                    pin_input[ipr][ich].codec.bLineBoost = (br.ReadInt32() == 1) ? true : false;
                    // Files before ALLDATAINPRESET carry an extra int here. It is consumed only to
                    // keep alignment.
                    if (rev < RevChange.ALLDATAINPRESET)
                        dummy = br.ReadInt32();
                    Utility.LoadStringFromFile(br, ref pin_input[ipr][ich].label, CommonDef.DSPNAME_MAXLEN);
                    // -1 marks an input with no stored source index.
                    if (rev >= RevChange.SOURCESnMORE) pin_input[ipr][ich].source_idx = br.ReadInt32();
                    else pin_input[ipr][ich].source_idx = -1;
                    if (rev >= RevChange.MATRIX_MOD) pin_input[ipr][ich].source_side = (ZoneSideType)br.ReadInt32();
                    else pin_input[ipr][ich].source_side = ZoneSideType.APPLIED_TO_NONE;
                }
                // Each output record holds enable, mute and solo, an optional amplifier powermute,
                // the label, limiter settings with unused doubles mixed in, the output module and
                // the passthrough index.
                for (int ich = 0; ich < tmp_pinout; ich++)
                {
                    pin_output[ipr][ich].enable = (br.ReadInt32() == 1) ? true : false;
                    if (rev >= RevChange.MATRIX_MOD)
                    {
                        pin_output[ipr][ich].mute = (br.ReadInt32() == 1) ? true : false;
                        pin_output[ipr][ich].solo = (br.ReadInt32() == 1) ? true : false;
                    }
                    else
                    {
                        pin_output[ipr][ich].mute = false;
                        pin_output[ipr][ich].solo = false;
                    }
                    // In files before AMPLIENABLE_osLV the powermute flag sits inside each live
                    // memory's output record. pin_amplifier is indexed by channel only, so each
                    // pass overwrites it and the last live memory wins; with ipmax 6 the value
                    // from ipr 5 remains.
                    if(rev < RevChange.AMPLIENABLE_osLV)
                        pin_amplifier[ich].powermute = (br.ReadInt32() == 1) ? true : false;
                    if (rev < RevChange.ALLDATAINPRESET)
                        dummy = br.ReadInt32();
                    Utility.LoadStringFromFile(br, ref pin_output[ipr][ich].label, CommonDef.DSPNAME_MAXLEN);
                    pin_output[ipr][ich].ampl.bLimiterEnable = (br.ReadInt32() == 1) ? true : false;
                    pin_output[ipr][ich].ampl.limiter.thPeak = br.ReadDouble();
                    pin_output[ipr][ich].ampl.limiter.thRMS = br.ReadDouble();
                    // The doubles read into dummy_d here and below hold positions between limiter
                    // values and are discarded.
                    dummy_d = br.ReadDouble();
                    pin_output[ipr][ich].ampl.limiter.release_time = br.ReadDouble();
                    dummy_d = br.ReadDouble();
                    pin_output[ipr][ich].ampl.limiter.lookahead_time = br.ReadDouble();
                    // The attack-time pair exists only from ATTACKTIME. Older files leave
                    // attack_time at whatever value it already had.
                    if (rev >= RevChange.ATTACKTIME)
                    {
                        dummy_d = br.ReadDouble();
                        pin_output[ipr][ich].ampl.limiter.attack_time = br.ReadDouble();
                    }
                    // Without a stored module index, output n maps to output module n.
                    if (rev >= RevChange.MATRIX_MOD) pin_output[ipr][ich].outmod = br.ReadInt32();
                    else pin_output[ipr][ich].outmod = ich;
                    // -1 marks an output with no passthrough.
                    if (rev >= RevChange.PIN_PASSTHROUGH) pin_output[ipr][ich].pt_index = br.ReadInt32();
                    else pin_output[ipr][ich].pt_index = -1;
                }

                // From ALLDATAINPRESET, module mutes and codec settings are stored per live memory
                // inside this loop. Older files store module mutes once, after the loop.
                if (rev >= RevChange.ALLDATAINPRESET)
                {
                    // Between ALLDATAINPRESET and MATRIX_MOD, only mute lists of maxch_legacy
                    // entries are stored. The zone fields are set to uint.MaxValue and
                    // APPLIED_TO_NONE, and uint.MaxValue is the value the zone pass at the end
                    // skips.
                    if(rev < RevChange.MATRIX_MOD)
                    {
                        for (int ich = 0; ich < maxch_legacy; ich++) module_input[ipr][ich].bMute = (br.ReadInt32() == 1) ? true : false;
                        for (int ich = 0; ich < maxch_legacy; ich++) module_output[ipr][ich].bMute = (br.ReadInt32() == 1) ? true : false;
                        for (int ich = 0; ich < maxch_legacy; ich++)
                        {
                            module_input[ipr][ich].zone_id = uint.MaxValue;
                            module_input[ipr][ich].zone_type = ZoneSideType.APPLIED_TO_NONE;
                            module_input[ipr][ich].zone_xotype = ZoneXoverType.APPLIED_TO_NONE;
                            module_output[ipr][ich].zone_id = uint.MaxValue;
                            module_output[ipr][ich].zone_type = ZoneSideType.APPLIED_TO_NONE;
                            module_output[ipr][ich].zone_xotype = ZoneXoverType.APPLIED_TO_NONE;
                        }
                    }
                    else
                    {
                        // From MATRIX_MOD each module record is mute, zone id as uint, side type
                        // and crossover type. Input records are counted by tmp_inmod and output
                        // records by tmp_outmod.
                        for (int ich = 0; ich < tmp_inmod; ich++)
                        {
                            module_input[ipr][ich].bMute = (br.ReadInt32() == 1) ? true : false;
                            module_input[ipr][ich].zone_id = br.ReadUInt32();
                            module_input[ipr][ich].zone_type = (ZoneSideType)br.ReadInt32();
                            module_input[ipr][ich].zone_xotype = (ZoneXoverType)br.ReadInt32();
                        }
                        for (int ich = 0; ich < tmp_outmod; ich++)
                        {
                            module_output[ipr][ich].bMute = (br.ReadInt32() == 1) ? true : false;
                            module_output[ipr][ich].zone_id = br.ReadUInt32();
                            module_output[ipr][ich].zone_type = (ZoneSideType)br.ReadInt32();
                            module_output[ipr][ich].zone_xotype = (ZoneXoverType)br.ReadInt32();
                        }
                    }
                    // Codec
                    for (int ich = 0; ich < tmp_pinin; ich++)
                    {
                        // The input codec record is phantom gain, then three flags, then a
                        // balanced flag from CODEC_BALUNBAL. In older files bBalanced is left
                        // unchanged.
                        pin_input[ipr][ich].codec.phGain = br.ReadDouble();
                        pin_input[ipr][ich].codec.bPhantom = (br.ReadInt32() == 1) ? true : false;
                        pin_input[ipr][ich].codec.bPhReduction = (br.ReadInt32() == 1) ? true : false;
                        pin_input[ipr][ich].codec.bSPDIFtoslink = (br.ReadInt32() == 1) ? true : false;
                        if(rev >= RevChange.CODEC_BALUNBAL) pin_input[ipr][ich].codec.bBalanced = (br.ReadInt32() == 1) ? true : false;
                    }
                    for (int ich = 0; ich < tmp_pinout; ich++)
                    {
                        // Output codec data comes next in the same live-memory pass, followed by
                        // older amplifier fields.
                        pin_output[ipr][ich].codec.gain = br.ReadDouble();
                        pin_output[ipr][ich].codec.bSPDIFtoslink = (br.ReadInt32() == 1) ? true : false;
                        if (rev >= RevChange.CODEC_BALUNBAL) pin_output[ipr][ich].codec.bBalanced = (br.ReadInt32() == 1) ? true : false;
                        // Ampli
                        if (rev < RevChange.AMPLIENABLE_osLV)
                        {
                            pin_amplifier[ich].powerdown = (br.ReadInt32() == 1) ? true : false;
                            pin_amplifier[ich].enable = (br.ReadInt32() == 1) ? true : false;
                        }
                        // Before MOVEGAINAMPLI a gain is stored for every live memory. Only live
                        // memory 0's value is kept and the rest are read and dropped. Later files
                        // store the gain once in the device section.
                        if (rev < RevChange.MOVEGAINAMPLI)
                        {
                            double gain_dummy = br.ReadDouble();
                            if (ipr == 0) pin_amplifier[ich].gain = gain_dummy;
                        }
                    }
                }
                // Files in the CHANNELSOLO to MATRIX_MOD range store solo flags as separate
                // maxch_legacy lists. These replace the false values set in the pin records above.
                if (rev >= RevChange.CHANNELSOLO && rev < RevChange.MATRIX_MOD)
                {
                    for (int ich = 0; ich < maxch_legacy; ich++) pin_input[ipr][ich].solo = (br.ReadInt32() == 1) ? true : false;
                    for (int ich = 0; ich < maxch_legacy; ich++) pin_output[ipr][ich].solo = (br.ReadInt32() == 1) ? true : false;
                }
                // Two lists of maxch_legacy ints exist only in the SPLITLIMITERnCOMPR to
                // MULTILIMITER range, and they are skipped.
                if (rev >= RevChange.SPLITLIMITERnCOMPR && rev < RevChange.MULTILIMITER)
                {
                    for (int ich = 0; ich < maxch_legacy; ich++) dummy = br.ReadInt32();
                    for (int ich = 0; ich < maxch_legacy; ich++) dummy = br.ReadInt32();
                }
            }

            // Older files store module mutes once, after all live memories. They are loaded into
            // memory 0 and copied to memories 1 through ipmax-1, so with ipmax 6 memories 1 to 5
            // mirror memory 0.
            if (rev < RevChange.ALLDATAINPRESET)
            {
                for (int ich = 0; ich < maxch_legacy; ich++) module_input[0][ich].bMute = (br.ReadInt32() == 1) ? true : false;
                for (int ich = 0; ich < maxch_legacy; ich++) module_output[0][ich].bMute = (br.ReadInt32() == 1) ? true : false;
                for (int ipr = 1; ipr < ipmax; ipr++)
                {
                    for (int ich = 0; ich < maxch_legacy; ich++)
                    {
                        module_input[ipr][ich].bMute = module_input[0][ich].bMute;
                        module_output[ipr][ich].bMute = module_output[0][ich].bMute;
                    }
                }
            }

            // When bOnlyPrData is true none of the following is read, and the next read is the
            // preset section. This only lines up with a stream that has no device section at this
            // point.
            if (!bOnlyPrData)
            {
                if (rev >= RevChange.HWPRESET)
                {
                    // From HWPRESET one flag is stored and handed to SetHWLimiterAlignment with
                    // false as the second argument.
                    bool bEditChecked = (br.ReadInt32() == 1) ? true : false;
                    SetHWLimiterAlignment(bEditChecked, false);
                }
                // From MOVEGAINAMPLI the amplifier data is stored once per output rather than per
                // live memory, with fields added by later revisions. The count is tmp_pinout.
                if (rev >= RevChange.MOVEGAINAMPLI)
                {
                    for (int ich = 0; ich < tmp_pinout; ich++)
                    {
                        pin_amplifier[ich].gain = br.ReadDouble();
                        if (rev >= RevChange.AMPLAVAILABLELIST) pin_amplifier[ich].maxvolt = br.ReadDouble();
                        if (rev >= RevChange.LOADSAVE_BUGFIXING)
                        {
                            pin_amplifier[ich].mode = br.ReadInt32();
                            pin_amplifier[ich].resistance = br.ReadInt32();
                        }
                        if (rev >= RevChange.AMPLI_InIMPEDENCE)
                        {
                            pin_amplifier[ich].impedance = br.ReadDouble();
                        }
                        if (rev >= RevChange.AMPLIENABLE_osLV)
                        {
                            pin_amplifier[ich].powermute = (br.ReadInt32() == 1) ? true : false;
                            pin_amplifier[ich].powerdown = (br.ReadInt32() == 1) ? true : false;
                            pin_amplifier[ich].enable = (br.ReadInt32() == 1) ? true : false;
                        }
                    }
                }
                // Gender and Inconsistent are stored as int enum values.
                devinfo.Gender = (DeviceGender)br.ReadInt32();
                devinfo.Inconsistent = (InconsistentState)br.ReadInt32();
                devinfo.IsSync = (br.ReadInt32() == 1) ? true : false;
                // devinfo FwInfo
                devinfo.fwInfo.version.Load(br);
                // patch_rev and bootloader_rev default to 0 when the file predates them.
                if (rev >= RevChange.FWPATCH_REV) devinfo.fwInfo.patch_rev = br.ReadInt32();
                else devinfo.fwInfo.patch_rev = 0;
                if (rev >= RevChange.DEVLOG_MOREINFO2)
                    devinfo.fwInfo.bootloader_rev = br.ReadInt32();
                else devinfo.fwInfo.bootloader_rev = 0;
                // devinfo Board Info
                devinfo.boardInfo.SN = br.ReadUInt64();
                if (rev >= RevChange.DAUGHTERSN)
                    devinfo.boardInfo.daughterSN = br.ReadUInt64();
                // The hardware counts are read again here and overwrite the header values in
                // devinfo. The routing loops further down still use the header's tmp_hw_in and
                // tmp_hw_out.
                devinfo.boardInfo.num_HW_in = br.ReadInt32();
                devinfo.boardInfo.num_HW_out = br.ReadInt32();
                // Before NUMPINMAXFW the pin counts are not stored and are taken from the hardware
                // counts just read.
                if (rev < RevChange.NUMPINMAXFW)
                {
                    devinfo.fwInfo.num_pinin = devinfo.boardInfo.num_HW_in;
                    devinfo.fwInfo.num_pinout = devinfo.boardInfo.num_HW_out;
                }
                else
                {
                    devinfo.fwInfo.num_pinin = br.ReadInt32();
                    devinfo.fwInfo.num_pinout = br.ReadInt32();
                }
                devinfo.fwInfo.num_inmod = br.ReadInt32();
                devinfo.fwInfo.num_outmod = br.ReadInt32();
                // The light module counts are read only from OUTMODULELIGHT; otherwise the earlier
                // values stay.
                if (rev >= RevChange.OUTMODULELIGHT)
                {
                    devinfo.fwInfo.num_inmod_light = br.ReadInt32();
                    devinfo.fwInfo.num_outmod_light = br.ReadInt32();
                }
                // These capability flags are single-byte booleans (ReadBoolean), unlike the
                // int-encoded flags elsewhere. The one exception is available_perceptblock, which
                // is an int enum read in the middle of them.
                if (rev >= RevChange.SAVE_AVAILABLE_FWINFO)
                {
                    devinfo.fwInfo.available_LCD = br.ReadBoolean();
                    devinfo.fwInfo.available_standBy_manual = br.ReadBoolean();
                    devinfo.fwInfo.available_standBy_auto = br.ReadBoolean();
                    devinfo.fwInfo.available_amplistandBy_auto = br.ReadBoolean();
                    devinfo.fwInfo.available_LowPowerRTInfo = br.ReadBoolean();
                    devinfo.fwInfo.available_thermalMonitor = br.ReadBoolean();
                    devinfo.fwInfo.available_logevent = br.ReadBoolean();
                    devinfo.fwInfo.available_perceptblock = (AvailablePerceptBlock)br.ReadInt32();
                    devinfo.fwInfo.available_HLProtocol = br.ReadBoolean();
                }
                devinfo.fwInfo.num_preset = br.ReadInt32();
                // Files before _16CHANNEL get a FIR maximum order of 2047. The value, stored or
                // default, is passed below to whichever of firin and firout exist.
                if (rev >= RevChange._16CHANNEL)
                    devinfo.fwInfo.fir_ordermax = br.ReadInt32();
                else
                    devinfo.fwInfo.fir_ordermax = 2047;
                // Files before PERCEPT_SUBSWEEP get defaults of 16384 for the sweep length and 32
                // for the loop path.
                if (rev >= RevChange.PERCEPT_SUBSWEEP)
                {
                    devinfo.fwInfo.maxsweep_len = br.ReadInt32();
                    devinfo.fwInfo.testloopIO_maxpath = br.ReadInt32();
                }
                else
                {
                    devinfo.fwInfo.maxsweep_len = 16384;
                    devinfo.fwInfo.testloopIO_maxpath = 32;
                }
                if (firin != null) firin.InitLimitVal(devinfo.fwInfo.fir_ordermax);
                if (firout != null) firout.InitLimitVal(devinfo.fwInfo.fir_ordermax);
                // -1.0 marks out_level_deprecated as absent.
                if (rev >= RevChange.NMIDENT)
                    devinfo.fwInfo.out_level_deprecated = br.ReadDouble();
                else
                    devinfo.fwInfo.out_level_deprecated = -1.0d;
                // From NUMCHSW_MAX_OPT all input codec references come first, counted by NumPinIn,
                // followed by all output references, counted by NumPinOut. From OUTCHLEVEL onwards
                // the older layout alternates input and output per channel for maxch_legacy
                // channels.
                if (rev >= RevChange.NUMCHSW_MAX_OPT)
                {
                    for (int iopt = 0; iopt < NumPinIn; iopt++) devinfo.fwInfo.incodec_ref[iopt].LoadFromFile(br, rev);
                    for (int iopt = 0; iopt < NumPinOut; iopt++) devinfo.fwInfo.outcodec_ref[iopt].LoadFromFile(br, rev);
                }
                else if (rev >= RevChange.OUTCHLEVEL)
                {
                    for (int iopt = 0; iopt < maxch_legacy; iopt++)
                    {
                        // Within the older alternating layout there are three sub-forms: full
                        // records from CODEC_REFfromDEVICE, three voltage doubles from
                        // CODEC_VOLTREF, and nothing stored before that.
                        if (rev >= RevChange.CODEC_REFfromDEVICE)
                        {
                            devinfo.fwInfo.incodec_ref[iopt].LoadFromFile(br, rev);
                            devinfo.fwInfo.outcodec_ref[iopt].LoadFromFile(br, rev);
                        }
                        else if (rev >= RevChange.CODEC_VOLTREF)
                        {
                            // Reset supplies defaults for every field, and then only the three
                            // stored doubles are applied, read in this order: output maxvolt,
                            // input volt_ref, output volt_ref.
                            devinfo.fwInfo.incodec_ref[iopt].Reset(); // set default (only volt included)
                            devinfo.fwInfo.outcodec_ref[iopt].Reset(); // set default (only volt included)
                            devinfo.fwInfo.outcodec_ref[iopt].maxvolt = br.ReadDouble();
                            devinfo.fwInfo.incodec_ref[iopt].volt_ref = br.ReadDouble();
                            devinfo.fwInfo.outcodec_ref[iopt].volt_ref = br.ReadDouble();
                        }
                        else
                        {
                            devinfo.fwInfo.incodec_ref[iopt].Reset(); // set default
                            devinfo.fwInfo.outcodec_ref[iopt].Reset(); // set default
                        }
                    }
                }
                else
                {
                    for (int iopt = 0; iopt < maxch_legacy; iopt++)
                    {
                        devinfo.fwInfo.incodec_ref[iopt].Reset(); // set default
                        devinfo.fwInfo.outcodec_ref[iopt].Reset(); // set default
                    }
                }
                // Four ints in files before ALLDATAINPRESET are skipped.
                if (rev < RevChange.ALLDATAINPRESET)
                {
                    dummy = br.ReadInt32();
                    dummy = br.ReadInt32();
                    dummy = br.ReadInt32();
                    dummy = br.ReadInt32();
                }
                // devinfo Board Info
                devinfo.boardInfo.CoreVer = br.ReadByte();
                devinfo.boardInfo.BoardVer = br.ReadByte();
                // BoardFamily and HWFix_Revision are read only from their revisions; otherwise
                // they keep their current values.
                if (rev >= RevChange.BOARD_FAMILY)
                {
                    devinfo.boardInfo.BoardFamily = br.ReadByte();
                }
                if (rev >= RevChange.FIXHWREVISION)
                {
                    devinfo.boardInfo.HWFix_Revision = br.ReadInt32();
                }

                // Before HWPRESET the firmware type is five characters converted by
                // GetFirmwareType_fromCaption. ReadChars counts characters rather than bytes, so
                // the bytes consumed depend on the reader's encoding.
                if (rev < RevChange.HWPRESET)
                {
                    char[] FeatureCode = br.ReadChars(5);
                    devinfo.fwInfo.type = Utility.GetFirmwareType_fromCaption(FeatureCode);
                }
                else
                {
                    devinfo.fwInfo.type = (FWType)br.ReadInt32();
                }
                // temp_info
                devinfo.ID = br.ReadInt32();
                // LoadStringFromFile fills a string through a ref parameter, so the name goes into
                // a local first and is then assigned to devinfo.Name.
                string tstr = string.Empty;
                Utility.LoadStringFromFile(br, ref tstr, CommonDef.DSPNAME_MAXLEN);
                devinfo.Name = tstr;
                // This sample rate is used below to index availableSR when the file lacks
                // availability tables.
                devinfo.audio_settings.SampleRate = (SampleRateEnum)br.ReadInt32();
                if (rev >= RevChange.DEVICEGAIN)
                {
                    // master_gain is stored as a 4-byte float, unlike the double gains elsewhere.
                    devinfo.master_gain = br.ReadSingle();
                }
                if (rev < RevChange.ALLDATAINPRESET)
                {
                    dummy = br.ReadInt32();
                    dummy = br.ReadInt32();
                }
                // hwinfo
                if (rev >= RevChange.ALLDATAINPRESET)
                {
                    // The board identifiers are single bytes, and BTModel is present only from
                    // BTMODEL.
                    devinfo.boardInfo.DSPModel = br.ReadByte();
                    devinfo.boardInfo.MCUModel = br.ReadByte();
                    devinfo.boardInfo.FlashModel = br.ReadByte();
                    devinfo.boardInfo.clock = br.ReadByte();
                    if (rev >= RevChange.BTMODEL)
                        devinfo.boardInfo.BTModel = br.ReadByte();
                    devinfo.boardInfo.manufacturer_id = br.ReadInt32();
                    // The model name is limited to 20 characters, not DSPNAME_MAXLEN.
                    Utility.LoadStringFromFile(br, ref devinfo.boardInfo.model_name, 20);
                    devinfo.boardInfo.comm_interface.bRS232 = (br.ReadInt32() == 1) ? true : false;
                    devinfo.boardInfo.comm_interface.bRS485 = (br.ReadInt32() == 1) ? true : false;
                    devinfo.boardInfo.comm_interface.bUSB = (br.ReadInt32() == 1) ? true : false;
                    devinfo.boardInfo.comm_interface.bEthernet = (br.ReadInt32() == 1) ? true : false;
                    if (rev >= RevChange.LICENCE)
                    {
                        devinfo.boardInfo.comm_interface.bBluetooth = (br.ReadInt32() == 1) ? true : false;
                        // When Bluetooth is flagged but no model was stored or read, BTModel is
                        // set to 1.
                        if (devinfo.boardInfo.comm_interface.bBluetooth == true && devinfo.boardInfo.BTModel == 0) devinfo.boardInfo.BTModel = 1;
                    }
                    // Each routing entry is IDtype, idx and ch. Amplifier and DAC entries run over
                    // tmp_hw_out and ADC entries over tmp_hw_in.
                    for (int i = 0; i < tmp_hw_out; i++)
                    {
                        devinfo.boardInfo.pin_amplifier[i].IDtype = br.ReadInt32();
                        devinfo.boardInfo.pin_amplifier[i].idx = br.ReadInt32();
                        devinfo.boardInfo.pin_amplifier[i].ch = br.ReadInt32();
                    }
                    for (int i = 0; i < tmp_hw_out; i++)
                    {
                        devinfo.boardInfo.pin_dac[i].IDtype = br.ReadInt32();
                        devinfo.boardInfo.pin_dac[i].idx = br.ReadInt32();
                        devinfo.boardInfo.pin_dac[i].ch = br.ReadInt32();
                    }
                    for (int i = 0; i < tmp_hw_in; i++)
                    {
                        devinfo.boardInfo.pin_adc[i].IDtype = br.ReadInt32();
                        devinfo.boardInfo.pin_adc[i].idx = br.ReadInt32();
                        devinfo.boardInfo.pin_adc[i].ch = br.ReadInt32();
                    }
                }
                // Premic routing uses the same three-int entries, counted by tmp_hw_in, from
                // PREMIC_LIB.
                if (rev >= RevChange.PREMIC_LIB)
                {
                    for (int i = 0; i < tmp_hw_in; i++)
                    {
                        devinfo.boardInfo.pin_premic[i].IDtype = br.ReadInt32();
                        devinfo.boardInfo.pin_premic[i].idx = br.ReadInt32();
                        devinfo.boardInfo.pin_premic[i].ch = br.ReadInt32();
                    }
                }
                // These sub-objects read their own layouts and receive rev so they can apply the
                // same revision gating.
                if (rev >= RevChange.GPIO_CONFIG)
                {
                    gpio.LoadFromFile(br, rev);
                }
                if (rev >= RevChange.HWPRESET)
                {
                    extHWctr.LoadFromFile(br, rev);
                }
                if (rev >= RevChange.STANDBY_PARAMS)
                {
                    devinfo.audio_settings.standby.LoadFromFile(br, rev);
                }
                if (rev >= RevChange.AMPLISTANDBY)
                {
                    devinfo.audio_settings.amplistandby.LoadFromFile(br, rev);
                }
                // Three ints per legacy channel exist only in the AMPLICONFIGURATION to
                // NEW_AMPLIMANAGER range, and they are discarded.
                if (rev >= RevChange.AMPLICONFIGURATION && rev < RevChange.NEW_AMPLIMANAGER)
                {
                    for (int x = 0; x < maxch_legacy; x++)
                    {
                        dummy = br.ReadInt32();
                        dummy = br.ReadInt32();
                        dummy = br.ReadInt32();
                    }
                }
                // From FRAMESIZE the file stores the frame size and then 20 availability flags
                // each for frame sizes and sample rates.
                if (rev >= RevChange.FRAMESIZE)
                {
                    devinfo.audio_settings.FrameSize = (FrameSizeEnum)br.ReadInt32();
                    for (int i = 0; i < 20; i++)
                        devinfo.fwInfo.availableFS[i] = (br.ReadInt32() == 1) ? true : false;
                    for (int i = 0; i < 20; i++)
                        devinfo.fwInfo.availableSR[i] = (br.ReadInt32() == 1) ? true : false;
                }
                else
                {
                    // Without stored tables, the frame size becomes SAMPLES_64 and the only
                    // entries marked available are that frame size and the loaded sample rate.
                    // SAMPLES_128 is added when the board clock equals BOARD_HAVE_84.
                    devinfo.audio_settings.FrameSize = FrameSizeEnum.SAMPLES_64;
                    Array.Clear(devinfo.fwInfo.availableFS, 0, 20);
                    devinfo.fwInfo.availableFS[(int)FrameSizeEnum.SAMPLES_64] = true;
                    Array.Clear(devinfo.fwInfo.availableSR, 0, 20);
                    devinfo.fwInfo.availableSR[(int)devinfo.audio_settings.SampleRate] = true;
                    if (devinfo.boardInfo.clock == (int)BoardClock.BOARD_HAVE_84)
                        devinfo.fwInfo.availableFS[(int)FrameSizeEnum.SAMPLES_128] = true;
                }
                if (rev >= RevChange.MICFRONTREAR)
                {
                    devinfo.audio_settings.bMicFront = (br.ReadInt32() == 1) ? true : false;
                    devinfo.audio_settings.bSRDante = (br.ReadInt32() == 1) ? true : false;
                }
                // The aux counts are re-read into devinfo, but the loops use the header's tmp_aux_
                // values. Each aux entry is only IDtype and ch, with no idx.
                if (rev >= RevChange.AMPLI_PINAUX)
                {
                    devinfo.boardInfo.num_aux_ad = br.ReadInt32();
                    devinfo.boardInfo.num_aux_in = br.ReadInt32();
                    devinfo.boardInfo.num_aux_out = br.ReadInt32();
                    for (int i = 0; i < tmp_aux_in; i++)
                    {
                        devinfo.boardInfo.pin_aux_in[i].IDtype = br.ReadInt32();
                        devinfo.boardInfo.pin_aux_in[i].ch = br.ReadInt32();
                    }
                    for (int i = 0; i < tmp_aux_out; i++)
                    {
                        devinfo.boardInfo.pin_aux_out[i].IDtype = br.ReadInt32();
                        devinfo.boardInfo.pin_aux_out[i].ch = br.ReadInt32();
                    }
                    for (int i = 0; i < tmp_aux_ad; i++)
                    {
                        devinfo.boardInfo.pin_aux_ad[i].IDtype = br.ReadInt32();
                        devinfo.boardInfo.pin_aux_ad[i].ch = br.ReadInt32();
                    }
                }
                // Workspace position is stored as two doubles from WORKSPACE.
                if (rev >= RevChange.WORKSPACE)
                {
                    devinfo.PositionLeft = br.ReadDouble();
                    devinfo.PositionTop = br.ReadDouble();
                }
            }

            // The preset table is reallocated in both modes. With bOnlyPrData, num_preset is
            // whatever devinfo already held, because the device section was not read.
            InitAllocPresetInfo();
            int ipre_max = devinfo.fwInfo.num_preset;
            // From LOADSAVE_BUGFIXING the file stores its own preset count. Presets at or beyond
            // num_preset are read and discarded, so a file with 60 against a device with 50 loads
            // 50 and skips 10. Older files always use num_preset.
            if (rev >= RevChange.LOADSAVE_BUGFIXING) ipre_max = br.ReadInt32();
            for (int ipre = 0; ipre < ipre_max; ipre++)
            {
                if (ipre < devinfo.fwInfo.num_preset)
                {
                    Utility.LoadStringFromFile(br, ref devinfo.preset_info[ipre].label, CommonDef.DSPNAME_MAXLEN);
                    devinfo.preset_info[ipre].bEmpty = (br.ReadInt32() == 1) ? true : false;
                    if (rev >= RevChange.ALLDATAINPRESET)
                    {
                        devinfo.preset_info[ipre].id = br.ReadUInt32();
                        // mapsize defaults to the preset's own map_size. From REMOVEZONES the
                        // stored count is used, and entries at or beyond map_size are read without
                        // being stored.
                        int mapsize = devinfo.preset_info[ipre].map_size;
                        if (rev >= RevChange.REMOVEZONES)
                            mapsize = br.ReadInt32();
                        for (int j = 0; j < mapsize; j++)
                        {
                            bool bUseIndex = (j < devinfo.preset_info[ipre].map_size);
                            int tmp_ipmax;
                            // Each list is preceded by its stored length from NUMCHSW_MAX_OPT, or
                            // assumed to be maxch_legacy before that. min(stored, array length)
                            // values are kept and the rest skipped; a stored 32 against a 16-long
                            // array keeps 16 and drops 16.
                            int tmp_ipmax_pre = maxch_legacy;
                            if (rev >= RevChange.NUMCHSW_MAX_OPT) tmp_ipmax_pre = br.ReadInt32();
                            // When bUseIndex is false, tmp_ipmax is 0, so the whole list falls
                            // through to the skip loop.
                            tmp_ipmax = (bUseIndex) ? Math.Min(tmp_ipmax_pre, devinfo.preset_info[ipre].map[j].mixer.input.Length) : 0;
                            for (int i = 0; i < tmp_ipmax; i++) devinfo.preset_info[ipre].map[j].mixer.input[i] = (br.ReadInt32() == 1) ? true : false;
                            for (int i = tmp_ipmax; i < tmp_ipmax_pre; i++) br.ReadInt32();
                            tmp_ipmax_pre = maxch_legacy;
                            if (rev >= RevChange.NUMCHSW_MAX_OPT) tmp_ipmax_pre = br.ReadInt32();
                            // band_outch holds ints, not flags, but follows the same length, keep
                            // and skip pattern.
                            tmp_ipmax = (bUseIndex) ? Math.Min(tmp_ipmax_pre, devinfo.preset_info[ipre].map[j].xo_out.band_outch.Length) : 0;
                            for (int i = 0; i < tmp_ipmax; i++) devinfo.preset_info[ipre].map[j].xo_out.band_outch[i] = (int)br.ReadInt32();
                            for (int i = tmp_ipmax; i < tmp_ipmax_pre; i++) br.ReadInt32();
                            tmp_ipmax_pre = maxch_legacy;
                            if (rev >= RevChange.NUMCHSW_MAX_OPT) tmp_ipmax_pre = br.ReadInt32();
                            tmp_ipmax = (bUseIndex) ? Math.Min(tmp_ipmax_pre, devinfo.preset_info[ipre].map[j].xo_out.output.Length) : 0;
                            for (int i = 0; i < tmp_ipmax; i++) devinfo.preset_info[ipre].map[j].xo_out.output[i] = (br.ReadInt32() == 1) ? true : false;
                            for (int i = tmp_ipmax; i < tmp_ipmax_pre; i++) br.ReadInt32();
                            // The xo_in list is stored only from MIXOVER.
                            if (rev >= RevChange.MIXOVER)
                            {
                                tmp_ipmax_pre = maxch_legacy;
                                if (rev >= RevChange.NUMCHSW_MAX_OPT) tmp_ipmax_pre = br.ReadInt32();
                                tmp_ipmax = (bUseIndex) ? Math.Min(tmp_ipmax_pre, devinfo.preset_info[ipre].map[j].xo_in.input.Length) : 0;
                                for (int i = 0; i < tmp_ipmax; i++) devinfo.preset_info[ipre].map[j].xo_in.input[i] = (br.ReadInt32() == 1) ? true : false;
                                for (int i = tmp_ipmax; i < tmp_ipmax_pre; i++) br.ReadInt32();
                            }
                        }
                        // Before PRESETINFO_MEMOPT2 each map was padded up to maxch_legacy
                        // entries. The padding from map_size onward is read as three lists, or
                        // four from MIXOVER, and dropped.
                        if (rev < RevChange.PRESETINFO_MEMOPT2)
                        {
                            for (int j = devinfo.preset_info[ipre].map_size; j < maxch_legacy; j++)
                            {
                                for (int i = 0; i < maxch_legacy; i++) dummy = br.ReadInt32();
                                for (int i = 0; i < maxch_legacy; i++) dummy = br.ReadInt32();
                                for (int i = 0; i < maxch_legacy; i++) dummy = br.ReadInt32();
                                if (rev >= RevChange.MIXOVER)
                                {
                                    for (int i = 0; i < maxch_legacy; i++) dummy = br.ReadInt32();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // This branch is reached only when the file's preset count exceeds num_preset,
                    // which needs LOADSAVE_BUGFIXING, so the id and map size are always present.
                    // The record is read fully and nothing is stored.
                    string str_dummy2 = string.Empty;
                    Utility.LoadStringFromFile(br, ref str_dummy2, CommonDef.DSPNAME_MAXLEN);
                    dummy = br.ReadInt32();
                    br.ReadUInt32(); // UID
                    int _mapsize = br.ReadInt32();
                    // The stored size is clamped to map_size, and the second loop reads the
                    // remainder up to map_size. Each entry is four lists of maxch_legacy ints.
                    _mapsize = Math.Min(_mapsize, devinfo.preset_info[ipre].map_size);
                    for (int j = 0; j < _mapsize; j++)
                    {
                        for (int i = 0; i < maxch_legacy; i++) dummy = br.ReadInt32();
                        for (int i = 0; i < maxch_legacy; i++) dummy = br.ReadInt32();
                        for (int i = 0; i < maxch_legacy; i++) dummy = br.ReadInt32();
                        for (int i = 0; i < maxch_legacy; i++) dummy = br.ReadInt32();
                    }
                    for (int j = _mapsize; j < devinfo.preset_info[ipre].map_size; j++)
                    {
                        for (int i = 0; i < maxch_legacy; i++) dummy = br.ReadInt32();
                        for (int i = 0; i < maxch_legacy; i++) dummy = br.ReadInt32();
                        for (int i = 0; i < maxch_legacy; i++) dummy = br.ReadInt32();
                        for (int i = 0; i < maxch_legacy; i++) dummy = br.ReadInt32();
                    }
                }
            }
            // Before PRESETINFO_MEMOPT1 the preset table was padded to 50 entries. The entries
            // past num_preset are skipped: raw label characters, a flag, and from ALLDATAINPRESET
            // an id plus maxch_legacy map entries.
            if (rev < RevChange.PRESETINFO_MEMOPT1)
            {
                for (int ipre = devinfo.fwInfo.num_preset; ipre < 50; ipre++)
                {
                    char[] dummy_c = new char[CommonDef.DSPNAME_MAXLEN];
                    dummy_c = br.ReadChars(CommonDef.DSPNAME_MAXLEN);
                    dummy = br.ReadInt32();
                    if (rev >= RevChange.ALLDATAINPRESET)
                    {
                        uint dummy2 = br.ReadUInt32();
                        for (int j = 0; j < maxch_legacy; j++)
                        {
                            for (int i = 0; i < maxch_legacy; i++) dummy = br.ReadInt32();
                            for (int i = 0; i < maxch_legacy; i++) dummy = br.ReadInt32();
                            for (int i = 0; i < maxch_legacy; i++) dummy = br.ReadInt32();
                            if (rev >= RevChange.MIXOVER)
                            {
                                for (int i = 0; i < maxch_legacy; i++) dummy = br.ReadInt32();
                            }
                        }
                    }
                }
            }
            // Live info is stored per live memory and read in both modes: preset index, modified
            // flag and empty flag, plus an ignored int before HWPRESET.
            for (int i = 0; i < ipmax; i++)
            {
                devinfo.live_info[i].preset = br.ReadInt32();
                devinfo.live_info[i].bModified = (br.ReadInt32() == 1) ? true : false;
                devinfo.live_info[i].bEmpty = (br.ReadInt32() == 1) ? true : false;
                if(rev < RevChange.HWPRESET)
                    br.ReadInt32(); // force_save (ignored)
            }
            // The communication, security and licence data is read only when the device section is
            // present, and InitAllocParams runs at its end.
            if (!bOnlyPrData)
            {
                dummy = br.ReadInt32();
                devinfo.comm_info.Mode = (CommunicationMode)dummy;
                // The handle is stored as 32 bits and widened to UIntPtr.
                devinfo.comm_info.handle = (UIntPtr)br.ReadUInt32();
                // Each IP address byte is stored as a 4-byte uint and narrowed by the cast, so a
                // stored 300 would become 44 in the default unchecked context. The subnet mask and
                // gateway are stored as raw bytes.
                for (int i = 0; i < 4; i++) devinfo.comm_info.Address[i] = (byte)br.ReadUInt32();
                devinfo.comm_info.subnetmask = br.ReadBytes(4);
                devinfo.comm_info.gateway = br.ReadBytes(4);
                devinfo.comm_info.bUseDHCP = (br.ReadInt32() == 1) ? true : false;
                devinfo.comm_info.macaddress = br.ReadBytes(6);
                // The six password characters are read with ReadChar, so their byte length depends
                // on the reader's encoding.
                for (int i = 0; i < 6; i++) devinfo.security.Password[i] = br.ReadChar();
                devinfo.security.IsLocked = (br.ReadInt32() == 1) ? true : false;
                // The number of stored block locks grows with the revision: 12 before BTAUDIO, 13
                // before ARCHCUSTOM, 15 before PERCEPTBLOCK, and 20 otherwise. Entry i is applied
                // to the tab that GetCurrentFWTAbList_byPos returns for position i.
                int loadlevel_max = 20;
                if (rev < RevChange.BTAUDIO) loadlevel_max = 12;
                else if (rev < RevChange.ARCHCUSTOM) loadlevel_max = 13;
                else if (rev < RevChange.PERCEPTBLOCK) loadlevel_max = 15;
                for (int i = 0; i < loadlevel_max; i++)
                {
                    ApplicationTab t = nucore.GetCurrentFWTAbList_byPos(this, i);
                    LockType dd = LockType.__NULL;
                    dd = (LockType)br.ReadInt32();
                    SetBlockLock(t, dd);
                }
                // The speaker-block lock is stored separately, from ARCHCUSTOM.
                if (rev >= RevChange.ARCHCUSTOM) devinfo.security.lock_functions_pswdlvl.blocks.speakerblock = (LockType)br.ReadInt32();
                devinfo.security.lock_functions_pswdlvl.features.LoadFromFile(br, rev);
                // From ADMINMANLEVEL a second lock set follows. Its count is 13, 15 or 20 by the
                // same thresholds, and for each position the blocks object reads the entry for
                // that tab itself.
                if (rev >= RevChange.ADMINMANLEVEL)
                {
                    loadlevel_max = 20;
                    if(rev < RevChange.ARCHCUSTOM) loadlevel_max = 13;
                    else if(rev < RevChange.PERCEPTBLOCK) loadlevel_max = 15;
                    for (int i = 0; i < loadlevel_max; i++)
                    {
                        ApplicationTab t = nucore.GetCurrentFWTAbList_byPos(this, i);
                        devinfo.security.lock_functions_manlvl.blocks.LoadFromFile(br, t);
                    }
                    devinfo.security.lock_functions_manlvl.features.LoadFromFile(br, rev);
                }
                if (rev >= RevChange.SAVEFWPROT)
                {
                    devinfo.fwInfo.lock_features.LoadFromFile(br, rev);
                }
                // Each of these single values exists only from its own revision; absent ones keep
                // their current values.
                if (rev >= RevChange.LCDPASSWORD) devinfo.security.LCDpswd = br.ReadInt32();
                if (rev >= RevChange.BLUETOOTHPSWD) bluetooth.pincode = br.ReadInt32();
                if (rev >= RevChange.CHECKIMPORT) bluetooth.bEnable = (br.ReadInt32() == 1) ? true : false;
                if (rev >= RevChange.BLUETOOTHPARAMS) bluetooth.bAutoVisible = (br.ReadInt32() == 1) ? true : false;
                if (rev >= RevChange.RTINFOLOWPOWER) devinfo.state.bRTInfo_LowPower = (br.ReadInt32() == 1) ? true : false;
                // Just for compatibility
                dummy = br.ReadInt32(); // buses
                dummy = br.ReadInt32();
                dummy = br.ReadInt32(); // channels
                dummy = br.ReadInt32(); // subch
                dummy = br.ReadInt32(); // keyseq
                dummy = br.ReadInt32(); // reqheat
                // The two streaming ints exist from NEWINFO_STRSTS and are skipped.
                if (rev >= RevChange.NEWINFO_STRSTS)
                {
                    dummy = br.ReadInt32(); // streaming status
                    dummy = br.ReadInt32(); // streaming port
                }
                if (rev >= RevChange.LICENCE)
                {
                    // From LICENCE, 13 licence words are stored as 64-bit values.
                    for (int i = 0; i < 13; i++) devinfo.lic_array[i] = br.ReadUInt64();
                }
                // Parameters are allocated only after all device information has been read.
                InitAllocParams(true, true);
            }

            // ii_end is the number of flags per live memory per block: maxch_legacy before
            // NUMCHSW_MAX_OPT, NumModMax after. ii_ch counts the blocks whose flags were read.
            int ii_ch = 0, ii_end = maxch_legacy;
            if (rev >= RevChange.NUMCHSW_MAX_OPT) ii_end = NumModMax;
            // The blocks are read in block_list order. Tabs introduced after the file's revision
            // are skipped without reading and are not counted. Older files stop after a fixed
            // number of counted blocks.
            foreach (GenericBlockParams _tmpBlock in block_list)
            {
                // this routine must call first than block.Load(BinaryReader,~)
                if (_tmpBlock.my_tab == ApplicationTab.__GDSP_EQIN2
                        && rev < RevChange.EQIN2)
                    continue;
                else if (_tmpBlock.my_tab == ApplicationTab.__OUTMODULE
                       && rev < RevChange.OUTMODULE_BLOCK)
                    continue; // this is for compatibility before RevChange.OUTMODULE_BLOCK
                else if (_tmpBlock.my_tab == ApplicationTab.__PERCEPT
                       && rev < RevChange.PERCEPTBLOCK)
                    continue; // this is for compatibility before RevChange.PERCEPTBLOCK
                // Each block stores ipmax times ii_end int flags; with 6 live memories and 32
                // channels that is 192 reads.
                for (int ipr = 0; ipr < ipmax; ipr++)
                {
                    for (int ich = 0; ich < ii_end; ich++)
                    {
                        bool bByp = (br.ReadInt32() == 1) ? true : false;
                        _tmpBlock.SetBypass(ipr, ich, bByp);
                    }
                }
                ii_ch++;
                // The limits are tested in this order: 12 before EQDYN, 13 before SPEAKERBLOCK, 15
                // before PERCEPTBLOCK. The first one whose revision test and count both match ends
                // the loop.
                if (rev < RevChange.EQDYN && ii_ch >= 12)
                    break;
                else if (rev < RevChange.SPEAKERBLOCK && ii_ch >= 13)
                    break;
                else if (rev < RevChange.PERCEPTBLOCK && ii_ch >= 15)
                    break;
            }

            // Hidden flags cover every block in block_list, with no tab skipping and no count
            // limit, using the same ipmax times ii_end layout.
            if(rev >= RevChange.HIDDENBLOCKS)
            {
                ii_ch = 0;
                foreach (GenericBlockParams _tmpBlock in block_list)
                {
                    for (int ipr = 0; ipr < ipmax; ipr++)
                    {
                        for (int ich = 0; ich < ii_end; ich++)
                        {
                            bool bHidden = (br.ReadInt32() == 1) ? true : false;
                            _tmpBlock.SetHidden(ipr, ich, bHidden);
                        }
                    }
                    ii_ch++;
                }
            }
            // Sources
            sources.LoadFromFile(br, rev);
            // From MATRIX_MOD the zones are loaded and then checked against the input modules'
            // zone ids read earlier.
            if (rev >= RevChange.MATRIX_MOD)
            {
                zones.LoadFromFile(br, rev, mainid);
                // Create Zone for each module
                for (int ipr = 0; ipr < ipmax; ipr++)
                {
                    // The loop runs over NumModIn input modules. Output module zone ids are not
                    // checked here.
                    for (int ich = 0; ich < NumModIn; ich++)
                    {
                        uint my_zone_id = module_input[ipr][ich].zone_id;
                        // uint.MaxValue means no zone. Any other id that zones does not already
                        // hold gets a zone created under that id for this live memory.
                        if (module_input[ipr][ich].zone_id != uint.MaxValue)
                        {
                            if (!zones.ExistZone(my_zone_id))
                            {
                                zones.CreateNewZone(ipr, true, false, my_zone_id);
                            }
                        }
                    }
                }

            }
        }
    }
}
