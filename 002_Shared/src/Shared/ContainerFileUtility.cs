/*
 * Packs a list of files into one container file and pulls a single named entry back out of such a
 * container. WriteContainer sizes every existing file first, lays out a 4-byte entry count
 * followed by one record per file, passes each record through Utility.ForwardBits and
 * Utility.ForwardBytes, and writes the buffer in one go. ExtractData loads the whole container
 * through ReadAllFile, runs Utility.ForwardBytes and Utility.ForwardBits over everything after the
 * count, then walks the records until a name matches. Writer and reader must agree on the record
 * layout: a 520-byte name field, an 8-byte length, the data, then padding to a 16-byte boundary.
 */
using System;
using System.IO;
using System.Text;



namespace Shared
{
    /// <summary>
    /// Classe di utilità da utilizzare nei progetti C#
    /// </summary>
    public class ContainerFileUtility
    {
        /// <summary>
        /// Returns the file length and fills file_data with a new array of the file's bytes. A null
        /// path returns 0. An empty file also returns 0 and leaves file_data as it was passed in. A
        /// missing file makes the FileStream constructor throw.
        /// </summary>
        public static Int32 ReadAllFile(String file_path, ref byte[] file_data)
        {
             Int32 len = 0;

            if (file_path != null)
            {
                FileStream file_ch = new FileStream(file_path, FileMode.Open, FileAccess.Read);
                if (file_ch != null)
                {
                    len = (int)file_ch.Length;

                    if (len > 0)
                    {
                        file_data = new byte[len];

                        BinaryReader ch_file_reader = new BinaryReader(file_ch);
                        if (ch_file_reader != null)
                        {
                            file_data = ch_file_reader.ReadBytes(len);

                            ch_file_reader.Close();
                        }
                    }

                    file_ch.Close();
                }
            }
            return len;
        }

        /// <summary>
        /// Returns the byte length of the entry whose bare file name equals chunk_name and copies
        /// that entry's data into xml_data. Returns 0 when no record matches or the container is
        /// empty, and -1 when a record's padded size exceeds the whole container. String.Compare
        /// here is case-sensitive and culture-sensitive.
        /// </summary>
        public static Int32 ExtractData(String data_path, String chunk_name, ref byte[] xml_data)
        {
             Int32 len = 0;

            byte[] container_data = null;
            Int32 len_container = ReadAllFile(data_path, ref container_data);
            if (container_data != null && len_container > 0)
            {
                // The first 4 bytes hold the entry count and are not passed to the transforms, so
                // the count read below is the raw value WriteContainer stored.
                Int32 idx = 4;
                Utility.ForwardBytes(container_data, idx, len_container - idx);
                Utility.ForwardBits(container_data, idx, len_container - idx);

                Int32 num_files = BitConverter.ToInt32(container_data, 0);

                Int32 i2 = 4;
                for (Int32 i = 0; i < num_files; i++)
                {
                    // Keep this record's start, because the next record is found from this start
                    // plus the padded record size, not from i2.
                    Int32 i2_tmp = i2;

                    // The name field is a fixed 260 UTF-16 characters (520 bytes); unused
                    // characters are zero and trimmed off here.
                    String filename = Encoding.Unicode.GetString(container_data, i2, 260 * 2).Trim('\0');
                    i2 += 260 * 2;

                    UInt64 file_len = BitConverter.ToUInt64(container_data, i2);
                    i2 += 8;

                    // Stored names are the paths exactly as given to WriteContainer, so the
                    // directory is dropped before comparing: a stored dir\cfg.xml becomes cfg.xml,
                    // which is the form chunk_name must take.
                    String file = Path.GetFileNameWithoutExtension(filename);
                    String ext = Path.GetExtension(filename);
                    String full_filename = String.Empty;

                    if (file.Length > 0)
                    {
                        if (ext.Length > 0)
                            full_filename = file + ext;
                        else
                            full_filename = file;
                    }

                    if (full_filename.Length > 0 && String.Compare(chunk_name, full_filename) == 0)
                    {
                        len = (Int32)file_len;
                        xml_data = new byte[len];
                        Array.Copy(container_data, i2, xml_data, 0, len);
                        break;
                    }

                    // Padded record size, computed the same way as in WriteContainer: for a
                    // 100-byte entry, 520 + 8 + 100 = 628 and 628 % 16 = 4, so 12 bytes are added
                    // for 640. A size that is already a multiple of 16 still gains a full 16
                    // bytes.
                    Int32 tmp = (Int32)((UInt64)260 * 2 + sizeof(UInt64) + file_len);
                    Int32 mod = tmp % 16;
                    tmp += (16 - mod);

                    i2 = i2_tmp + tmp;
                    if (tmp > len_container)
                    {
                        len = -1;
                        break;
                    }

                }
            }

            return len;
        }

