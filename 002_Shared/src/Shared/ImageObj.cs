using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Shared
{
	/// <summary>
	/// Holds one image in memory, plus optional equal-width horizontal slices used as state frames.
	/// </summary>
	public class ImageObj
	{
		public enum ImageObjType
		{
			Unknown = 0,
			Bitmap,
			Png,
			Jpeg,
			Stream,
			Emf
		}

		public string file_name;			// file_name (i.e.: icon1.png

		public string complete_path;		// complete path (i.e.: d:\aaa\bbb\ccc\icon1.png)

		public BitmapImage image;

		public List<ImageSource> cropped_image;

		public ImageObjType type;

		// constructor
		public ImageObj(string filename, byte[] stream, int len)
		{
			image = null;
			cropped_image = new List<ImageSource>();
			type = ImageObjType.Unknown;

			this.complete_path = filename.Trim('\0');
			this.file_name = System.IO.Path.GetFileName(this.complete_path);

			// Any decode failure leaves type as Unknown. Callers drop Unknown objects, and ItsMe
			// never matches them.
			try
			{
				using (MemoryStream ms = new MemoryStream(stream))
				{
					this.image = new BitmapImage();
					this.image.BeginInit();
					this.image.StreamSource = ms;
					// OnLoad decodes the whole stream during EndInit, which is needed because the
					// MemoryStream is disposed at the end of the using block. Freeze makes the
					// bitmap immutable and usable from other threads.
					this.image.CacheOption = BitmapCacheOption.OnLoad;
					this.image.EndInit();
					this.image.Freeze();

					type = ImageObjType.Stream;
				}
			}
			catch { }
		}

		// specific searching function
		public bool ItsMe(string fname, bool bCompletePath)
		{
			if (fname == null)
				return false;

			if (type == ImageObjType.Unknown)
				return false;

			if (this.complete_path == null)
				return false;

			if (this.file_name == null)
				return false;

			if (bCompletePath)	// compare with complete path
			{
				if ( fname.Length != this.complete_path.Length )	// lengths must be the same
					return false;

				if (String.Compare(fname, this.complete_path, true) != 0)	// do a case-iNsEnSiTiVe comparison
					return false;
				return true;
			}
			else				// compare with file name
			{
				if (fname.Length != this.file_name.Length)	// lengths must be the same
					return false;

				if (String.Compare(fname, this.file_name, true) != 0)	// do a case-iNsEnSiTiVe comparison
					return false;
				return true;
			}
		}

		// This function updates the actual cached data of the cropped images,
		// but only if the required size on the class is changed !
		// It HAS TO BE CALLED EXPLICITLY !
		public bool CroppedImage(UInt32 nstate)
		{
			// The only cache key is the slice count. The list is cleared before the checks, so a
			// failed split leaves it empty and the next call tries again.
			if (nstate == (UInt32)cropped_image.Count)	// no changes detected ..
				return false;

			cropped_image.Clear();

			if (image.PixelWidth <= 0 || image.PixelHeight <= 0)
				return false;

			// A width that nstate does not divide evenly produces no slices.
			if (image.PixelWidth % nstate != 0)
				return false;

			if (nstate == 1)
			{
				cropped_image.Add(image);
			}
			else
			{
				// Example: a width of 96 px with nstate 4 gives four 24 px slices at x = 0, 24, 48
				// and 72, each at full height.
				int cropped_w = (int)(image.PixelWidth / nstate);

				for (int i = 0; i < nstate; i++)
				{
					cropped_image.Add( new CroppedBitmap(image, new System.Windows.Int32Rect(i * cropped_w, 0, cropped_w, image.PixelHeight)));
				}
			}
			
			return true;
		}

		// same as previous method but here the destination container is a reference from the extern
		public bool CroppedImage(UInt32 nstate, ref List<ImageSource> ext_list)
		{
			// The caller's list is always cleared first, and it stays empty on failure.
			ext_list.Clear();

			if (image.PixelWidth <= 0 || image.PixelHeight <= 0)
				return false;

			if (image.PixelWidth % nstate != 0)
				return false;

			if (nstate == 1)
			{
				ext_list.Add(image);
			}
			else
			{
				int cropped_w = (int)(image.PixelWidth / nstate);

				for (int i = 0; i < nstate; i++)
				{
					ext_list.Add(new CroppedBitmap(image, new System.Windows.Int32Rect(i * cropped_w, 0, cropped_w, image.PixelHeight)));
				}
			}

			return true;
		}

		public ImageSource GetImgState(UInt32 state)
		{
			// Out-of-range states return null, including calls made before CroppedImage has run.
			if ( state < cropped_image.Count )
				return cropped_image[(int)state];
			return null;
		}
	}
}
