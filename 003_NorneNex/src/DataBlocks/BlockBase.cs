/*
 * Keeps limiter and mixer settings for every live slot and every channel in arrays indexed
 * [lv][ch], and sends changes to the device through nucore.DSPSendCommand when bSendDSP is set. In
 * both block types, LoadParams is the common entry point: CopyParams and the binary loader call
 * it, it clamps the incoming object with SetLimits and copies it into the stored object. The
 * binary save and load methods use the same field order, and the loader checks RevChange
 * thresholds to read older layouts. A channel of -1 means all channels in file I/O, and any
 * negative channel in SetDefaultParams means the entries in nucore.ChannelSelList.
 * OutputModuleParams only turns off linkman.
 */
using System;
using System.Windows.Controls;
using NUCoreCommunication;

namespace veltaVik.DataBlocks
{
    public class LimiterParams : GenericBlockParams
    {
        /// <summary>
        /// One LimiterPresetParams per live slot, each holding NumMod channel objects; the
        /// constructor fills every slot.
        /// </summary>
        private LimiterPresetParams[] live;

        /// <summary>
        /// One flag shared by all slots and channels. LoadParams writes it when wParam &gt;= 0, and
        /// it is saved as an int after the channel data.
        /// </summary>
        private bool bAlignment = false;

        public LimiterParams(NUCoreApp obj, DeviceParams dev, CommonDefLibrary.ApplicationTab _my_tab, int _dir) : base(obj, dev, _my_tab, _dir)
        {
            // SetDefaultParams(lv, false) allocates each slot without sending anything, so the
            // array must exist before the loop.
            live = new LimiterPresetParams[NumLive];
            for (int lv = 0; lv < NumLive; lv++)
                SetDefaultParams(lv, false);

            // Set after the defaults loop, so a newly built block starts with alignment on.
            bAlignment = true;
        }

        private class LimiterPresetParams
        {
            public Shared.LimiterChannelParams[] channel;

            public LimiterPresetParams(int numch)
            {
                channel = new Shared.LimiterChannelParams[numch];
                for (int ch = 0; ch < numch; ch++)
                    channel[ch] = new Shared.LimiterChannelParams();
            }
        }

        /// <summary>
        /// Returns the stored channel object itself, so changes a caller makes to it change the
        /// live state. Returns null when lv or ch is at or above its count.
        /// </summary>
        public override object GetParams(int lv, int ch)
        {
            if (lv >= this.NumLive)
                return null;

            if (ch >= this.NumMod)
                return null;

            return live[lv].channel[ch];
        }

        public override void SetDefaultParams(int lv, bool bSendDSP)
        {
            if (lv >= this.NumLive)
                return;

            // Replaces the whole slot. When bSendDSP is set, the per-channel overload builds each
            // channel again and then sends it.
            live[lv] = new LimiterPresetParams(this.NumMod);
            if (bSendDSP)
            {
                for (int ch = 0; ch < this.NumMod; ch++)
                    SetDefaultParams(lv, ch, bSendDSP);
            }
        }

        public override void SetDefaultParams(int lv, int ch, bool bSendDSP)
        {
            if (lv >= this.NumLive)
                return;

            if (ch >= this.NumMod)
                return;

            // For ch >= 0 only that channel is reset. For a negative ch, every channel in
            // nucore.ChannelSelList is reset except -1 entries, and these sends pass -1 instead of
            // 0 as the fourth argument.
            if (ch >= 0)
            {
                live[lv].channel[ch] = new Shared.LimiterChannelParams();
                if (bSendDSP && ch < this.NumMod)
                {
                    nucore.DSPSendCommand(device.ID, false, CommonDefLibrary.DevOpcode.OUTMOD_SET_LIMITER, lv, ch, 0, live[lv].channel[ch]);
                }
            }
            else
            {
                foreach (int i in nucore.ChannelSelList)
                {
                    if (i != -1)
                    {
                        live[lv].channel[i] = new Shared.LimiterChannelParams();
                        if (bSendDSP && ch < this.NumMod)
                        {
                            nucore.DSPSendCommand(device.ID, false, CommonDefLibrary.DevOpcode.OUTMOD_SET_LIMITER, lv, i, -1, live[lv].channel[i]);
                        }
                    }
                }
            }
        }

