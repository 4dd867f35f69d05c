/*
 * Loads the program's images into memory once and answers lookups by file name or by path.
 * Construction builds the list. If NUCore.dat sits beside the entry assembly, each chunk of that
 * container goes through EncodeChunk and is unpacked by CreateImageFromMemory. Otherwise
 * ReadFolderImage reads each file of the image folder. In both cases a file is kept only if
 * ImageObj could decode it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace Shared
{
	public class ImageManager
	{
		// singleton implementation
		private static ImageManager instance = null;
		private static readonly object padlock = new object();

		private bool bUseContainerData;
		/// <summary>
		/// Holds only entries whose type is not Unknown. SearchImageObj scans it in insertion
		/// order, so the first match wins.
		/// </summary>
		private List<ImageObj> image_list;

		public static ImageManager Instance
		{
			get
			{
				lock (padlock)
				{
					if (instance == null)
					{
						instance = new ImageManager();
					}
					return instance;
				}
			}
		}

		// constructor
		public ImageManager()
		{
			image_list = new List<ImageObj>();

			// check if there is a data-container .dat file, 
			// otherwise read from actual folder!
			string location = Assembly.GetEntryAssembly().Location;
			string image_lib_file = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(location) , "NUCore.dat");

			this.bUseContainerData = System.IO.File.Exists(image_lib_file);

			if (this.bUseContainerData)
			{
				LoadContainerDataImage(image_lib_file);
				return;
			}

			// This is plain concatenation, not Path.Combine, so any separator must already be in
			// the name GetFolderName_Image returns.
			string image_path = System.IO.Path.GetDirectoryName(location) + Manufacturer.Instance.GetFolderName_Image();
			ReadFolderImage(image_path);
		}

		// reads from actual folder and fills the ImageObj
		private int ReadFolderImage(string path)
		{
			int c = 0;
			// Files and subfolders are both enumerated. File.Exists is false for a directory, so
			// subfolders are skipped and not descended into.
			foreach (string subdir in System.IO.Directory.EnumerateFileSystemEntries(path))
			{
				if (System.IO.File.Exists(subdir))
				{
					FileStream fs = new FileStream(subdir, FileMode.Open, FileAccess.Read);
					if (fs != null)
					{
						BinaryReader br = new BinaryReader(fs);
						if (br != null)
						{
							// copy image to memory buffer
							long sz = fs.Length;
							byte[] icon_data = new byte[sz];

							icon_data = br.ReadBytes((int)sz);
							ImageObj io = new ImageObj(subdir, icon_data, (int)sz);
							// ImageObj leaves its type Unknown when the bytes don't decode as a
							// bitmap, so such files are dropped silently.
							if (io.type != ImageObj.ImageObjType.Unknown)
							{
								image_list.Add(io);
								c++;
							}
						}
						br.Close();
					}
					fs.Close();
				}
			}
			return c;
		}

		private int LoadContainerDataImage(string image_lib_file)
		{
			int ret = 0;

			FileStream fs = new FileStream(image_lib_file, FileMode.Open, FileAccess.Read);
			if (fs == null)
				return ret;

			BinaryReader br = new BinaryReader(fs);
			Int32 tmp_cnt = 0;
			tmp_cnt = br.ReadInt32();	// read TOT # iteration

			if (tmp_cnt > 0)
			{
				// 530 % 16 = 2, so the header read is 530 + 14 = 544 bytes, which reaches both the
				// size field at offset 522 and the data start at 530.
				int sz = 530;	// expected minimum chunk size
				int mod = sz % 16;
				sz += (16 - mod);	// make it multiple of 16 -> HEADER_SIZE

				byte[] chunk = new byte[sz];		// BUFFER

				for (int i = 0; i < tmp_cnt; i++)
				{
					long curr_pos = fs.Position;
					chunk = br.ReadBytes(sz);		// read HEADER
					this.EncodeChunk(chunk, sz);

					// retrieve actual chunk size
					UInt64 chunk_size = BitConverter.ToUInt64(chunk, 522);

					// calculate a NEW complete size ...
					int tmp_tot = (530 + (int)chunk_size);
					// The whole chunk is rounded the same way: a 1000-byte image gives 1530,
					// remainder 10, so 1536 bytes. A total already divisible by 16 still grows by
					// 16, and the reader advances by exactly this amount.
					mod = tmp_tot % 16;
					tmp_tot += (16 - mod);

					fs.Seek(curr_pos, SeekOrigin.Begin);	// restart from last beginning chunk
					if (tmp_tot > 0)
					{
						byte[] large_buf = new byte[tmp_tot];

						large_buf = br.ReadBytes(tmp_tot);
						this.EncodeChunk(large_buf, tmp_tot);

						if (CreateImageFromMemory(large_buf, tmp_tot))
						{
							ret++;
						}
					}
				}
			}
			br.Close();
			fs.Close();

			return ret;
		}

		/// <summary>
		/// Expects a transformed chunk with the name as null-padded UTF-16 in the first 520 bytes,
		/// the image length as UInt64 at offset 522, and the image bytes from offset 530.
		/// </summary>
		private bool CreateImageFromMemory(byte[] chunk_data, int chunk_size)
		{
			string file_name = String.Empty;
			string file_ext = String.Empty;

			Manufacturer m = Manufacturer.Instance;

			string tmp = System.Text.Encoding.Unicode.GetString(chunk_data, 0, 520).Trim('\0');
			file_name = System.IO.Path.GetFileNameWithoutExtension(tmp);
			file_ext = System.IO.Path.GetExtension(tmp);

			string path = String.Empty;
			if (file_name.Length > 0)
			{
				// The stored path is the image folder name joined to the file name, without the
				// program directory. Complete-path lookups must use that same form, and an already
				// present path is not added again.
				if (file_ext.Length > 0)
					path = System.IO.Path.Combine( m.GetFolderName_Image(), file_name + file_ext );
				else
					path = System.IO.Path.Combine( m.GetFolderName_Image(), file_name);
			}
			
			if (path.Length > 0)
			{
				if (SearchImageObj(path, true ) != null)
					return false;

				// retrieve actual image len
				UInt64 img_size = BitConverter.ToUInt64(chunk_data, 522);

				if (img_size > 0)
				{
					// now extract image from chunk
					byte[] img_data = new byte[img_size];
					Array.Copy(chunk_data, 530, img_data, 0, (int)img_size);

					// create an ImageObj object 
					ImageObj io = new ImageObj(path, img_data, (int)img_size);
					if (io.type != ImageObj.ImageObjType.Unknown)
					{
						image_list.Add(io);
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Matching is case-insensitive, on the bare file name or, when bCompletePath is true, on
		/// the stored path; returns null if nothing matches.
		/// </summary>
		public ImageObj SearchImageObj(string filename, bool bCompletePath=false)
		{
			foreach (ImageObj io in this.image_list)
			{
				if (io.ItsMe(filename, bCompletePath))
					return io;
			}
			return null;
		}

		// encoding functions
		private void EncodeChunk(byte[] data, int sz)
		{
			Utility.ForwardBytes(data, 0, sz);
			Utility.ForwardBits(data, 0, sz);
		}

		private void DecodeChunk(byte[] data, int sz)
		{
			Utility.ForwardBits(data, 0, sz);
			Utility.ForwardBytes(data, 0, sz);
		}
	}
}
