/*
 * Holds what a device reply carried for one input module or one output module, before it goes into
 * the device's blocks. Each block sits in a ParseBlock that pairs its parameters with bUse, which
 * tells whether the reply had that block, and a bypass flag. Blocks whose parameter constructors
 * need the sample rate are made in the constructor from SR, and the rest at their declarations.
 * The two lists start empty and fill up as parsing goes on.
 */
using System;
using System.Collections.Generic;
using CommonDefLibrary;

namespace Shared
{
    // one block of a module as a device reply carries it: its parameters, whether the reply held it, its bypass
    public class ParseBlock<T>
    {
        /// <summary>
        /// param is the very object passed to the constructor, not a copy, so changes made through
        /// either reference are seen by both.
        /// </summary>
        public T param;
        /// <summary>
        /// bUse and bBypass start false, so a block the parser never reaches reads as absent and
        /// not bypassed.
        /// </summary>
        public bool bUse;
        public bool bBypass;

        public ParseBlock(T p)
        {
            param = p;
        }
    }

    // an input module as read from a device, before it goes into the device's blocks
    public class ParseInMod_TmpData
    {
        public bool bMute;
        public ParseBlock<GenericModuleParam> module_param = new ParseBlock<GenericModuleParam>(new GenericModuleParam());
        /// <summary>
        /// The mixer and noise-masking parameters are sized for CommonDef.NUMCHDSP_MAX channels
        /// whatever the sample rate.
        /// </summary>
        public ParseBlock<MixerChannelParams> mixer = new ParseBlock<MixerChannelParams>(new MixerChannelParams(CommonDef.NUMCHDSP_MAX));
        public ParseBlock<EQChannelParams> eq;
        /// <summary>
        /// The gain block is built with argument 0 here and with 1 in ParseOutMod_TmpData.
        /// </summary>
        public ParseBlock<GainChannelParams> gain = new ParseBlock<GainChannelParams>(new GainChannelParams(0));
        public ParseBlock<DelayChannelParams> delay = new ParseBlock<DelayChannelParams>(new DelayChannelParams());
        public ParseBlock<IIRChannelParams> iir;
        public ParseBlock<VBassChannelParams> vbass;
        public ParseBlock<NMaskingChannelParams> nmask = new ParseBlock<NMaskingChannelParams>(new NMaskingChannelParams(CommonDef.NUMCHDSP_MAX));
        public ParseBlock<ANCChannelParams> anc = new ParseBlock<ANCChannelParams>(new ANCChannelParams());
        public ParseBlock<Audio3DChannelParams> audio3D;
        /// <summary>
        /// Both lists start empty and grow separately; nothing here keeps them the same length.
        /// </summary>
        public List<int> link_list = new List<int>();
        public List<bool> hidden_list = new List<bool>();

        /// <summary>
        /// Field initialisers run before this body, so when it ends no block field is null, and the
        /// blocks made here all use the same SR.
        /// </summary>
        public ParseInMod_TmpData(int SR)
        {
            eq = new ParseBlock<EQChannelParams>(new EQChannelParams(SR, EQType.PEQ10));
            iir = new ParseBlock<IIRChannelParams>(new IIRChannelParams(0, SR));
            vbass = new ParseBlock<VBassChannelParams>(new VBassChannelParams(SR));
            audio3D = new ParseBlock<Audio3DChannelParams>(new Audio3DChannelParams(SR));
        }
    }

    // an output module as read from a device, before it goes into the device's blocks
    public class ParseOutMod_TmpData
    {
        public bool bMute;
        public bool bSolo;
        public ParseBlock<GenericModuleParam> module_param = new ParseBlock<GenericModuleParam>(new GenericModuleParam());
        public ParseBlock<EQChannelParams> eqout1;
        public ParseBlock<EQChannelParams> eqout2;
        public ParseBlock<EQDynamicChannelParams> eqdyn;
        public ParseBlock<GainChannelParams> gain = new ParseBlock<GainChannelParams>(new GainChannelParams(1));
        public ParseBlock<DelayChannelParams> delay = new ParseBlock<DelayChannelParams>(new DelayChannelParams());
        public ParseBlock<PhaseInvChannelParams> phase = new ParseBlock<PhaseInvChannelParams>(new PhaseInvChannelParams());
        public ParseBlock<LimiterChannelParams> limiter = new ParseBlock<LimiterChannelParams>(new LimiterChannelParams());
        public ParseBlock<LimiterMultibandChannelParams> multilim;
        public ParseBlock<CompressorChannelParams> compressor = new ParseBlock<CompressorChannelParams>(new CompressorChannelParams());
        public ParseBlock<FIRChannelParams> fir;
        public List<int> link_list = new List<int>();
        public List<bool> hidden_list = new List<bool>();

        public ParseOutMod_TmpData(int SR)
        {
            // eqout1 and eqout2 are separate instances with the same settings, so filling one does
            // not change the other.
            eqout1 = new ParseBlock<EQChannelParams>(new EQChannelParams(SR, EQType.PEQ10));
            eqout2 = new ParseBlock<EQChannelParams>(new EQChannelParams(SR, EQType.PEQ10));
            eqdyn = new ParseBlock<EQDynamicChannelParams>(new EQDynamicChannelParams(SR));
            multilim = new ParseBlock<LimiterMultibandChannelParams>(new LimiterMultibandChannelParams(SR));
            fir = new ParseBlock<FIRChannelParams>(new FIRChannelParams(0, SR));
        }
    }
}
