/*
 * Loads library element descriptions from XML into a list of modes, each holding per-channel
 * parameters. Each parameter has a flag holding a reference channel: the channel whose XML
 * supplied its values, or -1 when the parameter is absent. The readers share a chref object per
 * parameter so that a channel with no node of its own inherits from the last channel that defined
 * it. AmplifierElement parses Mode and Channel nodes, filters elements by manufacturer, and maps
 * AmplParams kinds to those flags. IsParamsPresent then follows the flag chains.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Shared;
using CommonDefLibrary;

namespace veltaVik
{
	/// <summary>
	/// Base for XML library elements. mode holds one ElementModeParams per parsed mode, and nucore
	/// supplies the manufacturer identity that the availability checks use.
	/// </summary>
	public class LibraryElement
	{
		public int ID;
		public string name;
		public List<ElementModeParams> mode;
        public NUCoreApp nucore;

		public LibraryElement(NUCoreApp _nucore)
		{
			ID = 0;
			name = string.Empty;
			mode = new List<ElementModeParams>();
            nucore = _nucore;
		}

		/// <summary>
		/// Returns the reference channel for a boolean node and updates ref_ch for the channels
		/// that follow. A true node returns ch, and a false node returns -1; both set ref_ch to ch.
		/// A missing node returns the current ref_ch. Trace: ch 0 true gives 0; ch 1 missing gives
		/// 0; ch 2 false gives -1 and ref 2; ch 3 missing gives 2. The channel that ch 3 points to
		/// therefore has flag -1.
		/// </summary>
		public int ReadBooleanParams(XmlNode pNodeMap, string node, int ch, ref int ref_ch)
		{
			int res = -1;

			// The default is null, so a missing node produces no value and is told apart from
			// false.
			bool? flag = XMLUtility.GetXMLBool(pNodeMap, node, null);
			if (!flag.HasValue)
			{
				if(ref_ch == -1)
				{ 
					res = -1;
					ref_ch = ch;
				}
				else
					res = ref_ch;
			}
			else
			{
				if(flag == false)
				{
					res = -1;
					ref_ch = ch;
				}
				else if (flag == true)
				{
					res = ch;
					ref_ch = ch;
				}
			}

			return res;
		}
		/// <summary>
		/// Reads a flag, range, step, list and two switches for one numeric quantity on channel ch.
		/// Range, step and list are read from XML only when chref.flag equals ch after the flag
		/// read, meaning this channel is its own reference. Otherwise they are copied from chref,
		/// so the flag must be read first.
		/// </summary>
		public void ReadLibParams(XmlNode pNodeMap, string node, string nodeRange, string nodeStep, string nodeUM, string nodeList , string nodeUseList, int ch, LibParams param, LibParams chref)
		{
			param.flag = ReadBooleanParams(pNodeMap, node, ch, ref chref.flag);

			
			ReadRangeParams(pNodeMap, nodeRange, ch, param.range, chref.flag, chref.range);
			ReadStepParams(pNodeMap, nodeStep, ch, param.step, chref.flag, chref.step);
			ReadListParams(pNodeMap, nodeList, ch, ref param.list, chref.flag, ref  chref.list);

			bool? bList = XMLUtility.GetXMLBool(pNodeMap, nodeUseList, false);
			// bUseList and UMsec are 1 for true, 0 for false, and -1 when no value comes back.
			param.bUseList = bList.HasValue ? (bList.Value == true ? 1 : 0) : -1;

             bool? bUMPerc = XMLUtility.GetXMLBool(pNodeMap, nodeUM, false);
            param.UMsec = bUMPerc.HasValue ? (bUMPerc.Value == true ? 1 : 0) : -1;
		}
		/// <summary>
		/// Reads a signal flag with the shared reference logic. bMustDisable is true only when
		/// nodeMD names a node that reads true.
		/// </summary>
		public void ReadSignalParams(XmlNode pNodeMap, string node, string nodeMD, int ch, SignalParams param, SignalParams chref)
		{
			param.flag = ReadBooleanParams(pNodeMap, node, ch, ref chref.flag);
			
			if(nodeMD != null && nodeMD != string.Empty)
				param.bMustDisable = (XMLUtility.GetXMLBool(pNodeMap, nodeMD, false)== true)? true:false;
			else
				param.bMustDisable = false;
		}
		/// <summary>
		/// Takes only the first number of the node. If the node has values, both flags become ch.
		/// If it has none and no reference exists yet, the flag is -1, val is 0.0 and this channel
		/// becomes the reference. If a reference exists, only its flag is taken and val keeps its
		/// current value.
		/// </summary>
		public void ReadArrayFloatParams(XmlNode pNodeMap, string node, int ch, FloatParams param, FloatParams chref)
		{
			double[] val = null;
			int max_len = XMLUtility.GetXMLDoubleArray(pNodeMap, node, ref val);

			if (val == null || max_len == 0)
			{
				if (chref.flag == -1) {
                    param.flag = chref.flag = -1;
                    param.val = 0.0;
                    chref.flag = ch;
				}
			
				else
					param.flag = chref.flag;
			}
			else
			{
                param.val = val[0];
                chref.flag  = param.flag = ch;
			}
		}

		/// <summary>
		/// Needs at least two numbers, min then max, to set the range, and range is derived as max
		/// minus min; for example [-10, 50] gives 60. The current range is copied into rangeref
		/// even when fewer numbers were found. A non-reference channel copies rangeref instead.
		/// </summary>
		public void ReadRangeParams(XmlNode pNodeMap, string node, int ch, RangeVal range, int chref, RangeVal rangeref)
		{
			if(chref == ch)
			{
				//Get Range
				double[] pArray=null;
				
				int max_len = XMLUtility.GetXMLDoubleArray(pNodeMap, node, ref pArray);

				if (max_len >= 2 && pArray != null)
				{
					range.min = pArray[0];
					range.max = pArray[1];
					range.range = range.max - range.min;
				}
				// save the current as ref
				rangeref.CopyFrom(range);
			}
			else
			{
				// use the ref
				range.CopyFrom(rangeref);
			}
		}

		/// <summary>
		/// The first number is the step. The step is linear only when a second number equals
		/// exactly 1.0, and with a single number it is non-linear.
		/// </summary>
		public void ReadStepParams(XmlNode pNodeMap, string node, int ch, StepVal step, int chref, StepVal stepref)
		{
			if (chref == ch)
			{
				double[] pArray = null;
				int max_len = XMLUtility.GetXMLDoubleArray(pNodeMap, node, ref pArray);
				if (max_len >= 1 && pArray != null)
				{
					step.step = pArray[0];
					if (max_len >= 2)
						step.bLinear = (pArray[1]==1.0)?true:false;
					else
						step.bLinear = false;
				}
				stepref.CopyFrom(step);
			}
			else
			{
				step.CopyFrom(stepref);
			}
		}

		/// <summary>
		/// list is always replaced with a new object. listref gets its own copy, so later edits to
		/// one list do not touch the other.
		/// </summary>
		public void ReadListParams(XmlNode pNodeMap, string node, int ch, ref List<double> list, int chref, ref List<double> listref)
		{
			list = new List<double>();

			if (chref == ch)
			{
				double[] pArray = null;
				int max_len = XMLUtility.GetXMLDoubleArray(pNodeMap, node, ref pArray);
				if (max_len >= 0 && pArray != null)
				{
					for (int i = 0; i < max_len; i++)
						list.Add(pArray[i]);
				}

				listref = new List<double>();
				foreach (double d in list)
					listref.Add(d);
			}
			else
			{
				foreach (double d in listref)
					list.Add(d);
			}
		}

        /// <summary>
        /// Reads only ID, defaulting to 0, and Name, and returns false even when pObjNode is
        /// present.
        /// </summary>
        public virtual bool GetXMLInfo(XmlNode pObjNode)
		{
			bool isOn = false;
			if (pObjNode != null)
			{
				this.ID = XMLUtility.GetXMLInt(pObjNode, "ID", 0);
				XMLUtility.GetXMLStr(pObjNode, "Name", ref name);
			
			}

			return isOn;

		}
        /// <summary>
        /// Base elements report -1, not present, for every parameter kind.
        /// </summary>
        public virtual int GetParamsFlag(ElementChannelParams param, int params_type)
		{
			return -1;
		}

        /// <summary>
        /// Says whether channel ch in mode iMode has parameter params_type, following reference
        /// flags. If ch is its own reference, the result is true and up to n channels whose flag
        /// equals ch, including ch itself, are written into ch_list in order. A flag of -1 gives
        /// false, and any other flag recurses to the referenced channel. A channel that is not in
        /// the mode gives false. Entries of ch_list past those written are left as they were.
        /// </summary>
        public bool IsParamsPresent(int iMode, int ch, int params_type, int[] ch_list, int n)
		{
			
			foreach (ElementChannelParams p in mode[iMode].channel)
			{
				if(p.ch == ch)
				{
					int flag = GetParamsFlag(p, params_type);
					bool bResult = false;
					if (flag == ch)
					{
						bResult = true;
						
						
						int count = 0;
						foreach (ElementChannelParams p2 in mode[iMode].channel)
						{
							int flag2 = GetParamsFlag(p2, params_type);
							if (flag2 == ch)
							{
								if (count < n)
								{
									ch_list[count] = p2.ch;
									count++;
								}
							}
						}
						
					}
					else if ( flag == -1)
					{
						bResult = false;
					}
					else
					{
						bResult = IsParamsPresent(iMode, flag, params_type, ch_list, n);
					}

					return bResult;
				}
				
			}

			return false;
		}

		/// <summary>
		/// Maps the text of the "Type" child to a codec channel type with case-sensitive
		/// comparisons. A missing or unknown value stays ANALOG.
		/// </summary>
		public CodecChType ReadCodecChType(XmlNode pNodeMap, string node)
		{
            CodecChType chtype = CodecChType.ANALOG;

			string temp = "Analog";
			XMLUtility.GetXMLStr(pNodeMap, "Type", ref temp);

            if (string.Compare(temp, "Analog") == 0) chtype = CodecChType.ANALOG;
            if (string.Compare(temp, "AESEBU") == 0) chtype = CodecChType.AESEBU;
            if (string.Compare(temp, "SPDIF") == 0) chtype = CodecChType.SPDIF;
            if (string.Compare(temp, "I2S") == 0) chtype = CodecChType.I2S;
            if (string.Compare(temp, "PWM") == 0) chtype = CodecChType.PWM;
            if (string.Compare(temp, "Bluetooth") == 0) chtype = CodecChType.BLUETOOTH;
            if (string.Compare(temp, "Dante") == 0) chtype = CodecChType.DANTE;

			return chtype;
		}



	}


    /// <summary>
    /// Amplifier library element with per-channel monitoring, signal and control parameters.
    /// </summary>
    public class AmplifierElement : LibraryElement
	{


		public AmplifierElement(NUCoreApp _nucore) : base(_nucore) { }
		


        /// <summary>
        /// Parses the common fields and then the channels. If the manufacturer filter rejects the
        /// element, it returns false and adds no modes. Each Mode node gets fresh reference
        /// objects, so values are never inherited across modes. Top-level Channel nodes collect in
        /// one extra mode, ID 0 with an empty name, which is appended after all Mode nodes. Returns
        /// true once any child node is visited, whatever its name.
        /// </summary>
        public override bool GetXMLInfo(XmlNode pObjNode)
		{
			bool rtn = false;
			if (pObjNode != null)
			{
				base.GetXMLInfo(pObjNode);
				
				if (IsAvailable(pObjNode) == false)
					return false;

				int chref_temp = -1;
				int chref_curr = -1;
				int chref_volt = -1;
				
                LibParams chref_param_temp = new LibParams();
                LibParams chref_param_curr = new LibParams();
                LibParams chref_param_volt = new LibParams();
                LibParams chref_param_power = new LibParams();
				
                SignalParams chref_param_clip = new SignalParams();
                SignalParams chref_param_prot = new SignalParams();
                SignalParams chref_param_overcurr = new SignalParams();
				SignalParams chref_param_overtemp = new SignalParams();

				FloatParams chref_gain = new FloatParams();
				FloatParams chref_impedance = new FloatParams();
                bool bHasMode = false;
                ElementModeParams initialMode = new ElementModeParams();
                initialMode.ID = 0;
                initialMode.name = string.Empty;
				foreach (XmlNode pNodeMap in pObjNode.ChildNodes)
				{
					
					if (pNodeMap.Name == "Mode")
					{	
						chref_param_temp = new LibParams();
						chref_param_curr = new LibParams();
						chref_param_volt = new LibParams();
						chref_param_power = new LibParams();

						chref_param_clip = new SignalParams();
						chref_param_prot = new SignalParams();
						chref_param_overcurr = new SignalParams();
						chref_param_overtemp = new SignalParams();

						chref_gain = new FloatParams();
						chref_impedance = new FloatParams();

						// The reference channels are reset together with the reference objects, so
						// that the first channel of each mode starts as its own reference.
						chref_temp = -1;
						chref_curr = -1;
						chref_volt = -1;


						ElementModeParams p = new ElementModeParams();
						p.ID = XMLUtility.GetXMLInt(pNodeMap, "ID", 0);
						XMLUtility.GetXMLStr(pNodeMap, "Name", ref p.name);

						foreach (XmlNode pNodeElmCh in pNodeMap.ChildNodes)
						{
							
							if (pNodeElmCh.Name == "Channel")
							{
								
								AmplifierChannelParams param = new AmplifierChannelParams();

								GetChannelParams(pNodeElmCh, param, ref chref_temp, ref chref_curr, ref chref_volt, chref_param_temp, chref_param_curr, chref_param_volt, chref_param_power, chref_param_clip, chref_param_prot, chref_param_overcurr, chref_param_overtemp, chref_gain, chref_impedance);
                                p.channel.Add(param);
							}
							
						}

						this.mode.Add(p);
						
					}
					else if (pNodeMap.Name == "Channel")
					{
						
						AmplifierChannelParams param = new AmplifierChannelParams();
						GetChannelParams(pNodeMap, param, ref chref_temp, ref chref_curr, ref chref_volt, chref_param_temp, chref_param_curr, chref_param_volt, chref_param_power, chref_param_clip, chref_param_prot, chref_param_overcurr, chref_param_overtemp, chref_gain, chref_impedance);
                        initialMode.channel.Add(param);
                        bHasMode = true;
					}
					
					rtn = true;
				}

                if (bHasMode)
                    this.mode.Add(initialMode);

			}

			return rtn;
		}

		/// <summary>
		/// Reads every parameter of one Channel node into param. param.ch is read first because
		/// each reader compares against it. The three ref ints carry the reference channels for
		/// PowerMute, Sleep and Enable.
		/// </summary>
		private void GetChannelParams(XmlNode pNodeMap, AmplifierChannelParams param, ref int chref_mute, ref int chref_sleep, ref int chref_enebale, 
									   LibParams chref_temp, LibParams chref_curr, LibParams chref_volt, LibParams chref_power, 
                                        SignalParams chref_clip, SignalParams chref_prot, SignalParams chref_overcurr, SignalParams chref_overtemp,
									   FloatParams chref_gain, FloatParams chref_impedance)
		{
			param.ch = XMLUtility.GetXMLInt(pNodeMap, "Ch", 0);
			param.isDisabled = XMLUtility.GetXMLBool(pNodeMap, "IsDisabled", false).Value;
			
			ReadLibParams(pNodeMap, "Temperature", "TempRange", "TempStep", "TempUMPerc", "TempList", "TempUseList", param.ch, param.temp, chref_temp);
			ReadLibParams(pNodeMap, "Current", "CurrentRange", "CurrentStep", "CurrentUMPerc", "CurrentList", "CurrentUseList", param.ch, param.curr, chref_curr);
			ReadLibParams(pNodeMap, "Voltage", "VoltageRange", "VoltageStep", "VoltageUMPerc", "VoltageList", "VoltageUseList", param.ch, param.volt, chref_volt);
			ReadLibParams(pNodeMap, "Power", "PowerRange", "PowerStep", "PowerUMPerc", "PowerList", "PowerUseList", param.ch, param.power, chref_power);

			ReadSignalParams(pNodeMap, "Clip", null, param.ch, param.clip, chref_clip);
			ReadSignalParams(pNodeMap, "Protection", "ProtMustDisable", param.ch, param.prot, chref_prot);
			ReadSignalParams(pNodeMap, "OverCurrent", "OverCurrMustDisable", param.ch, param.overcurr, chref_overcurr);
			ReadSignalParams(pNodeMap, "OverTemp", "OverTempMustDisable", param.ch, param.overtemp, chref_overtemp);

			param.mute = ReadBooleanParams(pNodeMap, "PowerMute", param.ch, ref chref_mute);
			param.sleep = ReadBooleanParams(pNodeMap, "Sleep", param.ch, ref chref_sleep);
			param.enable = ReadBooleanParams(pNodeMap, "Enable", param.ch, ref chref_enebale);

			ReadArrayFloatParams(pNodeMap, "Gain", param.ch, param.gain, chref_gain);
			ReadArrayFloatParams(pNodeMap, "InImpedance", param.ch, param.impedance, chref_impedance);
		}

		/// <summary>
		/// Decides from the avManID and exManID lists whether this element is offered. When the
		/// admin settings are loaded, it returns true without checking either list. If avManID is
		/// missing or starts with -1, the exManID list is checked instead. A first value of 0 hides
		/// the element, and any other list shows it only when an entry matches the manufacturer ID.
		/// An exManID list shows the element unless an entry matches. With neither list present,
		/// the result is false.
		/// </summary>
		public bool IsAvailable(XmlNode pObjNode)
		{
            bool bAvailable = true;

            AdminSettingsManager admin = AdminSettingsManager.Instance;

            if (!admin.IsLoaded)
            {

            bAvailable = false;
			bool bExNO = false;
			
			int[] pManCode = null;
			int n = XMLUtility.GetXMLIntArray(pObjNode, "avManID", ref pManCode);

			if(pManCode != null && n > 0)
            {
				if (pManCode[0] == -1)
				{
					bAvailable = true;
					bExNO = true;
				}
				else if (pManCode[0] == 0)
				{
					bAvailable = false;
				}
				else
				{
					//  multiple the code
					for (int i=0; i<n; i++)
                    {

                        // The high-word ID counts as a match only while manufacturer admin mode is
                        // on.
                        if (pManCode[i] == nucore.man.ID || (admin.IsManAdminON && pManCode[i] == nucore.man.ID_HiWord))
						{
                            bAvailable = true;
							break;
						}
					}
				}

			}
			else
				bExNO = true;


			
			
			
			pManCode = null;
			
			if (bExNO)
			{
				n = XMLUtility.GetXMLIntArray(pObjNode, "exManID", ref pManCode);

				if (pManCode != null && n > 0)
				{
                    bAvailable = true;

                    // Exclusions are compared with the Manufacturer singleton's ID, while
                    // inclusions use nucore.man.
                    Manufacturer manDEV = Manufacturer.Instance; 
					
					for (int i = 0; i < n; i++)
					{

                        if (pManCode[i] == manDEV.ID || (admin.IsManAdminON && pManCode[i] == manDEV.ID_HiWord))
						{
                            bAvailable = false;
							break;
						}
					}
				}
			}

            if (bAvailable == false)
                return false;
            }
            return bAvailable;
            
		}

        /// <summary>
        /// Returns the reference flag for one AmplParams kind, and -1 for any kind not listed. The
        /// cast requires param to be an AmplifierChannelParams.
        /// </summary>
        public override int GetParamsFlag(ElementChannelParams param, int params_type)
		{
            switch ((AmplParams)params_type)
            {
                case AmplParams.TEMP:       return ((AmplifierChannelParams)param).temp.flag;
                case AmplParams.VOLT:       return ((AmplifierChannelParams)param).volt.flag;
                case AmplParams.CURR:       return ((AmplifierChannelParams)param).curr.flag;
                case AmplParams.POWER:      return ((AmplifierChannelParams)param).power.flag;
                case AmplParams.CLIP:       return ((AmplifierChannelParams)param).clip.flag;
                case AmplParams.OVERCURR:   return ((AmplifierChannelParams)param).overcurr.flag;
                case AmplParams.OVERTEMP:   return ((AmplifierChannelParams)param).overtemp.flag;
                case AmplParams.PROTECT:    return ((AmplifierChannelParams)param).prot.flag;
                case AmplParams.MUTE:       return ((AmplifierChannelParams)param).mute;
                case AmplParams.SLEEP:      return ((AmplifierChannelParams)param).sleep;
                case AmplParams.ENABLE:     return ((AmplifierChannelParams)param).enable;
                case AmplParams.GAIN:       return ((AmplifierChannelParams)param).gain.flag;
                // VMIN counts as absent when the voltage range width is 0, and otherwise follows
                // the voltage flag.
                case AmplParams.VMIN:       return ((AmplifierChannelParams)param).volt.range.range == 0 ? -1 : ((AmplifierChannelParams)param).volt.flag;
                case AmplParams.INZ:        return ((AmplifierChannelParams)param).impedance.flag;
            }
			return -1;
		}



	}
}
