using System;
using System.Collections.Generic;

namespace Shared
{
    // the zones of a device
    public class ZonesManager
    {
        public List<ZoneParams> ZonesList = new List<ZoneParams>();

        public bool ExistZone(uint id)
        {
            return ZonesList.Exists(z => z.ID == id);
        }

        // a zone of live memory lv (all of them: bAllLive), shown or not, with the ID given (a new one when null)
        public ZoneParams CreateNewZone(int lv, bool bAllLive, bool bShow, uint? id = null)
        {
            ZoneParams zone = new ZoneParams(bAllLive ? 2 : lv, ZonesList.Count + 1, id);
            ZonesList.Add(zone);
            return zone;
        }

        public void SaveInFile(System.IO.BinaryWriter bw, int manid)
        {
            bw.Write(ZonesList.Count);
            foreach (ZoneParams z in ZonesList) z.SaveInFile(bw, manid);
        }

        public void LoadFromFile(System.IO.BinaryReader br, int rev, int manid)
        {
            ZonesList.Clear();
            for (int n = br.ReadInt32(); n > 0; n--)
            {
                ZoneParams z = new ZoneParams(0, ZonesList.Count + 1);
                z.LoadFromFile(br, rev, manid);
                ZonesList.Add(z);
            }
        }
    }
}
