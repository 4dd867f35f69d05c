/*
 * Keeps, for each live memory, a fixed number of link groups, each a list of channel indices, so
 * channels can be linked together within one live. InsertOnGroup moves a channel into one group
 * and out of the other groups of that live. ClearGroup, RemoveFromGroup and the lookup methods
 * read or trim these lists. Copy duplicates group contents from another instance for one live or
 * for all of them. SaveInFile_Binary writes the live and group counts followed by every list.
 * LoadFromFile_Binary reads either that layout or an older single-set layout, depending on the
 * file revision and tab.
 */
using System;
using System.Collections.Generic;
using System.IO;

using CommonDefLibrary;

namespace veltaVik
{
    /// <summary>
    /// Gstione i blocchi link gr. di ogni singolo lv (per attivazione da GUI)
    /// </summary>
    public class LinkBlockManager
    {
        #region Properties
        /// <summary>
        /// grouplink[lv, gr] holds the channel indices in group gr of live lv. The constructor
        /// creates every list, so none is null.
        /// </summary>
        private List<int>[,] grouplink; // member int = index of ch
        private int nGr, nLv;
        #endregion

        public bool IsEnabled { get; set; }

        #region Constructors and Destructors
        /// <summary>
        /// nlv and ngr fix both dimensions for the life of the object, because nothing in the class
        /// resizes the array.
        /// </summary>
        public LinkBlockManager(int nlv, int ngr)
        {
            nGr = ngr;
            nLv = nlv;
            IsEnabled = true;
            grouplink = new List<int>[nLv, nGr];
            for (int i = 0; i < nLv; i++)
            {
                for (int v = 0; v < nGr; v++)
                    grouplink[i, v] = new List<int>();
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// dstlv = -1 overwrites every live of this instance. srclv = -1 pairs each destination
        /// live with the same live in src; otherwise every destination receives src's lists for
        /// srclv. Each destination list is cleared first, so groups are replaced, not merged. src
        /// must have at least as many lives and groups as are indexed here.
        /// </summary>
        public void Copy(int srclv, int dstlv, LinkBlockManager src)
        {
            int f = dstlv;
            int t = dstlv + 1;
            if (dstlv == -1)
            {
                f = 0;
                t = nLv;
            }
            for (int l = f; l < t; l++)
            {
                for (int v = 0; v < nGr; v++)
                {
                    grouplink[l, v].Clear();
                    foreach (int ch in src.grouplink[srclv==-1?l:srclv, v])
                        grouplink[l, v].Add(ch);
                }
            }
        }
        /// <summary>
        /// Cancella i ch assegnati al gruppo iGr e li restituisce in ch_list
        /// </summary>
        /// <param name="iGr">индекс группы 0..nGr-1</param>
        /// <param name="ch_list">list con gli indici dei canali del gruppo tolto</param>
        public void ClearGroup(int iLv, int iGr, ref List<int> ch_list)
        {
            // An out-of-range live or group returns with no change and leaves ch_list untouched.
            // Removed channels are appended to ch_list, so items already in the list stay.
            if (iGr < 0) return;
            if (iGr >= nGr) return;
            if (iLv < 0) return;
            if (iLv >= nLv) return;

            if (ch_list != null)
            {
                foreach (int ch in grouplink[iLv, iGr])
                    ch_list.Add(ch);
            }
            grouplink[iLv, iGr].Clear();
        }
        /// <summary>
        /// Метод закидывает номер канала в заданную группу и удаляет его из других групп
        /// ch = [0..n-1]
        /// </summary>
        public void InsertOnGroup(int ch, int iLv, int iGr)
        {
            // For example, moving ch 5 into group 2 of four adds 5 to group 2 if it is absent and
            // removes it from groups 0, 1 and 3. The channel therefore ends up linked only through
            // group 2 in that live.
            if (iGr < 0) return;
            if (iGr >= nGr) return;
            if (iLv < 0) return;
            if (iLv >= nLv) return;


            for (int i = 0; i < nGr; i++)
            {
                if (i == iGr)
                {
                    if (!grouplink[iLv, i].Contains(ch))
                        grouplink[iLv, i].Add(ch);
                }
                else
                {
                    if (grouplink[iLv, i].Contains(ch))
                        grouplink[iLv, i].Remove(ch);
                }
            }
        }
        /// <summary>
        /// Удаление канала из всех групп
        /// </summary>
        public void RemoveFromGroup(int ch, int iLv)
        {
            if (iLv < 0) return;
            if (iLv >= nLv) return;

            // A channel that is in no group leaves the lists unchanged.
            for (int i = 0; i < nGr; i++)
            {
                if (grouplink[iLv, i].Contains(ch))
                    grouplink[iLv, i].Remove(ch);
            }
        }
        /// <summary>
        /// Возвращает номер группы для канала ch и list номеров каналов ch_list в этой группе
        /// ch_list может быть null
        /// </summary>
        public int GetGroup(int lv, int ch, ref List<int> ch_list)
        {
            // Returns the first group, in index order, whose list contains ch, and appends all of
            // that group's members, including ch, to ch_list. Returns -1 and leaves ch_list
            // untouched when no group contains the channel.
            for (int i = 0; i < nGr; i++)
            {
                if (grouplink[lv, i].Contains(ch))
                {
                    if (ch_list != null)
                    {
                        foreach (int ich in grouplink[lv, i])
                            ch_list.Add(ich);
                    }
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Возвращает номер группы(-1 если его нет) которой принадлежить канал CH
        /// </summary>
        public int GetIdxGroupForCh(int iLv, int ch)
        {
            // Uses the same search as GetGroup without collecting members; an invalid live gives
            // -1.
            if (iLv < 0) return -1;
            if (iLv >= nLv) return -1;

            for (int i = 0; i < nGr; i++)
            {
                if (grouplink[iLv, i].Contains(ch))
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Возвращает true если в группе есть каналы, false если группа пуста
        /// </summary>
        public bool GroupHasBlock(int iLv, int iGr)
        {
            // Invalid indices count as an empty group.
            if (iGr < 0) return false;
            if (iGr >= nGr) return false;
            if (iLv < 0) return false;
            if (iLv >= nLv) return false;

            return grouplink[iLv, iGr].Count > 0;
        }


        #region Binary
        public void SaveInFile_Binary(BinaryWriter bw)
        {
            // The layout is nLv, then nGr, then for each live and each group a count followed by
            // that many channel values, all written as Int32.
            bw.Write(nLv);
            bw.Write(nGr);
            for (int iL = 0; iL < nLv; iL++)
            {
                for (int i = 0; i < nGr; i++)
                {
                    bw.Write(grouplink[iL, i].Count);
                    foreach (int ch in grouplink[iL, i])
                        bw.Write(ch);
                }
            }

        }
        public bool LoadFromFile_Binary(int rev, CommonDefLibrary.ApplicationTab tab, BinaryReader br)
        {
            // Files older than the link-block revision carry no link data, nor do files older than
            // the revisions that added it for the output-module and percept-assist tabs. In these
            // cases nothing is read, the stream position is unchanged, and the current groups stay
            // as they are.
            if (rev < RevChange.LINKBLOCK)
                return true;
            if (tab == ApplicationTab.APP_OUTMODULE && rev < RevChange.OUTMODULE_BLOCK)
                return true;
            if (tab == ApplicationTab.APP_PERCEPTASSIST && rev < RevChange.PERCEPTBLOCK)
                return true;
            // The older layout holds one set of groups with no live count. It fills live 0, and
            // live 0 is then copied into every other live.
            if (rev < RevChange.LINKBLOCK_onPRESET)
            {
                int num_gr_in_file = br.ReadInt32();

                for (int i = 0; i < num_gr_in_file; i++)
                {
                    int num_mem_in_group = br.ReadInt32();
                    List<int> list_mem = new List<int>();
                    for (int v = 0; v < num_mem_in_group; v++)
                    {
                        int _mem = br.ReadInt32();
                        list_mem.Add(_mem);
                    }
                    // Groups beyond nGr are still read so the reader stays aligned, then
                    // discarded. For example, a file with 6 groups and nGr 4 reads groups 4 and 5
                    // and drops them; groups the file lacks are cleared below.
                    if (i < nGr)
                    {
                        grouplink[0, i].Clear();
                        foreach (int mem in list_mem)
                            grouplink[0, i].Add(mem);
                    }
                }
                for (int i = num_gr_in_file; i < nGr; i++)
                    grouplink[0, i].Clear();

                // Every other live becomes a copy of live 0.
                for (int iL = 1; iL < nLv; iL++)
                {
                    for (int i = 0; i < nGr; i++)
                    {
                        grouplink[iL, i].Clear();
                        foreach (int ch in grouplink[0, i])
                            grouplink[iL, i].Add(ch);
                    }
                }
            }
            else
            {
                // This is the current layout, as written by SaveInFile_Binary.
                int num_lv_in_file = br.ReadInt32();
                int num_gr_in_file = br.ReadInt32();

                for (int iL = 0; iL < num_lv_in_file; iL++)
                {
                    for (int i = 0; i < num_gr_in_file; i++)
                    {
                        int num_mem_in_group = br.ReadInt32();
                        List<int> list_mem = new List<int>();
                        for (int v = 0; v < num_mem_in_group; v++)
                        {
                            int _mem = br.ReadInt32();
                            list_mem.Add(_mem);
                        }
                        // Lives or groups beyond this instance's sizes are consumed from the
                        // stream but not kept.
                        if (i < nGr && iL < nLv)
                        {
                            grouplink[iL, i].Clear();
                            foreach (int mem in list_mem)
                                grouplink[iL, i].Add(mem);
                        }
                    }
                    // Groups this live has but the file lacks are emptied; the iL < nLv guard
                    // skips lives that exist only in the file.
                    for (int i = num_gr_in_file; iL < nLv && i < nGr; i++)
                        grouplink[iL, i].Clear();
                }
                // Lives missing from the file are emptied entirely.
                for (int iL = num_lv_in_file; iL < nLv; iL++)
                {
                    for (int i = 0; i < nGr; i++)
                        grouplink[iL, i].Clear();
                }
            }


            // Returns true on every path; a stream that ends early makes BinaryReader throw
            // instead.
            return true;
        }

        #endregion


        #endregion

    }
}