        public override void CopyParams(int dstlv, int dstch, object lParam, object p, bool bSendDSP)
        {
            if (p == null)
                return;

            int param = -1;
            // A bool lParam becomes 1 or 0 for the alignment flag; any other type gives -1, which
            // leaves bAlignment unchanged. For example, lParam true gives param 1, so bAlignment
            // becomes true.
            if (lParam is bool)
                param = (bool)lParam ? 1 : 0;

            LoadParams(dstlv, dstch, param, p, bSendDSP);
        }

        public override void LoadParams(int lv, int ch, int wParam /* alignment:0-1 */, object p, bool bSendDSP)
        {
            if (p == null)
                return;

            if (lv >= this.NumLive)
                return;

            if (ch >= this.NumMod)
                return;

            ((Shared.LimiterChannelParams)p).SetLimits();
            // SetLimits runs on the caller's object first. Copy then fills the stored channel
            // object in place, so references from GetParams stay current.
            live[lv].channel[ch].Copy((Shared.LimiterChannelParams)p);

            // -1 keeps the flag, 1 sets it true, and 0 or any other non-negative value sets it
            // false.
            if (wParam >= 0)
                bAlignment = wParam == 1 ? true : false;

            // The device is updated only if bSendDSP is set and device.IsActiveIfLight(my_tab, ch)
            // returns true.
            if (bSendDSP && device.IsActiveIfLight(my_tab, ch))
            {
                nucore.DSPSendCommand(device.ID, false, CommonDefLibrary.DevOpcode.OUTMOD_SET_LIMITER, lv, ch, 0, live[lv].channel[ch]);
            }
        }

        public override void SaveLiveMemDataInFile_Binary(System.IO.BinaryWriter fp, int lv, int ch)
        {
            if (lv < 0)
                return;

            if (lv >= NumLive)
                return;

            // ch -1 writes all NumMod channels; any other value writes just that one channel.
            int start_ch = ch;
            int end_ch = ch + 1;
            if (ch == -1)
            {
                start_ch = 0;
                end_ch = NumMod;
            }
            for (int i = start_ch; i < end_ch; i++)
            {
                // Each channel record has five values in this order; the loader reads each one
                // back with ReadDouble in the same order.
                fp.Write(live[lv].channel[i].thPeak);
                fp.Write(live[lv].channel[i].thRMS);
                fp.Write(live[lv].channel[i].release_time);
                fp.Write(live[lv].channel[i].lookahead_time);
                fp.Write(live[lv].channel[i].attack_time);
            }

            int tmp;

            // Trailer: alignment as 1 or 0, then a zero int. The loader reads both only for
            // revisions at or after SPLITLIMITERnCOMPR.
            tmp = this.Alignment ? 1 : 0;
            fp.Write(tmp);

            tmp = 0;
            fp.Write(tmp);
        }

        public override bool LoadLiveMemDataFromFile_Binary(int rev, System.IO.BinaryReader fp, int lv, int ch, int NumChMax)
        {
            // For newer files, an lv at or past NumLive returns true without reading from the
            // stream.
            if ((int)rev >= (int)CommonDefLibrary.RevChange.BLOCK_NUMCHMAX && lv >= NumLive)
                return true;

            int tmp; // int

            // Files older than SPLITLIMITERnCOMPR have an extra leading int, which is read and
            // discarded.
            if ((int)rev < (int)CommonDefLibrary.RevChange.SPLITLIMITERnCOMPR)
                tmp = fp.ReadInt32();

            int start_ch = ch;
            int end_ch = ch + 1;
            if (ch == -1)
            {
                start_ch = 0;
                end_ch = NumMod;

                // Files older than BLOCK_NUMCHMAX hold NumChMax channels, so when ch is -1 the
                // loop covers that count instead.
                if ((int)rev < (int)CommonDefLibrary.RevChange.BLOCK_NUMCHMAX)
                    end_ch = NumChMax;
            }

            for (int i = start_ch; i < end_ch; i++)
            {
                Shared.LimiterChannelParams ch_data = new Shared.LimiterChannelParams();
                // Only indices below NumChMax have a record in the stream; the rest get defaults
                // without any read. For example, with NumMod 8 and NumChMax 4 on a newer file,
                // channels 0 to 3 are read and 4 to 7 are reset.
                if (i < NumChMax)
                {
                    ch_data.thPeak = fp.ReadDouble();
                    ch_data.thRMS = fp.ReadDouble();
                    ch_data.release_time = fp.ReadDouble();
                    ch_data.lookahead_time = fp.ReadDouble();
                    // Revisions before ATTACKTIME have no attack value, so the lookahead time is
                    // used for it.
                    if ((int)rev >= (int)CommonDefLibrary.RevChange.ATTACKTIME)
                        ch_data.attack_time = fp.ReadDouble();
                    else
                        ch_data.attack_time = ch_data.lookahead_time;

                    // With lv < 0, or a channel at or above NumMod, the record is read but not
                    // stored. Passing 0 sets bAlignment false; for newer files the trailer below
                    // sets it again.
                    if (lv >= 0 && i < NumMod)
                        LoadParams(lv, i, 0, ch_data, false);
                }
                else if (lv >= 0)
                {
                    SetDefaultParams(lv, i, false);
                }
            }

            if ((int)rev >= (int)CommonDefLibrary.RevChange.SPLITLIMITERnCOMPR)
            {
                // alignment
                tmp = fp.ReadInt32();
                // bSendDSP is false here, so only the flag changes.
                SetLimiterAlignment(tmp == 1 ? true : false, false);

                // dummy
                tmp = fp.ReadInt32();
            }

            return true;
        }

