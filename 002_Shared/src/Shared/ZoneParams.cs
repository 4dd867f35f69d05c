/*
 * Represents one zone: an ID, a label, a live value and a ZonePresetParams payload that holds the
 * rest of the zone data. It creates zones with a generated or given ID and lays out default
 * positions on a two-column grid. It also copies zones and saves and loads them in a binary format
 * whose older revisions contain extra fields. Finally, it removes a source from the zone's source
 * list and closes the gap in the remaining priorities.
 */
using CommonDefLibrary;
using DSPComponent;
using System;
using System.Collections.Generic;
using System.IO;

namespace Shared
{
    /// <summary>
    /// 区域参数
    /// </summary>
    public class ZoneParams
    {
        /// <summary>
        /// 调用Utility.CreatePresetID()生成的ID
        /// </summary>
        public uint ID;
        /// <summary>
        /// 区域标签，原名称ZoneLabel
        /// </summary>
        public string label;
        /// <summary>
        /// 这里原来用的是枚舉類型，但現在做了修改，實際上用的是Cast型別的，允許0，1，2（0為全禁用，2為全啟用）
        /// 原GUIConnect_RoomEQ.RoomEQ.live
        /// </summary>
        public int live;
        /// <summary>
        /// 区域的预设参数
        /// </summary>
        public ZonePresetParams data;

        /// <summary>
        /// 未指定ID時分配一個 Unique 的ID，未指定標籤時將label名稱命名為New Zone
        /// </summary>
        /// <param name="lv"></param>
        /// <param name="id"></param>
        /// <param name="new_id"></param>
        /// <param name="new_label"></param>
        public ZoneParams(int lv, int id, uint? new_id = null, string new_label = null)
        {
            // A supplied ID or label is used as given. Only null triggers the generated ID or the
            // New Zone label, so an empty string stays empty.
            if (new_id != null)
            {
                ID = (uint)new_id;
            }
            else
            {
                ID = Utility.CreatePresetID();//创建zone的唯一ID
            }

            if (new_label != null)
            {
                label = new_label;
            }
            else
            {
                label = "New Zone";
            }
            live = lv;
            data = new ZonePresetParams(id);
        }
        /// <summary>
        /// 唯一参数一定是id，用于初始化区域的位置，并用按列从上而下，从左而右的方式来产生区域位置，通过引用型参数赋值到posx,posy
        /// </summary>
        /// <param name="id"></param>
        /// <param name="posx"></param>
        /// <param name="posy"></param>
        /// <param name="wref"></param>
        /// <param name="href"></param>
        public static void GetPosition(int id, ref int posx, ref int posy, int wref = 0, int href = 0)
        {
            // A non-positive id returns at once and leaves posx and posy as the caller passed
            // them.
            if (id <= 0)
            {
                return;
            }
            if (wref <= 0)
            {
                wref = ZonePresetParams.DEFAULT_WIDTH;
            }
            if (href <= 0)
            {
                href = ZonePresetParams.DEFAULT_WIDTH;
            }

            // Zones fill two per row: r_id picks the column and c_id the row. For id 3 with width
            // w and height h, c_id 1 and r_id 1 give posx 10 + (10 + w) and posy 10 + (10 + h); id
            // 2 gives posx 10 in the same row.
            int c_id = id / 2;
            int r_id = id % 2;

            posx = r_id * (10 + wref);
            posx += 10;
            posy = c_id * (10 + href);
            posy += 10;
        }
        /// <summary>
        /// 复制另一个实体中变量
        /// </summary>
        /// <param name="src"></param>
        public void CopyFrom(ZoneParams src)
        {
            ID = src.ID;
            label = src.label;
            live = src.live;
            // data is copied into in place, so the existing ZonePresetParams object is kept.
            data.Copy(src.data);
        }
        /// <summary>
        /// 将zone的参数写入檔案
        /// </summary>
        /// <param name="bw"></param>
        /// <param name="manid"></param>
        public void SaveInFile(System.IO.BinaryWriter bw, int manid)
        {
            bw.Write(ID);
            // The label is written as a fixed block of 2 * DSPNAME_MAXLEN chars, so the char count
            // does not depend on the label's length. LoadFromFile reads the same char count back.
            char[] local_str = new char[2 * CommonDef.DSPNAME_MAXLEN];
            Utility.String2TCHAR(label, CommonDef.DSPNAME_MAXLEN, ref local_str);
            bw.Write(local_str);
            bw.Write(live);
            data.SaveInFile(bw, manid);
        }
        /// <summary>
        /// 从檔案中读取zone参数，根据修订版号兼容旧的格式
        /// </summary>
        /// <param name="br"></param>
        /// <param name="rev"></param>
        /// <param name="manid"></param>
        public void LoadFromFile(System.IO.BinaryReader br, int rev, int manid)
        {
            ID = br.ReadUInt32();
            Utility.TCHAR2String(br.ReadChars(2 * CommonDef.DSPNAME_MAXLEN), CommonDef.DSPNAME_MAXLEN, ref label);
            // Trim removes padding NUL characters from both ends of the decoded label.
            label = label.Trim('\0');

            // Before ZONE_ALLinPRESET, colour and position were stored in the zone record between
            // the label and live, and they are read into data here.
            if (rev < RevChange.ZONE_ALLinPRESET)
            {
                data.color = br.ReadUInt32();
                data.posx = br.ReadInt32();
                data.posy = br.ReadInt32();
            }
            live = br.ReadInt32();

            // In older files the live value is read to keep the stream aligned, then replaced with
            // 0.
            if (rev < RevChange.ZONE_ALLinPRESET)
            {
                live = 0;
            }
            data.LoadFromFile(br, rev, manid);

            if (rev < RevChange.ZONE_ALLinPRESET)
            {//旧格式中多余的区域参数，读出后舍弃
                // Old files store five more zone preset blocks after the first, for nn from 1 to
                // 5. Each one is parsed into a throwaway object only to move the reader past it.
                for (int nn = 1; nn < 6; nn++)
                {
                    ZonePresetParams tmp_data = new ZonePresetParams(0);
                    tmp_data.LoadFromFile(br, rev, manid);
                }
            }
        }
        /// <summary>
        /// 从Zone的源Zonepresets和对应输入通道InPinZonepresets中删除source ID
        /// </summary>
        /// <param name="src_id"></param>
        public void RemoveSource(int src_id)
        {
            int old_pri = -1;
            // Only the first row with a matching id is removed. The break matters because removing
            // from a List during foreach would throw on the next iteration.
            foreach (SourceZonePresetParams row in data.source_list)
            {
                if (row.id == src_id)
                {
                    old_pri = row.priority;
                    data.source_list.Remove(row);
                    break;
                }
            }
            // Rows ranked after the removed one move up by one; for example, priorities 0, 1, 2, 3
            // with the row at 1 removed become 0, 1, 2. If no row matched, old_pri stays -1 and
            // nothing changes.
            if (old_pri >= 0)//Reorder Priority..
            {
                foreach (SourceZonePresetParams row in data.source_list)
                {
                    if (row.priority > old_pri)//Move One Up to Replace the Target!
                    {
                        row.priority -= 1;
                    }
                }
            }
        }
    }
}
