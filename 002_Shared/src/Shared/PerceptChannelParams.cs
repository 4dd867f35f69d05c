/*
 * Holds one channel's perceptual filter: a type, delay and gain sub-objects, an FIR tap array with
 * its length, three coefficient arrays of six values per section sized by nSOS, and an extra
 * parallel FIR array. Copy mirrors another instance into freshly allocated arrays. SaveInFile and
 * LoadFromFile write and read these fields as a series of count-prefixed blocks, with the revision
 * number deciding which blocks a file contains. DisposeFilter empties all filter data, and the
 * constructor also relies on it for its starting state.
 */
using System;
using System.IO;
using CommonDefLibrary;

namespace Shared
{
    [Serializable]
    public class PerceptChannelParams
    {
        public PerceptFilterTypeMan type;
        public DelayChannelParams delay;
        public GainChannelParams gain;
        public int len_fir;
        public int nSOS;
        public float[] taps_fir;
        public float[] taps_iircascade_front;
        public float[] taps_iircascade_channel;
        public float[] taps_iirparallel;
        public float[] taps_firparallel;
        public string originalfir1_path;


        public PerceptChannelParams()
        {
            type = PerceptFilterTypeMan.NONE;
            delay = new DelayChannelParams();
            gain = new GainChannelParams(1);
            DisposeFilter();
        }

        /// <summary>
        /// Besides dropping every coefficient array, this zeroes delay_time and clears the path, so
        /// delay must already exist when it runs, as in the constructor, which creates it first.
        /// </summary>
        public void DisposeFilter()
        {
            len_fir = 0;
            nSOS = 0;
            taps_fir = null;
            taps_iircascade_front = null;
            taps_iircascade_channel = null;
            taps_iirparallel = null;
            taps_firparallel = null;
            delay.delay_time = 0.0;
            originalfir1_path = string.Empty;
        }


        public void SetLimits()
        {
            delay.SetLimits(ApplicationTab.Perceptual);
        }
        public void Copy(PerceptChannelParams src)
        {
            type = src.type;
            delay.Copy(src.delay);
            gain.Copy(src.gain);

            // FIR coef copy
            if (len_fir != src.len_fir)
            { // should be cleared first
                len_fir = src.len_fir;
                taps_fir = null;
            }
            // Even when the lengths match, the existing array is replaced by a new one, so this
            // instance never shares src.taps_fir; a null source leaves len_fir zeros.
            if (len_fir > 0)
            {
                taps_fir = new float[len_fir];
                if (src.taps_fir != null)
                {
                    Array.Copy(src.taps_fir, taps_fir, len_fir);
                }
            }

            // IIR cascade & parallel coef copy
            if (nSOS != src.nSOS)
            {
                nSOS = src.nSOS;
                taps_iircascade_front = null;
                taps_iircascade_channel = null;
                taps_iirparallel = null;
            }
            // Each array is allocated only when the source has one, and at most the shorter length
            // is copied: with nSOS 3 the target holds 18 values, and a 12-value source fills the
            // first 12. The channel array goes through Utility.InitSOS before copying, so any tail
            // beyond the source keeps what InitSOS set.
            if (nSOS > 0)
            {
                int copyoflen = 6 * nSOS; ;
                if (src.taps_iircascade_front != null)
                {
                    taps_iircascade_front = new float[copyoflen];
                    copyoflen = Math.Min(taps_iircascade_front.Length, src.taps_iircascade_front.Length);
                    Array.Copy(src.taps_iircascade_front, taps_iircascade_front, copyoflen);
                }
                if (src.taps_iircascade_channel != null)
                {
                    taps_iircascade_channel = new float[6 * nSOS];
                    Utility.InitSOS(taps_iircascade_channel);
                    copyoflen = Math.Min(taps_iircascade_channel.Length, src.taps_iircascade_channel.Length);
                    Array.Copy(src.taps_iircascade_channel, taps_iircascade_channel, copyoflen);
                }
                if (src.taps_iirparallel != null)
                {
                    taps_iirparallel = new float[6 * nSOS];
                    copyoflen = Math.Min(taps_iirparallel.Length, src.taps_iirparallel.Length);
                    Array.Copy(src.taps_iirparallel, taps_iirparallel, copyoflen);
                }
                // taps_firparallel is replaced only inside this nSOS > 0 branch, and always with
                // PERCEPT_LENFIR_FIRpIIR entries; otherwise it keeps its previous array.
                if (src.taps_firparallel != null)
                {
                    taps_firparallel = new float[CommonDef.PERCEPT_LENFIR_FIRpIIR];
                    copyoflen = Math.Min(taps_firparallel.Length, src.taps_firparallel.Length);
                    Array.Copy(src.taps_firparallel, taps_firparallel, copyoflen);
                }
            }

            // FIR p IIR copy
            originalfir1_path = src.originalfir1_path;
        }