        public bool Alignment
        {
            get { return this.bAlignment; }
        }

        public void SetLimiterAlignment(bool value, bool bSendDSP)
        {
            // Nothing happens when the value is unchanged. On a change with bSendDSP,
            // DEVINFO_SET_AUDIODATA is sent with all-zero arguments instead of any limiter data.
            if (value != bAlignment)
            {
                bAlignment = value;

                if (bSendDSP)
                {
                    nucore.DSPSendCommand(device.ID, false, CommonDefLibrary.DevOpcode.DEVINFO_SET_AUDIODATA, 0, 0, 0, 0);
                }
            }
        }
    }

    public class MixerParams : GenericBlockParams
    {
        /// <summary>
        /// One MixerPresetParams per live slot; each channel's map is sized by dev.NumPinIn.
        /// </summary>
        private MixerPresetParams[] live;

        public MixerParams(NUCoreApp obj, DeviceParams dev, CommonDefLibrary.ApplicationTab _my_tab, int _dir) : base(obj, dev, _my_tab, _dir)
        {
            live = new MixerPresetParams[NumLive];
            for (int lv = 0; lv < NumLive; lv++)
            {
                // CustomizeMixerMaps must run after the slot exists because it edits those maps.
                live[lv] = new MixerPresetParams(NumMod, dev.NumPinIn);
                CustomizeMixerMaps(lv);
            }
        }

        private class MixerPresetParams
        {
            public Shared.MixerChannelParams[] channel;

            public MixerPresetParams(int numch, int numpin)
            {
                channel = new Shared.MixerChannelParams[numch];
                for (int ch = 0; ch < numch; ch++)
                    channel[ch] = new Shared.MixerChannelParams(numpin);
            }
        }

        private void CustomizeMixerMaps(int lv)
        {
            // Only MULTI_DEVICE firmware is affected. For the first min(NumModIn, NumPinIn)
            // channels, the input map is cleared and only the channel's own index is set, from
            // pin_input[lv][ch].enable. With NumModIn 4 and NumPinIn 6, channels 0 to 3 are
            // changed and channel 2 takes only input 2.
            if (device.FWType == CommonDefLibrary.FWType.MULTI_DEVICE)
            {
                int max_ch = Math.Min(device.NumModIn, device.NumPinIn);
                for (int ch = 0; ch < max_ch; ch++)
                {
                    Array.Clear(live[lv].channel[ch].map.input, 0, live[lv].channel[ch].map.input.Length);
                    live[lv].channel[ch].map.input[ch] = device.pin_input[lv][ch].enable;
                }
            }
        }

        public void ResetAllMixerMaps(int lv)
        {
            // The order matters: defaults first, then customization, or the defaults would replace
            // the one-to-one maps.
            SetDefaultParams(lv, false);
            CustomizeMixerMaps(lv);
        }

        public void GetMixerChBand(int lv, int in_ch, ref int inmod_ch)
        {
            // The result goes out through the ref: the first channel whose map has in_ch set, or
            // -1 when no channel has it.
            inmod_ch = -1;
            for (int ch = 0; ch < this.NumMod; ch++)
            {
                if (live[lv].channel[ch].map.input[in_ch])
                {
                    inmod_ch = ch;
                    return;
                }
            }
        }

        public override void SetBypass(int lv, int ch, bool _bypass)
        {
            // The _bypass argument is ignored and false is always passed, so this method cannot
            // put the mixer into bypass.
            base.SetBypass(lv, ch, false);
        }

        public override object GetParams(int lv, int ch)
        {
            if (lv >= this.NumLive)
                return null;

            if (ch >= this.NumMod)
                return null;

            return live[lv].channel[ch];
        }


