/*
 * Base holder for one processing block's per-live, per-channel state. It keeps a bypass flag and a
 * hidden flag for each live memory and module slot, a link-group manager, and XML-writing helpers.
 * The block-specific parameter, file and hardware-preset hooks are virtual no-ops for derived
 * classes to override. The constructor sizes both flag arrays from the device's live-memory count
 * and from its input or output module count, chosen by direction, and the NumMod and NumLive
 * setters re-create them. Derived XML writers call WriteXMLHeader, which reads the bypass flags,
 * then call WriteXMLParams or WriteXMLBool for each value.
 */
using System.Linq;


using NUCoreCommunication;
using System.Xml;
using System.IO;
using System.Windows;
using CommonDefLibrary;



namespace veltaVik
{
    /// <summary>
    /// Generic Block Params class
    /// </summary>
    public class GenericBlockParams
    {
        #region Properties
        public NUCoreApp nucore;
        public DeviceParams device;
        /// <summary>
        /// Written into every XML block header as the tabID attribute.
        /// </summary>
        public CommonDefLibrary.ApplicationTab my_tab;
        /// <summary>
        /// Same value that SetHidden accepts for lv or ch to mean every live or every module.
        /// </summary>
        public const int ALLCHANNELDEFINE = -1;
        /// <summary>
        /// Only the value 1 makes the constructor use the device's output module count; any other
        /// value uses the input count.
        /// </summary>
        public int direction; // 0-input, 1-output
        private int num_mod;//можно менять размерность 
        /// <summary>
        /// Setting the module count replaces both flag arrays with new all-false arrays sized by
        /// the current live count. Every bypass and hidden flag set before is lost, even when the
        /// same value is assigned again.
        /// </summary>
        public int NumMod
        {
            get { return num_mod; }
            set
            {
                num_mod = value;
                bypass = new bool[num_live, num_mod];
                hidden = new bool[num_live, num_mod];
            }
        }
        /// <summary>
        /// The setter re-creates the arrays the same way NumMod does, with the live count as the
        /// first dimension.
        /// </summary>
        private int num_live;
        //можно менять размерность
        public int NumLive
        {
            get { return num_live; }
            set
            {
                num_live = value;
                bypass = new bool[num_live, num_mod];
                hidden = new bool[num_live, num_mod];
            }

        }

        /// <summary>
        /// Both arrays are indexed [live, module], and a false entry is the default state. The
        /// getters and setters ignore indices at or above the array bounds.
        /// </summary>
        private bool[,] bypass;
        private bool[,] hidden;

        public LinkBlockManager linkman;

        #endregion



        #region Constructors and Destructors
        /// <summary>
        /// The link manager gets one row per live memory and four groups, and both flag arrays
        /// start all false.
        /// </summary>
        public GenericBlockParams(NUCoreApp obj, DeviceParams dev, CommonDefLibrary.ApplicationTab _my_tab, int _dir)
        {
            nucore = obj;
            device = dev;
            my_tab = _my_tab;
            direction = _dir;

            num_live = dev.NumLiveMem;
            linkman = new LinkBlockManager(dev.NumLiveMem, 4);

            num_mod = device.NumModIn;
            if (direction == 1)//out
                num_mod = device.NumModOut;
            bypass = new bool[num_live, num_mod];
            hidden = new bool[num_live, num_mod];
        }
        #endregion

        #region Block functions
        /// <summary>
        /// Returns null here; derived blocks return their own parameter object for the given live
        /// memory and channel.
        /// </summary>
        public virtual object GetParams(int lv, int ch)
        {
            return null;
        }
        public virtual void LoadParams(int lv, int ch, int wParam, object p, bool bSendDSP)
        {
        }
        public virtual void CopyParams(int dstlv, int dstch, object lParam, object p, bool bSendDSP)
        {
        }
        public virtual void SetDefaultParams(int lv, bool bSendDSP)
        {
        }
        public virtual void SetDefaultParams(int lv, int ch, bool bSendDSP)
        {
        }

        /// <summary>
        /// The file hooks do nothing by default, and the loaders return true, so a block with no
        /// stored data reports a successful load.
        /// </summary>
        public virtual void SaveLiveMemDataInFile(BinaryWriter fp, int lv, int ch)
        {
        }
        public virtual bool LoadLiveMemDataFromFile(int rev, BinaryReader fp, int lv, int ch, int NUMCH)
        {
            return true;
        }
        public virtual void SaveLiveMemDataInFile_Binary(BinaryWriter fp, int lv, int ch)
        {
        }
        public virtual bool LoadLiveMemDataFromFile_Binary(int rev, BinaryReader fp, int lv, int ch, int NumChMax)
        {
            return true;
        }
        /// <summary>
        /// Appends an empty Block element under pMain and returns false; overrides supply the
        /// element content.
        /// </summary>
        public virtual bool SaveLiveMemDataInXML(XmlDocument xml, XmlNode pMain, int lv, int ch)
        {
            XmlNode pBlock1 = xml.CreateElement("Block");
            pMain.AppendChild(pBlock1);

            return false;
        }

        public virtual void OnSampleRateChange(int NewVal)
        {
        }
        public virtual void OnFrameSizeChange(int NewVal)
        {
        }

