/*
 * Stores one set of codec reference values: a voltage reference, a maximum voltage, a normal and a
 * phantom gain range (each with a step or a list), a default mic level, and six tri-state feature
 * flags. The constructor runs Reset, which marks the data invalid, sets both voltages to -1 and
 * starts with empty lists. CopyFrom and DataCompare cover every field. SaveInFile and LoadFromFile
 * handle a smaller fixed subset, and each must read or write it in the same order as the other.
 */
using System;
using System.IO;
using System.Collections.Generic;

using static Shared.LogManager;

namespace Shared
{
    public class CodecRefData
    {
        /// <summary>
        /// Reset sets this to false. It becomes true only through LoadFromFile, CopyFrom or an
        /// assignment from outside the class.
        /// </summary>
        public bool bValidData;

        /// <summary>
        /// Nullable, so each flag has three states. DataCompare treats null as different from
        /// false, and SaveInFile stores null as -1.
        /// </summary>
        public bool? bGain;
        public bool? bBoost;
        public bool? bBalUnbal;
        public bool? bPhantom;
        public bool? bPadPhantom;
        public bool? bGainPhantom;

        /// <summary>
        /// Reset sets this and maxvolt to -1.0. The gain range fields start at 0 when the object is
        /// built, and Reset does not touch them.
        /// </summary>
        public double volt_ref;
        public double maxvolt;
        public double gain_max;
        public double gain_min;
        public double gain_step;
        public bool bGainLinStep;
        /// <summary>
        /// This flag and gain_list are copied and compared but are not written by SaveInFile. The
        /// same holds for the phantom counterparts below.
        /// </summary>
        public bool bGainUseList;
        public List<double> gain_list;

        public double gainPh_max;
        public double gainPh_min;
        public double gainPh_step;
        public bool bGainPhLinStep;
        public bool bGainPhUseList;
        public List<double> gainPh_list;
        /// <summary>
        /// Copied and compared, but not part of the binary layout.
        /// </summary>
        public double miclvl_default;

        public CodecRefData()
        {
            this.Reset();
        }

        /// <summary>
        /// Clears validity, both voltages and both list settings. The six flags and the gain ranges
        /// keep their current values, so reusing an instance does not fully return it to its
        /// constructed state. New lists are allocated, so any list reference taken earlier still
        /// sees the old contents.
        /// </summary>
        public void Reset()
        {
            this.bValidData = false;
            this.volt_ref = -1.0;
            this.maxvolt = -1.0;
            this.bGainUseList = false;
            this.gain_list = new List<double>();
            this.bGainPhUseList = false;
            this.gainPh_list = new List<double>();
        }

        /// <summary>
        /// Makes a deep copy. Each list is cleared and refilled element by element, so this
        /// instance keeps its own list objects and later changes to src's lists do not reach it.
        /// src and both of its lists must be non-null.
        /// </summary>
        public void CopyFrom(CodecRefData src)
        {
            this.bValidData = src.bValidData;
            this.bGain = src.bGain;
            this.bBoost = src.bBoost;
            this.bBalUnbal = src.bBalUnbal;
            this.bPhantom = src.bPhantom;
            this.bPadPhantom = src.bPadPhantom;
            this.bGainPhantom = src.bGainPhantom;

            this.volt_ref = src.volt_ref;
            this.maxvolt = src.maxvolt;
            this.gain_max = src.gain_max;
            this.gain_min = src.gain_min;
            this.gain_step = src.gain_step;
            this.bGainLinStep = src.bGainLinStep;
            this.bGainUseList = src.bGainUseList;
            this.gain_list.Clear();
            foreach (double val in src.gain_list)
            {
                this.gain_list.Add(val);
            }

            this.gainPh_max = src.gainPh_max;
            this.gainPh_min = src.gainPh_min;
            this.gainPh_step = src.gainPh_step;
            this.bGainPhLinStep = src.bGainPhLinStep;
            this.bGainPhUseList = src.bGainPhUseList;
            this.miclvl_default = src.miclvl_default;
            this.gainPh_list.Clear();
            foreach (double val in src.gainPh_list)
            {
                this.gainPh_list.Add(val);
            }
        }

