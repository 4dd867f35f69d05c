/*
 * Defines the parameter records for a device element's modes and channels: ranges, steps, value
 * lists and feature flags for amplifier, ADC, preamp and DAC channels. Integer flags use
 * LIBPARAMS_NOTSET (-1) for "not set". The codec channel constructors merge a library template
 * with a CodecRefData device record and store the channel number in a flag when the device enables
 * that feature. LoadIn writes the values back into such a record, turning a -1 flag into null and
 * a value of 0 or more into true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared
{
	public class LibraryManager
	{
	}

	public class LibDefines
	{
		public const Int32 LIBNAME_MAXLEN = 100;

		// avoid magic numbers ...

		public const Int32 LIBPARAMS_NOTSET = -1;	// have to set anyway a value for int !
		public const Int32 LIBPARAMS_MAXARRAY = 16;		// static array len ...
	}

	public class RangeVal
	{
		public double min;
		public double max;
		/// <summary>
		/// The codec channel constructors set range to max - min; for example, min -10 and max 20
		/// give 30.
		/// </summary>
		public double range;

		public RangeVal()
		{
			min = 0;
			max = 0;
			range = 0;
		}

		public void CopyFrom(RangeVal src)
		{
			this.min	= src.min;
			this.max	= src.max;
			this.range  = src.range;
		}
	}

	public class StepVal
	{
		public double step;
		public bool bLinear;

		public StepVal()
		{
			step = 0;
			bLinear = false;
		}

		public void CopyFrom(StepVal src)
		{
			this.step	= src.step;
			this.bLinear	= src.bLinear;
		}
	}

	public class ElementModeParams
	{
		public System.Int32 ID;							// mode of the Amplifier (like 'CG' or 'SG'), not defined in Info file!
		public string name;
		public List<ElementChannelParams> channel;

		public ElementModeParams()
		{
			ID = 0;
			name = String.Empty;
			channel = new List<ElementChannelParams>();
		}
	}

	public class ElementChannelParams
	{
		public int ch;					//starts from 1
		public bool isDisabled;
	}

	public class LibParams
	{
		/// <summary>
		/// The codec constructors put the channel number here when the device enables the feature,
		/// so any value of 0 or more reads as on.
		/// </summary>
		public int flag;					// as found in library -> flag on param found, -1, not set
		public RangeVal range;
		public StepVal step;
		public List<double> list;			// max 16 values
		public int UMsec;
		/// <summary>
		/// An int rather than a bool: -1 means not set, and the ADC and DAC constructors store 1 or
		/// 0.
		/// </summary>
		public int bUseList;

		public LibParams()
		{
			flag = LibDefines.LIBPARAMS_NOTSET;
			UMsec = LibDefines.LIBPARAMS_NOTSET;
			bUseList = LibDefines.LIBPARAMS_NOTSET;
			range = new RangeVal();
			step = new StepVal();
			
			list = new List<double>();		// max 16 values
		}

		/// <summary>
		/// Copies values into this object's own range, step and list, so the two objects share no
		/// mutable members. The list is cleared first so no old values remain.
		/// </summary>
		public void CopyFrom(LibParams src)
		{
			this.flag	= src.flag;
			this.UMsec	= src.UMsec;
			this.bUseList	= src.bUseList;
			this.range.CopyFrom(src.range);
			this.step.CopyFrom(src.step);
			this.list.Clear();

			foreach (double d in src.list)
			{
				this.list.Add(d);
			}
		}
	}

	public class FloatParams
	{
		public int flag;	// -1, not set
		public double val;

		public FloatParams()
		{
			flag = LibDefines.LIBPARAMS_NOTSET;
			// val is a double but also starts at -1.
			val = LibDefines.LIBPARAMS_NOTSET;
		}
	}

	public class SignalParams
	{
		public int flag;
		public bool bMustDisable;

		public SignalParams()
		{
			flag = LibDefines.LIBPARAMS_NOTSET;
			bMustDisable = false;
		}
	}
	public class AmplifierChannelParams : ElementChannelParams
	{
		public LibParams temp;		// deg Cel
		public LibParams curr;		// A
		public LibParams volt;		// V
		public LibParams power;		// W

		public FloatParams gain;	// dB
		public FloatParams impedance;

		public SignalParams clip;
		public SignalParams prot;
		public SignalParams overcurr;
		public SignalParams overtemp;

		public int sleep;
		public int mute;
		
		public int enable;			// must to be enabled ?

		/// <summary>
		/// Allocates every parameter member so callers need no null checks; sleep, mute and enable
		/// start at 0.
		/// </summary>
		public AmplifierChannelParams()
		{
			temp = new LibParams();
			curr = new LibParams();
			volt = new LibParams();
			power = new LibParams();
			gain = new FloatParams();
			impedance = new FloatParams();
			clip = new SignalParams();
			prot = new SignalParams();
			overcurr = new SignalParams();
			overtemp = new SignalParams();
		}
	}

	public class ADCChannelParams : ElementChannelParams
	{
		public CodecChType type;
		public int spdif;
		public int balunbal;
		public int lineboost;
		public LibParams gain;

		//deprecated
		public int phantom_deprecated;
		public int phred_deprecated;
		public LibParams phgain_deprecated;

		/// <summary>
		/// Only gain and the deprecated gain are allocated. lineboost and balunbal stay 0, which
		/// LoadIn reports as true.
		/// </summary>
		public ADCChannelParams()
		{
			gain = new LibParams();
			//deprecated
			phgain_deprecated = new LibParams();
		}

		/// <summary>
		/// type and spdif come from lib_param when it is given; everything else comes from
		/// dev_param, which is dereferenced and so must not be null. An enabled feature stores ch,
		/// and a false or unset one stores -1. Example: bBoost true with ch 2 gives lineboost 2;
		/// bBoost false gives -1.
		/// </summary>
		public ADCChannelParams(ADCChannelParams lib_param, CodecRefData dev_param, Int32 ch)
		{
			if (lib_param != null)
			{
				this.type = lib_param.type;
				this.spdif = lib_param.spdif;
			}
			this.lineboost	= (dev_param.bBoost.HasValue == true && dev_param.bBoost.Value == true) ? ch : -1;
			this.balunbal   = (dev_param.bBalUnbal.HasValue == true && dev_param.bBalUnbal.Value == true) ? ch : -1;
			this.gain	= new LibParams();
			this.gain.flag	= (dev_param.bGain.HasValue == true && dev_param.bGain.Value == true) ? ch : -1;
			this.gain.range.max	= dev_param.gain_max;
			this.gain.range.min	= dev_param.gain_min;
			this.gain.range.range	= this.gain.range.max - this.gain.range.min;
			this.gain.step.bLinear	= dev_param.bGainLinStep;
			this.gain.step.step	= dev_param.gain_step;
			this.gain.bUseList	= (Int32)(dev_param.bGainUseList == true ? 1 : 0);

			// Appended to the freshly created gain, so the list holds only dev_param's values.
			foreach (double d in dev_param.gain_list)
				this.gain.list.Add(d);

			//deprecated
			this.phgain_deprecated = new LibParams();
		}

		/// <summary>
		/// A feature that was false on the device came in as -1, so it is written back as null
		/// rather than false. The gain list, bUseList, type and spdif are not written.
		/// </summary>
		public void LoadIn(CodecRefData dst)
		{
			dst.bValidData = true;
			dst.bBoost = (lineboost == -1)? (bool?)null : (bool?)(lineboost >= 0);
			dst.bBalUnbal = (balunbal == -1) ? (bool?)null : (bool?)(balunbal >= 0);
			dst.bGain = (gain.flag== -1) ? (bool?)null : (bool?)(gain.flag >= 0);

			dst.gain_max = this.gain.range.max;
			dst.gain_min = this.gain.range.min;
			dst.gain_step = this.gain.step.step;
			dst.bGainLinStep = this.gain.step.bLinear;
		}

	}
	public class PreMicChannelParams : ElementChannelParams
	{
		public int phantom;
		public int phred;
		public LibParams phgain;

		public PreMicChannelParams()
		{
			this.phgain = new LibParams();
		}

		/// <summary>
		/// Unlike the ADC and DAC forms, bUseList and the value list come from lib_param. If
		/// lib_param is null, bUseList stays -1 and the list stays empty. Flags, range and step
		/// come from dev_param.
		/// </summary>
		public PreMicChannelParams(PreMicChannelParams lib_param, CodecRefData dev_param, Int32 ch)
		{
			
			this.phantom	= (dev_param.bPhantom.HasValue == true && dev_param.bPhantom.Value == true) ? ch : -1;
			this.phred	= (dev_param.bPadPhantom.HasValue == true && dev_param.bPadPhantom.Value == true) ? ch : -1;
			this.phgain	= new LibParams();
			this.phgain.flag	= (dev_param.bGainPhantom.HasValue == true && dev_param.bGainPhantom.Value == true) ? ch : -1;
			this.phgain.range.max	= dev_param.gainPh_max;
			this.phgain.range.min	= dev_param.gainPh_min;
			this.phgain.range.range	= this.phgain.range.max - this.phgain.range.min;
			if (lib_param != null)
			{
				this.phgain.bUseList	= lib_param.phgain.bUseList;
				foreach (double d in lib_param.phgain.list)
					this.phgain.list.Add(d);
			}

			this.phgain.step.bLinear	= dev_param.bGainPhLinStep;
			this.phgain.step.step	= dev_param.gainPh_step;
		}

		/// <summary>
		/// Uses the same flag mapping as the ADC form for the phantom, pad and phantom gain fields.
		/// </summary>
		public void LoadIn(CodecRefData dst)
		{
			dst.bValidData = true;
			dst.bPhantom = (phantom == -1) ? (bool?)null : (bool?)(phantom >= 0);
			dst.bPadPhantom = (phred == -1) ? (bool?)null : (bool?)(phred >= 0);
			dst.bGainPhantom = (phgain.flag == -1) ? (bool?)null : (bool?)(phgain.flag >= 0);

			dst.gainPh_max = this.phgain.range.max;
			dst.gainPh_min = this.phgain.range.min;
			dst.gainPh_step = this.phgain.step.step;
			dst.bGainPhLinStep = this.phgain.step.bLinear;
		}

	}
	public class DACChannelParams : ElementChannelParams
	{
		public CodecChType type;
		public int spdif;
		public int balunbal;
		public LibParams gain;

		public DACChannelParams()
		{
			gain = new LibParams();
		}
 
		/// <summary>
		/// Same merge as the ADC form without line boost: type and spdif from lib_param, and flags,
		/// range, step and gain list from dev_param.
		/// </summary>
		public DACChannelParams(DACChannelParams lib_param, CodecRefData dev_param, Int32 ch)
		{
			if (lib_param != null)
			{
				this.type = lib_param.type;
				this.spdif = lib_param.spdif;
			}
			
			this.balunbal	= (dev_param.bBalUnbal.HasValue == true && dev_param.bBalUnbal.Value == true) ? ch : -1;
			this.gain	= new LibParams();
			this.gain.flag	= (dev_param.bGain.HasValue == true && dev_param.bGain.Value == true) ? ch : -1;
			this.gain.range.max	= dev_param.gain_max;
			this.gain.range.min	= dev_param.gain_min;
			this.gain.range.range	= this.gain.range.max - this.gain.range.min;
			this.gain.bUseList	= (Int32)(dev_param.bGainUseList == true ? 1 : 0);

			foreach (double d in dev_param.gain_list)
				this.gain.list.Add(d);

			this.gain.step.bLinear	= dev_param.bGainLinStep;
			this.gain.step.step	= dev_param.gain_step;
		}
		/// <summary>
		/// Writes back only bBalUnbal and the gain settings, with -1 flags becoming null.
		/// </summary>
		public void LoadIn(CodecRefData dst)
		{
			dst.bValidData = true;
			dst.bBalUnbal = (balunbal == -1) ? (bool?)null : (bool?)(balunbal >= 0);
			dst.bGain = (gain.flag== -1) ? (bool?)null : (bool?)(gain.flag >= 0);

			dst.gain_max = this.gain.range.max;
			dst.gain_min = this.gain.range.min;
			dst.gain_step = this.gain.step.step;
			dst.bGainLinStep = this.gain.step.bLinear;
		}

	}
}
