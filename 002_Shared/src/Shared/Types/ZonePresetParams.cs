/*
 * Holds one zone's map layout, gain, mute, source-selection, microphone and Percept settings
 * within a preset, with its lists of source and output settings. The constructor sets defaults,
 * Copy makes a copy with new lists of new items, and SaveInFile and LoadFromFile write and read
 * all fields as one binary record, each list after an Int32 count.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Shared
{
    // a zone's settings in a preset: its place on the map, its sources and outputs, its gain and Percept settings
    public class ZonePresetParams
    {
        /// <summary>
        /// Size a new zone gets; its position comes from the zone ID instead.
        /// </summary>
        public const int DEFAULT_WIDTH = 200;
        public const int DEFAULT_HEIGHT = 150;

        public uint color;
        public int posx;
        public int posy;
        public int width;
        public int height;
        public bool isMinimized;
        public int idx_dsp;
        public GainChannelParams zone_gain;
        public bool bMute;
        public bool bLinkLR;
        public bool bSrcMultiSel;
        public bool bSrcAutoSel;
        public bool bUseLight;
        public bool bCheckMic;
        public bool bCheckNoisyEnv;
        public int thMic;
        public int thNoisyEnv;
        public bool bManualOutLvl;
        public int outLvl;
        public int gainmax;
        public int mic_idx;
        public int micLvl;
        public PerceptModeEnum percept_mode;
        public PerceptPreset percept_preset;
        public PerceptRange percept_range;
        public List<SourceZonePresetParams> source_list;
        public List<OutputZonePresetParams> output_list;

        public ZonePresetParams(int id)
        {
            color = 0xFF808080;
            width = DEFAULT_WIDTH;
            height = DEFAULT_HEIGHT;
            // ZoneParams.GetPosition writes posx and posy from the zone ID.
            ZoneParams.GetPosition(id, ref posx, ref posy);
            idx_dsp = -1;
            // zone_gain is created once here; Copy and LoadFromFile write into this object rather
            // than replacing it.
            zone_gain = new GainChannelParams(1);
            thMic = 22;
            thNoisyEnv = -40;
            mic_idx = -1;
            source_list = new List<SourceZonePresetParams>();
            output_list = new List<OutputZonePresetParams>();
        }

        /// <summary>
        /// Value fields are copied one by one; of zone_gain only gain and bPhaseInv are taken, into
        /// the object this zone already has.
        /// </summary>
        public void Copy(ZonePresetParams src)
        {
            color = src.color; posx = src.posx; posy = src.posy; width = src.width; height = src.height;
            isMinimized = src.isMinimized; idx_dsp = src.idx_dsp; zone_gain.gain = src.zone_gain.gain; zone_gain.bPhaseInv = src.zone_gain.bPhaseInv;
            bMute = src.bMute; bLinkLR = src.bLinkLR; bSrcMultiSel = src.bSrcMultiSel; bSrcAutoSel = src.bSrcAutoSel; bUseLight = src.bUseLight;
            bCheckMic = src.bCheckMic; bCheckNoisyEnv = src.bCheckNoisyEnv; thMic = src.thMic; thNoisyEnv = src.thNoisyEnv;
            bManualOutLvl = src.bManualOutLvl; outLvl = src.outLvl; gainmax = src.gainmax; mic_idx = src.mic_idx; micLvl = src.micLvl;
            percept_mode = src.percept_mode; percept_preset = src.percept_preset; percept_range = src.percept_range;
            // New lists of new items, each filled by its own Copy, so later edits to src's sources
            // or outputs do not show up here.
            source_list = new List<SourceZonePresetParams>();
            foreach (SourceZonePresetParams s in src.source_list) { SourceZonePresetParams n = new SourceZonePresetParams(); n.Copy(s); source_list.Add(n); }
            output_list = new List<OutputZonePresetParams>();
            foreach (OutputZonePresetParams o in src.output_list) { OutputZonePresetParams n = new OutputZonePresetParams(); n.Copy(o); output_list.Add(n); }
        }

        /// <summary>
        /// Field order and types here make the file format: LoadFromFile must read the same fields
        /// in the same order, bools as one byte, doubles as eight and the Percept enums as Int32.
        /// </summary>
        public void SaveInFile(BinaryWriter bw, int manid)
        {
            bw.Write(color); bw.Write(posx); bw.Write(posy); bw.Write(width); bw.Write(height); bw.Write(isMinimized);
            bw.Write(idx_dsp); bw.Write(zone_gain.gain); bw.Write(zone_gain.bPhaseInv); bw.Write(bMute); bw.Write(bLinkLR);
            bw.Write(bSrcMultiSel); bw.Write(bSrcAutoSel); bw.Write(bUseLight); bw.Write(bCheckMic); bw.Write(bCheckNoisyEnv);
            bw.Write(thMic); bw.Write(thNoisyEnv); bw.Write(bManualOutLvl); bw.Write(outLvl); bw.Write(gainmax);
            bw.Write(mic_idx); bw.Write(micLvl); bw.Write((int)percept_mode); bw.Write((int)percept_preset); bw.Write((int)percept_range);
            // Two sources, for example, write 2 and then two source records, then the output count
            // and records follow.
            bw.Write(source_list.Count);
            foreach (SourceZonePresetParams s in source_list) s.SaveInFile(bw);
            bw.Write(output_list.Count);
            foreach (OutputZonePresetParams o in output_list) o.SaveInFile(bw);
        }

        /// <summary>
        /// Reads one record written by SaveInFile, passing rev on to each source and output loader.
        /// </summary>
        public void LoadFromFile(BinaryReader br, int rev, int manid)
        {
            color = br.ReadUInt32(); posx = br.ReadInt32(); posy = br.ReadInt32(); width = br.ReadInt32(); height = br.ReadInt32(); isMinimized = br.ReadBoolean();
            idx_dsp = br.ReadInt32(); zone_gain.gain = br.ReadDouble(); zone_gain.bPhaseInv = br.ReadBoolean(); bMute = br.ReadBoolean(); bLinkLR = br.ReadBoolean();
            bSrcMultiSel = br.ReadBoolean(); bSrcAutoSel = br.ReadBoolean(); bUseLight = br.ReadBoolean(); bCheckMic = br.ReadBoolean(); bCheckNoisyEnv = br.ReadBoolean();
            thMic = br.ReadInt32(); thNoisyEnv = br.ReadInt32(); bManualOutLvl = br.ReadBoolean(); outLvl = br.ReadInt32(); gainmax = br.ReadInt32();
            // The Percept values are cast back from Int32 with no range check, so a number outside
            // an enum's members is kept as read.
            mic_idx = br.ReadInt32(); micLvl = br.ReadInt32(); percept_mode = (PerceptModeEnum)br.ReadInt32(); percept_preset = (PerceptPreset)br.ReadInt32(); percept_range = (PerceptRange)br.ReadInt32();
            source_list.Clear();
            // A count of zero or below reads no items and leaves the list empty, since the old
            // items were cleared.
            for (int n = br.ReadInt32(); n > 0; n--) { SourceZonePresetParams s = new SourceZonePresetParams(); s.LoadFromFile(br, rev); source_list.Add(s); }
            output_list.Clear();
            for (int n = br.ReadInt32(); n > 0; n--) { OutputZonePresetParams o = new OutputZonePresetParams(); o.LoadFromFile(br, rev); output_list.Add(o); }
        }
    }
}
