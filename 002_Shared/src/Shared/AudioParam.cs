/*
 * Parameter holders for audio processing blocks: mixer and crossover maps, mixer channel groups,
 * module zone data, gain, delay, phase inversion, graphic EQ, parametric EQ and phase EQ. Each
 * class has a constructor that sets defaults, a SetLimits method and a copy method that takes
 * values from another instance of the same type. Some SetLimits bodies are empty; the others clamp
 * values into fixed ranges, some of them taken from Defines. Channel arrays are sized once in the
 * constructors and indexed by channel number.
 */
using CommonDefLibrary;
using System;

namespace Shared
{
    public class MixerMap
    {
        /// <summary>
        /// Each array holds one entry per channel, all sized to the constructor's nch.
        /// </summary>
        public bool[] input;
        public double[] mixer_val;
        public bool[] mixer_sub;

        /// <summary>
        /// mixer_val starts at 100.0 for every channel and mixer_sub starts false; only input is
        /// taken from defval, whose input array must have at least nch entries.
        /// </summary>
        public MixerMap(int nch, MixerMap defval = null)
        {
            input = new bool[nch];
            mixer_val = new double[nch];
            mixer_sub = new bool[nch];

            //init
            for (int i = 0; i < nch; i++)
            {
                mixer_val[i] = 100.0;
            }
            if (defval != null)
            {
                for (int n = 0; n < nch; n++)
                {
                    input[n] = defval.input[n];
                }
            }
        }

        public void SetLimits()
        {

        }

        /// <summary>
        /// The count comes from the mixer_val lengths and is reused for mixer_sub and input, which
        /// matches because the constructor sizes all three to nch. For example, an 8-channel source
        /// into a 4-channel map copies the first 4 entries. With bOnlyMixerVal true the input
        /// selection is kept.
        /// </summary>
        public void Copy(MixerMap src, bool bOnlyMixerVal)
        {
            int nelems;

            nelems = Math.Min(src.mixer_val.Length, mixer_val.Length);
                       
            Array.Copy(src.mixer_val, mixer_val, nelems);
            Array.Copy(src.mixer_sub, mixer_sub, nelems);
            if (!bOnlyMixerVal)
            {
                Array.Copy(src.input, input, nelems);
            }
        }

    }

    public class XoverMap
    {
        public bool[] output;
        public int[] band_outch;

        /// <summary>
        /// band_outch starts at -1 for every channel; a defval replaces both arrays for the first
        /// numch entries and must be at least that long.
        /// </summary>
        public XoverMap(int numch, XoverMap defval = null)
        {
            output = new bool[numch];
            band_outch = new int[numch];

            //init
            for (int i = 0; i < numch; i++)
            {
                band_outch[i] = -1;
            }

            //copy default
            if (defval != null)
            {
                for (int n = 0; n < numch; n++)
                {
                    output[n] = defval.output[n];
                    band_outch[n] = defval.band_outch[n];
                }
            }
        }

        public void SetLimits()
        {
        }

        public void Copy(XoverMap src)
        {
            int nelems;

            // Same smaller-length rule as MixerMap.Copy: a 6-channel source into an 8-channel map
            // updates only entries 0 to 5.
            nelems = Math.Min(src.output.Length, output.Length);
            Array.Copy(src.output, output, nelems);
            Array.Copy(src.band_outch, band_outch, nelems);
        }
    }

    public class MixerChannelParams
    {
        /* map */
        public MixerMap map;
        /* groups inside */
        public int[] group_list;

        /// <summary>
        /// group_list always has CommonDef.NUMDEVGROUP_MAX slots, each starting at -1, independent
        /// of nch.
        /// </summary>
        public MixerChannelParams(int nch)
        {
            map = new MixerMap(nch, null);
            group_list = new int[CommonDef.NUMDEVGROUP_MAX];
            for (int na = 0; na < CommonDef.NUMDEVGROUP_MAX; na++)
            {
                group_list[na] = -1;
            }
        }

        public void SetLimits()
        {
        }

        /// <summary>
        /// Set all the mixer value to a default level of 100%
        /// </summary>
        public void SetDefaultMixerVal()
        {
            for (int i = 0; i < map.mixer_val.Length; i++)
            {
                map.mixer_val[i] = 100.0;
            }
        }

