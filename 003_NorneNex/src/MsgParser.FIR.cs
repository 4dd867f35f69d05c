/*
 * Decodes device acknowledgement messages that report FIR filter settings and writes them into the
 * input, output or percept FIRChannelParams of one channel. Parse_GetFIRFilterCustom receives
 * custom tap coefficients split over several messages, one package per call. It uses iPkg as both
 * the package index read from the message and a completion flag, and it grows each path's
 * taps_loaded buffer only when package 0 arrives, so packages must start with 0.
 * Parse_GetFIRFilter reads the designed-filter parameters, including firmware-revision-dependent
 * extra fields. Both parsers check opcode and channel first, end with
 * Shared.Utility.DesignFIRFilter on the path they updated, and report ERR_BADRANGE whenever any
 * field fell back to a default.
 */
using System;
using System.Linq;

using Shared;
using CommonDefLibrary;

namespace veltaVik
{
    public partial class MsgParser
    {
        // custom FIR filter
        public static ErrorLog Parse_GetFIRFilterCustom(uint rev
                                                        , int ch
                                                        , int SR
                                                        , byte[] ret_data
                                                        , int len
                                                        , ref int iPkg
                                                        , ref Shared.FIRChannelParams param_in
                                                        , ref Shared.FIRChannelParams param_out
                                                        , ref Shared.FIRChannelParams param_percept
                                                        , string default_path)
        {
            // Handles one package of custom taps: the device header takes 6 bytes, a 10-byte
            // control block follows from offset 6, and little groups of 4-byte floats follow from
            // offset 16.
            ErrorLog ret_err = ErrorLog.ERR_NONE;
            bool brangeerr = false;
            int iPath = 1; // 0 : input, 1 : output
            // Bounds every later read by both the reported length and the real array size, so a
            // len larger than the buffer cannot push reads past its end.
            int iDataLen = Math.Min(len, ret_data.Length);

            // The 16-byte minimum covers the header and the control block up to the tap count; the
            // taps themselves are checked once their count is known.
            if (iDataLen < 6 + 10 || ret_data[0] != (byte)DevOpcode.IOMOD_ACK_FIRCUSTOM)
            {
                ret_err = ErrorLog.ERR_MSGFORMAT;
            }
            else
            {
                // ch
                int iTmp = ret_data[6];
                int iCh = ret_data[7];
                // The channel is two bytes, a bank in byte 6 and an index in byte 7; for example
                // bank 1 and index 3 give NUMCHDSP_MAX + 3.
                iCh += CommonDef.NUMCHDSP_MAX * iTmp;

                if (iCh != ch)
                {
                    ret_err = ErrorLog.ERR_MISMATCHCH;
                }
                else
                {
                    // path
                    iTmp = ret_data[6 + 2];

                    // package NO.
                    iPkg = ret_data[6 + 5] & 0x1F;

                    // Bit 7 of byte 11 selects the input path; when it is clear the output default
                    // of iPath stays, and the low 5 bits of the same byte give the package number,
                    // 0 to 31.
                    if (((ret_data[6 + 5] >> 7) & 0x01) == 1)
                        iPath = 0;

                    // percaption bit
                    bool bPercept = false;
                    if (rev >= CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR))
                        bPercept = (((ret_data[6 + 6] >> 7) & 0x01) == 1);

                    // custom filter enable ( 0x01 )
                    iTmp = ((ret_data[6 + 7]) >> 3) & 0x03;

                    // Bits 3-4 of byte 13 hold the enable state; 0 means no custom filter is
                    // present and the method writes nothing to any path.
                    if (iTmp == 0)
                    {
                        ret_err = ErrorLog.ERR_NOTENABLED;
                    }
                    else
                    {
                        // Only the state value 2 counts as enabled; values 1 and 3 both leave the
                        // filter loaded but disabled.
                        bool isEnabled = ((iTmp - 0x01) == 0x01);

                        // filter decimation factor
                        Shared.FIRFilterDec decimation;
                        iTmp = (ret_data[6 + 7] & 0x07);
                        // Decimation codes 0 to 4 map to NONE through X16; codes 5 to 7 fall back
                        // to NONE and mark a range error, but parsing goes on.
                        switch (iTmp)
                        {
                            case 0: decimation = Shared.FIRFilterDec.NONE; break;
                            case 1: decimation = Shared.FIRFilterDec.X2; break;
                            case 2: decimation = Shared.FIRFilterDec.X4; break;
                            case 3: decimation = Shared.FIRFilterDec.X8; break;
                            case 4: decimation = Shared.FIRFilterDec.X16; break;
                            default: { decimation = Shared.FIRFilterDec.NONE; brangeerr = true; OutDebugInvalidData(DevOpcode.IOMOD_ACK_FIRCUSTOM); break; }
                        }

                        // Percept Setting
                        bool isPercept = false;
                        if (rev >= CommonDef.GetFWRevChange(RevChange.SWFLAGinFIRCUSTOM))
                        {
                            // Shifting by 5 keeps the top three bits of byte 13, and only the
                            // exact value 1 marks the taps as a percept filter.
                            byte flag = (byte)(ret_data[6 + 7] >> 5);
                            if (flag == 0x01) isPercept = true;
                        }

                        // filter length
                        int iNumFilter;
                        // The full tap count is 2 plus a 12-bit value built from byte 15 and the
                        // low nibble of byte 14; raw 0 gives 2 taps and the maximum gives 4097.
                        int iNumFilterPath;
                        int iNumFilterPkg;
                        int iNumFilterPathPkg;
                        float[] taps;

                        // # of the filter coefficients
                        iNumFilter = 2 + ret_data[6 + 9] + ((ret_data[6 + 8] & 0x0F) << 8);

                        // iNumFilter * downsampling factor
                        iNumFilterPath = iNumFilter * (int)(decimation);

                        // received taps length for one package
                        iNumFilterPkg = Math.Min(CommonDef.FIRPKG_LEN, iNumFilter - (iPkg * CommonDef.FIRPKG_LEN));

                        // Returns at once when this package index lies past the last tap or when
                        // the message is too short for its floats; this return skips the
                        // range-error override at the end.
                        if (iNumFilterPkg <= 0 || (6 + 10 + (iNumFilterPkg * 4)) > iDataLen)
                            return ErrorLog.ERR_MSGFORMAT;

                        // received iNumFilterPkg * downsampling factor
                        // cause it's custom taps data, it should be upsampled to original length
                        iNumFilterPathPkg = iNumFilterPkg * (int)(decimation);

                        // buffer for custom taps
                        taps = new float[iNumFilterPathPkg];   // zero data
                        // Upsamples by zero-stuffing: each received tap goes to every
                        // decimation-th slot and is divided by the factor, so with a factor of 2
                        // and taps a, b, c the buffer becomes a/2, 0, b/2, 0, c/2, 0.
                        for (var i = 0; i < iNumFilterPkg; i++)
                        {
                            // taps
                            float fTmp;
                            fTmp = BitConverter.ToSingle(ret_data, 6 + 10 + (i * 4));
                            taps[i * (int)(decimation)] = (fTmp / (int)(decimation));
                            // The check runs on the stored, already divided value, and any
                            // out-of-range result is replaced by 0.0 and remembered for the final
                            // ERR_BADRANGE.
                            brangeerr |= CheckFloatData(ref taps[i * (int)(decimation)], 0.0f, DevOpcode.IOMOD_ACK_FIRCUSTOM);
                        }

                        // Each full package fills FIRPKG_LEN taps times the factor in the
                        // upsampled buffer, so package n starts at n * iPkgSize; only the last
                        // package may be shorter.
                        int iPkgSize = CommonDef.FIRPKG_LEN * (int)(decimation);

                        // Percept taps are taken only when both the message flag and the firmware
                        // revision allow them; otherwise the taps go to the input or output path
                        // chosen by iPath.
                        if (isPercept && rev >= CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCK))
                        {
                            // percept path
                            if (param_percept != null)
                            {
                                param_percept.bUseCustom = true;

                                // Package 0 replaces the buffer with a zeroed one of the full
                                // upsampled length, so any taps left from an earlier transfer are
                                // dropped.
                                if (iPkg == 0)
                                {
                                    param_percept.custom.taps_loaded = new float[iNumFilterPath];
                                    param_percept.custom.len = iNumFilterPath;
                                }

                                // A later package arriving with no buffer, or with one too short
                                // for its offset, yields ERR_MSGFORMAT instead of an out-of-range
                                // copy.
                                if (param_percept.custom.taps_loaded != null
                                    && (iPkg * iPkgSize) + iNumFilterPathPkg <= param_percept.custom.taps_loaded.Length)
                                    Array.Copy(taps, 0, param_percept.custom.taps_loaded, (iPkg * iPkgSize), iNumFilterPathPkg);
                                else
                                    ret_err = ErrorLog.ERR_MSGFORMAT;
                            }
                        }
                        else
                        {
                            // Null here tells the percept block that the custom setting does not
                            // apply to it for this message.
                            if (param_percept != null)
                                param_percept.bUseCustom = null;

                            // input path
                            if (param_in != null
                                && iPath == 0)
                            {
                                // The enable state and decimation are stored on every package, so
                                // the last package parsed decides them.
                                param_in.bUseCustom = isEnabled;

                                param_in.custom.decf = decimation;
                                param_in.custom.original_decf = Shared.FIRFilterDec.NONE;
                                // A percept filter gets a fixed file name, while other custom
                                // filters take the caller's default_path.
                                param_in.custom.file_name = isPercept ? "Percept Filter" : default_path;

                                if (true == isPercept)
                                {
                                    param_in.custom.filter_name = "Percept Filter";
                                    param_in.custom.filter_name = param_in.custom.filter_name.Truncate(CommonDef.DSPNAME_MAXLEN);
                                }

                                // As on the percept path, package 0 allocates the full buffer that
                                // the later packages fill.
                                if (iPkg == 0)
                                {
                                    param_in.custom.taps_loaded = new float[iNumFilterPath];
                                    param_in.custom.len = iNumFilterPath;
                                }

                                // The copy writes only this package's slice, leaving slots of
                                // packages not yet received at zero.
                                if (param_in.custom.taps_loaded != null
                                    && (iPkg * iPkgSize) + iNumFilterPathPkg <= param_in.custom.taps_loaded.Length)
                                    Array.Copy(taps, 0, param_in.custom.taps_loaded, (iPkg * iPkgSize), iNumFilterPathPkg);
                                else
                                    ret_err = ErrorLog.ERR_MSGFORMAT;
                                // The filter is redesigned after every package, so until the last
                                // one arrives the design uses a partly filled tap buffer.
                                Shared.Utility.DesignFIRFilter(param_in, SR);
                            }

                            // output path
                            if (param_out != null
                                && iPath == 1)
                            {
                                // The output path mirrors the input path step for step, using the
                                // same taps and decimation.
                                param_out.bUseCustom = isEnabled;

                                param_out.custom.decf = decimation;
                                param_out.custom.original_decf = Shared.FIRFilterDec.NONE;
                                param_out.custom.file_name = isPercept ? "Percept Filter" : default_path;

                                if (true == isPercept)
                                {
                                    // This is reached only when the firmware is older than the
                                    // percept-block revision, and it marks the percept block as
                                    // explicitly not using custom taps.
                                    if (param_percept != null)
                                        param_percept.bUseCustom = false;

                                    param_out.custom.filter_name = "Percept Filter";
                                    param_out.custom.filter_name = param_out.custom.filter_name.Truncate(CommonDef.DSPNAME_MAXLEN);
                                }

                                if (iPkg == 0)
                                {
                                    param_out.custom.taps_loaded = new float[iNumFilterPath];
                                    param_out.custom.len = iNumFilterPath;
                                }

                                if (param_out.custom.taps_loaded != null
                                    && (iPkg * iPkgSize) + iNumFilterPathPkg <= param_out.custom.taps_loaded.Length)
                                    Array.Copy(taps, 0, param_out.custom.taps_loaded, (iPkg * iPkgSize), iNumFilterPathPkg);
                                else
                                    ret_err = ErrorLog.ERR_MSGFORMAT;
                                // As with the input path, a redesign happens on each package, even
                                // when the copy failed and ERR_MSGFORMAT was set.
                                Shared.Utility.DesignFIRFilter(param_out, SR);
                            }
                        }

                        // Setting iPkg to -1 tells the caller the last package has been parsed;
                        // for example, with FIRPKG_LEN 100 and 250 taps, packages 0 and 1 carry
                        // 100 taps, package 2 carries 50, and 200 + 50 reaches 250.
                        if (((iPkg * CommonDef.FIRPKG_LEN) + iNumFilterPkg) >= iNumFilter) iPkg = -1;
                    }
                }
            }

