/*
 * Holds the preset records for a channel group, a zone's source, module, input-pin and output-pin
 * rows, and the ANC identification options. Each record has a default constructor and a Copy that
 * writes into the existing instance. The group, source, module, pin and output records also
 * serialize themselves with SaveInFile and LoadFromFile over a BinaryWriter/BinaryReader. Each
 * loader must read fields in exactly the order its saver writes them, and some loaders use the
 * revision number rev to skip fields an older file lacks. GroupPresetParams also keeps a flat taps
 * array of six coefficients per EQ band, which is recomputed from the band settings at 48 kHz
 * after construction, copy and load.
 */
using CommonDefLibrary;
using DSPComponent;
using System;
using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// 保存和傳送通道群組的參數
    /// </summary>
    public class GroupPresetParams
    {
        #region 延遲/增益/EQ

        /// <summary>
        /// 延遲参数
        /// </summary>
        public DelayChannelParams group_delay;
        /// <summary>
        /// 增益参数
        /// </summary>
        public GainChannelParams group_gain;
        /// <summary>
        /// EQ参数
        /// </summary>
        public PEQFilterParams[] group_peq;
        /// <summary>
        /// 延遲是否啟用
        /// </summary>
        public bool bEnableDELAY;
        /// <summary>
        /// 增益是否啟用
        /// </summary>
        public bool bEnableGAIN;
        /// <summary>
        /// EQ是否啟用
        /// </summary>
        public bool bEnableEQ;
        /// <summary>
        /// 全旁通
        /// </summary>
        public bool bBypass;
        #endregion 延遲/增益/EQ
        /// <summary>
        /// 靜音
        /// </summary>
        public bool bMute;
        /// <summary>
        /// 平坦EQ曲线
        /// </summary>
        public bool bEqFlat;//not stored;
        /// <summary>
        /// 平坦EQ后恢复增益曲线，等待恢复
        /// </summary>
        public float[] gain_restore;
        /// <summary>
        ///定義實作參數 group_peq 用到乘法參數陣列
        /// </summary>
        public double[] taps;

        /// <summary>
        /// 初始化時為各種參數生成默認值
        /// </summary>
        public GroupPresetParams()
        {
            // Default frequencies per PEQ band, indexed by band number. The loop below reads one
            // entry per band, so this array needs at least CommonDef.NUMBAND_PEQGROUP entries.
            float[] peq_freq_def = { 100, 278.2f, 774.3f, 2154.4f, 5994.8f };
            bEnableDELAY = true;
            bEnableEQ = true;
            bEnableGAIN = true;
            group_delay = new DelayChannelParams();
            group_gain = new GainChannelParams(1);

            group_peq = new PEQFilterParams[CommonDef.NUMBAND_PEQGROUP];
            for (int i = 0; i < CommonDef.NUMBAND_PEQGROUP; i++)
            {
                // Only band 0 starts enabled, through the i != 0 ? false : true argument, so after
                // construction only band 0 gets designed coefficients in the loop further down.
                group_peq[i] = new PEQFilterParams((i != 0 ? false : true), EQFilterType.Single, (float)peq_freq_def[i]);
            }
            // gain_restore holds one value per band and starts as all zeros. Copy copies it, but
            // SaveInFile does not write it.
            gain_restore = new float[CommonDef.NUMBAND_PEQGROUP];
            
            // Six coefficient slots per band, with band b at taps[6*b] to taps[6*b+5]. Every band
            // first gets the pass-through pattern of 1.0 at offsets 0 and 3 and zeros elsewhere;
            // for example, band 2 sets taps[12] and taps[15].
            taps = new double[6 * CommonDef.NUMBAND_PEQGROUP];
            for (int b = 0; b < CommonDef.NUMBAND_PEQGROUP; b++)
            {
                taps[b * 6] = 1.0;
                taps[b * 6 + 3] = 1.0;
            }
            // Enabled bands then overwrite their six slots with coefficients designed from type,
            // freq, gain, Q and ripple at the 48 kHz sample rate. The design goes into a temporary
            // array and is copied to the band's offset, so the other bands stay untouched.
            for (int b = 0; b < CommonDef.NUMBAND_PEQGROUP; b++)
            {
                if (group_peq[b].enable)
                {
                    double[] local_coefs = new double[6];
                    DSPWrapper.DesignParametric_Wrapper(group_peq[b].type, group_peq[b].freq, group_peq[b].gain, group_peq[b].Q, group_peq[b].ripple, 0f, 0f, local_coefs, Utility.SRenum2SRval(SampleRateEnum._48000));
                    Array.Copy(local_coefs, 0, taps, 6 * b, 6);
                }
            }
        }
        /// <summary>
        /// 拷貝其他群組的參數
        /// </summary>
        /// <param name="src"></param>
        public void Copy(GroupPresetParams src)
        {
            // Sub-objects are copied into in place rather than replaced, so code holding a
            // reference to group_delay, group_gain or a group_peq element sees the new values. src
            // must have at least NUMBAND_PEQGROUP bands.
            group_delay.Copy(src.group_delay);
            group_gain.Copy(src.group_gain);
            for (int i = 0; i < CommonDef.NUMBAND_PEQGROUP; i++)
            {
                group_peq[i].Copy(src.group_peq[i]);
            }
            bEnableDELAY = src.bEnableDELAY;
            bEnableGAIN = src.bEnableGAIN;
            bEnableEQ = src.bEnableEQ;
            bBypass = src.bBypass;
            bMute = src.bMute;
            bEqFlat = src.bEqFlat;
            // gain_restore is copied element-wise into this instance's own array, so the two
            // instances do not share it.
            Array.Copy(src.gain_restore, gain_restore, CommonDef.NUMBAND_PEQGROUP);

            // taps is not copied from src but rebuilt from the copied band settings. Enabled bands
            // are redesigned at 48 kHz and disabled bands are reset to the pass-through pattern,
            // so after Copy the coefficients match the copied enable flags.
            for (int b = 0; b < CommonDef.NUMBAND_PEQGROUP; b++)
            {
                if (group_peq[b].enable)
                {
                    double[] local_coefs = new double[6];
                    DSPWrapper.DesignParametric_Wrapper(group_peq[b].type, group_peq[b].freq, group_peq[b].gain, group_peq[b].Q, group_peq[b].ripple, 0f, 0f, local_coefs, Utility.SRenum2SRval(SampleRateEnum._48000));
                    Array.Copy(local_coefs, 0, taps, 6 * b, 6);
                }
                else
                {
                    Array.Clear(taps, 6 * b, 6);
                    taps[b * 6] = 1.0;
                    taps[b * 6 + 3] = 1.0;
                }
            }
        }
        /// <summary>
        /// 寫入檔案
        /// </summary>
        /// <param name="bw"></param>
        public void SaveInFile(System.IO.BinaryWriter bw)
        {
            // Each bool is written as a 4-byte int, 1 or 0, in a fixed order: bypass, delay
            // enable, gain enable, EQ enable, then delay time, gain, phase inversion and mute.
            // LoadFromFile reads the same order, so any change here needs a matching change there.
            // bEqFlat, gain_restore and taps are not written.
            bw.Write((bBypass ? 1 : 0));
            bw.Write((bEnableDELAY ? 1 : 0));
            bw.Write((bEnableGAIN ? 1 : 0));
            bw.Write((bEnableEQ ? 1 : 0));
            bw.Write(group_delay.delay_time);
            bw.Write(group_gain.gain);
            bw.Write((group_gain.bPhaseInv ? 1 : 0));
            bw.Write((bMute ? 1 : 0));

            // Seven values follow for each band: type as an int via Convert.ToInt32, enable as an
            // int, freq, gain, Q and ripple in their field types, then prot as an int.
            for (int jj = 0; jj < CommonDef.NUMBAND_PEQGROUP; jj++)
            {
                bw.Write(Convert.ToInt32(group_peq[jj].type));
                bw.Write((group_peq[jj].enable ? 1 : 0));
                bw.Write(group_peq[jj].freq);
                bw.Write(group_peq[jj].gain);
                bw.Write(group_peq[jj].Q);
                bw.Write(group_peq[jj].ripple);
                bw.Write(Convert.ToInt32(group_peq[jj].prot));
            }
        }
        /// <summary>
        /// 根據檔案的參數格式的修訂版號來讀取檔案
        /// </summary>
        /// <param name="br"></param>
        /// <param name="rev"></param>
        public void LoadFromFile(System.IO.BinaryReader br, int rev)
        {
            // Each stored flag is read as an int, and only the value 1 maps to true; 0 or any
            // other value, for example 2, gives false.
            bool flag = true;
            int num = br.ReadInt32();
            bBypass = (num == 1) ? flag : false;
            num = br.ReadInt32();
            bEnableDELAY = (num == 1) ? flag : false;
            num = br.ReadInt32();
            bEnableGAIN = (num == 1) ? flag : false;
            num = br.ReadInt32();
            bEnableEQ = (num == 1) ? flag : false;
            // Delay time and gain are read as 8-byte doubles whatever the revision.
            group_delay.delay_time = br.ReadDouble();
            group_gain.gain = br.ReadDouble();

            // Phase inversion and mute exist only in files at or after their revisions. Older
            // files lack those ints, so nothing is read for them and both fields are set to false.
            if (rev >= RevChange.INVPHASE_onGAIN)
            {
                num = br.ReadInt32();
                group_gain.bPhaseInv = (num == 1) ? flag : false;
            }
            else
            {
                group_gain.bPhaseInv = false;//基于保守考虑
            }

            if (rev >= RevChange.MUTEGROUP)
            {
                num = br.ReadInt32();
                bMute = (num == 1) ? flag : false;
            }
            else
            {
                bMute = false;//基于保守考虑
            }

            for (int jj = 0; jj < CommonDef.NUMBAND_PEQGROUP; jj++)
            {
                group_peq[jj].type = (EQFilterType)br.ReadInt32();
                num = br.ReadInt32();
                group_peq[jj].enable = (num == 1) ? flag : false;
                // Files before EQPARAMS_MEMOPT hold the four band values as 8-byte doubles,
                // narrowed to float here; later files hold 4-byte singles. Reading the wrong width
                // would misalign every field after it.
                if (rev < RevChange.EQPARAMS_MEMOPT)
                {
                    group_peq[jj].freq = (float)br.ReadDouble();
                    group_peq[jj].gain = (float)br.ReadDouble();
                    group_peq[jj].Q = (float)br.ReadDouble();
                    group_peq[jj].ripple = (float)br.ReadDouble();
                }
                else
                {
                    group_peq[jj].freq = br.ReadSingle();
                    group_peq[jj].gain = br.ReadSingle();
                    group_peq[jj].Q = br.ReadSingle();
                    group_peq[jj].ripple = br.ReadSingle();
                }
                // Files before PROTnRIPPLE carry no prototype, so it is derived from the filter
                // type. Undefined falls back to Butterworth, so the band still gets a concrete
                // prototype.
                if (rev >= RevChange.PROTnRIPPLE)
                {
                    group_peq[jj].prot = (EQProt)br.ReadInt32();
                }
                else
                {
                    group_peq[jj].prot = Utility.GetPrototypeFromType(group_peq[jj].type);
                    if (group_peq[jj].prot == EQProt.Undefined)
                    {
                        group_peq[jj].prot = EQProt.Butterworth;
                    }
                }
                // Coefficients are rebuilt for each band as soon as its fields are read, using the
                // same enabled or pass-through rule as Copy, so taps matches the loaded settings.
                if (group_peq[jj].enable)
                {
                    double[] ptaps = new double[6];
                    DSPWrapper.DesignParametric_Wrapper(group_peq[jj].type, group_peq[jj].freq, group_peq[jj].gain,
                        group_peq[jj].Q, group_peq[jj].ripple, 0, 0, ptaps,
                        Utility.SRenum2SRval(Shared.SampleRateEnum._48000));
                    Array.Copy(ptaps, 0, taps, 6 * jj, 6);
                }
                else
                {
                    Array.Clear(taps, 6 * jj, 6);
                    taps[jj * 6] = 1.0;
                    taps[jj * 6 + 3] = 1.0;
                }
            }
        }
    }
    /// <summary>
    /// 提供輸入聲源與Zone組合的參數
    /// </summary>
    public class SourceZonePresetParams
    {
        /// <summary>
        /// 聲源ID
        /// </summary>
        public int id;
        /// <summary>
        /// 優先級
        /// </summary>
        public int priority;
        /// <summary>
        /// 聲源與Zone組合是否啟用
        /// </summary>
        public bool bON;
        /// <summary>
        /// 初始化的ID為不指定、優先級0、不啟用
        /// </summary>
        public SourceZonePresetParams()
        {
            id = -1;
            priority = 0;
            bON = false;
        }
        /// <summary>
        /// 作其他SourceZone的深拷貝
        /// </summary>
        /// <param name="src"></param>
        public void Copy(SourceZonePresetParams src)
        {
            id = src.id;
            priority = src.priority;
            bON = src.bON;
        }
        /// <summary>
        /// 儲存檔案時作參數寫入
        /// </summary>
        /// <param name="bw"></param>
        public void SaveInFile(System.IO.BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(priority);
            // bON is stored as a 4-byte int, 1 or 0, matching the int that LoadFromFile reads,
            // where only 1 becomes true.
            bw.Write((bON ? 1 : 0));
        }
        /// <summary>
        /// 讀取檔案時根據修訂版號讀取參數
        /// </summary>
        /// <param name="br"></param>
        /// <param name="rev"></param>
        public void LoadFromFile(System.IO.BinaryReader br, int rev)
        {
            // The id is present in every revision. Priority and the on flag exist only from
            // SOURCEPARAMS_onZONE on; for older files they keep whatever values this instance
            // already held, for example 0 and false on a fresh instance.
            id = br.ReadInt32();
            if (rev >= RevChange.SOURCEPARAMS_onZONE)
            {
                priority = br.ReadInt32();
                bool flag = true;
                int num = br.ReadInt32();
                bON = (num == 1) ? flag : false;
            }
        }
    }
    /// <summary>
    /// 模塊Module和Zone的通訊
    /// </summary>
    public class ModuleZonePresetParams
    {
        /// <summary>
        /// Module ID
        /// </summary>
        public int id;
        /// <summary>
        /// nSide方向枚舉常數
        /// </summary>
        public ZoneSideType type;
        /// <summary>
        /// 初始化時以ID=-1來表示為不指定，type設定為Unknown
        /// </summary>
        public ModuleZonePresetParams()
        {
            id = -1;
            type = ZoneSideType.Unknown;
        }
        /// <summary>
        /// 從其他實例深拷貝參數
        /// </summary>
        /// <param name="src"></param>
        public void Copy(ModuleZonePresetParams src)
        {
            id = src.id;
            type = src.type;
        }
        /// <summary>
        /// 寫入檔案參數
        /// </summary>
        /// <param name="bw"></param>
        public void SaveInFile(System.IO.BinaryWriter bw)
        {
            // Two 4-byte ints are written: the module id, then the side type as its integer value.
            // LoadFromFile reads them back in the same order.
            bw.Write(id);
            bw.Write(Convert.ToInt32(type));
        }
        /// <summary>
        /// 根據修訂版號讀取檔案參數
        /// </summary>
        /// <param name="br"></param>
        /// <param name="rev"></param>
        public void LoadFromFile(System.IO.BinaryReader br, int rev)
        {
            // The record layout does not depend on rev, so rev is not consulted here.
            id = br.ReadInt32();
            type = (ZoneSideType)br.ReadInt32();
        }
    }

    /// <summary>
    /// 結構 PinInZonePresetParams 提供 Zone 與 輸入通道Pin 的溝通
    /// </summary>
    public class PinInZonePresetParams
    {
        /// <summary>
        /// 輸入Pin通道的編號
        /// </summary>
        public int pin_idx;
        /// <summary>
        /// Module ID
        /// </summary>
        public int idxMod;
        /// <summary>
        /// 預設編號-1表示不指定，idxMod編號則以-1表示未配配置，用於錯誤處理
        /// </summary>
        public PinInZonePresetParams()
        {
            pin_idx = -1;
            idxMod = -1;
        }
        /// <summary>
        /// 從src深拷貝參數到此實作
        /// </summary>
        /// <param name="src"></param>
        public void Copy(PinInZonePresetParams src)
        {
            pin_idx = src.pin_idx;
            idxMod = src.idxMod;
        }
        /// <summary>
        /// 在寫入檔案時同步寫入參數
        /// </summary>
        /// <param name="bw"></param>
        public void SaveInFile(System.IO.BinaryWriter bw)
        {
            // Stored as two 4-byte ints, pin index then module index, with no revision-dependent
            // fields.
            bw.Write(pin_idx);
            bw.Write(idxMod);
        }
        /// <summary>
        /// 根據修訂版號決定是否要讀取某些參數
        /// </summary>
        /// <param name="br"></param>
        /// <param name="rev"></param>
        public void LoadFromFile(System.IO.BinaryReader br, int rev)
        {
            pin_idx = br.ReadInt32();
            idxMod = br.ReadInt32();
        }
    }
    /// <summary>
    /// 提供 Output Pin 通道參數的溝通
    /// </summary>
    public class OutputZonePresetParams
    {
        /// <summary>
        /// Output Pin 通道編號
        /// </summary>
        public int pin_idx;
        /// <summary>
        /// 重播列表
        /// </summary>
        public List<int> replay_list;
        /// <summary>
        /// 增益
        /// </summary>
        public double gain;
        /// <summary>
        /// Module的nSide方向枚舉常數
        /// </summary>
        public ZoneSideType type;
        /// <summary>
        /// 分頻器類型，由枚舉類型來表示
        /// </summary>
        public ZoneXoverType xotype;
        /// <summary>
        /// 濾波器編號，是枚舉常數
        /// </summary>
        public FilterShape customxo_shape;
        /// <summary>
        /// 分頻器斜率
        /// </summary>
        public FilterSlope customxo_slope1;
        /// <summary>
        /// 第2斜率
        /// </summary>
        public FilterSlope customxo_slope2;
        /// <summary>
        /// 起點頻率
        /// </summary>
        public double customxo_freq1;
        /// <summary>
        /// 終結頻率
        /// </summary>
        public double customxo_freq2;
        /// <summary>
        /// 是否要相位反轉
        /// </summary>
        public bool customxo_phase;
        /// <summary>
        /// 分頻器的濾波器來源ID
        /// </summary>
        public uint spkpreset_idx;
        /// <summary>
        /// 分頻器的濾波器來源軌道
        /// </summary>
        public int spkpreset_wayidx;
        /// <summary>
        /// 分頻器的來源聲道方向
        /// </summary>
        public ZoneSideType source_type;
        /// <summary>
        /// 輸出Pin編號，pin_idx=-1指為不指定，type設定為Unknown
        /// </summary>
        public OutputZonePresetParams()
        {
            // These are the fresh-instance values. When a fresh instance is loaded from an older
            // file, they also remain for any field that file lacks, because LoadFromFile assigns
            // only the fields present for the given revision.
            pin_idx = -1;
            type = ZoneSideType.Unknown;
            xotype = ZoneXoverType.Unknown;
            source_type = ZoneSideType.Unknown;
            replay_list = new List<int>();
            gain = 0;
            customxo_shape = FilterShape.LPF;
            customxo_slope1 = FilterSlope._12dBoct;
            customxo_slope2 = FilterSlope._12dBoct;
            customxo_freq1 = 100;
            customxo_freq2 = 5000;
            customxo_phase = false;
            spkpreset_idx = uint.MaxValue;
            spkpreset_wayidx = -1;
        }
        /// <summary>
        /// 從其他實體中深層拷貝參數
        /// </summary>
        /// <param name="src"></param>
        public void Copy(OutputZonePresetParams src)
        {
            pin_idx = src.pin_idx;
            type = src.type;
            xotype = src.xotype;
            source_type = src.source_type;
            gain = src.gain;

            // The list is cleared and refilled rather than replaced, so this instance keeps its
            // own List object and later changes to src.replay_list do not show up here.
            replay_list.Clear();
            foreach (int loop in src.replay_list)
            {
                replay_list.Add(loop);
            }

            customxo_shape = src.customxo_shape;
            customxo_slope1 = src.customxo_slope1;
            customxo_slope2 = src.customxo_slope2;
            customxo_freq1 = src.customxo_freq1;
            customxo_freq2 = src.customxo_freq2;
            customxo_phase = src.customxo_phase;
            spkpreset_idx = src.spkpreset_idx;
            spkpreset_wayidx = src.spkpreset_wayidx;
        }
        /// <summary>
        /// 寫入檔案時寫入參數
        /// </summary>
        /// <param name="bw"></param>
        public void SaveInFile(System.IO.BinaryWriter bw)
        {
            // Layout: pin, side type, crossover type and source side as ints, gain as a double,
            // then the replay list as a count followed by that many ints. The custom crossover
            // fields and the speaker preset indexes come last.
            bw.Write(pin_idx);
            bw.Write(Convert.ToInt32(type));
            bw.Write((int)xotype);
            bw.Write(Convert.ToInt32(source_type));
            bw.Write(gain);

            bw.Write(replay_list.Count);
            foreach (int loop in replay_list)
            {
                bw.Write(loop);
            }
            bw.Write(Convert.ToInt32(customxo_shape));
            bw.Write(Convert.ToInt32(customxo_slope1));
            bw.Write(Convert.ToInt32(customxo_slope2));
            bw.Write(customxo_freq1);
            bw.Write(customxo_freq2);
            // The phase flag is written with BinaryWriter.Write(bool), a single byte, unlike the
            // int-encoded flags elsewhere. LoadFromFile reads it with ReadBoolean to match.
            bw.Write(customxo_phase);
            bw.Write(spkpreset_idx);
            bw.Write(spkpreset_wayidx);
        }
        /// <summary>
        /// 根據修訂版號讀取參數
        /// </summary>
        /// <param name="br"></param>
        /// <param name="rev">為了向下兼容，以修訂版號rev作為判斷</param>
        public void LoadFromFile(System.IO.BinaryReader br, int rev)
        {
            pin_idx = br.ReadInt32();
            type = (ZoneSideType)br.ReadInt32();
            xotype = (ZoneXoverType)br.ReadInt32();
            // Each optional block is read only when rev is at or past the revision that introduced
            // it, and skipped fields keep their current values. These checks must follow the write
            // order in SaveInFile.
            if (rev >= RevChange.WIZARD_SAVESOURCEIDX)
            {
                source_type = (ZoneSideType)br.ReadInt32();
            }
            if (rev >= RevChange.GAIN_inZONEROW)
            {
                double num = br.ReadDouble();
                gain = num;
            }
            // The replay list is present in every revision as a count followed by that many ints.
            // A count of 0 leaves the list empty.
            replay_list.Clear();
            int num2 = br.ReadInt32();
            for (int jj = 0; jj < num2; jj++)
            {
                int item = br.ReadInt32();
                replay_list.Add(item);
            }
            if (rev >= RevChange.MIXER_SUBTRACT_andMORE)
            {
                customxo_shape = (FilterShape)br.ReadInt32();
                customxo_slope1 = ((FilterSlope)br.ReadInt32());
                customxo_slope2 = ((FilterSlope)br.ReadInt32());
                customxo_freq1 = br.ReadDouble();
                customxo_freq2 = br.ReadDouble();
            }

            if (rev >= RevChange.PHASE_CUSTOMXO)
            {
                customxo_phase = br.ReadBoolean();
            }
            if (rev >= RevChange.SPEAKERBLOCK_UPD)
            {
                spkpreset_idx = br.ReadUInt32();
                spkpreset_wayidx = br.ReadInt32();
            }
        }
    }
    /// <summary>
    /// 结构ANCIdentParams主要是集成有关ANC标定时的选项参数
    /// </summary>
    public class ANCIdentParams
    {
        /// <summary>
        /// 是否检查启用了主动降噪或消噪功能的扬声器是否使用了被动降噪耳机
        /// </summary>
        public bool bCheckMic;
        /// <summary>
        /// 是否检查噪音环境是否超过额定值
        /// </summary>
        public bool bCheckNoisyEnv;
        /// <summary>
        /// 门限值，即额定值
        /// </summary>
        public int thNoisyEnv;
        /// <summary>
        /// 门限值，即额定值
        /// </summary>
        public int thMic;
        /// <summary>
        /// 指定选定的麦克风通道编号
        /// </summary>
        public int[] idx_mic;
        /// <summary>
        /// 指定选定的扬声器通道编号
        /// </summary>
        public int[] idx_spk;
        /// <summary>
        /// 为参考速度麦克风指定选定的mic通道编号
        /// </summary>
        public int idx_ref;
        /// <summary>
        /// 默认降噪操作的最小数量和最大数量均为0
        /// </summary>
        public int iANC;
        /// <summary>
        /// 噪声控制模式下启用的手机随机传声器数量
        /// </summary>
        public int numIN;
        /// <summary>
        /// 噪声控制模式下启用中的扬声器数量
        /// </summary>
        public int numOUT;
        /// <summary>
        /// 构造函数初始化thNoisyEnv=-40,thMic=22;默认为消噪期间使用的扬声器和麦克风通道选择，然后勾选bCheckMic和bCheckNoisyEnv，默认masking模式下使用的扬声器和麦克风通道的数量为0
        /// </summary>
        public ANCIdentParams()
        {
            thNoisyEnv = -40;
            thMic = 22;
            bCheckMic = true;
            bCheckNoisyEnv = true;
            // Both index arrays have a fixed length of four, and each slot is set to -1 by the
            // loop below. Copy copies as many entries as these arrays hold, so a src array needs
            // at least four entries.
            idx_mic = new int[4];
            idx_spk = new int[4];
            idx_ref = -1;
            iANC = 0;
            numIN = 0;
            numOUT = 0;
            for (int num = 0; num < 4; num++)
            {
                idx_mic[num] = -1;
                idx_spk[num] = -1;
            }
        }

        /// <summary>
        /// 从其他实体复制到本实体的深层复制函数
        /// </summary>
        /// <param name="src"></param>
        public void Copy(ANCIdentParams src)
        {
            thNoisyEnv = src.thNoisyEnv;
            thMic = src.thMic;
            bCheckMic = src.bCheckMic;
            bCheckNoisyEnv = src.bCheckNoisyEnv;
            idx_ref = src.idx_ref;
            iANC = src.iANC;
            numIN = src.numIN;
            numOUT = src.numOUT;
            // Array contents are copied into this instance's existing arrays, so the arrays are
            // not shared with src.
            Array.Copy(src.idx_mic, idx_mic, idx_mic.Length);
            Array.Copy(src.idx_spk, idx_spk, idx_spk.Length);
        }
    }
}
