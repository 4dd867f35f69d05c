/*
 * Keeps the FIR filter settings of a processing block for each live slot and channel, plus
 * optional banks of presets that external hardware selectors choose per channel. Incoming settings
 * go through SetLimits and are copied in with the master sample rate. They may then be pushed to
 * the device one channel at a time through StateMachine_SendFIRCustom_Init. SaveInFile and
 * LoadFromFile define one binary channel record, which both the live and hardware-preset save and
 * load paths reuse; the reader also follows older revision layouts. Several hardware-preset
 * methods dereference hwpreset without a null check, so InitHWPreset must run before them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using Shared;
using CommonDefLibrary;
using CommonMsg;

namespace veltaVik.DataBlocks
{
    public class FIRFilterParams : GenericBlockParams
    {
        /// <summary>
        /// One live slot: a FIRChannelParams per channel, each built for the given sample rate.
        /// </summary>
        private class FIRPresetParams
        {
            public FIRChannelParams[] channel;
            public FIRPresetParams(int numch, int SR)
            {
                channel = new FIRChannelParams[numch]; for (int i = 0; i < numch; i++) channel[i] = new FIRChannelParams(i, SR);
            }
        }
        /// <summary>
        /// Hardware preset bank per channel. Each bit j of prmask[i] marks selector j as driving
        /// channel i, and the bank size is the product of num_pos over the marked selectors.
        /// Example: prmask[i] = 0b101 with num_pos[0] = 3 and num_pos[2] = 2 gives 3 × 2 = 6
        /// presets. A channel with no bit set keeps coord null, so channel[i] stays null.
        /// </summary>
        private class FIRHWPresetParams
        {
            public FIRChannelParams[][] channel;
            public bool[][] preset_used;
            public FIRHWPresetParams(int numch, byte[] prmask, ExternalHWControl hwctrl, int SR)
            {
                channel = new FIRChannelParams[numch][]; 
                preset_used = new bool[numch][];

                for (int i = 0; i < numch; i++)
                {
                    // Eight selector bits per mask byte, so preset_used holds eight flags for
                    // every channel.
                    preset_used[i] = new bool[8];
                    int? coord = null;
                    for (int j = 0; j < 8; j++)
                    {
                        preset_used[i][j] = ((prmask[i] >> j) & 1) == 1;

                        if (preset_used[i][j])
                        {
                            // coord becomes 1 only at the first marked selector, so a null after
                            // the loop still means no selector drives this channel.
                            if (coord == null) coord = 1;
                            coord *= hwctrl.num_pos[j];
                        }
                    }

                    if (coord != null)
                    {
                        channel[i] = new FIRChannelParams[(int)coord];
                        for (int j = 0; j < coord; j++)
                        {
                            channel[i][j] = new FIRChannelParams(i, SR);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One FIRPresetParams per live slot, indexed by lv and sized NumLive in the constructor.
        /// </summary>
        FIRPresetParams[] live;
        FIRHWPresetParams hwpreset;

        /// <summary>
        /// Delay-alignment option shared by every channel and slot; it is stored once after the
        /// channel records of a live save.
        /// </summary>
        bool bAlignment;

        FIRLimitVal limit_val;
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="obj">상위 개체</param>
        /// <param name="dev">장치 인터페이스</param>
        /// <param name="_my_tab">장치 모드</param>
        /// <param name="_dir">방향</param>
        public FIRFilterParams(NUCoreApp obj, DeviceParams dev, ApplicationTab _my_tab, int _dir)
            : base(obj, dev, _my_tab, _dir)
        {
            bAlignment = false;

            // Limit values come from the firmware's maximum FIR order and are exposed through
            // FirLimit.
            InitLimitVal(device.devinfo.fwInfo.fir_ordermax);

            hwpreset = null; // hw preset 초기화
            // SetDefaultParams(i, false) fills every slot without sending anything to the device.
            live = new FIRPresetParams[NumLive]; // 방송 데이터 초기화

            for (int i = 0; i < NumLive; i++)
                SetDefaultParams(i, false);
        }

        public override object GetParams(int lv, int ch)
        {
            // Indexes at or past NumLive or NumMod yield null instead of throwing.
            if (lv >= NumLive) return null;
            if (ch >= NumMod) return null;

            return live[lv].channel[ch];
        }

        #region CUSTOM FILTER LIMITATION VALUE
        public void InitLimitVal(int fir_ordermax)
        {
            limit_val = new FIRLimitVal(fir_ordermax);
        }

        public FIRLimitVal FirLimit
        {
            get { return limit_val; }
        }
        #endregion

        #region REVISION SYSTEM
        /// <summary>
        /// SEG(Segment) BGSEG 인자를 초기화한다.
        /// </summary>
        /// <param name="lv">방송정보 인덱스</param>
        public override void SetDefaultParams(int lv, bool bSendDSP)
        {
            // Replaces the whole slot with fresh default channels for the master sample rate. When
            // bSendDSP is set, each channel is then defaulted again through the per-channel
            // overload, so that a separate init command goes out for each channel.
            if (lv >= NumLive) return;

            live[lv] = new FIRPresetParams(NumMod, device.GetSampleRate(FSSRGet.MASTER_SR));
            if (bSendDSP)
            {
                for (int i = 0; i < NumMod; i++)
                    SetDefaultParams(lv, i, bSendDSP);
            }
        }

        /// <summary>
        /// SEG(Segment) BGSEG 인자를 초기화한다.
        /// </summary>
        /// <param name="lv">방송정보 인덱스</param>
        public override void SetDefaultParams(int lv, int ch, bool bSendDSP)
        {
            if (lv >= NumLive) return;
            if (ch >= NumMod) return;

            // A non-negative ch resets one channel; a negative ch resets every channel in
            // nucore.ChannelSelList, skipping the ALLCHANNELDEFINE entry.
            if (ch >= 0)
            {
                live[lv].channel[ch] = new FIRChannelParams(ch, device.GetSampleRate(FSSRGet.MASTER_SR));
                if (bSendDSP && ch < NumMod) // Channel Loop
                {
                    // The mask flags only this channel, so each command carries exactly one
                    // channel's parameters.
                    bool[] ch_v = new bool[NumMod];
                    ch_v[ch] = true; // 채널 활성화
                    device.StateMachine_SendFIRCustom_Init(this.device.Protocol, my_tab, lv, ch_v, false, live[lv].channel[ch], 0, 0, null);
                }
            }
            else
            {
                List<int> part = nucore.ChannelSelList;
                foreach (int i in part)
                {
                    if (i == ALLCHANNELDEFINE) continue;

                    live[lv].channel[i] = new FIRChannelParams(i, device.GetSampleRate(FSSRGet.MASTER_SR));
                    if (bSendDSP && i < NumMod)
                    {
                        bool[] ch_v = new bool[NumMod];
                        ch_v[i] = true; // 채널 활성화
                        device.StateMachine_SendFIRCustom_Init(this.device.Protocol, my_tab, lv, ch_v, false, live[lv].channel[i], 0, 0, null);
                    }
                }
            }
        }

        public override void CopyParams(int dstlv, int dstch, object lParam, object p, bool bSendDSP)
        {
            if (p == null) return;
            // A bool lParam becomes 1 or 0 and so sets the alignment flag in LoadParams; any other
            // value gives -1, which leaves the flag as it is.
            int inved = -1;
            if (lParam is bool) inved = ((bool)lParam) ? 1 : 0;
            LoadParams(dstlv, dstch, inved, p, bSendDSP);
        }
        public override void LoadParams(int lv, int ch, int wParam, object p, bool bSendDSP) // live(lv), not HW preset(hwpr)
        {
            if (p == null) return;
            if (lv >= NumLive) return;
            if (ch >= NumMod) return;

            // check the (limitation) of filter taps
            ((FIRChannelParams)p).SetLimits();

            // SetLimits has already been applied to the passed object itself; the copy then takes
            // the current master sample rate.
            live[lv].channel[ch].Copy((FIRChannelParams)p, device.GetSampleRate(FSSRGet.MASTER_SR));

            // Only a non-negative wParam touches the alignment: 1 sets it, while 0 or any other
            // non-negative value clears it.
            if (wParam >= 0)
            {
                this.bAlignment = ((wParam == 1) ? true : false);
            }

            // The device receives the update only when bSendDSP is set and IsActiveIfLight reports
            // the channel active for this tab.
            if (bSendDSP && device.IsActiveIfLight(my_tab, ch)) // Channel Loop
            {
                bool[] ch_v = new bool[NumMod];
                ch_v[ch] = true; // 채널 활성화
                device.StateMachine_SendFIRCustom_Init(this.device.Protocol, my_tab, lv, ch_v, false, live[lv].channel[ch], 0, 0, null);
            }
        }
        #endregion

        #region LIVE CONTENTS LOAD & SAVE

        /// <summary>
        /// Writes one channel record in this order: the custom-use flag as an int, the system block
        /// via its own SaveInFile, the custom tap count, both decimation values as ints, the file
        /// name in a 520 field, the filter name in a 2 × DSPNAME_MAXLEN field, then the taps as
        /// floats. LoadFromFile reads the same order, and a null flag is written as 0.
        /// </summary>
        void SaveInFile(BinaryWriter fp, FIRChannelParams param)
        {
            int temp;

            temp = ((param.bUseCustom == true) ? 1 : 0);
            fp.Write(temp);
            param.system.SaveInFile(fp);

            // Without loaded taps the count is written as 0, which matches the empty tap list
            // written below.
            if (param.custom.taps_loaded == null)
            {
                temp = 0;
                fp.Write(temp);
            }
            else
            {
                fp.Write(param.custom.len);
            }
            fp.Write((int)param.custom.decf);
            fp.Write((int)param.custom.original_decf);
            Utility.SaveStringInFile(fp, param.custom.file_name, 520, true);
            Utility.SaveStringInFile(fp, param.custom.filter_name, 2 * CommonDef.DSPNAME_MAXLEN, true);
            if (param.custom.taps_loaded != null && param.custom.len > 0)
            {
                for (int i = 0; i < param.custom.len; i++)
                    fp.Write(param.custom.taps_loaded[i]);
            }
        }
        /// <summary>
        /// 방송정보를 NuDesigner.dat에 씁니다.
        /// </summary>
        /// <param name="fp">파일포인터</param>
        /// <param name="lv">방송정보 인덱스</param>
        public override void SaveLiveMemDataInFile_Binary(BinaryWriter fp, int lv, int ch)
        {
            // Negative or out-of-range slots write nothing, not even the alignment int.
            if (lv < 0) return;
            if (lv >= NumLive) return;

            int st_ch = ch;
            int ed_ch = ch + 1;

            // ALLCHANNELDEFINE writes records for channels 0 to NumMod-1 in order.
            if (ch == ALLCHANNELDEFINE) { st_ch = 0; ed_ch = NumMod; }

            for (int i = st_ch; i < ed_ch; i++)
            {
                SaveInFile(fp, live[lv].channel[i]);
            }

            int temp;
            // The alignment int follows the channel records, and LoadLiveMemDataFromFile_Binary
            // reads it at the same place.
            temp = (Alignment == true) ? 1 : 0;
            fp.Write(temp);
        }

        /// <summary>
        /// Reads one channel record into tmp. It returns false on a negative length or decimation,
        /// or on a tap count above FIR_SWMAXLEN_NODEC. The tap-count checks come after the names
        /// are read, so a false result leaves the reader partway through the record.
        /// </summary>
        bool LoadFromFile(int rev, BinaryReader fp, FIRChannelParams tmp)
        {
            int temp;

            temp = fp.ReadInt32();
            tmp.bUseCustom = (temp == 1) ? true : false;
            tmp.system.LoadFromFile(rev, fp);
            if ((int)tmp.system.len < 0) return false;
            if (tmp.system.decf < 0) return false;

            tmp.custom.len = fp.ReadInt32();
            // A zero tap count resets the custom flag to null, whatever value was stored.
            if (tmp.custom.len == 0) tmp.bUseCustom = null;

            tmp.custom.decf = (FIRFilterDec)fp.ReadInt32();
            tmp.custom.original_decf = (FIRFilterDec)fp.ReadInt32();

            Utility.LoadStringFromFile(fp, ref tmp.custom.file_name, 520, true);

            // Files older than FIR_UPDATING have no filter-name field. Those older than
            // LOADSAVESTRING_FIX store the name in DSPNAME_MAXLEN rather than twice that.
            if (rev >= RevChange.FIR_UPDATING)
            {
                int str_len = 2 * CommonDef.DSPNAME_MAXLEN;
                if (rev < RevChange.LOADSAVESTRING_FIX) str_len = CommonDef.DSPNAME_MAXLEN;
                Utility.LoadStringFromFile(fp, ref tmp.custom.filter_name, str_len, true);
            }

            if (tmp.custom.len < 0) return false;
            if (tmp.custom.decf < 0) return false;

            // coef. memory boundary check
            if (tmp.custom.len > CommonDef.FIR_SWMAXLEN_NODEC) return false;
            if (tmp.custom.len > 0)
            {
                tmp.custom.taps_loaded = new float[tmp.custom.len];
                // Before FIRSIZEOF_MEMOPT each tap was stored as an 8-byte double and is narrowed
                // to float here; later files store 4-byte floats.
                if (rev < RevChange.FIRSIZEOF_MEMOPT)
                {
                    for (int j = 0; j < tmp.custom.len; j++)
                    {
                        double fp_tmp = fp.ReadDouble();
                        tmp.custom.taps_loaded[j] = (float)fp_tmp;
                    }
                }
                else
                {
                    for (int j = 0; j < tmp.custom.len; j++)
                    {
                        tmp.custom.taps_loaded[j] = fp.ReadSingle();
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 방송정보를 NuDesigner.dat에서 읽습니다.
        /// </summary>
        /// <param name="rev">파일리비전</param>
        /// <param name="fp">파일포인터</param>
        /// <param name="lv">방송정보 인덱스</param>
        /// <returns>방송정보를 불러오는데 성공했으면 true, 파일형식이 잘못되었을 경우는 false</returns>
        public override bool LoadLiveMemDataFromFile_Binary(int rev, BinaryReader fp, int lv, int ch, int NumChMax)
        {
            // From BLOCK_NUMCHMAX on, a slot past NumLive is skipped and reports success without
            // reading anything.
            if (rev >= RevChange.BLOCK_NUMCHMAX)
            {
                if (lv >= NumLive)
                    return true; // AD<->DA 변경, 활성화된 블록에 대한 정보만 읽는다.
            }

            FIRChannelParams tmp;
            int st_ch = ch;
            int ed_ch = ch + 1;

            if (ch == ALLCHANNELDEFINE)
            {
                st_ch = 0; ed_ch = NumMod;
                // Older files hold NumChMax channel records when all channels were saved, so all
                // of them are read even when NumMod is smaller. Example: NumChMax = 6 and NumMod =
                // 4 reads six records and applies the first four.
                if (rev < RevChange.BLOCK_NUMCHMAX) ed_ch = NumChMax;
            }

            for (int i = st_ch; i < ed_ch; i++)
            {
                tmp = new FIRChannelParams(i, device.GetSampleRate(FSSRGet.MASTER_SR));

                // Records exist only for channels below NumChMax, and channels at or above it get
                // defaults. With lv negative, or i at or past NumMod, a record is read and
                // dropped.
                if (i < NumChMax)
                {
                    bool bResult = LoadFromFile(rev, fp, tmp);
                    if (!bResult)
                        return false;

                    if (lv >= 0 && i < NumMod)
                        LoadParams(lv, i, 0, tmp, false);
                }
                else if (lv >= 0)
                {
                    SetDefaultParams(lv, i, false);
                }
            }

            int temp;
            temp = fp.ReadInt32();
            SetFIRAlignment(((temp == 1) ? true : false), false);

            return true;
        }
        #endregion

        #region RELOAD - SAMPLE RATE CHANGE
        /// <summary>
        /// 샘플레이트 변화에 따라 방송정보의 각 노드별 설정값을 Sample Selector에 로딩합니다.
        /// </summary>
        public override void OnSampleRateChange(int NewVal)
        {
            // for live
            FIRChannelParams it;
            // Redesigns every live channel's filter for the new rate. Hardware presets are
            // redesigned when LoadHWPreset stores them.
            for (int lv = 0; lv < NumLive; lv++)
            {
                for (int ch = 0; ch < NumMod; ch++)
                {
                    it = live[lv].channel[ch];
                    Utility.DesignFIRFilter(it, NewVal);
                }
            }
        }
        #endregion

        #region FIR EQUALIZATION SETTING
        /// <summary>
        /// 현재 FIR Filter의 delay alignment 설정여부를 리턴합니다.
        /// </summary>
        public bool Alignment { get { return bAlignment; } }

        /// <summary>
        /// 현재 FIR Filter의 delay alignment 옵션을 설정합니다.
        /// </summary>
        /// <param name="value">설정할 값</param>
        public void SetFIRAlignment(bool value, bool bSendDSP)
        {
            // Nothing happens when the value is unchanged, so a repeated setting sends no command.
            if (value != bAlignment)
            {
                this.bAlignment = value;

                if (bSendDSP)
                {
                    // The device is told through DEVINFO_SET_AUDIODATA with no payload.
                    nucore.DSPSendCommand(device.ID, false, DevOpcode.DEVINFO_SET_AUDIODATA, 0, 0, 0, 0, null);
                }
            }
        }
        #endregion

        #region HW PRESET
        /// <summary>
        /// Builds the banks from prmask and the device's external hardware control, then resets
        /// every preset to defaults.
        /// </summary>
        public override void InitHWPreset(byte[] prmask)
        {
            hwpreset = new FIRHWPresetParams(NumMod, prmask, device.extHWctr, device.GetSampleRate(FSSRGet.MASTER_SR));
            SetDefaultHWPreset();
        }

        public override object GetHWPreset(int ch, int[] curr_sel)
        {
            if (hwpreset == null) return null;
            if (ch >= hwpreset.channel.Length) return null;

            // The device turns the channel's used-selector flags and the current selector
            // positions into a bank index. An index outside the bank yields null through the other
            // overload.
            int index = device.GetHWPresetIndex(hwpreset.preset_used[ch], curr_sel);
            return GetHWPreset(ch, index);
        }

        public override object GetAllHWPreset(int ch)
        {
            if (hwpreset == null) return null;
            if (ch >= hwpreset.channel.Length) return null;
            return hwpreset.channel[ch];
        }

        public override int GetNumHWPreset(int ch)
        {
            if (hwpreset == null) return 0;
            if (hwpreset.channel[ch] == null) return 0;
            return hwpreset.channel[ch].Length;
        }

        public override bool[] GetHWPresetUsedList(int ch)
        {
            if (hwpreset == null) return null;
            return hwpreset.preset_used[ch];
        }

        public override object GetHWPreset(int ch, int hwpr)
        {
            if (hwpreset == null) return null;
            if (hwpreset.channel[ch] == null) return null;
            if (hwpr < 0) return null;
            if (hwpr >= hwpreset.channel[ch].Length) return null;

            return hwpreset.channel[ch][hwpr];
        }

        /// <summary>
        /// Requires hwpreset to have been built by InitHWPreset; channels without a bank are
        /// skipped.
        /// </summary>
        public override void SetDefaultHWPreset()
        {
            for (int i = 0; i < NumMod; i++)
            {
                if (hwpreset.channel[i] != null)
                {
                    for (int j = 0; j < hwpreset.channel[i].Length; j++)
                    {
                        SetDefaultHWPreset(i, j);
                    }
                }
            }
        }

        /// <summary>
        /// HW 장치에 의해 동작되게 되는 프리셋 항목을 초기화한다.
        /// </summary>
        /// <param name="hwpr">HW 프리셋 인덱스(0 ~ MAX_HWPRESET)</param>
        public override void SetDefaultHWPreset(int ch, int hwpr)
        {
            if (ch >= NumMod) return;
            // A negative ch means every selected channel in nucore.ChannelSelList, and an hwpr
            // past a bank's size is ignored.
            if (ch >= 0 && hwpreset.channel[ch] == null) return;

            bool[] ch_v = new bool[NumMod];
            if (ch >= 0)
            {
                if (hwpr < hwpreset.channel[ch].Length)
                {
                    hwpreset.channel[ch][hwpr] = new FIRChannelParams(ch, device.GetSampleRate(FSSRGet.MASTER_SR));
                }
            }
            else
            {
                List<int> part = nucore.ChannelSelList;
                foreach (int i in part)
                {
                    if (i == ALLCHANNELDEFINE) continue;
                    if (hwpreset.channel[i] != null && hwpr < hwpreset.channel[i].Length)
                    {
                        hwpreset.channel[i][hwpr] = new FIRChannelParams(i, device.GetSampleRate(FSSRGet.MASTER_SR));
                        ch_v[i] = true; // 채널 활성화
                    }                        
                }
            }
        }

        public override void CopyHWPreset(int dstch, object p)
        {
            if (p == null) return;
            if (hwpreset.channel[dstch] == null) return;

            // Copies as many presets as both banks hold. Example: a 6-preset destination and a
            // 4-preset source load presets 0 to 3 and leave 4 and 5 unchanged.
            int numpr = Math.Min(hwpreset.channel[dstch].Length, (p as FIRChannelParams[]).Length);
            for(int i = 0; i < numpr; i++)
                LoadHWPreset(dstch, i, 0, ((FIRChannelParams[])p)[i]);
        }

        /// <summary>
        /// HW 프리셋 항목을 불러온다.
        /// </summary>
        /// <param name="hwpr">불러올 HW 프리셋 인덱스(0 ~ MAX_HWPRESET)</param>
        public override void LoadHWPreset(int ch, int hwpr, int wParam, object p)
        {
            if (p == null) return;
            if (ch >= NumMod) return;
            if (hwpreset.channel[ch] == null) return;
            if (hwpr >= hwpreset.channel[ch].Length) return;

            // check the (limitation) of filter taps
            ((FIRChannelParams)p).SetLimits();

            // The clamped source is copied with the current master rate, and the stored copy is
            // then redesigned for that rate.
            int sr = device.GetSampleRate(FSSRGet.MASTER_SR);
            hwpreset.channel[ch][hwpr].Copy((FIRChannelParams)p, sr);
            Utility.DesignFIRFilter(hwpreset.channel[ch][hwpr], sr);
        }
        /// <summary>
        /// Copies the preset that curr_sel picks into live slot lv, for one channel or, with
        /// ALLCHANNELDEFINE, for all channels. Channels with no matching preset keep their live
        /// settings, and nothing is sent to the device.
        /// </summary>
        public override void LoadHWPreset(int lv, int ch, int[] curr_sel)
        {
            int st_ch = ch;
            int ed_ch = ch + 1;

            if (ch == ALLCHANNELDEFINE) { st_ch = 0; ed_ch = NumMod; }

            for (int i = st_ch; i < ed_ch; i++)
            {
                FIRChannelParams p_ch = GetHWPreset(i, curr_sel) as FIRChannelParams;

                if (p_ch != null)
                {
                    live[lv].channel[i].Copy(p_ch, device.GetSampleRate(FSSRGet.MASTER_SR));
                }
            }
        }

        public override void SaveHWPresetDataInFile_Binary(BinaryWriter fp, int ch)
        {
            int st_ch = ch;
            int ed_ch = ch + 1;
            if (ch == ALLCHANNELDEFINE) { st_ch = 0; ed_ch = NumMod; }

            int n;
            for (int i = st_ch; i < ed_ch; i++)
            {
                // Each channel writes its preset count and then that many records. A channel
                // without a bank, or one saved before InitHWPreset has run, writes a count of 0.
                n = 0;
                if (hwpreset != null && hwpreset.channel[i] != null)
                {
                    n = hwpreset.channel[i].Length;
                    fp.Write(n);
                    for (int j = 0; j < n; j++)
                        SaveInFile(fp, hwpreset.channel[i][j]);
                }
                else
                {
                    fp.Write(n);
                }
            }
        }
        public override bool LoadHWPresetDataFromFile_Binary(int rev, BinaryReader fp, int ch)
        {
            bool bResult;

            int st_ch = ch;
            int ed_ch = ch + 1;
            if (ch == ALLCHANNELDEFINE) { st_ch = 0; ed_ch = NumMod; }

            for (int i = st_ch; i < ed_ch; i++)
            {
                int n = fp.ReadInt32();
                FIRChannelParams p_ch;
                // Every stored record is read even when it cannot be kept, so the reader stays
                // aligned with the next channel's count. Records past the bank's size go to
                // SetDefaultHWPreset, which changes nothing for such an index.
                for (int j = 0; j < n; j++)
                {
                    p_ch = new FIRChannelParams(i, device.GetSampleRate(FSSRGet.MASTER_SR));
                    bResult = LoadFromFile(rev, fp, p_ch);

                    if (hwpreset != null && hwpreset.channel[i] != null)
                    {
                        if (j < hwpreset.channel[i].Length)
                        {
                            LoadHWPreset(i, j, 0, p_ch);
                        }
                        else
                        {
                            SetDefaultHWPreset(i, j);
                        }
                    }
                }
            }
            return true;
        }
        #endregion
    }
}