        /// <summary>
        /// Checks fields in declaration order and stops at the first difference, appending that
        /// field's name to errstr after the "CodecRefData - " prefix. The prefix is appended even
        /// when everything matches. Nullable flags use lifted equality, so null equals only null.
        /// Doubles are compared exactly, so a NaN on either side always reports a mismatch.
        /// </summary>
        public bool DataCompare(CodecRefData src, ref string errstr)
        {
            errstr += "CodecRefData - ";
            if (this.bValidData != src.bValidData)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.bValidData);
                return false;
            }
            int i;
            if (this.bGain != src.bGain)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.bGain);
                return false;
            }
            if (this.bBoost != src.bBoost)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.bBoost);
                return false;
            }
            if (this.bBalUnbal != src.bBalUnbal)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.bBalUnbal);
                return false;
            }
            if (this.bPhantom != src.bPhantom)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.bPhantom);
                return false;
            }
            if (this.bPadPhantom != src.bPadPhantom)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.bPadPhantom);
                return false;
            }
            if (this.bGainPhantom != src.bGainPhantom)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.bGainPhantom);
                return false;
            }

            if (this.volt_ref != src.volt_ref)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.volt_ref);
                return false;
            }
            if (this.maxvolt != src.maxvolt)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.maxvolt);
                return false;
            }
            if (this.gain_max != src.gain_max)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.gain_max);
                return false;
            }
            if (this.gain_min != src.gain_min)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.gain_min);
                return false;
            }
            if (this.gain_step != src.gain_step)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.gain_step);
                return false;
            }
            if (this.bGainLinStep != src.bGainLinStep)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.bGainLinStep);
                return false;
            }
            if (this.bGainUseList != src.bGainUseList)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.bGainUseList);
                return false;
            }

            int length;
            // Comparing counts first means the element loop only runs over lists of equal length.
            // For example, [0, 6] against [0, 6, 12] fails here before any element is checked.
            if (this.gain_list.Count != src.gain_list.Count)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.gain_list);
                return false;
            }
            length = Math.Min(this.gain_list.Count, src.gain_list.Count);
            for (i = 0; i < length; i++)
            {
                if (this.gain_list[i] != src.gain_list[i])
                {
                    errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.gain_list);
                    return false;
                }
            }
            if (this.gainPh_max != src.gainPh_max)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.gainPh_max);
                return false;
            }
            if (this.gainPh_min != src.gainPh_min)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.gainPh_min);
                return false;
            }
            if (this.gainPh_step != src.gainPh_step)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.gainPh_step);
                return false;
            }
            if (this.bGainPhLinStep != src.bGainPhLinStep)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.bGainPhLinStep);
                return false;
            }
            if (this.bGainPhUseList != src.bGainPhUseList)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.bGainPhUseList);
                return false;
            }
            if (this.gainPh_list.Count != src.gainPh_list.Count)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.gainPh_list);
                return false;
            }
            length = Math.Min(this.gainPh_list.Count, src.gainPh_list.Count);
            for (i = 0; i < length; i++)
            {
                if (this.gainPh_list[i] != src.gainPh_list[i])
                {
                    errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.gainPh_list);
                    return false;
                }
            }
            if (this.miclvl_default != src.miclvl_default)
            {
                errstr += LogManager.MemberInfoGetting.GetMemberName(() => this.miclvl_default);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every flag is written as a 4-byte int, not as a 1-byte bool, because each ternary yields
        /// an int. Nullable flags become -1 for null, 0 or 1; plain flags become 0 or 1. The record
        /// holds 9 ints and 8 doubles, 100 bytes in total. The lists, the use-list flags and
        /// miclvl_default are not written.
        /// </summary>
        public void SaveInFile(BinaryWriter bw)
        {
            bw.Write(this.bValidData ? 1 : 0);
            bw.Write(this.bGain != null ? ((bool)this.bGain == true ? 1 : 0) : -1);
            bw.Write(this.bBoost != null ? ((bool)this.bBoost == true ? 1 : 0) : -1);
            bw.Write(this.bBalUnbal != null ? ((bool)this.bBalUnbal == true ? 1 : 0) : -1);
            bw.Write(this.bPhantom != null ? ((bool)this.bPhantom == true ? 1 : 0) : -1);
            bw.Write(this.bPadPhantom != null ? ((bool)this.bPadPhantom == true ? 1 : 0) : -1);
            bw.Write(this.bGainPhantom != null ? ((bool)this.bGainPhantom == true ? 1 : 0) : -1);

            bw.Write(this.volt_ref);
            bw.Write(this.maxvolt);
            bw.Write(this.gain_max);
            bw.Write(this.gain_min);
            bw.Write(this.gain_step);
            bw.Write(this.bGainLinStep ? 1 : 0);

            bw.Write(this.gainPh_max);
            bw.Write(this.gainPh_min);
            bw.Write(this.gainPh_step);
            bw.Write(this.bGainPhLinStep ? 1 : 0);
        }

        /// <summary>
        /// Must read in exactly the order SaveInFile writes. For plain flags, any stored value
        /// other than 1 reads as false. For nullable flags, -1 reads as null, 1 as true and
        /// anything else as false; a stored 2, for example, becomes false. Fields outside the
        /// layout keep the values this instance held before the call.
        /// </summary>
        public void LoadFromFile(BinaryReader br, int rev)
        {
            this.bValidData = br.ReadInt32() == 1;
            int temp = br.ReadInt32();
            this.bGain = (temp == -1) ? (bool?)null : (temp == 1) ? true : false;
            temp = br.ReadInt32();
            this.bBoost = (temp == -1) ? (bool?)null : (temp == 1) ? true : false;
            temp = br.ReadInt32();
            this.bBalUnbal = (temp == -1) ? (bool?)null : (temp == 1) ? true : false;
            temp = br.ReadInt32();
            this.bPhantom = (temp == -1) ? (bool?)null : (temp == 1) ? true : false;
            temp = br.ReadInt32();
            this.bPadPhantom = (temp == -1) ? (bool?)null : (temp == 1) ? true : false;
            temp = br.ReadInt32();
            this.bGainPhantom = (temp == -1) ? (bool?)null : (temp == 1) ? true : false;
            this.volt_ref = br.ReadDouble();
            this.maxvolt = br.ReadDouble();
            this.gain_max = br.ReadDouble();
            this.gain_min = br.ReadDouble();
            this.gain_step = br.ReadDouble();
            this.bGainLinStep = (br.ReadInt32() == 1);

            this.gainPh_max = br.ReadDouble();
            this.gainPh_min = br.ReadDouble();
            this.gainPh_step = br.ReadDouble();
            this.bGainPhLinStep = (br.ReadInt32() == 1);
        }
    }
}
