/*
 * Holds one lock setting for each DSP block. Block maps an ApplicationTab to the field of its
 * block and returns a reference, so the same switch serves both reading and assigning. SaveInFile
 * and LoadFromFile handle one block per call as an Int32, so the caller walks the tabs and must
 * load them in the same sequence it saved them. CopyFrom copies the named block fields one by one.
 */
using System;
using System.IO;
using CommonDefLibrary;

namespace Shared
{
    // the lock of each DSP block (companion of LockFeatures in LockStruct)
    public class LockBlocks
    {
        public LockType eqin1;
        public LockType eqin2;
        public LockType xover;
        public LockType eqout1;
        public LockType eqout2;
        public LockType delayin;
        public LockType gainin;
        public LockType delayout;
        public LockType gainout;
        public LockType phaseinv;
        public LockType limiter;
        public LockType multilim;
        public LockType compressor;
        public LockType eqdyn;
        public LockType firin;
        public LockType firout;
        public LockType percept;
        public LockType mixer;
        public LockType vbass;
        public LockType nmasking;
        public LockType iir;
        public LockType anc;
        public LockType audio3D;
        public LockType delayoverlay;
        public LockType gainoverlay;
        public LockType speakerblock;
        /// <summary>
        /// Block falls back to this field for any tab not in its switch, so saving such a tab
        /// writes this field's value, and loading one stores into it without changing any named
        /// lock.
        /// </summary>
        private LockType unused;

        public void CopyFrom(LockBlocks src)
        {
            // Only the named blocks are copied; the private fallback field keeps its own value.
            eqin1 = src.eqin1; eqin2 = src.eqin2; xover = src.xover; eqout1 = src.eqout1; eqout2 = src.eqout2;
            delayin = src.delayin; gainin = src.gainin; delayout = src.delayout; gainout = src.gainout;
            phaseinv = src.phaseinv; limiter = src.limiter; multilim = src.multilim; compressor = src.compressor;
            eqdyn = src.eqdyn; firin = src.firin; firout = src.firout; percept = src.percept; mixer = src.mixer;
            vbass = src.vbass; nmasking = src.nmasking; iir = src.iir; anc = src.anc; audio3D = src.audio3D;
            delayoverlay = src.delayoverlay; gainoverlay = src.gainoverlay; speakerblock = src.speakerblock;
        }

        /// <summary>
        /// Returns a ref to the field itself, so an assignment through it changes the lock:
        /// Block(ApplicationTab.XOVER) = x sets xover.
        /// </summary>
        private ref LockType Block(ApplicationTab tab)
        {
            switch (tab)
            {
                case ApplicationTab.EQ_IN1: return ref eqin1;
                case ApplicationTab.EQ_IN2: return ref eqin2;
                case ApplicationTab.XOVER: return ref xover;
                case ApplicationTab.EQ_OUT1: return ref eqout1;
                case ApplicationTab.EQ_OUT2: return ref eqout2;
                case ApplicationTab.DELAY_INPUT: return ref delayin;
                case ApplicationTab.GAIN_INPUT: return ref gainin;
                case ApplicationTab.DELAY_OUTPUT: return ref delayout;
                case ApplicationTab.GAIN_OUTPUT: return ref gainout;
                case ApplicationTab.PHASE_INVERT: return ref phaseinv;
                case ApplicationTab.LIMITER: return ref limiter;
                case ApplicationTab.MULTILIMITER: return ref multilim;
                case ApplicationTab.COMPRESSOR: return ref compressor;
                case ApplicationTab.EQ_IN1_DYNAMIC: return ref eqdyn;
                case ApplicationTab.FIR_IN: return ref firin;
                case ApplicationTab.FIR_OUT: return ref firout;
                case ApplicationTab.PERCEPT: return ref percept;
                case ApplicationTab.MIXER: return ref mixer;
                case ApplicationTab.VBASS: return ref vbass;
                case ApplicationTab.NMASKING: return ref nmasking;
                case ApplicationTab.IIR: return ref iir;
                case ApplicationTab.ANC: return ref anc;
                case ApplicationTab.AUDIO3D: return ref audio3D;
                case ApplicationTab.DELAY_OVERLAY: return ref delayoverlay;
                case ApplicationTab.GAIN_OVERLAY: return ref gainoverlay;
                case ApplicationTab.SPEAKERBLOCK: return ref speakerblock;
                // Any other tab, including values outside the enum, gets the fallback field, so no
                // call here throws.
                default: return ref unused;
            }
        }

        // one lock per block, in the order of the firmware's block list
        public void SaveInFile(BinaryWriter bw, ApplicationTab tab)
        {
            // The lock is written as a 4-byte Int32; saving tab LIMITER, for example, writes the
            // value of limiter.
            bw.Write((Int32)Block(tab));
        }

        public void LoadFromFile(BinaryReader br, ApplicationTab tab)
        {
            // The cast to LockType does not check its input, so a number that is not a defined
            // LockType is stored as it is; a stream that ends early throws EndOfStreamException.
            Block(tab) = (LockType)br.ReadInt32();
        }
    }
}