        /// <summary>
        /// The cast truncates the file length to Int32.
        /// </summary>
        private static Int32 getfilesize(String filename)
        {
            FileInfo f = new FileInfo(filename);
            return (Int32)f.Length;
        }

        /// <summary>
        /// Builds a container from the first counter entries of the '$'-separated _file_list,
        /// writes it to out_file and returns 0. Paths that don't exist are skipped in both passes
        /// and are left out of the header count, so both passes must apply the same File.Exists
        /// test. counter must not exceed the number of entries in the list.
        /// </summary>
        public static Int32 WriteContainer(Int32 counter, String _file_list, String out_file)
        {
            // tot starts at 4 for the count, so the tot > 0 check always holds, and a file holding
            // only a zero count is written when no listed path exists.
            UInt64 tot = 4;
            Int32 written = 0;
		
            String[] file_list = _file_list.Split('$');

            for(Int32 i=0;i<counter;i++)
            {
                if(File.Exists(file_list[i]))
                {
                    // Example: a zero-length file gives 520 + 8 + 0 = 528, which is already a
                    // multiple of 16, so 16 is added for 544.
                    Int32 tmp = 260*2+sizeof(UInt64)+getfilesize(file_list[i]);
                    Int32 mod = tmp%16;
                    tmp += (16-mod);
			
                    tot += (UInt64)tmp;
                    written++;
                }
            }

            if(tot>0)
            {
                // The new array is all zeros, and those zeros supply the padding and the unused
                // tail of each name field that ExtractData trims off.
                byte[] data = new byte[(Int32)tot];
                Array.Copy(BitConverter.GetBytes(written), 0, data, 0, 4);

                Int32 idx = 4;

                for(Int32 i=0;i<counter;i++)
                {
				    if(File.Exists(file_list[i]))
                    {
					    Int32 idx2=idx;

					    UInt64 file_len = (UInt64)getfilesize(file_list[i]);
					
					    Int32 tmp= 260*2+sizeof(UInt64)+getfilesize(file_list[i]);
					    Int32 mod = tmp%16;
					    tmp += (16-mod);


					    // The name takes 2 * Length bytes, and each char of fn is cast to a single
					    // byte as it is copied.
					    Char[] fn = new Char[2*file_list[i].Length];
					    Utility.String2TCHAR(file_list[i],file_list[i].Length, ref fn);
					    for(Int32 l=0;l<(2*file_list[i].Length);l++)
					    {
                            data[idx + l] = (byte)fn[l];
					    }


                        // Step over the full 520-byte name field whatever length the name actually
                        // used.
                        idx += 260 * 2;

					    Array.Copy(BitConverter.GetBytes(file_len), 0, data, idx, 8);
					    idx += sizeof(UInt64);
        				
					    FileStream file_ch = new FileStream(file_list[i], FileMode.Open, FileAccess.Read);
					    if (file_ch != null)
					    {
						    BinaryReader ch_file_reader = new BinaryReader(file_ch);
						    ch_file_reader.Read(data,idx, (Int32)file_len);
						    ch_file_reader.Close();
						    file_ch.Close();
					    }
					
					    // The next record starts at this record's start plus its padded size.
					    idx = idx2+tmp;

				        // The transforms run over the whole record (name, length, data and
				        // padding) only after it is fully written. The order here is Bits then
				        // Bytes, while ExtractData runs Bytes then Bits over the whole container.
				        Utility.ForwardBits(data, idx2, tmp);
                        Utility.ForwardBytes(data, idx2, tmp);
				    }

			    }

			    // FileMode.Create replaces any existing out_file.
			    FileStream out_file_stream = new FileStream(out_file, FileMode.Create, FileAccess.Write);
				if(out_file_stream != null)
				{
					BinaryWriter out_writer = new BinaryWriter(out_file_stream);
				    out_writer.Write(data,0,(Int32)tot);	
					out_writer.Close();
					out_file_stream.Close();
				}
            }
		    return 0;
        }
    }

}