        /// <summary>
        /// With bOnlyMixerVal true only levels and subtract flags move; the input selection and
        /// group_list stay as they were.
        /// </summary>
        public void Copy(MixerChannelParams src, bool bOnlyMixerVal)
        {
            map.Copy(src.map, bOnlyMixerVal);
            if (!bOnlyMixerVal)
            {
                Array.Copy(src.group_list, group_list, CommonDef.NUMDEVGROUP_MAX);
            }
        }
    }


    public class GenericModuleParam
    {
        /* mute */
        public bool bMute;

        /* zone ID */
        public uint zone_id;
        public ZoneSideType zone_type;
        public ZoneXoverType zone_xotype;

        /// <summary>
        /// New modules start unmuted with zone_id 0xFFFFFFFF and both zone types Unknown.
        /// </summary>
        public GenericModuleParam()
        {
            bMute = false;

            /* zone ID */
            zone_id = 0xFFFFFFFF; // Loudspeaker
            zone_type = ZoneSideType.Unknown;
            zone_xotype = ZoneXoverType.Unknown;
        }

        public void SetLimits()
        {
        }

        public void CopyFrom(GenericModuleParam src)
        {
            bMute = src.bMute;

            zone_id = src.zone_id;
            zone_type = src.zone_type;
            zone_xotype = src.zone_xotype;
        }
    }

    public class GainChannelParams
    {
        /* phase inversion */
        public bool bPhaseInv;

        /* gain amount */
        public double gain;
        public double dsp_value;

        /// <summary>
        /// dir 0 starts gain and dsp_value at -20.0; any other dir starts both at 0.0.
        /// </summary>
        public GainChannelParams(int dir)
        {
            bPhaseInv = false;
            if (dir == 0)
            {
                gain = -20.0;
                dsp_value = -20.0;
            }
            else
            {
                gain = 0.0;
                dsp_value = 0.0;
            }
        }

        /// <summary>
        /// Clamps only gain into -72.0 to 18.0, e.g. 25.0 becomes 18.0; dsp_value is left as it is.
        /// </summary>
        public void SetLimits()
        {
            double max = 18.0;
            double min = -72.0;
            if (gain > max) gain = max;
            if (gain < min) gain = min;

        }

        public void Copy(GainChannelParams src)
        {
            bPhaseInv = src.bPhaseInv;

            gain = src.gain;
            dsp_value = src.dsp_value;
        }

    }

    public class DelayChannelParams
    {

        /* delay amount */
        public double delay_time;
        public double dsp_value;

        public DelayChannelParams()
        {
            delay_time = 0.0;
        }

        /// <summary>
        /// The upper bound depends on the tab: 10.0 for Display, 1.0 for Room, 100.0 for the rest;
        /// the lower bound is 0.0. For example, 150.0 on the Room tab becomes 1.0.
        /// </summary>
        public void SetLimits(ApplicationTab tab)
        {
            double max;
            double min = 0.0;

            if (tab == ApplicationTab.Display)
                max = 10.0;
            else if (tab == ApplicationTab.Room)
                max = 1.0; //ms to m
            else
                max = 100.0;

            if (delay_time > max) delay_time = max;
            if (delay_time < min) delay_time = min;
        }

        /// <summary>
        /// dsp_value is set from the copied delay_time, not from src.dsp_value.
        /// </summary>
        public void Copy(DelayChannelParams src)
        {
            delay_time = src.delay_time;
            dsp_value = delay_time;
        }

    }

    public class PhaseInvChannelParams
    {

        /* phase inversion */
        public bool bInv;

        public PhaseInvChannelParams()
        {
            bInv = false;
        }

        public void SetLimits()
        {
        }

        public void Copy(PhaseInvChannelParams src)
        {
            bInv = src.bInv;
        }
    }

    public class GEQFilterParams
    {
        /* filter params */
        public float gain;
        public float dsp_gain;

        public GEQFilterParams()
        {
            gain = (float) 0.0;
            dsp_gain = (float)0.0;
        }

        /// <summary>
        /// Clamps gain into the range given by Defines.EQ_GAIN_MINVAL and Defines.EQ_GAIN_MAXVAL;
        /// dsp_gain is not touched.
        /// </summary>
        public void SetLimits()
        {
            if (gain < Defines.EQ_GAIN_MINVAL)
            {
                gain = (float)Defines.EQ_GAIN_MINVAL;
            }
            if (gain > Defines.EQ_GAIN_MAXVAL)
            {
                gain = (float)Defines.EQ_GAIN_MAXVAL;
            }
        }


