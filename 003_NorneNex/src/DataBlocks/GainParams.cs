/*
 * Keeps a gain value and a phase-inversion flag for each live slot and channel of a block, plus
 * optional banks of presets chosen by external hardware selectors. Incoming live settings go
 * through SetLimits, are copied into the slot, and may be sent to the device one channel at a time
 * through nucore.DSPSendCommand. Live settings can be exported as an XML Block element or as
 * binary records, each an 8-byte gain followed by an int phase flag. The live and hardware-preset
 * paths share that record layout. Several hardware-preset methods dereference hwpreset without a
 * null check, so InitHWPreset must run before them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using CommonDefLibrary;
using Shared;

namespace veltaVik.DataBlocks
{
    public class GainParams : GenericBlockParams
    {
        /// <summary>
        /// One live slot: a default GainChannelParams per channel, built for the block's direction.
        /// </summary>
        private class GainPresetParams
        {
            public GainChannelParams[] channel;
            public GainPresetParams(int dir, int numch)
            {
                channel = new GainChannelParams[numch];
                for (int i = 0; i < numch; i++) channel[i] = new GainChannelParams(dir);
            }
        }
        /// <summary>
        /// Per-channel preset bank. Each bit j of prmask[i] marks selector j, and the bank size is
        /// the product of num_pos over the set bits. Example: bits 1 and 3 set with num_pos[1] = 4
        /// and num_pos[3] = 2 gives 8 presets. A channel with no bit set leaves channel[i] null.
        /// </summary>
        private class GainHWPresetParams
        {
            public GainChannelParams[][] channel;
            public bool[][] preset_used;
            public GainHWPresetParams(int numch, int dir, byte[] prmask, ExternalHWControl hwctrl)
            {
                channel = new GainChannelParams[numch][];
                preset_used = new bool[numch][];

                for (int i = 0; i < numch; i++)
                {
                    preset_used[i] = new bool[8];
                    int? coord = null;
                    for (int j = 0; j < 8; j++)
                    {
                        preset_used[i][j] = ((prmask[i] >> j) & 1) == 1;

                        if(preset_used[i][j])
                        {
                            // Starting at 1 only on the first marked selector keeps null as the
                            // marker for a channel that no selector drives.
                            if (coord == null) coord = 1;
                            coord *= hwctrl.num_pos[j];
                        }
                    }

                    if (coord != null)
                    {
                        channel[i] = new GainChannelParams[(int)coord];
                        for (int j = 0; j < coord; j++)
                        {
                            channel[i][j] = new GainChannelParams(dir);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One GainPresetParams per live slot, sized NumLive.
        /// </summary>
        GainPresetParams[] live;
        GainHWPresetParams hwpreset;
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="obj">상위 개체</param>
        /// <param name="dev">장치 인터페이스</param>
        /// <param name="_my_tab">데이터 코드</param>
        /// <param name="_dir">방향</param>
        public GainParams(NUCoreApp obj, DeviceParams dev, ApplicationTab _my_tab, int _dir)
            : base(obj, dev, _my_tab, _dir)
        {
            // Each slot is filled with defaults without sending anything to the device.
            live = new GainPresetParams[NumLive]; // 방송 데이터 초기화

            for (int i = 0; i < NumLive; i++)
                SetDefaultParams(i, false);
        }

        public override object GetParams(int lv, int ch)
        {
            if (lv >= NumLive) return null;
            if (ch >= NumMod) return null;
            // Negative channels also yield null.
            if (ch < 0) return null;
            return live[lv].channel[ch];
        }

        #region REVISION SYSTEM
        /// <summary>
        /// SEG(Segment) BGSEG 인자를 초기화한다.
        /// </summary>
        /// <param name="lv">방송정보 인덱스</param>
        public override void SetDefaultParams(int lv, bool bSendDSP)
        {
            if (lv >= NumLive) return;

            // The whole slot is rebuilt first. With bSendDSP set, each channel is then defaulted
            // again through the per-channel overload, so the device receives one command per
            // channel.
            live[lv] = new GainPresetParams(direction, NumMod);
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
            bool[] ch_v = new bool[NumMod];

            // A non-negative ch resets one channel; a negative ch resets every channel in
            // nucore.ChannelSelList, skipping the ALLCHANNELDEFINE entry.
            if (ch >= 0)
            {
                live[lv].channel[ch] = new GainChannelParams(direction);
                if (bSendDSP && ch < NumMod) // Channel Loop
                {
                    ch_v[ch] = true; // 채널 활성화
                    // Every gain send in this class uses the same command number. It passes the
                    // slot, the channel mask, the tab and the channel's parameters.
                    nucore.DSPSendCommand(device.ID, false, 65285, lv, ch_v, (int)my_tab, live[lv].channel[ch], null);
                }
            }
            else
            {
                List<int> part = nucore.ChannelSelList;
                foreach (int i in part)
                {
                    if (i == ALLCHANNELDEFINE) continue;

                    live[lv].channel[i] = new GainChannelParams(direction);
                    if (bSendDSP && ch < NumMod) // Channel Loop
                    {
                        ch_v[i] = true; // 채널 활성화
                        nucore.DSPSendCommand(device.ID, false, 65285, lv, ch_v, (int)my_tab, live[lv].channel[i], null);
                    }
                }
            }
        }

        public override void CopyParams(int dstlv, int dstch, object lParam, object p, bool bSendDSP)
        {
            if (p == null) return;
            // lParam must be a boxed int or the cast throws; LoadParams receives it as wParam but
            // does not use it.
            LoadParams(dstlv, dstch, (int)lParam, p, bSendDSP);
        }
        public override void LoadParams(int lv, int ch, int wParam, object p, bool bSendDSP) // live(lv), not HW preset(hwpr)
        {
            if (p == null) return;
            if (lv >= NumLive) return;
            if (ch >= NumMod) return;
            // Negative channels are rejected as well as out-of-range ones.
            if (ch < 0) return;

            ((GainChannelParams)p).SetLimits();
            // SetLimits has already been applied to the passed object itself before this copy.
            live[lv].channel[ch].Copy((GainChannelParams)p);

            // Sends only when bSendDSP is set and IsActiveIfLight reports the channel active for
            // this tab.
            if (bSendDSP && device.IsActiveIfLight(my_tab, ch)) // Channel Loop
            {
                bool[] ch_v = new bool[NumMod];
                ch_v[ch] = true; // 채널 활성화
                nucore.DSPSendCommand(device.ID, false, 65285, lv, ch_v, (int)my_tab, live[lv].channel[ch], null);
            }
        }
        #endregion

        #region LIVE CONTENTS LOAD & SAVE
        /// <summary>
        /// NuDesigner Live Contents 파일을 저장합니다.
        /// </summary>
        /// <param name="xml">XML 문서 오브젝트</param>
        /// <param name="pMain">Segment 노드</param>
        /// <param name="lv">방송정보 인덱스</param>
        /// <returns>Live Contents 파일 저장 여부</returns>
        public override bool SaveLiveMemDataInXML(XmlDocument xml, XmlNode pMain, int lv, int ch)
        {
            // Writes one Block element for a single channel. lv and ch index the slot directly, so
            // ALLCHANNELDEFINE is not expanded here.
            XmlNode node = xml.CreateElement("Block");

            // The header names the block GainIn on the OUTPUT_AMP tab and GainOut on any other
            // tab.
            WriteXMLHeader(xml, node, (my_tab == ApplicationTab.OUTPUT_AMP) ? "GainIn" : "GainOut", lv, ch);
            WriteXMLParams(xml, node, "Gain", "N1", live[lv].channel[ch].gain, null);
            WriteXMLBool(xml, node, "PhaseInv", live[lv].channel[ch].bPhaseInv);

            pMain.AppendChild(node);
            return true;
        }

        /// <summary>
        /// One record is 12 bytes: the gain as an 8-byte double, then the phase flag as a 4-byte
        /// int that is 1 when inverted.
        /// </summary>
        void SaveInFile(BinaryWriter fp, GainChannelParams param)
        {
            fp.Write(param.gain);
            int temp = (param.bPhaseInv ? 1 : 0);
            fp.Write(temp);
        }
        public override void SaveLiveMemDataInFile_Binary(BinaryWriter fp, int lv, int ch)
        {
            // Out-of-range slots write nothing.
            if (lv < 0) return;
            if (lv >= NumLive) return;

            int st_ch = ch;
            int ed_ch = ch + 1;

            // ALLCHANNELDEFINE writes channels 0 to NumMod-1 in order.
            if (ch == ALLCHANNELDEFINE) { st_ch = 0; ed_ch = NumMod; }

            for (int i = st_ch; i < ed_ch; i++)
            {
                SaveInFile(fp, live[lv].channel[i]);
            }
        }

        /// <summary>
        /// Reads one record. Files before INVPHASE_onGAIN hold only the 8-byte gain, so the phase
        /// flag defaults to false. The method always returns true.
        /// </summary>
        bool LoadFromFile(int rev, BinaryReader fp, GainChannelParams tmp)
        {
            tmp.gain = fp.ReadDouble();
            if (rev >= RevChange.INVPHASE_onGAIN)
            {
                int temp = fp.ReadInt32();
                tmp.bPhaseInv = (temp == 1) ? true : false;
            }
            else tmp.bPhaseInv = false;
            return true;
        }
        /// <summary>
        /// NuDesigner Live Contents 파일을 불러옵니다.
        /// </summary>
        /// <param name="rev">과거 시스템 몸체의 프로그램 버전</param>
        /// <param name="fp">live_contents.ndcoef 파일 포인터</param>
        /// <param name="lv">live 데이터의 파일 세부 위치</param>
        /// <returns>live_mem의 인덱스에 해당하는 라이브 데이터 불러오기 성공 여부</returns>
        public override bool LoadLiveMemDataFromFile_Binary(int rev, BinaryReader fp, int lv, int ch, int NumChMax)
        {
            // From BLOCK_NUMCHMAX on, a slot past NumLive is skipped without reading anything and
            // reports success.
            if (rev >= RevChange.BLOCK_NUMCHMAX)
            {
                if (lv >= NumLive)
                    return true; // AD<->DA 변경, 활성화된 블록에 대한 정보만 읽는다.
            }

            GainChannelParams tmp;
            int st_ch = ch;
            int ed_ch = ch + 1;

            if (ch == ALLCHANNELDEFINE)
            {
                st_ch = 0; ed_ch = NumMod;
                // Older files hold NumChMax records when all channels were saved, so that many are
                // read to keep the stream position right.
                if (rev < RevChange.BLOCK_NUMCHMAX) ed_ch = NumChMax;
            }

            for (int i = st_ch; i < ed_ch; i++)
            {
                tmp = new GainChannelParams(direction);

                // Channels below NumChMax are read from the stream, and only those within NumMod
                // are copied in when lv is non-negative. Channels at or above NumChMax take
                // defaults. Example: NumChMax = 2 and NumMod = 4 reads two records and resets
                // channels 2 and 3.
                if (i < NumChMax)
                {
                    LoadFromFile(rev, fp, tmp);

                    if (lv >= 0 && i < NumMod)
                        LoadParams(lv, i, 0, tmp, false);
                }
                else if (lv >= 0)
                {
                    SetDefaultParams(lv, i, false);
                }
            }

            return true;
        }
        #endregion

        #region HW PRESET
        /// <summary>
        /// Builds the banks from prmask and the device's external hardware control, then resets
        /// every preset to defaults.
        /// </summary>
        public override void InitHWPreset(byte[] prmask)
        {
            hwpreset = new GainHWPresetParams(NumMod, direction, prmask, device.extHWctr);
            SetDefaultHWPreset();
        }

        public override object GetHWPreset(int ch, int[] curr_sel)
        {
            if (hwpreset == null) return null;
            if (ch >= hwpreset.channel.Length) return null;

            // The device maps the channel's used-selector flags and the current selector positions
            // to a bank index; an index outside the bank gives null.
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
            // Also 0 when no selector drives the channel.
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
        /// Needs hwpreset to have been built by InitHWPreset; channels without a bank are skipped.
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
            // A negative ch means every selected channel from nucore.ChannelSelList; an hwpr past
            // a bank's size changes nothing.
            if (ch >= 0 && hwpreset.channel[ch] == null) return;

            bool[] ch_v = new bool[NumMod];
            if (ch >= 0)
            {
                if (hwpr < hwpreset.channel[ch].Length)
                {
                    hwpreset.channel[ch][hwpr] = new GainChannelParams(direction);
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
                        hwpreset.channel[i][hwpr] = new GainChannelParams(direction);
                        ch_v[i] = true; // 채널 활성화
                    }
                }
            }
        }

        public override void CopyHWPreset(int dstch, object p)
        {
            if (p == null) return;
            if (hwpreset.channel[dstch] == null) return;

            // Copies as many presets as both banks hold. Example: an 8-preset source into a
            // 4-preset destination copies presets 0 to 3.
            int numpr = Math.Min(hwpreset.channel[dstch].Length, (p as GainChannelParams[]).Length);
            for (int i = 0; i < numpr; i++)
                LoadHWPreset(dstch, i, 0, ((GainChannelParams[])p)[i]);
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

            // Presets are stored as given, without a SetLimits call.
            hwpreset.channel[ch][hwpr].Copy((GainChannelParams)p);
        }
        /// <summary>
        /// Copies the preset that curr_sel picks into live slot lv, for one channel or, with
        /// ALLCHANNELDEFINE, for all channels. Nothing is sent to the device here.
        /// </summary>
        public override void LoadHWPreset(int lv, int ch, int[] curr_sel)
        {
            int st_ch = ch;
            int ed_ch = ch + 1;

            if (ch == ALLCHANNELDEFINE) { st_ch = 0; ed_ch = NumMod; }

            for (int i = st_ch; i < ed_ch; i++)
            {
                GainChannelParams p_ch = GetHWPreset(i, curr_sel) as GainChannelParams;

                if (p_ch != null)
                {
                    live[lv].channel[i].Copy(p_ch);
                    // dsp_value is set to the newly copied gain, so the two match after a preset
                    // switch.
                    live[lv].channel[i].dsp_value = live[lv].channel[i].gain;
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
                // Each channel writes its preset count and then that many 12-byte records; a
                // channel without a bank writes only a 0 count.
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
        // GAININ_HWPRESET 버젼부터 HW Preset기능이 도입되었습니다.
        public override bool LoadHWPresetDataFromFile_Binary(int rev, BinaryReader fp, int ch)
        {
            // Files older than GAININ_HWPRESET, as mapped through GetFWRevChange, hold no preset
            // data. Nothing is read, and the defaults from InitHWPreset stay.
            if (rev < CommonDef.GetFWRevChange(RevChange.GAININ_HWPRESET)) return true; // default setting

            int st_ch = ch;
            int ed_ch = ch + 1;
            if (ch == ALLCHANNELDEFINE) { st_ch = 0; ed_ch = NumMod; }

            for (int i = st_ch; i < ed_ch; i++)
            {
                int n = fp.ReadInt32();
                GainChannelParams p_ch;
                // All n records are read even when they cannot be stored, which keeps the stream
                // aligned with the next channel's count.
                for (int j = 0; j < n; j++)
                {
                    p_ch = new GainChannelParams(direction);
                    LoadFromFile(rev, fp, p_ch);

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
