/*
 * Loads a product library of amplifiers, AD codecs, DA codecs and mic preamps from XML and answers
 * lookups against it. ProductManager finds the XML either inside a container file beside the
 * running executable or as a loose file in a library folder, and reads it into memory. It then
 * hands each top-level node to a new element object, whose GetXMLInfo fills that element's mode
 * and channel lists. Elements that parse are kept in one list per kind, and the admin menu lists
 * are filled from them when admin settings are already loaded. Callers later look up elements,
 * modes and channels by ID and ask each element for per-channel flag values through GetParamsFlag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

using System.Reflection;
using System.Windows;

using Shared;

namespace veltaVik
{
    /// <summary>
    /// Preamp element: adds a voltage value to the base element data and reads per-channel phantom,
    /// phantom-red and phantom-gain settings.
    /// </summary>
    public class PreMicElement : LibraryElement
    {
        /// <summary>
        /// Read from PhVolt in GetXMLInfo; the read passes 0 as its default, the same value the
        /// constructor sets.
        /// </summary>
        public double phVolt;

        // =================================================================================================
        public PreMicElement(NUCoreApp _nucore) : base(_nucore)
        {
            phVolt = 0.0;
        }

        // =================================================================================================
        //將XML檔案內的資訊載入到各參數數值之中
        public override bool GetXMLInfo(XmlNode pObjNode)
        {
            // Stays false for a null node or one with no child nodes; any child at all, including
            // one that is neither Mode nor Channel, sets it true in the loop.
            bool result = false;
            if (pObjNode != null)
            {
                base.GetXMLInfo(pObjNode);
                
		phVolt = Shared.XMLUtility.GetXMLDouble(pObjNode, "PhVolt", 0);
		
                // Running reference values handed to every channel read; phantom and phantom-red
                // go by ref so ReadBooleanParams can update them for later channels.
                int chref_phantom = -1, chref_phred = -1;
                LibParams chref_phgain = new LibParams();
                bool bChannelNoMode = false;

                // Collects Channel nodes that sit directly under the element, outside any Mode;
                // they form one extra mode with ID 0 and an empty name.
                ElementModeParams element_mode_param_nomode = new ElementModeParams();
                element_mode_param_nomode.ID = 0;
                element_mode_param_nomode.name = string.Empty;
                
                // Get each node
                foreach (XmlNode mode_node in pObjNode.ChildNodes)
                {
                    if (mode_node.Name == "Mode")
                    {
                        // Each Mode starts from fresh reference values, so values from one Mode
                        // never reach the next. Bare Channel nodes are not reset, so one that
                        // follows a Mode reads with the values that Mode left behind.
                        chref_phantom = -1; chref_phred = -1;
                        chref_phgain = new LibParams();

                        ElementModeParams element_mode_param = new ElementModeParams();
                        // ID defaults to 0 when missing, the same ID the mode for bare channels
                        // gets.
                        element_mode_param.ID = Shared.XMLUtility.GetXMLInt(mode_node, "ID", 0);
                        Shared.XMLUtility.GetXMLStr(mode_node, "Name", ref element_mode_param.name);

                        foreach (XmlNode node in mode_node.ChildNodes)
                        { 
                            // Only Channel nodes inside a Mode are read; other child names there
                            // are skipped.
                            if (node.Name == "Channel")
                            {
                                PreMicChannelParams param = new PreMicChannelParams();
                                GetChannelParams(node, param, ref chref_phantom, ref chref_phred, chref_phgain);
                                element_mode_param.channel.Add(param);
                            }
                        }
                        // Modes are stored in document order, so a mode's position in the list
                        // follows its order in the XML.
                        mode.Add(element_mode_param);
                    }
                    else if (mode_node.Name == "Channel")
                    {
                        PreMicChannelParams param = new PreMicChannelParams();
                        GetChannelParams(mode_node, param, ref chref_phantom, ref chref_phred, chref_phgain);
                        element_mode_param_nomode.channel.Add(param);
                        bChannelNoMode = true;
                    }

                    result = true;
                }

                // Added only if at least one bare Channel was seen, and always after every Mode,
                // whatever the order in the XML. Example: children Channel, Mode(ID 1), Channel
                // give the mode list [ID 1, ID 0 with two channels].
                if (bChannelNoMode)
                    mode.Add(element_mode_param_nomode);
            }
            return result;
        }

        // =================================================================================================
        //讀取XML檔案各別頻道內的參數
        private void GetChannelParams(XmlNode pNodeMap, PreMicChannelParams param, ref int chref_phantom, ref int chref_phred, Shared.LibParams chref_phgain)
        {
            // Ch is read first because each helper below takes the channel number as an argument.
            param.ch = XMLUtility.GetXMLInt(pNodeMap, "Ch", 0);
            param.isDisabled = XMLUtility.GetXMLBool(pNodeMap, "IsDisabled", false).Value;

            // The ref values let each boolean read see and update what earlier channels of the
            // same mode left.
            param.phantom = ReadBooleanParams(pNodeMap, "Phantom", param.ch, ref chref_phantom);
            param.phred = ReadBooleanParams(pNodeMap, "PhantomRed", param.ch, ref chref_phred);
            // Phantom gain is read from six related names into param.phgain, with chref_phgain
            // passed along as the running reference.
            ReadLibParams(pNodeMap, "PhantomGain", "PhantomGainRange", "PhantomGainStep", "PhantomUMVolt", "PhantomList", "PhantomUseList", param.ch, param.phgain, chref_phgain);
        }

        // =================================================================================================
        //回傳各頻道下的Flag值
        public override int GetParamsFlag(ElementChannelParams param, int params_type)
        {
            // params_type is cast to PreMicParams, and param must be a PreMicChannelParams or the
            // cast throws; unknown types give -1. Example: PHGAIN returns the flag held in the
            // channel's phgain.
            switch ((PreMicParams)params_type)
            {
                case PreMicParams.PHANTOM: return ((PreMicChannelParams)param).phantom;
                case PreMicParams.PHRED: return ((PreMicChannelParams)param).phred;
                case PreMicParams.PHGAIN: return ((PreMicChannelParams)param).phgain.flag;
                default: return -1;
            }
        }
    }

    /// <summary>
    /// AD codec element: reads channel type, SPDIF, line boost, balanced switch and gain per
    /// channel, plus phantom settings that only some element IDs read from their XML.
    /// </summary>
    public class ADCElement : LibraryElement
    {
        // =================================================================================================
        public ADCElement(NUCoreApp _nucore) : base(_nucore)
        {
        }

        // =================================================================================================
        //將XML檔案內的資訊載入到各參數數值之中
        public override bool GetXMLInfo(XmlNode pObjNode)
        {
            // Same rule as the other elements: true once the node has any child, false for a null
            // node or one with no children.
            bool result = false;
            if (pObjNode != null)
            {
                base.GetXMLInfo(pObjNode);
                
                // Running reference values for every flag and gain read; all are reset at the
                // start of each Mode, while bare Channel nodes keep whatever values are current.
                int chref_spdif = -1, chref_limtier = -1, chref_phantom = -1, chref_phred = -1, chref_balunbal = -1;
                LibParams chref_phgain = new LibParams(), chref_gain = new LibParams();
                bool bChannelNoMode = false;

                ElementModeParams element_mode_param_nomode = new ElementModeParams();
                element_mode_param_nomode.ID = 0;
                element_mode_param_nomode.name = string.Empty;
                
                // Get each node
                foreach (XmlNode mode_node in pObjNode.ChildNodes)
                {
                    if (mode_node.Name == "Mode")
                    {
                        chref_spdif = -1; chref_limtier = -1; chref_phantom = -1; chref_phred = -1; chref_balunbal = -1;
                        chref_phgain = new LibParams(); chref_gain = new LibParams();

                        ElementModeParams element_mode_param = new ElementModeParams();
                        element_mode_param.ID = Shared.XMLUtility.GetXMLInt(mode_node, "ID", 0);
                        Shared.XMLUtility.GetXMLStr(mode_node, "Name", ref element_mode_param.name);

                        foreach (XmlNode node in mode_node.ChildNodes)
                        {
                            if (node.Name == "Channel")
                            {
                                ADCChannelParams param = new ADCChannelParams();
                                GetChannelParams(node, param, ref chref_spdif, ref chref_limtier, ref chref_phantom, ref chref_phred, ref chref_balunbal, chref_phgain, chref_gain);
                                element_mode_param.channel.Add(param);
                            }
                        }

                        mode.Add(element_mode_param);
                    }
                    else if (mode_node.Name == "Channel")
                    {
                        ADCChannelParams param = new ADCChannelParams();
                        GetChannelParams(mode_node, param, ref chref_spdif, ref chref_limtier, ref chref_phantom, ref chref_phred, ref chref_balunbal, chref_phgain, chref_gain);
                        element_mode_param_nomode.channel.Add(param);
                        bChannelNoMode = true;
                    }
                
                    result = true;
                }          
                
                // The bare-channel mode (ID 0, empty name) goes last, after every Mode.
                if (bChannelNoMode)
                    mode.Add(element_mode_param_nomode);
            }
		return result;
        }

        // =================================================================================================
        //讀取XML檔案各別頻道內的參數
        private void GetChannelParams(XmlNode pElemNode, ADCChannelParams param, ref int chref_spdif, ref int chref_limtier, ref int chref_phantom, ref int chref_phred, ref int chref_balunbal, Shared.LibParams chref_phgain, Shared.LibParams chref_gain)
        {
            param.ch = XMLUtility.GetXMLInt(pElemNode, "Ch", 0);
            param.isDisabled = XMLUtility.GetXMLBool(pElemNode, "IsDisabled", false).Value;

            // The type is read as an integer and cast to CodecChType; GetParamsFlag casts it back
            // to int for TYP.
            param.type = (CodecChType)ReadCodecChType(pElemNode, "Type");
            param.spdif = ReadBooleanParams(pElemNode, "SPDIFSwitch", param.ch, ref chref_spdif);
            // LineBoost is carried in the value named chref_limtier and is later returned for the
            // LIMITER query.
            param.lineboost = ReadBooleanParams(pElemNode, "LineBoost", param.ch, ref chref_limtier);
            param.balunbal = ReadBooleanParams(pElemNode, "BalUnbalSwitch", param.ch, ref chref_balunbal);
            ReadLibParams(pElemNode, "Gain", "GainRange", "GainStep", "GainUMVolt", "GainList", "GainUseList", param.ch, param.gain, chref_gain);

            // Only element IDs 4, 7 and 12 read phantom settings from their channel XML. For every
            // other ID, nothing in this element updates the phantom reference values, so those
            // channels get -1 for both phantom flags and a copy of a freshly constructed
            // LibParams.
            if (ID == 4 || ID == 7 || ID == 12)
            {
                param.phantom_deprecated = ReadBooleanParams(pElemNode, "Phantom", param.ch, ref chref_phantom);
                param.phred_deprecated = ReadBooleanParams(pElemNode, "PhantomRed", param.ch, ref chref_phred);
                ReadLibParams(pElemNode, "PhantomGain", "PhantomGainRange", "PhantomGainStep", "PhantomUMVolt", "PhantomList", "PhantomUseList", param.ch, param.phgain_deprecated, chref_phgain);
            }
            else
            {
                param.phantom_deprecated = chref_phantom;
                param.phred_deprecated = chref_phred;
                param.phgain_deprecated.CopyFrom(chref_phgain);
            }

        }

        // =================================================================================================
        //回傳各頻道下的Flag值
        public override int GetParamsFlag(ElementChannelParams param, int params_type)
        {
            // param must be an ADCChannelParams. TYP returns the channel type as its integer
            // value, LIMITER returns the line boost flag, and the phantom cases return the
            // deprecated fields filled above. Unlisted types give -1.
            switch ((ADCParamsEnum)params_type)
            {
                case ADCParamsEnum.TYP: return (int)((ADCChannelParams)param).type;
                case ADCParamsEnum.SPDIF: return ((ADCChannelParams)param).spdif;
                case ADCParamsEnum.GAIN: return ((ADCChannelParams)param).gain.flag;
                case ADCParamsEnum.LIMITER: return ((ADCChannelParams)param).lineboost;
                case ADCParamsEnum.PHANTOM: return ((ADCChannelParams)param).phantom_deprecated;
                case ADCParamsEnum.PHRED: return ((ADCChannelParams)param).phred_deprecated;
                case ADCParamsEnum.PHGAIN: return ((ADCChannelParams)param).phgain_deprecated.flag;
                case ADCParamsEnum.BALUNBAL: return ((ADCChannelParams)param).balunbal;
                default: return -1;
            }
        }
    }

    /// <summary>
    /// DA codec element: like the AD codec but without line boost or phantom, reading type, SPDIF,
    /// balanced switch and gain per channel.
    /// </summary>
    public class DACElement : LibraryElement
    {
        // =================================================================================================
        public DACElement(NUCoreApp _nucore)
            : base(_nucore)
        {
        }

        // =================================================================================================
        //將XML檔案內的資訊載入到各參數數值之中
        public override bool GetXMLInfo(XmlNode pObjNode)
        {
            bool result = false;
            if (pObjNode != null)
            {
                base.GetXMLInfo(pObjNode);
                
                // Reference values for SPDIF, balanced switch and gain, reset per Mode and shared
                // by bare Channel nodes.
                int chref_spdif = -1, chref_balunbal = -1;
                LibParams chref_gain = new LibParams();
                bool bChannelNoMode = false;

                ElementModeParams element_mode_param_nomode = new ElementModeParams();
                element_mode_param_nomode.ID = 0;
                element_mode_param_nomode.name = string.Empty;
                
                // Get each node
                foreach (XmlNode mode_node in pObjNode.ChildNodes)
                {
                    if (mode_node.Name == "Mode")
                    {
                        chref_spdif = -1; chref_balunbal = -1;
                        chref_gain = new LibParams();

                        ElementModeParams element_mode_param = new ElementModeParams();
                        element_mode_param.ID = Shared.XMLUtility.GetXMLInt(mode_node, "ID", 0);
                        Shared.XMLUtility.GetXMLStr(mode_node, "Name", ref element_mode_param.name);

                        foreach (XmlNode node in mode_node.ChildNodes)
                        { 
                            if (node.Name == "Channel")
                            {
                                DACChannelParams param = new DACChannelParams();
                                GetChannelParams(node, param, ref chref_spdif, ref chref_balunbal, chref_gain);
                                element_mode_param.channel.Add(param);
                            }
                        }
                        mode.Add(element_mode_param);
                    }
                    else if (mode_node.Name == "Channel")
                    {
                        DACChannelParams param = new DACChannelParams();
                        GetChannelParams(mode_node, param, ref chref_spdif, ref chref_balunbal, chref_gain);
                        element_mode_param_nomode.channel.Add(param);
                        bChannelNoMode = true;
                    }
                
                    // Set for every child node, so a comment child alone also makes the element
                    // count as loaded.
                    result = true;
                }      
                
                if (bChannelNoMode)
                    mode.Add(element_mode_param_nomode);
            }
            return result;
        }

        // =================================================================================================
        //讀取XML檔案各別頻道內的參數
        private void GetChannelParams(XmlNode pNodeMap, DACChannelParams param, ref int chref_spdif, ref int chref_balunbal, Shared.LibParams chref_gain)
        {
            param.ch = XMLUtility.GetXMLInt(pNodeMap, "Ch", 0);
            param.isDisabled = XMLUtility.GetXMLBool(pNodeMap, "IsDisabled", false).Value;

            param.type = (CodecChType)ReadCodecChType(pNodeMap, "Type");
            param.spdif = ReadBooleanParams(pNodeMap, "SPDIFSwitch", param.ch, ref chref_spdif);
            param.balunbal = ReadBooleanParams(pNodeMap, "BalUnbalSwitch", param.ch, ref chref_balunbal);
            ReadLibParams(pNodeMap, "Gain", "GainRange", "GainStep", "GainUMVolt", "GainList", "GainUseList", param.ch, param.gain, chref_gain);

        }

        // =================================================================================================
        //回傳各頻道下的Flag值
        public override int GetParamsFlag(ElementChannelParams param, int params_type)
        {
            // param must be a DACChannelParams; TYP gives the type as an integer, and unlisted
            // types give -1.
            switch ((DACParamsEnum)params_type)
            {
                case DACParamsEnum.TYP: return (int)((DACChannelParams)param).type;
                case DACParamsEnum.SPDIF: return ((DACChannelParams)param).spdif;
                case DACParamsEnum.GAIN: return ((DACChannelParams)param).gain.flag;
                case DACParamsEnum.BALUNBAL: return ((DACChannelParams)param).balunbal;
                default: return -1;
            }
        }
    }

    /// <summary>
    /// Holds the parsed product library in four lists, one per element kind, and serves lookups by
    /// element, mode and channel ID.
    /// </summary>
    public class ProductManager
    {      
      
        NUCoreApp nucore;

        /// <summary>
        /// Filled only during construction, in XML order. GetElementList hands these lists out
        /// directly, so callers share them.
        /// </summary>
        List<LibraryElement> ampl_list;
        List<LibraryElement> adc_list;
        List<LibraryElement> dac_list;
        List<LibraryElement> premic_list;

        /// <summary>
        /// Static and shared by every ProductManager. It is set to the ID of an amplifier whose
        /// name contains Custom, and the last such amplifier in XML order wins. It keeps its
        /// earlier value when no such amplifier loads.
        /// </summary>
        public static int AMPLICUSTOM_ID { get; set; }

        //連結产品库及ProductManager
        public ProductManager(NUCoreApp nucore)
        {
            this.nucore = nucore;

            ampl_list = new List<LibraryElement>();
            adc_list = new List<LibraryElement>();
            dac_list = new List<LibraryElement>();
            premic_list = new List<LibraryElement>();

            //打开产品库
            LoadProdLibrary();

            //若管理员设定已载入
            AdminSettingsManager asm = AdminSettingsManager.Instance;
            // The admin menus are filled only if the settings are already loaded when this object
            // is built; otherwise the constructor leaves them untouched.
            if (asm.IsLoaded)
            {
                LoadLibOnAdminSettings();
            }
        }

        //打开产品库（NU Product Library）
        private ReadXMLError LoadProdLibrary()
        {
            ReadXMLError bResult = ReadXMLError.UNEXPECTED;

            //取得該執行檔EXE的位置並合併NUCore.lib名稱來獲得該檔案路徑
            string SearchLocation = Assembly.GetEntryAssembly().Location;
            // The container is looked for beside the entry assembly, so the location depends on
            // the executable that started the process.
            string FilePath = System.IO.Path.Combine(Path.GetDirectoryName(SearchLocation), "NUCore.lib");

            bool re = File.Exists(FilePath);
            if (re)
            {
                byte[] memory = null;
                // Pulls the NUProduct_Lib.xml entry out of the container into memory; a size of
                // zero or less, or no buffer, counts as a corrupted file. When the container
                // exists, the loose XML file below is never tried.
                int xml_size = ContainerFileUtility.ExtractData(FilePath, "NUProduct_Lib.xml", ref memory);
                // Both sources load with bIsCrypto false, so the checksum step is skipped.
                if (xml_size > 0 && memory != null)
                    bResult = LoadProdLibrary_FromMemory(memory, xml_size, false);
                else
                    bResult = ReadXMLError.BAD_FILE_CORRUPTED;
            }
            else
            {
                //搜索路徑
                FilePath = System.IO.Path.Combine(Path.GetDirectoryName(SearchLocation) + Manufacturer.Instance.GetFolderName_Library(), "NUProduct_Lib.xml");
                // The fallback path joins the executable's folder and the manufacturer library
                // folder by plain string concatenation, so that folder name has to carry its own
                // leading separator.
                if (File.Exists(FilePath))
                {
                    FileStream fstream = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
                    if (fstream != null)
                    {
                        long size = fstream.Length;
                        // An empty file is reported as corrupted rather than parsed.
                        if (size > 0)
                        {
                            byte[] memory = new byte[size];
                            BinaryReader breader = new BinaryReader(fstream);
                            if (breader != null)
                            {
                                // The cast to int limits the read to files whose length fits in an
                                // int. A short read, with fewer bytes than the file length, is
                                // reported as READ_FILE_ERROR.
                                memory = breader.ReadBytes((int)size);
                                if (memory.Length == size)
                                    bResult = LoadProdLibrary_FromMemory(memory, (int)size, false);
                                else
                                    bResult = ReadXMLError.READ_FILE_ERROR;

                                // Closed after parsing, which works from the byte array rather
                                // than the stream.
                                breader.Close();
                            }

                            fstream.Close();
                        }
                        else
                            bResult = ReadXMLError.BAD_FILE_CORRUPTED;
                    }
                    else
                        bResult = ReadXMLError.BAD_FILE_SEARCH;
                }
                else
                    bResult = ReadXMLError.BAD_FILE_SEARCH;

            }

            return bResult;
        }

        //讀取檔案後放入記憶體
        private ReadXMLError LoadProdLibrary_FromMemory(byte[] xml_data, int xml_size, bool bIsCrypto)
        {
            // BAD_XOR_NODE is what comes back for null or empty data, a missing NUProductLib root,
            // or a root with no child nodes.
            ReadXMLError bResult = ReadXMLError.BAD_XOR_NODE;

            if (xml_data != null && xml_size > 0)
            {
                if (bIsCrypto)
                {
                    // In this layout, an 8-byte checksum sits right after the xml_size payload
                    // bytes, so the buffer must be at least xml_size + 8 long. The payload and
                    // trailing bytes are transformed by Utility before the sum is taken.
                    ulong checksum = BitConverter.ToUInt64(xml_data, xml_size);
                    Utility.ForwardBytes(xml_data, 0, xml_size);
                    Utility.ForwardBytes(xml_data, xml_size, 8);
                    Utility.ForwardBits(xml_data, 0, xml_size);

                    // The checksum is the plain sum of the transformed payload bytes as an
                    // unsigned 64-bit value. Example: payload bytes 1, 2 and 3 sum to 6, which
                    // must equal the stored value or BAD_CRYPTO_CHECKSUM is returned.
                    ulong add = 0;
                    for (int i = 0; i < xml_size; i++)
                        add += xml_data[i];
                    if (add != checksum)
                        return ReadXMLError.BAD_CRYPTO_CHECKSUM;
                }

                XmlDocument doc = new XmlDocument();
                // A null resolver stops the XmlDocument from fetching external resources such as
                // DTDs during Load.
                doc.XmlResolver = null;
                Stream stream = new MemoryStream(xml_data);
                if (stream != null)
                {
                    // Load reads the whole array from the MemoryStream, not just the first
                    // xml_size bytes.
                    doc.Load(stream);
                    // The absolute XPath requires the document element itself to be named
                    // NUProductLib; any other root gives null and the BAD_XOR_NODE result.
                    XmlNode root = doc.DocumentElement.SelectSingleNode("/NUProductLib");
                    if (root != null)
                    {
                        foreach (XmlNode node in root.ChildNodes)
                        {
                            if (node.Name == "Amplifier")
                            {
                                AmplifierElement element = new AmplifierElement(nucore);
                                // An element is kept only when its GetXMLInfo returns true, which
                                // for the codec and preamp types means the node had at least one
                                // child.
                                if (element.GetXMLInfo(node))
                                {
                                    ampl_list.Add(element);
                                    if (element.name.Contains("Custom"))
                                        AMPLICUSTOM_ID = element.ID;
                                }
                            }
                            else if (node.Name == "CodecAD")
                            {
                                ADCElement element = new ADCElement(nucore);
                                if (element.GetXMLInfo(node))
                                {
                                    adc_list.Add(element);
                                }
                            }
                            else if (node.Name == "PreMic")
                            {
                                PreMicElement element = new PreMicElement(nucore);
                                if (element.GetXMLInfo(node))
                                {
                                    premic_list.Add(element);
                                }
                            }
                            else if (node.Name == "CodecDA")
                            {
                                DACElement element = new DACElement(nucore);
                                if (element.GetXMLInfo(node))
                                {
                                    dac_list.Add(element);
                                }
                            }

                            // Any child of the root, including an unrecognised name or an element
                            // that failed to load, turns the result into NO_ERROR.
                            bResult = ReadXMLError.NO_ERROR;
                        }
                    }

                }
            }
            return bResult;
        }

        // 将產品庫項目加入管理员设定的选单清单
        private void LoadLibOnAdminSettings()
        {
            AdminSettingsManager asm = AdminSettingsManager.Instance;
            // Each library kind fills the admin menu list of the same kind.
            CreateItemList(ampl_list, asm.GetLibraryList(LibElem.AMPLIFIER));
            CreateItemList(adc_list, asm.GetLibraryList(LibElem.ADC));
            CreateItemList(premic_list, asm.GetLibraryList(LibElem.PREMIC));
            CreateItemList(dac_list, asm.GetLibraryList(LibElem.DAC));
        }
        /// <summary>
        /// Appends to item_list without clearing it: first a '---' entry with tag 0, then one entry
        /// per element with its name and ID in load order, then a 'NOT DEF' entry with tag 65535.
        /// Example: two amplifiers with IDs 3 and 5 give the tags 0, 3, 5, 65535.
        /// </summary>
        private void CreateItemList(List<LibraryElement> lib_list, List<ComboItem> item_list)
        {
            ComboItem no_item = new ComboItem();
            no_item.label = "---";
            no_item.tag = 0;
            item_list.Add(no_item);

            foreach (LibraryElement element in lib_list)
            {
                ComboItem item = new ComboItem();
                item.label = element.name;
                item.tag = element.ID;
                item_list.Add(item);
            }

            ComboItem unknown_item = new ComboItem();
            unknown_item.label = "NOT DEF";
            unknown_item.tag = 65535;
            item_list.Add(unknown_item);
        }

        //讀取Library List
        //若输入的是AMPLIFIER列表，如此输出的就会是AMPLIFIER的列表
        public List<LibraryElement> GetElementList(LibElem type)
        {
            // Returns the stored list itself, not a copy, so a caller's changes show up in later
            // lookups. Types outside the four kinds give null.
            switch (type)
            {
                case LibElem.AMPLIFIER: return ampl_list;
                case LibElem.ADC: return adc_list;
                case LibElem.PREMIC: return premic_list;
                case LibElem.DAC: return dac_list;
                default: return null;
            }
        }

        //从Library List中选择符合条件的项目
        public LibraryElement GetElement(LibElem type, int ampl_ID)
        {
            // type must be one of the four kinds, since a null list would fail in the loop. The
            // first element with a matching ID wins.
            List<LibraryElement> element_list = GetElementList(type);
            foreach (LibraryElement element in element_list)
            {
                if (element.ID == ampl_ID)
                    return element;
            }
            return null;
        }

        //判斷參數是否存在
        public bool IsParamsPresent(LibElem type, int elem_ID, int mode_ID, int ch, int params_type, ref int[] ch_list, ref int n)
        {
            // When no element matches, false is returned and ch_list and n are left as the caller
            // passed them.
            LibraryElement element = GetElement(type, elem_ID);
            if (element == null)
                return false;

            // mode_ID is used as a position in the element's mode list, not matched against
            // ElementModeParams.ID, so it must be a valid index or the list indexer throws.
            // Example: modes read in the order [ID 1, ID 0] make index 0 the mode with ID 1.
            n = element.mode[mode_ID].channel.Count;
            // ch_list gets one slot per channel of that mode, each preset to -1 before the
            // element's own check receives it.
            ch_list = new int[n];
            for (int i = 0; i < n; i++)
                ch_list[i] = -1;

            return element.IsParamsPresent(mode_ID, ch, params_type, ch_list, n);
        }

        //读取產品库中的各种参数
        public ElementChannelParams GetElementParams(LibElem type, int elem_ID, int elem_mode, int elem_ch)
        {
            // Unlike IsParamsPresent, modes and channels here are matched by their ID and ch
            // fields. Each loop stops at its first match, so a second element or mode with the
            // same ID is never searched. Null comes back when any level has no match.
            List<LibraryElement> element_list = GetElementList(type);
            foreach (LibraryElement element in element_list)
            {
                if (element.ID == elem_ID)
                {
                    foreach (ElementModeParams mode in element.mode)
                    {
                        if (mode.ID == elem_mode)
                        {
                            foreach (ElementChannelParams channel in mode.channel)
                            {
                                if (channel.ch == elem_ch)
                                {
                                    return channel;
                                }
                            }
                            break;
                        }
                    }
                    break;
                }
            }
            return null;
        }


    }
}