        /// <summary>
        /// dsp_gain is set equal to the copied gain rather than taken from src.dsp_gain.
        /// </summary>
        public void Copy(GEQFilterParams src)
        {
            gain = src.gain;
            dsp_gain = gain;
        }

    }

    public class PEQFilterParams
    {
        public EQProt prot;

        /* enable */
        public bool enable;

        /* filter params */
        public EQFilterType type;
        public float freq;
        public float gain;
        public float Q;
        public float ripple;

        /// <summary>
        /// Besides the given enable, type and freq, a new filter gets Q 2.0, gain 0.0, ripple 1.0
        /// and Butterworth as prot.
        /// </summary>
        public PEQFilterParams(bool _enable, EQFilterType _type, float _freq)
        {
            enable = _enable;
            freq = _freq;
            Q = (float) 2.0;
            type = _type;
            gain = (float)0.0;
            ripple = (float)1.0;
            prot = EQProt.Butterworth;
        }

        /// <summary>
        /// Clamps freq, gain, Q and ripple each into its own Defines range; enable, type and prot
        /// are not checked.
        /// </summary>
        public void SetLimits()
        {
            if (freq < Defines.EQ_FREQ_MINVAL)
            {
                freq = (float)Defines.EQ_FREQ_MINVAL;
            }
            if (freq > Defines.EQ_FREQ_MAXVAL)
            {
                freq = (float)Defines.EQ_FREQ_MAXVAL;
            }

            if (gain < Defines.EQ_GAIN_MINVAL)
            {
                gain = (float)Defines.EQ_GAIN_MINVAL;
            }
            if (gain > Defines.EQ_GAIN_MAXVAL)
            {
                gain = (float)Defines.EQ_GAIN_MAXVAL;
            }

            if (Q < Defines.EQ_QFACTOR_MINVAL)
            {
                Q = (float)Defines.EQ_QFACTOR_MINVAL;
            }
            if (Q > Defines.EQ_QFACTOR_MAXVAL)
            {
                Q = (float)Defines.EQ_QFACTOR_MAXVAL;
            }

            if (ripple < Defines.EQ_RIPPLE_MINVAL)
            {
                ripple = (float)Defines.EQ_RIPPLE_MINVAL;
            }
            if (ripple > Defines.EQ_RIPPLE_MAXVAL)
            {
                ripple = (float)Defines.EQ_RIPPLE_MAXVAL;
            }
        }

        public void Copy(PEQFilterParams src)
        {
            enable = src.enable;
            freq = src.freq;
            Q = src.Q;
            type = src.type;
            gain = src.gain;
            ripple = src.ripple;
            prot = src.prot;
        }
    }

    public class PhaseEQParams
    {
        /* enable */
        public bool enable;

        /* filter params */
        public EQFilterType type;
        public float freq;
        public float angle;
        public float Q;

        /// <summary>
        /// The filter type is always set to HIPASSPHASE_2ND here; only Copy can give it another
        /// type.
        /// </summary>
        public PhaseEQParams(bool _enable, float _freq)
        {
            enable = _enable;
            freq = _freq;
            Q = (float)2.0;
            type = EQFilterType.HIPASSPHASE_2ND;
            angle = (float)0.0;
        }

        /// <summary>
        /// Clamps freq, angle and Q into their Defines ranges; type and enable are not checked.
        /// </summary>
        public void SetLimits()
        {
            if (freq < Defines.EQ_FREQ_MINVAL)
            {
                freq = (float)Defines.EQ_FREQ_MINVAL;
            }
            if (freq > Defines.EQ_FREQ_MAXVAL)
            {
                freq = (float)Defines.EQ_FREQ_MAXVAL;
            }

            if (angle < Defines.EQ_ANGLE_MINVAL)
            {
                angle = (float)Defines.EQ_ANGLE_MINVAL;
            }
            if (angle > Defines.EQ_ANGLE_MAXVAL)
            {
                angle = (float)Defines.EQ_ANGLE_MAXVAL;
            }

            if (Q < Defines.EQ_QFACTOR_MINVAL)
            {
                Q = (float)Defines.EQ_QFACTOR_MINVAL;
            }
            if (Q > Defines.EQ_QFACTOR_MAXVAL)
            {
                Q = (float)Defines.EQ_QFACTOR_MAXVAL;
            }
        }

        public void Copy(PhaseEQParams src)
        {
            enable = src.enable;
            freq = src.freq;
            Q = src.Q;
            type = src.type;
            angle = src.angle;
        }
    }

}