        /// <summary>
        /// Indices at or beyond the current sizes read as false instead of indexing out of range.
        /// </summary>
        public virtual bool GetBypass(int lv, int ch)
        {
            if (lv >= num_live) return false;
            if (ch >= num_mod) return false;
            return bypass[lv, ch];
        }
        /// <summary>
        /// Out-of-range writes are dropped without any signal to the caller.
        /// </summary>
        public virtual void SetBypass(int lv, int ch, bool _bypass)
        {
            if (lv >= num_live) return;
            if (ch >= num_mod) return;
            bypass[lv, ch] = _bypass;
        }
        public virtual bool GetHidden(int lv, int ch)
        {
            if (lv >= num_live) return false;
            if (ch >= num_mod) return false;
            return hidden[lv, ch];
        }
        /// <summary>
        /// For lv or ch, -1 covers every live or every module. For example, lv = -1 and ch = 2 with
        /// four lives sets hidden[0..3, 2]. The upper-bound checks run first, and -1 passes them.
        /// </summary>
        public virtual void SetHidden(int lv, int ch, bool _hidden)
        {
            if (lv >= num_live) return;
            if (ch >= num_mod) return;
            int f_lv = lv;
            int t_lv = f_lv + 1;
            int f_ch = ch;
            int t_ch = f_ch + 1;

            if (lv == -1)
            {
                f_lv = 0;
                t_lv = num_live;
            }
            if (ch == -1)
            {
                f_ch = 0;
                t_ch = num_mod;
            }
            for (int l = f_lv; l < t_lv; l++)
            {
                for (int c = f_ch; c < t_ch; c++)
                    hidden[l, c] = _hidden;
            }
        }


        /// <summary>
        /// Запись в XML файл параметров Объекта
        /// </summary>
        /// <param name="xml">Объект XML документа</param>
        /// <param name="pBlockNode">узел Блок</param>
        /// <param name="blockname">название Блока</param>
        /// <param name="lv">номер comfort_live</param>
        /// <param name="ch">номер канала</param>
        protected void WriteXMLHeader(XmlDocument xml, XmlNode pBlockNode, string blockname, int lv, int ch)
        {
            // Adds tabID, Name, Live, Channel and Bypass attributes to an existing node. Live and
            // Channel are stored 1-based, so lv 0 and ch 3 become "1" and "4".
            XmlAttribute attr = xml.CreateAttribute("tabID");
            attr.Value = my_tab.ToString();
            pBlockNode.Attributes.Append(attr);
            // атрибуты:
            attr = xml.CreateAttribute("Name");
            attr.Value = blockname;
            pBlockNode.Attributes.Append(attr);
            attr = xml.CreateAttribute("Live");
            attr.Value = (lv+1).ToString();
            pBlockNode.Attributes.Append(attr);
            attr = xml.CreateAttribute("Channel");
            attr.Value = (ch+1).ToString();
            pBlockNode.Attributes.Append(attr);
            attr = xml.CreateAttribute("Bypass");
            attr.Value = GetBypass(lv, ch) ? "ON" : "OFF";
            pBlockNode.Attributes.Append(attr);

        }
        /// <summary>
        /// Запись в XML файл функции типа int, float, ...
        /// </summary>
        protected void WriteXMLParams(XmlDocument xml, XmlNode pNode, string name, string format, double val, string um = null)
        {
            // Creates a child element named after the parameter, holding the value formatted with
            // the given .NET format string under the current culture; for example, 3.14159 with
            // "0.00" gives "3.14". The UM attribute is added only when um is neither null nor
            // empty.
            XmlNode pFreq = xml.CreateElement(name);
            XmlAttribute attr = xml.CreateAttribute("Value");
            attr.Value = val.ToString(format);
            pFreq.Attributes.Append(attr);
            if (um != null && um != string.Empty)
            {
                attr = xml.CreateAttribute("UM");
                attr.Value = um;
                pFreq.Attributes.Append(attr);
            }
            pNode.AppendChild(pFreq);
        }
        protected void WriteXMLBool(XmlDocument xml, XmlNode pNode, string name, bool val)
        {
            // Booleans are stored as ON or OFF, matching the Bypass header attribute.
            XmlNode pFreq = xml.CreateElement(name);
            XmlAttribute attr = xml.CreateAttribute("Value");
            attr.Value = val == true ? "ON" : "OFF";
            pFreq.Attributes.Append(attr);
            pNode.AppendChild(pFreq);
        }

        /// <summary>
        /// Настройки для поддержки Хардверных Пресетов
        /// </summary>
        public virtual void InitHWPreset(byte[] prmask)
        {
        }
        /// <summary>
        /// The hardware-preset hooks return null, zero or true by default, so a block that does not
        /// override them reports no presets.
        /// </summary>
        public virtual object GetHWPreset(int ch, int hwpr)
        {
            return null;
        }
        public virtual object GetHWPreset(int ch, int[] curr_sel)
        {
            return null;
        }
        public virtual object GetAllHWPreset(int ch)
        {
            return null;
        }
        public virtual int GetNumHWPreset(int ch)
        {
            return 0;
        }
        public virtual bool[] GetHWPresetUsedList(int ch)
        {
            // Eight slots, all false, so no preset is marked as used.
            return new bool[8];
        }
        public virtual void LoadHWPreset(int lv, int ch, int[] curr_sel)
        {
        }
        public virtual void LoadHWPreset(int ch, int hwpr, int wParam, object p)
        {
        }
        public virtual void CopyHWPreset(int dstch, object p)
        {
        }
        public virtual void SetDefaultHWPreset()
        {
        }
        public virtual void SetDefaultHWPreset(int ch, int hwpr)
        {
        }
        public virtual void SaveHWPresetDataInFile(BinaryWriter fp, int ch)
        {
        }
        public virtual bool LoadHWPresetDataFromFile(int rev, BinaryReader fp, int ch)
        {
            return true;
        }
        public virtual void SaveHWPresetDataInFile_Binary(BinaryWriter fp, int ch)
        {
        }
        public virtual bool LoadHWPresetDataFromFile_Binary(int rev, BinaryReader fp, int ch)
        {
            return true;
        }
        #endregion
    }
}
