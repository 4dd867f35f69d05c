/*
 * Loads the UI strings of one language from XML and answers label, message and help lookups by
 * numeric ID. EnumerateXMLLanguage first lists the available language files, either packed in
 * lang.dat beside the entry assembly or as .xml files in the language folder, recording each
 * file's ID, name and version. The constructor then picks a language ID, LoadXML fills the three
 * string tables from the matching file, and each table is sorted by ID. GetMsg, GetLabel and
 * GetHelp depend on that sort because they search with Binary_Search.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Text;
using System.Windows;
using System.Xml;

namespace Shared
{
	public sealed class LanguageManager
	{
		// singleton implementation
		private static LanguageManager instance = null;
		private static readonly object padlock = new object();

		// local data
		List<STRING_INFO> AllMessage;
		/// <summary>
		/// After construction these tables stay sorted by ascending ID; Binary_Search gives wrong
		/// answers on unsorted data.
		/// </summary>
		List<STRING_INFO> AllLabel;
		List<STRING_INFO> AllMsgHelp;
		List<XML_INFO> XMLList;
		/// <summary>
		/// Set once in the constructor; valid indexes for GetLanguageInfo run from 0 to Count - 1,
		/// and any other index throws from the List indexer.
		/// </summary>
		int nLang;

		public int Count
		{
			get { return nLang;}
		}

		public static LanguageManager Instance
		{
			get
			{
				lock (padlock)
				{
					if (instance == null)
					{
						instance = new LanguageManager();
					}
					return instance;
				}
			}
		}

		// constructor
		public LanguageManager()
		{
			AllMessage = new List<STRING_INFO>();
			AllLabel = new List<STRING_INFO>();
			AllMsgHelp = new List<STRING_INFO>();
			XMLList = new List<XML_INFO>();
			nLang = 0;

			// Receives whether lang.dat exists and is passed on to LoadXML, so the chosen file is
			// read from the same source it was listed from.
			bool bCrypto = false;

			this.EnumerateXMLLanguage(ref bCrypto);
			nLang = XMLList.Count;

			if (nLang > 0)	// at least one valid XML -> load a valid language if selected
			{
				int ID = GeneralSWSettingsManager.Instance.Lang;
				bool bFind = false;
				bool bCheck = false;

				for (int k = 0; k < nLang; k++)
				{
					// Only files whose version Revision is above 65 count, both for matching the
					// saved ID and for the fallback to ID 0.
					if (XMLList[k].ver.Revision > 65)
					{
						if (XMLList[k].ID == ID)
						{
							bFind = true;
							break;
						}
						if (XMLList[k].ID == 0)
						{
							bCheck = true;
						}
					}
				}

				// Example: saved ID 5, and qualifying files with IDs 0 and 2. There is no match
				// but an ID 0 file exists, so ID becomes 0 and is written back to the settings. If
				// no ID 0 file qualifies either, the saved ID is kept.
				if (!bFind)	// ID not present
				{
					if (bCheck)	// even English not present update to a valid ID
					{
						ID = 0;// English ID = 0
						GeneralSWSettingsManager.Instance.Lang = ID;
					}
				}

				// A negative ID loads nothing. LoadDefault fills no table, so every lookup then
				// returns String.Empty.
				if (ID >= 0)
				{

					this.LoadXML(ID, bCrypto);
				}
				else
					this.LoadDefault();
			}
			else
				this.LoadDefault();

			this.VectorSort(AllMessage);
			this.VectorSort(AllLabel);
			this.VectorSort(AllMsgHelp);
		}

		// Sort functions
		private void VectorSort(List<STRING_INFO> vect)
		{
			// Bubble sort by ascending ID that stops after a pass with no swap. Entries are
			// swapped by copying fields through temp, so only contents move between the list's
			// objects.
			bool sorted = false;
			STRING_INFO temp = new STRING_INFO();

			for (int i = 0, sz = vect.Count; i < sz; i++)
			{
				sorted = false;
				for (int j = sz - 1; j > i; j--)
				{
					if (vect[j - 1].ID > vect[j].ID)
					{
						temp.CopyFrom(vect[j]);
						vect[j].CopyFrom(vect[j - 1]);
						vect[j - 1].CopyFrom(temp);
						sorted = true;
					}
				}
				if (!sorted)
					break;
			}
		}

		// Search functions
		public XML_INFO GetLanguageInfo(int k)
		{
			return XMLList[k];
		}

		public string GetMsg(MsgID ID)
		{
			int index = Binary_Search(AllMessage, (Int32)ID);

			if (index >= 0)
			{
				return AllMessage[index].caption;
			}

			return String.Empty;
		}

		public string GetHelp(MsgHelpID ID)
		{
			int index = Binary_Search(AllMsgHelp, (Int32)ID);

			if (index >= 0)
			{
				return AllMsgHelp[index].caption;
			}

			return String.Empty;
		}
		public string GetLabel(LabelID ID)
		{
			int index = Binary_Search(AllLabel, (Int32)ID);

			if (index >= 0)
			{
				return AllLabel[index].caption;
			}

			return String.Empty;
		}

		/// <summary>
		/// Returns the index of an entry with the given ID, or -1. Example with IDs 3, 7, 9 and ID
		/// 9: mid 1 holds 7, so first becomes 2; mid 2 matches and 2 is returned. With duplicate
		/// IDs any one of them may be returned.
		/// </summary>
		private int Binary_Search(List<STRING_INFO> vect, Int32 ID)
		{
			int first, last, mid;
			last = vect.Count - 1;
			first = 0;
			mid = 0;

			while (first <= last)
			{
				mid = ((first + last) / 2);
				if (ID < vect[mid].ID) last = mid - 1;
				else if (ID > vect[mid].ID) first = mid + 1;
				else return mid;
			}
			
			return -1;
		}

		/// <summary>
		/// Fills XMLList from scratch. The result code is overwritten file by file, so it reflects
		/// the last file that set it, not a total.
		/// </summary>
		private ReadXMLError EnumerateXMLLanguage(ref bool bCrypto)
		{
			ReadXMLError ret = ReadXMLError.GENERIC;

			// check the distribution method
			string location = Assembly.GetEntryAssembly().Location;
			string data_container = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(location), "lang.dat");

			bCrypto = File.Exists(data_container);
			XMLList.Clear();
			if (bCrypto)
			{
				// data files are in a single data container
				byte[] bdata = null;
				int data_size = ContainerFileUtility.ReadAllFile(data_container, ref bdata);

				if (bdata != null && data_size > 0)
				{
					// The first four bytes are left as they are and only the rest goes through
					// ForwardBytes and ForwardBits. The entry count is then read from those first
					// four bytes.
					int offset = 4;	// signature dword
					Utility.ForwardBytes(bdata, offset, data_size - offset);
					Utility.ForwardBits(bdata, offset, data_size - offset);

					int i = 0;
					int cnt = BitConverter.ToInt32(bdata, i);
					i += 4;

					for (int j = 0; j < cnt; j++)
					{
						//chunk size
						int old_i = i;
						XML_INFO info = new XML_INFO();

						// extract file_name
						info.path = System.Text.Encoding.Unicode.GetString(bdata, i, 260);
						info.path = info.path.Trim('\0');
						i += 522;

						UInt64 file_size = BitConverter.ToUInt64(bdata, i);
						i += 8;

						// skip two more bytes before file_data
						i += 2;

						XmlDocument xmlDoc = new XmlDocument();
						xmlDoc.XmlResolver = null;

						byte[] tmp = new byte[(int)file_size - 2];
						Array.Copy(bdata, i, tmp, 0, tmp.Length);

						StringReader sr = new StringReader(Encoding.Unicode.GetString(tmp).Trim('\0'));
						if (sr == null)
						{
							ret = ReadXMLError.EMPTYFILE;
						}
						else
						{
							bool bLoaded = true;

							try
							{
								xmlDoc.Load(sr);
							}
							catch (Exception e)
							{
								LogManager dbg = LogManager.Instance;
								if (dbg != null)
									dbg.OutDebugString(e.Message);

								bLoaded = false;
							}

							if (bLoaded)
							{
								// Only files with a Language root are listed. ID, Name and Version
								// are read from it, with -1 as the fallback ID.
								XmlNode node = xmlDoc.DocumentElement.SelectSingleNode("/Language");
								{
									if (node != null)
									{
										info.ID = XMLUtility.GetXMLInt(node, "ID", -1);
										XMLUtility.GetXMLStr(node, "Name", ref info.caption);
										info.ver = XMLUtility.GetXMLVersion(node, "Version");
										ret = ReadXMLError.SUCCESS;
										XMLList.Add(info);
									}
								}
							}
						}
						// The next entry starts at the padded size: file_size 1000 gives 1530,
						// remainder 10, so 1536 bytes past this entry's start.
						int sz = (530 + (int)file_size);
						int mod = sz % 16;
						sz += (16 - mod);

						i = old_i + sz;

					}
				}
			}
			else
			{
				string lang_path = System.IO.Path.GetDirectoryName(location) + Manufacturer.Instance.GetFolderName_Language();
				if (System.IO.Directory.Exists(lang_path))
				{
					string[] files;
					files = System.IO.Directory.GetFiles(lang_path);
					foreach (string f in files)
					{
						if (System.IO.Path.GetExtension(f) == ".xml")
						{
							XmlDocument xmlDoc = new XmlDocument();
							xmlDoc.XmlResolver = null;

							try
							{
								xmlDoc.Load(f);
							}
							catch (Exception e)
							{
								LogManager dbg = LogManager.Instance;
								if (dbg != null)
									dbg.OutDebugString(e.Message);

								continue;
							}

							XmlNode node = xmlDoc.DocumentElement.SelectSingleNode("/Language");
							if (node == null)
							{
								ret = ReadXMLError.EMPTYFILE;
							}
							else
							{
								XML_INFO info = new XML_INFO();
								info.path = f;
								info.ID = XMLUtility.GetXMLInt(node, "ID", -1);
								XMLUtility.GetXMLStr(node, "Name", ref info.caption);
								info.ver = XMLUtility.GetXMLVersion(node, "Version");

								ret = ReadXMLError.SUCCESS;
								XMLList.Add(info);
							}
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Uses only the first listed file with the given ID. The tables are cleared only after
		/// that file has been read, parsed and found to have a Language root, so an earlier failure
		/// leaves them unchanged.
		/// </summary>
		private ReadXMLError LoadXML(int ID, bool bCrypto)
		{
			ReadXMLError ret = ReadXMLError.GENERIC;

			for (int i = 0; i < nLang; i++)
			{
				if (XMLList[i].ID == ID)
				{
					byte[] bdata = null;
					long sz = 0;

					if (bCrypto)
					{
						// data file are in a single data container
						string location = Assembly.GetEntryAssembly().Location;
						string data_container = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(location), "lang.dat");

						// ExtractData gets only the file name part of the stored path.
						sz = ContainerFileUtility.ExtractData(data_container, System.IO.Path.GetFileName(XMLList[i].path), ref bdata);
					}
					else
					{
						// data file is read directly from disk
						FileStream fp = new FileStream(XMLList[i].path, FileMode.Open, FileAccess.Read);

						if (fp != null && fp.Length > 0)
						{
							sz = fp.Length;
							BinaryReader br = new BinaryReader(fp);
							if (br != null)
							{
								bdata = new byte[sz];
								bdata = br.ReadBytes((int)sz);
								br.Close();
							}
							else
								ret = ReadXMLError.EMPTYFILE;

							fp.Close();
						}
						else
							ret = ReadXMLError.EMPTYFILE;
					}

					if (sz <= 0 || bdata == null)
						break;

					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.XmlResolver = null;

					// Skips the first two bytes, as the container listing does, decodes the rest
					// as UTF-16 and trims trailing nulls before parsing.
					StringReader sr = new StringReader(Encoding.Unicode.GetString(bdata, 2, bdata.Length - 2).Trim('\0'));
					if (sr == null)
					{
						ret = ReadXMLError.EMPTYFILE;
						break;
					}

					try
					{
						xmlDoc.Load(sr);
					}
					catch (Exception e)
					{
						LogManager dbg = LogManager.Instance;
						if (dbg != null)
							dbg.OutDebugString(e.Message);

						break;
					}

					XmlNode node = xmlDoc.DocumentElement.SelectSingleNode("/Language");{
									if (node == null)
										break;

									AllLabel.Clear();
									AllMessage.Clear();
									AllMsgHelp.Clear();

									// Labels, Messages and MsgHelp groups feed AllLabel,
									// AllMessage and AllMsgHelp from their Label, Message and Help
									// children. Other element names are ignored, and -1 is the
									// fallback ID.
									foreach (XmlNode maingrp in node.ChildNodes)
									{
										if (maingrp.Name == "Labels")
										{
											foreach (XmlNode pn in maingrp.ChildNodes)
											{
												if (pn.Name == "Label")
												{
													STRING_INFO cap = new STRING_INFO();
													cap.ID = XMLUtility.GetXMLInt(pn, "ID", -1);
													XMLUtility.GetXMLStr(pn, "text", ref cap.caption);
													AllLabel.Add(cap);
												}
											}
										}
										else if (maingrp.Name == "Messages")
										{
											foreach (XmlNode pn in maingrp.ChildNodes)
											{
												if (pn.Name == "Message")
												{
													STRING_INFO cap = new STRING_INFO();
													cap.ID = XMLUtility.GetXMLInt(pn, "ID", -1);
													XMLUtility.GetXMLStr(pn, "text", ref cap.caption);

													AllMessage.Add(cap);
												}
											}
										}
										else if (maingrp.Name == "MsgHelp")
										{
											foreach (XmlNode pn in maingrp.ChildNodes)
											{
												if (pn.Name == "Help")
												{
													STRING_INFO cap = new STRING_INFO();
													cap.ID = XMLUtility.GetXMLInt(pn, "ID", -1);
													XMLUtility.GetXMLStr(pn, "text", ref cap.caption);

													AllMsgHelp.Add(cap);
												}
											}
										}
									}
							}

					break;
				}
			}
			return ret;
		}

		private ReadXMLError LoadDefault()
		{
			return ReadXMLError.GENERIC;
		}

		/// <summary>
		/// A table entry; ID -1 marks one not yet read. CopyFrom copies both fields so VectorSort
		/// can move contents between entries.
		/// </summary>
		private class STRING_INFO
			{
				public string	caption;
				public int		ID;

				public STRING_INFO()
				{
					caption	= String.Empty;
					ID = -1;
				}

				public void CopyFrom(STRING_INFO src)
				{
					caption	= src.caption;
					ID = src.ID;
				}
			}

		/// <summary>
		/// One available language file. path holds the full path in folder mode and the stored name
		/// in container mode.
		/// </summary>
		public class XML_INFO
		{
			public string	path;
			public string	caption;
			public int		ID;
			public VersType ver;

			public XML_INFO()
			{
				path = String.Empty;
				caption = String.Empty;
				ID = 0;
				ver = new VersType();
			}
		}
	}
}