        /// <summary>
        /// Also returns null for a negative ch. The returned map is the stored object, not a copy.
        /// </summary>
        public Shared.MixerMap GetMap(int lv, int ch)
        {
            if (lv >= this.NumLive)
                return null;

            if (ch >= this.NumMod)
                return null;

            if (ch < 0)
                return null;

            return live[lv].channel[ch].map;
        }

        public int[] GetGroupList(int lv, int ch)
        {
            if (lv >= this.NumLive)
                return null;

            if (ch >= this.NumMod)
                return null;

            if (ch < 0)
                return null;

            return live[lv].channel[ch].group_list;
        }

        public override void SetDefaultParams(int lv, bool bSendDSP)
        {
            if (lv >= this.NumLive)
                return;
            // Each channel is reset and sent one at a time. Unlike the limiter, values are reset
            // in place with SetDefaultMixerVal instead of replacing the objects.
            for (int ch = 0; ch < this.NumMod; ch++)
                SetDefaultParams(lv, ch, bSendDSP);
        }

        public override void SetDefaultParams(int lv, int ch, bool bSendDSP)
        {
            if (lv >= this.NumLive)
                return;

            if (ch >= this.NumMod)
                return;

            // A negative ch resets the entries in nucore.ChannelSelList, skipping -1 entries.
            if (ch >= 0)
            {
                live[lv].channel[ch].SetDefaultMixerVal();
                if (bSendDSP && ch < this.NumMod)
                {
                    nucore.DSPSendCommand(device.ID, false, CommonDefLibrary.DevOpcode.OUTMOD_SET_MIXER_MAP_VALID, lv, ch, 0, live[lv].channel[ch]);
                }
            }
            else
            {
                foreach (int i in nucore.ChannelSelList)
                {
                    if (i != -1)
                    {
                        live[lv].channel[i].SetDefaultMixerVal();
                        if (bSendDSP && ch < this.NumMod)
                        {
                            nucore.DSPSendCommand(device.ID, false, CommonDefLibrary.DevOpcode.OUTMOD_SET_MIXER_MAP_VALID, lv, i, 0, live[lv].channel[i]);
                        }
                    }
                }
            }
        }

        public override void CopyParams(int dstlv, int dstch, object lParam, object p, bool bSendDSP)
        {
            if (p == null)
                return;

            // lParam is ignored; wParam 0 means the map is not sent as part of the main command.
            LoadParams(dstlv, dstch, 0, p, bSendDSP);
        }

        public override void LoadParams(int lv, int ch, int wParam /* bSendMap */ , object p, bool bSendDSP)
        {
            if (p == null)
                return;

            if (lv >= this.NumLive)
                return;

            if (ch >= this.NumMod)
                return;

            Shared.MixerChannelParams mix = (Shared.MixerChannelParams)p;
            mix.SetLimits();
            // When bSendMap is false, each input map entry is sent after the main command as its
            // own OUTMOD_SET_MIXER_MAP, one per device input.
            bool bSendMap = wParam == 1 ? true : false;
            live[lv].channel[ch].Copy(mix, bSendMap);

            // While nucore.MixerObjInputIsValid is false, the MULTI_DEVICE one-to-one maps are
            // applied again, replacing the loaded inputs for those channels.
            if (!nucore.MixerObjInputIsValid)
                CustomizeMixerMaps(lv);

            if (bSendDSP && device.IsActiveIfLight(my_tab, ch))
            {
                nucore.DSPSendCommand(device.ID, false, CommonDefLibrary.DevOpcode.OUTMOD_SET_MIXER_MAP_VALID, lv, ch, 0, live[lv].channel[ch]);
                if (!bSendMap)
                {
                    for (int inmod_ch = 0; inmod_ch < device.NumPinIn; inmod_ch++)
                        nucore.DSPSendCommand(device.ID, false, CommonDefLibrary.DevOpcode.OUTMOD_SET_MIXER_MAP, lv, ch, inmod_ch, (bool)live[lv].channel[ch].map.input[inmod_ch]);
                }
            }
        }