            // A range error replaces any earlier code such as ERR_MSGFORMAT from a failed copy, so
            // the caller sees ERR_BADRANGE.
            if (brangeerr == true)
            {
                ret_err = ErrorLog.ERR_BADRANGE;
            }

            return ret_err;
        }

        public static ErrorLog Parse_GetFIRFilter(uint rev
            , int ch
            , int SR
            , byte[] ret_data
            , int len
            , ref Shared.FIRChannelParams param_in
            , ref Shared.FIRChannelParams param_out
            , ref bool bBypass)
        {
            // Reads the fixed fields at bytes 0 to 13; newer firmware adds a design-method block
            // from byte 14 whose layout depends on the method.
            ErrorLog ret_err = ErrorLog.ERR_NONE;
            bool brangeerr = false;
            int iPath = 1; // 0 : input, 1 : output

            if (ret_data[0] != (byte)DevOpcode.IOMOD_ACK_FIRFILTER)
            {
                ret_err = ErrorLog.ERR_MSGFORMAT;
            }
            else
            {
                // ch
                int iCh = ret_data[1];
                // Unlike the custom parser, the channel here is a single byte with no bank.
                if (iCh != ch)
                {
                    ret_err = ErrorLog.ERR_MISMATCHCH;
                }
                else
                {
                    // path
                    if (((ret_data[2] >> 7) & 0x01) == 1)
                        iPath = 0;

                    // fir filter enabled
                    bBypass = (((ret_data[2]) & 0x01) == 1) ? false : true;

                    // Bits 6-7 of byte 4 give a three-state custom flag: 2 is true, 1 is false,
                    // and 0 or 3 is null, meaning no custom filter applies.
                    bool? custom_use = null;
                    uint cvt = (uint)((ret_data[4] >> 6) & 0x03);
                    if (cvt == 2) custom_use = true;
                    else if (cvt == 1) custom_use = false;
                    else custom_use = null;

                    // filter decimation factor
                    Shared.FIRFilterDec decimation = Shared.FIRFilterDec.NONE;
                    // Decimation uses bits 3-5 of byte 4; the low 3 bits of the same byte belong
                    // to the filter length.
                    cvt = (uint)((ret_data[4] >> 3) & 0x07);
                    switch (cvt)
                    {
                        case 0: decimation = Shared.FIRFilterDec.NONE; break;
                        case 1: decimation = Shared.FIRFilterDec.X2; break;
                        case 2: decimation = Shared.FIRFilterDec.X4; break;
                        case 3: decimation = Shared.FIRFilterDec.X8; break;
                        case 4: decimation = Shared.FIRFilterDec.X16; break;
                        default: { decimation = Shared.FIRFilterDec.NONE; brangeerr = true; OutDebugInvalidData(DevOpcode.IOMOD_GET_FIRFILTER); } break;
                    }

                    // filter length
                    cvt = ret_data[3];
                    // The length is byte 3 plus the low 3 bits of byte 4 as a high part, giving an
                    // 11-bit raw value.
                    cvt += (uint)((ret_data[4] & 0x07) << 8);
                    cvt += 1; // valid range : 1 ~ 1024
                    cvt += 1;
                    // The raw value plus 2 is scaled by decimation's integer value; for example,
                    // raw 62 gives 64, and with a factor value of 1 the length is 64.
                    Shared.FIRFilterLen filter_len = (Shared.FIRFilterLen)(cvt * (uint)decimation);
                    // Any length that is not a multiple of LEN64 falls back to LEN1024 and marks a
                    // range error.
                    if (((int)filter_len % (int)Shared.FIRFilterLen.LEN64) != 0)
                    {
                        filter_len = Shared.FIRFilterLen.LEN1024;
                        OutDebugInvalidData(DevOpcode.IOMOD_GET_FIRFILTER);
                        brangeerr = true;
                    }

                    // window type
                    CommonDefLibrary.FIRFilterWin win_type = (CommonDefLibrary.FIRFilterWin)(ret_data[5] & 0x07);
                    // The window code is the low 3 bits of byte 5; codes at or above MAX fall back
                    // to BLACKMANN.
                    if (win_type >= CommonDefLibrary.FIRFilterWin.MAX)
                    {
                        win_type = CommonDefLibrary.FIRFilterWin.BLACKMANN;
                        OutDebugInvalidData(DevOpcode.IOMOD_GET_FIRFILTER);
                        brangeerr = true;
                    }

                    // filter shape
                    CommonDefLibrary.FilterShape shape = CommonDefLibrary.FilterShape.LOWPASS;
                    // The shape is in bits 3-5 of byte 5; codes 4 to 7 fall back to LOWPASS with a
                    // range error.
                    cvt = (uint)((ret_data[5] >> 3) & 0x07);
                    switch (cvt)
                    {
                        case 0: shape = CommonDefLibrary.FilterShape.LOWPASS; break;
                        case 1: shape = CommonDefLibrary.FilterShape.HIGHPASS; break;
                        case 2: shape = CommonDefLibrary.FilterShape.BANDPASS; break;
                        case 3: shape = CommonDefLibrary.FilterShape.BANDSTOP; break;
                        default: { shape = CommonDefLibrary.FilterShape.LOWPASS; OutDebugInvalidData(DevOpcode.IOMOD_GET_FIRFILTER); brangeerr = true; } break;
                    }

                    // filter frequency1, frequency2
                    double freq1 = 0.0; double freq2 = 0.0;
                    // Two floats at bytes 6 and 10 hold the edge frequencies; firmware older than
                    // the fix sends them swapped for lowpass, so for lowpass the first float
                    // becomes freq2 and the second freq1.
                    float tmpfreq = BitConverter.ToSingle(ret_data, 6);
                    // has to swap if the shape is lowpass because of previous fw version
                    if (rev < CommonDef.GetFWRevChange(RevChange.FIRFREQ_BUGFIXING))
                    {
                        if (shape == CommonDefLibrary.FilterShape.LOWPASS) freq2 = tmpfreq;
                        else freq1 = tmpfreq;
                    }
                    else freq1 = tmpfreq;
                    tmpfreq = BitConverter.ToSingle(ret_data, 10);
                    if (rev < CommonDef.GetFWRevChange(RevChange.FIRFREQ_BUGFIXING))
                    {
                        if (shape == CommonDefLibrary.FilterShape.LOWPASS) freq1 = tmpfreq;
                        else freq2 = tmpfreq;
                    }
                    else freq2 = tmpfreq;

                    // Each frequency that fails the check is replaced by 0.0 and counts toward
                    // ERR_BADRANGE.
                    brangeerr |= CheckDoubleData(ref freq1, 0.0, DevOpcode.IOMOD_GET_FIRFILTER);
                    brangeerr |= CheckDoubleData(ref freq2, 0.0, DevOpcode.IOMOD_GET_FIRFILTER);

                    // These defaults stay in effect for older firmware and for any fields that the
                    // design method in use does not send.
                    CommonDefLibrary.FIRFilterDesign method = CommonDefLibrary.FIRFilterDesign.WINDOW;
                    CommonDefLibrary.FIRFilterPM pm_type = CommonDefLibrary.FIRFilterPM.RIPPLE;
                    Shared.FilterSlope slope_fixed = Shared.FilterSlope.NORMAL;
                    double tbandwidth = 2400; double ripple_pass = 0.01; double ripple_stop = 60.0; double ripple_fixed = 60.0;
                    double freq1_stop = 0.0; double freq2_stop = 192000.0;
                    double eigen_alpha = 0.2;
                    int gst = 0;
                    int nEigenWts = 1;
                    int nCoefSymmetry = 0;
                    char[] name = new char[CommonDef.DSPNAME_MAXLEN + 1];

                    // Byte 14 holds the design method in its low nibble and starts the
                    // method-specific fields.
                    if (rev >= CommonDef.GetFWRevChange(RevChange.FIR_UPDATING))
                    {
                        int pos = 14;   // add offset

                        method = (CommonDefLibrary.FIRFilterDesign)(ret_data[pos] & 0x0F);
                        if (method == CommonDefLibrary.FIRFilterDesign.WINDOW
                            && custom_use.HasValue)
                        {
                            // custom filter
                            pos++;
                            // The custom filter name is read from byte 15 as one byte per char and
                            // stops at the first NUL; the array has one spare slot, so it always
                            // ends in NUL.
                            for (int i = 0; i < CommonDef.DSPNAME_MAXLEN; i++)
                            {
                                name[i] = (char)ret_data[pos + i];
                                if (name[i] == (char)0x00) break;
                            }
                        }
                        else if (method == CommonDefLibrary.FIRFilterDesign.EQUIRIPPLE)
                        {
                            // An equiripple design is never custom, so the custom flag is cleared
                            // whatever bits 6-7 of byte 4 said.
                            custom_use = null;

                            // 0~3 bit is PM type , 4~7 bit is for future use
                            pm_type = (CommonDefLibrary.FIRFilterPM)((int)(ret_data[pos] >> 4) & 0x0F);
                            pos += 1;

                            // The PM type comes from the upper nibble of byte 14, the slope from
                            // byte 15, and the transition bandwidth from the float at byte 16.
                            slope_fixed = (Shared.FilterSlope)(ret_data[pos] & 0x0F);
                            pos += 1;

                            tmpfreq = BitConverter.ToSingle(ret_data, pos);
                            pos += 4;
                            tbandwidth = tmpfreq;

                            // RIPPLE reads the pass and stop ripple floats at bytes 20 and 24; any
                            // other PM type reads one fixed ripple at byte 20 and skips byte 24.
                            if (pm_type == CommonDefLibrary.FIRFilterPM.RIPPLE)
                            {
                                tmpfreq = BitConverter.ToSingle(ret_data, pos);
                                pos += 4;
                                ripple_pass = tmpfreq;

                                tmpfreq = BitConverter.ToSingle(ret_data, pos);
                                pos += 4;
                                ripple_stop = tmpfreq;
                            }
                            else // rippleFixed
                            {
                                tmpfreq = BitConverter.ToSingle(ret_data, pos);
                                pos += 4;
                                pos += 4;   // unused
                                ripple_fixed = tmpfreq;
                            }
                        }
                        else if (method == CommonDefLibrary.FIRFilterDesign.FLATTOP)
                        {
                            // The flat-top layout from byte 15 is three 16-bit values followed by
                            // four floats: stop edges at bytes 21 and 25, pass and stop ripple at
                            // bytes 29 and 33.
                            pos += 1;
                            gst = BitConverter.ToInt16(ret_data, pos);
                            pos += 2;   // for package indexing
                            nEigenWts = BitConverter.ToInt16(ret_data, pos);
                            pos += 2;   // for package indexing
                            nCoefSymmetry = BitConverter.ToInt16(ret_data, pos);
                            pos += 2;   // for package indexing
                            tmpfreq = BitConverter.ToSingle(ret_data, pos);
                            pos += 4;
                            freq1_stop = tmpfreq;
                            tmpfreq = BitConverter.ToSingle(ret_data, pos);
                            pos += 4;
                            freq2_stop = tmpfreq;
                            tmpfreq = BitConverter.ToSingle(ret_data, pos);
                            pos += 4;
                            ripple_pass = tmpfreq;
                            tmpfreq = BitConverter.ToSingle(ret_data, pos);
                            pos += 4;
                            ripple_stop = tmpfreq;
                        }
                        else if (method == CommonDefLibrary.FIRFilterDesign.EIGEN)
                        {
                            // The eigen layout is a stop edge float at byte 15 and the alpha float
                            // at byte 19.
                            pos += 1;
                            tmpfreq = BitConverter.ToSingle(ret_data, pos);
                            pos += 4;
                            freq1_stop = tmpfreq;
                            tmpfreq = BitConverter.ToSingle(ret_data, pos);
                            pos += 4;
                            eigen_alpha = tmpfreq;
                        }
                    }

                    // Only the path chosen by bit 7 of byte 2 is updated; the custom decimation is
                    // reset to NONE because system filters carry their own decf.
                    if (param_in != null && iPath == 0)
                    {
                        param_in.custom.original_decf = Shared.FIRFilterDec.NONE;
                        param_in.custom.decf = Shared.FIRFilterDec.NONE;

                        param_in.bUseCustom = custom_use;

                        // A name is taken only when its first two chars are non-NUL, so an empty
                        // or one-char name leaves the stored name as it was.
                        if (name[0x00] != (char)0x00
                            && name[0x01] != (char)0x00)
                        {
                            param_in.custom.filter_name = new string(name);
                            param_in.custom.filter_name = param_in.custom.filter_name.Trim('\0');
                            param_in.custom.filter_name = param_in.custom.filter_name.Truncate(CommonDef.DSPNAME_MAXLEN);
                        }

                        param_in.system.decf = decimation;
                        param_in.system.freq1 = freq1;
                        param_in.system.freq2 = freq2;
                        param_in.system.len = filter_len;
                        param_in.system.shape = shape;
                        param_in.system.win_type = win_type;
                        param_in.system.method = method;
                        param_in.system.pm_type = pm_type;
                        param_in.system.slope_fixed = slope_fixed;
                        param_in.system.tBand = tbandwidth;
                        param_in.system.ripple_pass = ripple_pass;
                        param_in.system.ripple_stop = ripple_stop;
                        param_in.system.ripple_fixed = ripple_fixed;
                        // The stop edges are pulled to within 1.0 of the pass edges; for example,
                        // the defaults 0 and 192000 with freq1 1000 and freq2 5000 give 999 and
                        // 5001.
                        param_in.system.freq1_stop = Math.Max(freq1_stop, freq1 - 1.0); // allow original value
                        param_in.system.freq2_stop = Math.Min(freq2_stop, freq2 + 1.0); // allow original value
                        param_in.system.eigen_alpha = eigen_alpha;

                        // The filter is rebuilt from the new system parameters at the caller's
                        // sample rate.
                        Shared.Utility.DesignFIRFilter(param_in, SR);
                    }

                    // The output path receives exactly the same fields as the input path does.
                    if (param_out != null && iPath == 1)
                    {
                        param_out.custom.original_decf = Shared.FIRFilterDec.NONE;
                        param_out.custom.decf = Shared.FIRFilterDec.NONE;

                        param_out.bUseCustom = custom_use;

                        if (name[0x00] != (char)0x00
                            && name[0x01] != (char)0x00)
                        {
                            param_out.custom.filter_name = new string(name);
                            param_out.custom.filter_name = param_out.custom.filter_name.Trim('\0');
                            param_out.custom.filter_name = param_out.custom.filter_name.Truncate(CommonDef.DSPNAME_MAXLEN);
                        }

                        param_out.system.decf = decimation;
                        param_out.system.freq1 = freq1;
                        param_out.system.freq2 = freq2;
                        param_out.system.len = filter_len;
                        param_out.system.shape = shape;
                        param_out.system.win_type = win_type;
                        param_out.system.method = method;
                        param_out.system.pm_type = pm_type;
                        param_out.system.slope_fixed = slope_fixed;
                        param_out.system.tBand = tbandwidth;
                        param_out.system.ripple_pass = ripple_pass;
                        param_out.system.ripple_stop = ripple_stop;
                        param_out.system.ripple_fixed = ripple_fixed;
                        param_out.system.freq1_stop = Math.Max(freq1_stop, freq1 - 1.0); // allow original value
                        param_out.system.freq2_stop = Math.Min(freq2_stop, freq2 + 1.0); // allow original value
                        param_out.system.eigen_alpha = eigen_alpha;

                        Shared.Utility.DesignFIRFilter(param_out, SR);
                    }
                }
            }

            // As in the custom parser, any fallback to a default overrides the result with
            // ERR_BADRANGE, even when the path was updated.
            if (brangeerr == true)
            {
                ret_err = ErrorLog.ERR_BADRANGE;
            }

            return ret_err;
        }
    }
}