        /// <summary>
        /// Each block is written as a count followed by that many floats, or as a single 0 when
        /// absent, and LoadFromFile reads the blocks in this same order.
        /// </summary>
        public void SaveInFile(BinaryWriter fp)
        {
            fp.Write((int)type);
            fp.Write(delay.delay_time);
            fp.Write(gain.gain);
            fp.Write(gain.bPhaseInv);
            if (len_fir > 0 && taps_fir != null)
            {
                fp.Write(len_fir);
                for (int b = 0; b < len_fir; b++)
                {
                    fp.Write(taps_fir[b]);
                }
            }
            else
            {
                // Writing a zero length also resets this instance's len_fir to 0.
                len_fir = 0;
                fp.Write(len_fir);
            }

            if (nSOS > 0 && taps_iircascade_front != null)
            {
                // The IIR counts written are each array's length divided by six, not nSOS, so
                // every block records its own section count.
                fp.Write(taps_iircascade_front.Length / 6);
                for (int b = 0; b < taps_iircascade_front.Length; b++)
                {
                    fp.Write(taps_iircascade_front[b]);
                }
            }
            else
            {
                fp.Write(0);
            }

            if (nSOS > 0 && taps_iircascade_channel != null)
            {
                fp.Write(taps_iircascade_channel.Length / 6);
                for (int b = 0; b < taps_iircascade_channel.Length; b++)
                {
                    fp.Write(taps_iircascade_channel[b]);
                }
            }
            else
            {
                fp.Write(0);
            }

            if (nSOS > 0 && taps_iirparallel != null)
            {
                fp.Write(taps_iirparallel.Length / 6);
                for (int b = 0; b < taps_iirparallel.Length; b++) 
                {
                    fp.Write(taps_iirparallel[b]);
                }
            }
            else
            {
                fp.Write(0);
            }

            if (taps_firparallel != null)
            {
                // The count written is the constant PERCEPT_LENFIR_FIRpIIR, while the loop writes
                // taps_firparallel.Length floats.
                fp.Write(CommonDef.PERCEPT_LENFIR_FIRpIIR);
                for (int b = 0; b < taps_firparallel.Length; b++)
                {
                    fp.Write(taps_firparallel[b]);
                }
            }
            else
            {
                fp.Write(0);
            }
        }

        public void LoadFromFile(int rev, BinaryReader fp)
        {
            type = (PerceptFilterTypeMan)fp.ReadInt32();
            delay.delay_time = fp.ReadDouble();
            gain.gain = fp.ReadDouble();
            gain.bPhaseInv = fp.ReadBoolean();
            len_fir = fp.ReadInt32();
            // Each count is checked against the remaining bytes before any array is allocated.
            CheckFloatCount(fp, len_fir);
            if (len_fir == 0)
            {
                taps_fir = null;
            }
            else
            {
                taps_fir = new float[len_fir];
                for (int b = 0; b < len_fir; b++)
                {
                    taps_fir[b] = fp.ReadSingle();
                }
            }

            int nSOS_front = fp.ReadInt32();
            // 6L makes the product a long, so a large section count cannot wrap around int before
            // CheckFloatCount sees it.
            CheckFloatCount(fp, 6L * nSOS_front);
            if (nSOS_front == 0)
            {
                taps_iircascade_front = null;
            }
            else
            {
                int len_iir = 6 * nSOS_front;
                taps_iircascade_front = new float[len_iir];
                for (int b = 0; b < len_iir; b++)
                {
                    taps_iircascade_front[b] = fp.ReadSingle();
                }
            }
            // The per-channel cascade block exists only from revision PERCEPT_PERCHANNELPROC on;
            // for older files, taps_iircascade_channel keeps its current value.
            if (rev >= RevChange.PERCEPT_PERCHANNELPROC)
            {
                int nSOS_channel = fp.ReadInt32();
                CheckFloatCount(fp, 6L * nSOS_channel);
                if (nSOS_channel == 0)
                {
                    taps_iircascade_channel = null;
                }
                else
                {
                    int len_iir = 6 * nSOS_channel;
                    taps_iircascade_channel = new float[len_iir];
                    Utility.InitSOS(taps_iircascade_channel);
                    for (int b = 0; b < len_iir; b++)
                    {
                        taps_iircascade_channel[b] = (float)fp.ReadSingle();
                    }
                }
            }

            int nSOS_parallel = fp.ReadInt32();
            CheckFloatCount(fp, 6L * nSOS_parallel);
            if (nSOS_parallel == 0)
            {
                taps_iirparallel = null;
            }
            else
            {
                int len_iirp = 6 * nSOS_parallel;
                taps_iirparallel = new float[len_iirp];
                for (int b = 0; b < len_iirp; b++)
                {
                    taps_iirparallel[b] = fp.ReadSingle();
                }
            }

            // nSOS is the larger of the front and parallel section counts, and the channel cascade
            // count is not considered; for example, front 2 and parallel 4 give 4.
            nSOS = Math.Max(nSOS_front, nSOS_parallel);

            if (rev >= RevChange.PERCEPTBLOCKwFIR)
            {
                int lenfilt_parallel_FIR = fp.ReadInt32();
                CheckFloatCount(fp, lenfilt_parallel_FIR);
                if (lenfilt_parallel_FIR == 0)
                {
                    taps_firparallel = null;
                }
                else
                {
                    taps_firparallel = new float[lenfilt_parallel_FIR];
                    for (int b = 0; b < lenfilt_parallel_FIR; b++) 
                    {
                        taps_firparallel[b] = fp.ReadSingle();
                    }
                }
            }
            else
            {
                // Files before PERCEPTBLOCKwFIR store one double here, which becomes the first of
                // PERCEPT_LENFIR_FIRpIIR entries, with the rest left zero.
                taps_firparallel = new float[CommonDef.PERCEPT_LENFIR_FIRpIIR];
                taps_firparallel[0] = (float)fp.ReadDouble();
            }
        }

        /// <summary>
        /// Rejects a negative count, or one above int.MaxValue, with InvalidDataException. On a
        /// seekable stream it also throws EndOfStreamException when count floats of four bytes each
        /// exceed the bytes left; a count of 100 needs 400 bytes. Non-seekable streams skip the
        /// size check.
        /// </summary>
        private static void CheckFloatCount(BinaryReader fp, long count)
        {
            if (count < 0 || count > int.MaxValue)
            {
                throw new InvalidDataException();
            }
            Stream s = fp.BaseStream;
            if (s.CanSeek && count * sizeof(float) > s.Length - s.Position)
            {
                throw new EndOfStreamException();
            }
        }
    }
}