        public override void SaveLiveMemDataInFile_Binary(System.IO.BinaryWriter fp, int lv, int ch)
        {
            if (lv < 0)
                return;

            if (lv >= NumLive)
                return;

            int start_ch = ch;
            int end_ch = ch + 1;
            if (ch == -1)
            {
                start_ch = 0;
                end_ch = NumMod;
            }

            // Written once as a header; it is taken from the first channel written, and the loader
            // uses this one count for every record.
            int map_len = live[lv].channel[start_ch].map.input.Length;
            fp.Write(map_len);

            for (int i = start_ch; i < end_ch; i++)
            {
                for (int n = 0; n < map_len; n++)
                {
                    // Record layout: map_len ints for inputs (1 or 0), NUMDEVGROUP_MAX group ints,
                    // map_len mixer_val values, then map_len mixer_sub values.
                    int tmp = live[lv].channel[i].map.input[n] ? 1 : 0;
                    fp.Write(tmp);
                }
                for (int n = 0; n < CommonDefLibrary.CommonDef.NUMDEVGROUP_MAX; n++)
                    fp.Write(live[lv].channel[i].group_list[n]);
                for (int n = 0; n < map_len; n++)
                    fp.Write(live[lv].channel[i].map.mixer_val[n]);
                for (int n = 0; n < map_len; n++)
                    fp.Write(live[lv].channel[i].map.mixer_sub[n]);
            }
        }

        public override bool LoadLiveMemDataFromFile_Binary(int rev, System.IO.BinaryReader fp, int lv, int ch, int NumChMax)
        {
            if ((int)rev >= (int)CommonDefLibrary.RevChange.BLOCK_NUMCHMAX && lv >= NumLive)
                return true;

            int start_ch = ch;
            int end_ch = ch + 1;
            if (ch == -1)
            {
                start_ch = 0;
                end_ch = NumMod;

                if ((int)rev < (int)CommonDefLibrary.RevChange.BLOCK_NUMCHMAX)
                    end_ch = NumChMax;
            }

            // Files before NUMCHSW_MAX_OPT have no length header, so NumChMax is used as the map
            // length.
            int org_map_len = NumChMax;
            if ((int)rev >= (int)CommonDefLibrary.RevChange.NUMCHSW_MAX_OPT)
                org_map_len = fp.ReadInt32(); // int

            for (int i = start_ch; i < end_ch; i++)
            {
                Shared.MixerChannelParams ch_data = new Shared.MixerChannelParams(device.NumPinIn);
                if (i < NumChMax)
                {
                    // Only up to the new object's map length is kept, and the rest is skipped in
                    // each array. For example, a file length of 16 with 8 entries gives 8 read and
                    // 8 skipped each time.
                    int max_map_len = Math.Min(org_map_len, ch_data.map.input.Length);
                    for (int n = 0; n < max_map_len; n++)
                    {
                        int tmp; // int
                        tmp = fp.ReadInt32();
                        ch_data.map.input[n] = tmp == 1 ? true : false;
                    }
                    for (int n = max_map_len; n < org_map_len; n++)
                        fp.ReadInt32();

                    for (int n = 0; n < CommonDefLibrary.CommonDef.NUMDEVGROUP_MAX; n++)
                        ch_data.group_list[n] = fp.ReadInt32();

                    for (int n = 0; n < max_map_len; n++)
                        ch_data.map.mixer_val[n] = fp.ReadDouble();
                    for (int n = max_map_len; n < org_map_len; n++)
                        fp.ReadDouble();
                    // mixer_sub is stored only from MIXER_SUBTRACT_andMORE onward; older files
                    // keep the constructor's values.
                    if ((int)rev >= (int)CommonDefLibrary.RevChange.MIXER_SUBTRACT_andMORE)
                    {
                        for (int n = 0; n < max_map_len; n++)
                            ch_data.map.mixer_sub[n] = fp.ReadBoolean();
                        for (int n = max_map_len; n < org_map_len; n++)
                            fp.ReadBoolean();
                    }

                    // A group value above 255 ends the load with false; channels loaded before it
                    // remain.
                    for (int n = 0; n < CommonDefLibrary.CommonDef.NUMDEVGROUP_MAX; n++)
                        if (ch_data.group_list[n] > 255)
                            return false;

                    if (lv >= 0 && i < NumMod)
                        LoadParams(lv, i, 0, ch_data, false);
                }
                else if (lv >= 0)
                {
                    // Channels past NumChMax have no record in the file and get defaults.
                    SetDefaultParams(lv, i, false);
                }
            }

            return true;
        }
    }

    public class OutputModuleParams : GenericBlockParams
    {
        public OutputModuleParams(NUCoreApp obj, DeviceParams dev, CommonDefLibrary.ApplicationTab _my_tab, int _dir) : base(obj, dev, _my_tab, _dir)
        {
            // Link editing is turned off for output modules.
            linkman.IsEnabled = false;
        }
    }
}
