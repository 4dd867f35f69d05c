/*
 * Keeps a list of groups, each with an ID, a label and six preset slots with a per-slot sync flag,
 * and writes them to or reads them from a binary stream. The stream holds a group count followed
 * by one record per group. Each record is the Int32 ID, the label as a fixed block of
 * DSPNAME_MAXLEN * 2 chars, and six preset records handled by GroupPresetParams. Loading replaces
 * the whole list and marks every slot as synced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Shared;
using CommonDefLibrary;

namespace veltaVik
{
    public class GroupParams
    {
        public int ID;
        public string label;
        public bool[] bSync;
        public GroupPresetParams[] live;

        public GroupParams()
        {
            ID = -1;
            label = string.Empty;

            bSync = new bool[6];
            live = new GroupPresetParams[6];
            for(int i=0; i < 6; i++)
                live[i] = new GroupPresetParams();
        }

        /// <summary>
        /// lv must be in 0..5, or the array access throws.
        /// </summary>
        public void CopyFrom(int lv, GroupPresetParams src)
        {
            bSync[lv] = true;
            live[lv].Copy(src);
        }

        public void SaveInFile(BinaryWriter bw)
        { 
            bw.Write(ID);
            // A fixed-length buffer gives every group record the same label size, whatever the
            // label's length.
            char[] name = new char[CommonDef.DSPNAME_MAXLEN * 2];
            Utility.String2TCHAR(label, CommonDef.DSPNAME_MAXLEN, ref name);
            bw.Write(name);

            for (int pr = 0; pr < 6; pr++)
            {
                live[pr].SaveInFile(bw);
            }
        }
        public void LoadFromFile(BinaryReader br, int rev)
        {
            ID = br.ReadInt32();
            char[] name = br.ReadChars(CommonDef.DSPNAME_MAXLEN * 2);
            Utility.TCHAR2String(name, CommonDef.DSPNAME_MAXLEN, ref label);
            // Removes the NUL padding left from the fixed-length buffer.
            label = label.Trim(new char[] { '\0' });

            for (int pr = 0; pr < 6; pr++)
            {
                bSync[pr] = true;
                live[pr].LoadFromFile(br, rev);
            }
        }
    }

    public class GroupsManager
    {
        private List<GroupParams> groups_list;
        private NUCoreApp nucore;

        public GroupsManager(NUCoreApp _nucore)
        {
            groups_list = new List<GroupParams>();
            nucore = _nucore;
        }

        public List<GroupParams> GroupsList {
            get { return groups_list; }
        }

        public void SaveInFile(BinaryWriter bw)
        {
            int value = groups_list.Count;
            bw.Write(value);
            foreach (GroupParams g in groups_list)
                g.SaveInFile(bw);
        }
        public void LoadFromFile(BinaryReader br, int rev)
        {
            int value = br.ReadInt32();
            // Cleared first, so if a read throws part-way the list keeps only the groups read so
            // far.
            groups_list.Clear();
            for (int i = 0; i < value; i++)
            {
                GroupParams g = new GroupParams();
                g.LoadFromFile(br, rev);
                groups_list.Add(g);
            }
        }

        #region AddCurrentGroup
        /// <summary>
        /// Returns ErrorLog.OK without reading its arguments or changing the list.
        /// </summary>
        public ErrorLog AddCurrModuleOnGroup(DeviceParams dev, int idxmod, int selected_group, bool bUpdateNow, bool bSendDSP=false)
        {
            ErrorLog reterr = ErrorLog.OK;
            return reterr;
        }
        #endregion
    }
}
