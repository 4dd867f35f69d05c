/*
 * Keeps delay times for a block, one value per channel in each live memory slot, plus an optional
 * table of HW presets per channel. Live values can be reset, loaded, copied, written to XML or
 * binary streams, and optionally sent to the DSP through nucore.DSPSendCommand with a per-channel
 * flag mask. The HW preset table exists only after InitHWPreset, and LoadHWPreset(lv, ch,
 * curr_sel) copies the preset picked by the current selection into live memory. Binary data stores
 * one double per channel record, and HW preset sections put a record count before each channel's
 * records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using CommonDefLibrary;

namespace veltaVik.DataBlocks
{
	public class DelayParams : GenericBlockParams
	{
		/// <summary>
		/// One DelayPresetParams per live memory slot, indexed by lv; the constructor fills every
		/// slot, so other methods index it without null checks.
		/// </summary>
		DelayPresetParams[] live;
		/// <summary>
		/// Stays null until InitHWPreset; the getters return null or 0 while it is null, but
		/// SetDefaultHWPreset, CopyHWPreset and LoadHWPreset(ch, hwpr, ...) dereference it, so they
		/// must run only after InitHWPreset.
		/// </summary>
		DelayHWPresetParams hwpreset;

		public DelayParams(NUCoreApp obj, DeviceParams dev, ApplicationTab _my_tab, int _dir)
			: base(obj, dev, _my_tab, _dir)
		{
			hwpreset = null;
			live = new DelayPresetParams[NumLive];
			// bSendDSP is false here, so building the object sends nothing to the DSP.
			for (int lv = 0; lv < NumLive; lv++)
				SetDefaultParams(lv, false);
		}

		public override object GetParams(int lv, int ch)
		{
			// Indices at or above the counts give null instead of throwing.
			if (lv >= NumLive) return null;
			if (ch >= NumMod) return null;

			return live[lv].channel[ch];
		}

		public override void SetDefaultParams(int lv, bool bSendDSP)
		{
			if (lv >= NumLive) return;

			// The DelayPresetParams constructor fills every channel with a new default
			// DelayChannelParams.
			live[lv] = new DelayPresetParams(NumMod);

			if (bSendDSP) {
				// When sending, each channel is reset again on its own so each gets a separate DSP
				// command.
				for (int ch = 0; ch < NumMod; ch++) SetDefaultParams(lv, ch, bSendDSP);
			}
		}

		public override void SetDefaultParams(int lv, int ch, bool bSendDSP)
		{
			if (lv >= NumLive) return;
			if (ch >= NumMod) return;

			// Flag mask with one entry per channel that tells DSPSendCommand which channels the
			// value applies to.
			bool[] target_ch = new bool[NumMod];

			if (ch >= 0) {
				live[lv].channel[ch] = new Shared.DelayChannelParams();

				if (bSendDSP && ch < NumMod) {
					target_ch[ch] = true;
					nucore.DSPSendCommand(device.ID, false, (int)ApplicationCmd.DELAY_DELAY, lv, target_ch, (int)my_tab, live[lv].channel[ch].delay_time);
				}
			}
			else {
				// A negative ch means the channels in nucore.ChannelSelList, where -1 entries are
				// skipped.
				List<int> _ch = nucore.ChannelSelList;

				foreach (int i in _ch) {
					if (i == -1) continue;

					live[lv].channel[i] = new Shared.DelayChannelParams();

					target_ch[i] = true;
				}

				// One command carries every selected flag and the first selected channel's
				// delay_time, which is valid because all of them were just reset to the same
				// default. For example, a selection of [-1, 2, 5] resets channels 2 and 5, sets
				// flags 2 and 5, and sends channel 2's value.
				if (bSendDSP && ch < NumMod && _ch.Any(x => x != -1)) {
					nucore.DSPSendCommand(device.ID, false, (int)ApplicationCmd.DELAY_DELAY, lv, target_ch, (int)my_tab, live[lv].channel[_ch.First(x => x != -1)].delay_time);
				}
			}
		}

		public override void CopyParams(int dstlv, int dstch, object lParam, object p, bool bSendDSP)
		{
			if (p == null) return;
			// lParam is unboxed as int and becomes wParam, which LoadParams does not use.
			LoadParams(dstlv, dstch, (int)lParam, p, bSendDSP);
		}

		public override void LoadParams(int lv, int ch, int wParam, object p, bool bSendDSP)
		{
			if (p == null) return;
			if (lv >= NumLive) return;
			if (ch >= NumMod) return;

			((Shared.DelayChannelParams)p).SetLimits(my_tab);

			// Copy writes into the existing channel object instead of replacing it.
			live[lv].channel[ch].Copy((Shared.DelayChannelParams)p);

			// The DSP command is sent only when the device reports this channel active for this
			// tab.
			if (bSendDSP && device.IsActiveIfLight(my_tab, ch)) {
				bool[] tc = new bool[NumMod]; tc[ch] = true;
				nucore.DSPSendCommand(device.ID, false, (int)ApplicationCmd.DELAY_DELAY, lv, tc, (int)my_tab, live[lv].channel[ch].delay_time);
			}
		}

		public override bool SaveLiveMemDataInXML(XmlDocument xml, XmlNode pMain, int lv, int ch)
		{
			XmlNode n = xml.CreateElement("Block");

			// IN_CHDELAY produces "DelayIn" and every other tab "DelayOut"; the delay is written
			// with format N5 and the unit "sec".
			WriteXMLHeader(xml, n, my_tab == ApplicationTab.IN_CHDELAY ? "DelayIn" : "DelayOut", lv, ch);
			WriteXMLParams(xml, n, "Delay", "N5", live[lv].channel[ch].delay_time, "sec");

			pMain.AppendChild(n);

			return true;
		}

		void SaveInFile(BinaryWriter fp, Shared.DelayChannelParams param)
		{
			fp.Write(param.delay_time);
		}

		public override void SaveLiveMemDataInFile_Binary(BinaryWriter fp, int lv, int ch)
		{
			if (lv < 0) return;
			if (lv >= NumLive) return;

			int st_ch = ch;
			int ed_ch = ch + 1;

			// ch == -1 writes every channel in order, one double each.
			if (ch == -1) { st_ch = 0; ed_ch = NumMod; }

			for (int _ch = st_ch; _ch < ed_ch; _ch++) {
				SaveInFile(fp, live[lv].channel[_ch]);
			}
		}

		bool LoadFromFile(int rev, BinaryReader fp, Shared.DelayChannelParams tmp)
		{
			// rev is not used; each record is one double, matching SaveInFile.
			tmp.delay_time = fp.ReadDouble();

			return true;
		}

		public override bool LoadLiveMemDataFromFile_Binary(int rev, BinaryReader fp, int lv, int ch, int NumChMax)
		{
			// ファイルのバージョンが古い場合はLive Memory数のチェックをしない
			if (rev >= RevChange.BLOCK_NUMCHMAX) {
				if (lv >= NumLive) return true;     // ファイルのLive Memory Numが本体より大きい場合は無視
			}
			int st_ch = ch;
			int ed_ch = ch + 1;

			if (ch == -1) {
				st_ch = 0;
				ed_ch = NumMod;

				// For older revisions, a whole-block read uses the file's channel count, so
				// records beyond NumMod are still consumed and the stream stays aligned.
				if (rev < RevChange.BLOCK_NUMCHMAX) ed_ch = NumChMax;
			}

			for (int _ch = st_ch; _ch < ed_ch; _ch++) {
				Shared.DelayChannelParams tmp = new Shared.DelayChannelParams();

				// Only channels below NumChMax have a record in the stream. For example, with the
				// newer revision, NumChMax 4, NumMod 8 and ch -1, four records are read and
				// channels 4 to 7 are reset to defaults.
				if (_ch < NumChMax) {
					LoadFromFile(rev, fp, tmp);
					// A negative lv still reads the record but discards it.
					if (lv >= 0 && _ch < NumMod) LoadParams(lv, _ch, 0, tmp, false);
				}
				else if (lv >= 0) {
					SetDefaultParams(lv, _ch, false);
				}
			}

			return true;
		}

		public override void InitHWPreset(byte[] prmask)
		{
			hwpreset = new DelayHWPresetParams(NumMod, prmask, device.extHWctr);
			SetDefaultHWPreset();
		}

		public override object GetHWPreset(int ch, int[] curr_sel)
		{
			if (hwpreset == null) return null;
			if (ch >= hwpreset.channel.Length) return null;

			// GetHWPresetIndex turns the channel's used-control flags and the current selection
			// into an index, and GetHWPreset(ch, hwpr) then range-checks it.
			int hwpr = device.GetHWPresetIndex(hwpreset.preset_used[ch], curr_sel);

			return GetHWPreset(ch, hwpr);
		}

		public override object GetAllHWPreset(int ch)
		{
			if (hwpreset == null) return null;
			if (ch >= hwpreset.channel.Length) return null;

			return hwpreset.channel[ch];
		}

		public override int GetNumHWPreset(int ch)
		{
			if (hwpreset == null) return 0;
			if (hwpreset.channel[ch] == null) return 0;

			return hwpreset.channel[ch].Length;
		}

		public override bool[] GetHWPresetUsedList(int ch)
		{
			if (hwpreset == null) return null;

			return hwpreset.preset_used[ch];
		}

		public override object GetHWPreset(int ch, int hwpr)
		{
			if (hwpreset == null) return null;
			if (hwpreset.channel[ch] == null) return null;
			if (hwpr < 0) return null;
			if (hwpr >= hwpreset.channel[ch].Length) return null;

			return hwpreset.channel[ch][hwpr];
		}

		public override void SetDefaultHWPreset()
		{
			for (int ch = 0; ch < NumMod; ch++) {
				if (hwpreset.channel[ch] != null) {
					for (int i = 0; i < hwpreset.channel[ch].Length; i++) {
						SetDefaultHWPreset(ch, i);
					}
				}
			}
		}

		public override void SetDefaultHWPreset(int ch, int hwpr)
		{
			if (ch >= NumMod) return;
			// With a negative ch, flags are set for the selected channels, but no DSP command is
			// sent.
			if (ch >= 0 && hwpreset.channel[ch] == null) return;

			bool[] target_ch = new bool[NumMod];

			if (ch >= 0) {
				if (hwpr < hwpreset.channel[ch].Length) {
					hwpreset.channel[ch][hwpr] = new Shared.DelayChannelParams();
				}
			}
			else {
				List<int> _ch = nucore.ChannelSelList;

				foreach (int i in _ch) {
					if (i == -1) continue;

					if (hwpreset.channel[i] != null && hwpr < hwpreset.channel[i].Length) {
						hwpreset.channel[i][hwpr] = new Shared.DelayChannelParams();
						target_ch[i] = true;
					}
				}
			}
		}

		public override void CopyHWPreset(int dstch, object p)
		{
			if (p == null) return;
			if (hwpreset.channel[dstch] == null) return;

			// Only as many presets as both arrays hold are copied.
			int minlen = Math.Min(hwpreset.channel[dstch].Length, (p as Shared.DelayChannelParams[]).Length);

			for (int i = 0; i < minlen; i++) LoadHWPreset(dstch, i, 0, (p as Shared.DelayChannelParams[])[i]);
		}

		public override void LoadHWPreset(int ch, int hwpr, int wParam, object p)
		{
			if (p == null) return;
			if (ch >= NumMod) return;
			if (hwpreset.channel[ch] == null) return;
			if (hwpr >= hwpreset.channel[ch].Length) return;

			((Shared.DelayChannelParams)p).SetLimits(my_tab);

			int samplerate = device.GetSampleRate(Shared.FSSRGet.LIVEMEM);

			hwpreset.channel[ch][hwpr].Copy((Shared.DelayChannelParams)p);
		}

		public override void LoadHWPreset(int lv, int ch, int[] curr_sel)
		{
			int st_ch = ch;
			int ed_ch = ch + 1;

			if (ch == -1) { st_ch = 0; ed_ch = NumMod; }

			for (int _ch = st_ch; _ch < ed_ch; _ch++) {
				Shared.DelayChannelParams tmp = GetHWPreset(_ch, curr_sel) as Shared.DelayChannelParams;

				if (tmp != null) {
					live[lv].channel[_ch].Copy(tmp);

					// dsp_value is set from the copied delay_time after Copy.
					live[lv].channel[_ch].dsp_value = live[lv].channel[_ch].delay_time;
				}
			}
		}

		public override void SaveHWPresetDataInFile_Binary(BinaryWriter fp, int ch)
		{
			int st_ch = ch;
			int ed_ch = ch + 1;

			if (ch == -1) {
				st_ch = 0;
				ed_ch = NumMod;
			}

			for (int _ch = st_ch; _ch < ed_ch; _ch++) {
				int numpr = 0;

				// A count of 0 is written for channels without a preset table, so the loader reads
				// no records for them.
				if (hwpreset != null && hwpreset.channel[_ch] != null) {
					numpr = hwpreset.channel[_ch].Length;
					fp.Write(numpr);

					for (int p = 0; p < numpr; p++) SaveInFile(fp, hwpreset.channel[_ch][p]);
				}
				else {
					fp.Write(numpr);
				}
			}
		}

		public override bool LoadHWPresetDataFromFile_Binary(int rev, BinaryReader fp, int ch)
		{
			int st_ch = ch;
			int ed_ch = ch + 1;

			if (ch == -1) {
				st_ch = 0;
				ed_ch = NumMod;
			}

			for (int _ch = st_ch; _ch < ed_ch; _ch++) {
				// Each record is read even when it is discarded, which keeps the stream position
				// correct for the next channel.
				int num_hwpr = fp.ReadInt32();

				for (int p = 0; p < num_hwpr; p++) {
					Shared.DelayChannelParams tmp = new Shared.DelayChannelParams();

					LoadFromFile(rev, fp, tmp);

					if (hwpreset != null && hwpreset.channel[_ch] != null) {
						if (p < hwpreset.channel[_ch].Length) {
							LoadHWPreset(_ch, p, 0, tmp);
						}
						else {
							// Here p is at or beyond the table length, so SetDefaultHWPreset
							// changes nothing and the record is dropped.
							SetDefaultHWPreset(_ch, p);
						}
					}
				}
			}

			return true;
		}

		private class DelayPresetParams
		{
			public Shared.DelayChannelParams[] channel;

			public DelayPresetParams(int numch)
			{
				channel = new Shared.DelayChannelParams[numch];
				for (int ch = 0; ch < numch; ch++) channel[ch] = new Shared.DelayChannelParams();
			}
		}

		private class DelayHWPresetParams
		{
			public Shared.DelayChannelParams[][] channel;
			public bool[][] preset_used;

			public DelayHWPresetParams(int numch, byte[] prmask, Shared.ExternalHWControl hwctrl)
			{
				// A channel's preset count is the product of num_pos over the controls enabled in
				// its mask byte; a channel with no enabled control keeps a null entry.
				channel = new Shared.DelayChannelParams[numch][];
				preset_used = new bool[numch][];

				for (int ch = 0; ch < numch; ch++) {
					// preset_used always has eight entries, one per mask bit, whether or not any
					// are set.
					preset_used[ch] = new bool[8];

					int? highest_comb = null;

					for (int pr = 0; pr < 8; pr++) {
						// Bit pr of prmask[ch] enables control pr. For example, mask 0b101 with
						// num_pos[0]=3 and num_pos[2]=4 gives 3 × 4 = 12 presets.
						bool bExtHW = ((prmask[ch] >> pr) & 0x01) == 1;

						preset_used[ch][pr] = bExtHW;

						if (bExtHW) {
							if (highest_comb == null) highest_comb = 1;
							highest_comb *= hwctrl.num_pos[pr];
						}
					}

					if (highest_comb != null) {
						channel[ch] = new Shared.DelayChannelParams[(int)highest_comb];
						for (int hwpr = 0; hwpr < highest_comb; hwpr++) channel[ch][hwpr] = new Shared.DelayChannelParams();
					}
				}
			}
		}
	}
}
