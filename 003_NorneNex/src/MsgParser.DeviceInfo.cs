/*
 * Decodes the byte replies a DSP device sends to device-information requests into the caller's
 * FirmwareInfo, BoardInfo and DeviceInfo objects, plus small header and message-ID decoders. Each
 * decoder checks the reply's opcode byte (or its length, for the message ID), then copies fixed
 * offsets and bit flags into the target and returns an ErrorLog. Most firmware fields are gated on
 * the firmware revision, which is decoded first and compared with thresholds from
 * CommonDef.GetFWRevChange. Older firmware gets fixed defaults instead. Every info decoder ends by
 * passing its integer fields to CheckSignedIntData with the matching request opcode.
 */
using System;


using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    public partial class MsgParser
    {
        #region Low Level ACK-VFY

        //0  stx                      = 1B
        //1  protocol version         = v1.3: INT3.3
        //2  from destination MAC     = v1.3: v1.2.2 (USB/BT ACK) = 00(=null) OR v1.2.1 (BTACK) = Android PAD BT MAC ADDRESS
        //3  from source MAC          = v1.3: v1.2.2 (USB/BT ACK) = 00(=null) OR v1.2.1 (BTACK) = DSP BT MAC ADDRESS
        //4  to destination MAC       = v1.3: v1.2.2 (USB/BT ACK) = 00(=null) OR v1.2.1 (BTACK) = DSP BT MAC ADDRESS
        //5  to source MAC            = v1.3: v1.2.2 (USB/BT ACK) = 00(=null) OR v1.2.1 (BTACK) = Android PAD BT MAC ADDRESS
        //6  length1                  = the length from correct header to ETX (ex. data[0] ~ data[]), v1.3: INT1.1
        //7  length2                  = the length from correct header to ETX (ex. data[0] ~ data[]), v1.3: INT1.2
        //8  opcode                   = OPERATION CODE
        //9  sec_opcode               = SECONDARY OPERATION CODE
        //10 crc1
        //11 crc2
        //12.. actual data (if any)

        public static ErrorLog Parse_ACK_HL(byte[] ret_data, int len, ref byte opcode, ref byte sec_opcode, ref bool bAutoACK, ref bool bFromDSP)
        {
            // Always returns NORMAL; the refs are filled from fixed offsets with no length or
            // opcode check, so ret_data must hold at least 10 bytes.
            ErrorLog e = ErrorLog.NORMAL;
            // Opcodes are read from bytes 7 and 8 of the buffer passed in.
            opcode = ret_data[7];  // v1.3
            sec_opcode = ret_data[8];  // v1.3
            // Byte 9 is a flag byte: bit 0 marks a message from the DSP and bit 1 an automatic
            // ACK. For example 0x03 sets both flags and 0x02 sets only bAutoACK.
            bFromDSP = Utility.Int2Bool(ret_data[9] >> 0 & 1) == true;
            bAutoACK = Utility.Int2Bool(ret_data[9] >> 1 & 1) == true;
            return e;
        }

        #endregion

        #region Op1 Command
        public static ErrorLog Parse_GetIDMsg(byte[] ret_data, int len, ref uint idMsg)
        {
            // Replies shorter than 12 bytes are rejected before reading, and idMsg is then left
            // unchanged.
            if(len<12) return ErrorLog.MSG_LENGTH_ERROR;
            // Four bytes starting at offset 2 form the ID, in the platform's byte order as
            // BitConverter reads it.
            idMsg = System.BitConverter.ToUInt32(ret_data, 2);
            return ErrorLog.NORMAL;
        }
        #endregion

        #region Firmware Info Getter

        public static ErrorLog Parse_GetDeviceFWInfo(byte[] ret_data, int len, ref FirmwareInfo info)
        {
            ErrorLog e = ErrorLog.NORMAL;
            // Byte 0 must echo the firmware-info ACK opcode. On a mismatch nothing in info is
            // written and only the error code is returned.
            if (ret_data[0] != DevOpcode.DEVINFO_ACK_FWINFO)
            {
                e = ErrorLog.DEVICE_MSG_ERROR;
                //device has returned corrupt data
            }
            else
            {
                ushort n;
                // The version is four 16-bit words at offsets 1, 3, 5 and 7, in the order
                // Revision, Build, Minor, Major. Revision must be set before anything below,
                // because every later branch compares it with a threshold.
                n = System.BitConverter.ToUInt16(ret_data, 1);
                info.version.Revision = n;

                n = System.BitConverter.ToUInt16(ret_data, 3);
                info.version.Build = n;

                n = System.BitConverter.ToUInt16(ret_data, 5);
                info.version.Minor = n;

                n = System.BitConverter.ToUInt16(ret_data, 7);
                info.version.Major = n;

                // FIRMWARE TYPE
                if( info.version.Revision < CommonDef.GetFWRevChange(RevChange.HWPRESET) )
				{
					char[] TypeToName = new char[5];
					Array.Copy( ret_data, 9, TypeToName, 0, 5 );
					info.type = Utility.GetFirmwareType_fromCaption( TypeToName );
				}else{
					info.type = Utility.GetFirmwareType((byte)(ret_data[9] & 0x3F));
				}

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.FWPATCH_REV))
                    info.patch_rev = ret_data[10];
                else info.patch_rev = 0;

                // Module and preset counts are read for every revision. The light output-module
                // count at byte 13 is only written for newer firmware, otherwise info keeps its
                // previous value.
                info.num_inmod = ret_data[14];
                info.num_outmod = ret_data[15];

                if( info.version.Revision >= CommonDef.GetFWRevChange(RevChange.OUTMODULELIGHT))
                    info.num_outmod_light = ret_data[13];

                info.num_preset = ret_data[16];

                int d;
                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange._16CHANNEL))
                {
                    // The low nibble of byte 17 is a power of two exponent: d = 11 gives 2^11 - 1
                    // = 2047, which matches the fixed value used for older firmware.
                    d = ret_data[17] & 0x0F;
                    info.fir_ordermax = (int)Math.Pow(2, (double)(d)) - 1;
                }
                else
                {
                    info.fir_ordermax = (int)2047;
                }

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.NMIDENT)) // v1.0.0
                {
                    // Byte 18 is stored in tenths, so 25 becomes 2.5. Older firmware gets -1.0.
                    info.out_level_deprecated = ret_data[18] / (double)10.0;
                }
                else
                {
                    info.out_level_deprecated = (double)-1.0;
                }


				
				// The array is cleared first because the older-firmware branch sets only index 0,
				// and stale flags from a previous device would otherwise survive.
				Array.Clear(info.availableSR, 0, info.availableSR.Length);
                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.FRAMESIZE))
                {
					// Sample-rate flags are spread over bits 4-5 of byte 17, bits 0-3 and 6 of
					// byte 48, and bit 1 of byte 18.
					info.availableSR[0] = Utility.Int2Bool(ret_data[17] >> 4 & 1) == true;
					info.availableSR[1] = Utility.Int2Bool(ret_data[17] >> 5 & 1) == true;
					info.availableSR[2] = Utility.Int2Bool(ret_data[48] >> 0 & 1) == true;
					info.availableSR[3] = Utility.Int2Bool(ret_data[48] >> 1 & 1) == true;
					info.availableSR[4] = Utility.Int2Bool(ret_data[48] >> 2 & 1) == true;
					info.availableSR[5] = Utility.Int2Bool(ret_data[48] >> 3 & 1) == true;
					info.availableSR[6] = Utility.Int2Bool(ret_data[18] >> 1 & 1) == true;
					info.availableSR[7] = Utility.Int2Bool(ret_data[48] >> 6 & 1) == true;
				}
				else
				{
					info.availableSR[0] = true;
				}

                // Cleared for the same reason as availableSR: the older-firmware branch sets only
                // index 0.
                Array.Clear(info.availableFS, 0, info.availableFS.Length);
                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.FRAMESIZE))
                {
					// Frame-size indices 3 to 9 come from bits 0 to 6 of byte 19. Index 0 comes
					// from bit 7, and indices 1 and 2 come from bits 0 and 1 of byte 20.
					info.availableFS[3] = Utility.Int2Bool(ret_data[19] >> 0 & 1) == true;
					info.availableFS[4] = Utility.Int2Bool(ret_data[19] >> 1 & 1) == true;
					info.availableFS[5] = Utility.Int2Bool(ret_data[19] >> 2 & 1) == true;
					info.availableFS[6] = Utility.Int2Bool(ret_data[19] >> 3 & 1) == true;
					info.availableFS[7] = Utility.Int2Bool(ret_data[19] >> 4 & 1) == true;
					info.availableFS[8] = Utility.Int2Bool(ret_data[19] >> 5 & 1) == true;
					info.availableFS[9] = Utility.Int2Bool(ret_data[19] >> 6 & 1) == true;
					info.availableFS[0] = Utility.Int2Bool(ret_data[19] >> 7 & 1) == true;
					info.availableFS[1] = Utility.Int2Bool(ret_data[20] >> 0 & 1) == true;
					info.availableFS[2] = Utility.Int2Bool(ret_data[20] >> 1 & 1) == true;
				}
				else
				{
					info.availableFS[0] = true;
				}

                info.available_LCD = Utility.Int2Bool(ret_data[17] >> 6 & 1) == true;

                // Bytes 21 and 22 hold the DSP clock as a 16-bit word.
                n = System.BitConverter.ToUInt16(ret_data, 21);
                info.dspclock = n;

                if (info.version.Revision < CommonDef.GetFWRevChange(RevChange.CODECLOCK)) //codecclock deprecated
                {
                    // A new LockFeatures is only built below the CODECLOCK revision. From that
                    // revision on, info.lock_features is left as it was. Each set bit upgrades one
                    // feature to USER_EDITABLE, and a clear bit keeps the constructor's default.
                    info.lock_features = new LockFeatures();
                    if (Utility.Int2Bool(ret_data[23] >> 0 & 1) == true) info.lock_features.mixerConnection = LockType.USER_EDITABLE;
                    if (Utility.Int2Bool(ret_data[23] >> 1 & 1) == true) info.lock_features.xoInConnection = LockType.USER_EDITABLE;

                    if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.LOCKSOURCEMAN_phase2))
                    {
                        // Bits 3 and 4 of byte 20 are only consulted from the LOCKSOURCEMAN_phase2
                        // revision on.
                        if (Utility.Int2Bool(ret_data[20] >> 3 & 1) == true) info.lock_features.sourcesMan_pinassign = LockType.USER_EDITABLE;
                        if (Utility.Int2Bool(ret_data[20] >> 4 & 1) == true) info.lock_features.sourcesMan_create = LockType.USER_EDITABLE;
                    }

                    if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.ARCHCUSTOM))
                    {
                        if (Utility.Int2Bool(ret_data[48] >> 6 & 1) == true) info.lock_features.speakerBlock = LockType.USER_EDITABLE;
                    }
                    if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
                    {
                        if (Utility.Int2Bool(ret_data[48] >> 5 & 1) == true) info.lock_features.splitOutConnection = LockType.USER_EDITABLE;
                    }
                }

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.BTAUDIO))
                    info.num_livemem = ((ret_data[23] >> 4) & 0x0f) + 1;
                else info.num_livemem = 6;

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.IMPORTEXPORTPRESET))
                    info.bLiveDataPreset = Utility.Int2Bool(ret_data[23] >> 3 & 1) == true;
                else info.bLiveDataPreset = false;

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.ADMINMANLEVEL))
                    info.bFactoryDefaultPreset = Utility.Int2Bool(ret_data[23] >> 2 & 1) == true;
                else info.bFactoryDefaultPreset = false;

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.LINKBLOCK))
                    info.bLinkBlockManPreset = Utility.Int2Bool(ret_data[23] >> 1 & 1) == true;
                else info.bLinkBlockManPreset = false;

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.FIR_UPDATING))
                    info.bFirEditorPreset = Utility.Int2Bool(ret_data[23] >> 0 & 1) == true;
                else info.bFirEditorPreset = false;

                // Replaced on every parse, so bPresent stays at its default unless the block below
                // finds an alternate firmware.
                info.multifw = new MultiFWInfo();
                byte mfw;
                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.MULTIFW))
                {
                    // Bits 6-7 of byte 20 give mfw. Zero means no multi-firmware. Values 1 to 3
                    // give fw_default 0 to 2, and bit 5 selects the current firmware.
                    mfw = (byte)((ret_data[20] >> 6) & 0x3);
                    if (mfw > 0)
                    {
                        info.multifw.bPresent = true;
                        info.multifw.fw_default = mfw - 1;       //mfw in DSP [0=def,1=alt] to GUI [0=alt,1=def]
                        info.multifw.fw_current = (byte)(ret_data[20] >> 5 & 1);
                    }
                }

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.DEVICEBITCHANGE))
                    info.bExternalChange = Utility.Int2Bool(ret_data[20] >> 2 & 1) == true ? false : true;
                else info.bExternalChange = true;


                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.DEVLOG_MOREINFO2))
                {
                    // A blank 0xFFFF word at offset 29 is read as revision 0.
                    n = System.BitConverter.ToUInt16(ret_data, 29);
                    if (n == 0xFFFF) n = 0;
                    info.bootloader_rev = n;
                }
                else info.bootloader_rev = 0;


                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.FWREVCOMPATIBILITY))
                {

                    // Target 0 holds a 16-bit revision at offset 24 and a type at byte 26, decoded
                    // the same caption-or-code way as the main type.
                    n = System.BitConverter.ToUInt16(ret_data, 24);
                    info.target[0].rev = n;

                    if (info.version.Revision < CommonDef.GetFWRevChange(RevChange.HWPRESET))
					{
						char[] convert = new char[5];
						Array.Copy( ret_data, 26, convert, 0, 5 );
						info.target[0].type = Utility.GetFirmwareType_fromCaption( convert );
					}else{
						info.target[0].type = Utility.GetFirmwareType((byte)(ret_data[26] & 0x3F));
					}

                    // An invalid decoded type is stored as -99 cast to FWType, the same marker
                    // used below for an absent second target.
                    if (info.target[0].type == FWType.FW_INVALID) info.target[0].type = (FWType)(-99);

                    // Offset 37 holds the memory-map revision, with 0xFFFF taken as 0.
                    n = System.BitConverter.ToUInt16(ret_data, 37);
                    if (n == 0xFFFF) n = 0;
                    info.target[0].memmap_rev = n;


                    if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.OUTMODULELIGHT))
                    {
                        // Per-target module counts exist only from OUTMODULELIGHT on. Earlier
                        // replies reuse the main counts read from bytes 14-15.
                        info.target[0].nModIN = ret_data[27];
                        info.target[0].nModOUT = ret_data[28];
                    }
                    else
                    {
                        info.target[0].nModIN = info.num_inmod;
                        info.target[0].nModOUT = info.num_outmod;
                    }
                }
                else
                {
                    // Without the compatibility block, target 0 mirrors the running firmware's own
                    // type, revision and module counts.
                    info.target[0].type = info.type;
                    info.target[0].rev = info.version.Revision;
                    info.target[0].memmap_rev = 0;
                    info.target[0].nModIN = info.num_inmod;
                    info.target[0].nModOUT = info.num_outmod;
                }

                // Target 1 is decoded only when the multi-firmware bits reported an alternate
                // image. Its fields sit at offsets 39 (revision), 41 (type), 46 (memory map) and
                // 42-43 (module counts).
                if (info.multifw.bPresent && info.version.Revision >= CommonDef.GetFWRevChange(RevChange.MULTIFW))
                {
                    n = System.BitConverter.ToUInt16(ret_data, 39);
                    info.target[1].rev = n;

                    if (info.version.Revision < CommonDef.GetFWRevChange(RevChange.HWPRESET))
					{
						char[] convert = new char[5];
						Array.Copy(ret_data, 41, convert, 0, 5);
						info.target[1].type = Utility.GetFirmwareType_fromCaption( convert );
					}else{
						info.target[1].type = Utility.GetFirmwareType((byte)(ret_data[41] & 0x3F));
					}

                    if (info.target[1].type == FWType.FW_INVALID) info.target[1].type = (FWType)(-99);

                    n = System.BitConverter.ToUInt16(ret_data, 46);
                    if (n == 0xFFFF) n = 0;
                    info.target[1].memmap_rev = n;


                    if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.OUTMODULELIGHT))
                    {
                        info.target[1].nModIN = ret_data[42];
                        info.target[1].nModOUT = ret_data[43];
                    }
                    else
                    {
                        info.target[1].nModIN = info.num_inmod;
                        info.target[1].nModOUT = info.num_outmod;
                    }
                }
                else
                {
                    // With no second image, target 1 is marked with type -99 and revision 0, but
                    // still copies the main module counts.
                    info.target[1].type = (FWType)(-99);
                    info.target[1].rev = 0;
                    info.target[1].memmap_rev = 0;
                    info.target[1].nModIN = info.num_inmod;
                    info.target[1].nModOUT = info.num_outmod;
                }

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.NUMPINMAXFW))
                {
                    // Physical input and output pin counts come from bytes 31 and 32, and are 0
                    // for older firmware.
                    info.num_pinin = ret_data[31];
                    info.num_pinout = ret_data[32];
                }
                else
                {
                    info.num_pinin = 0;
                    info.num_pinout = 0;
                }

                // The minimum software revision at offset 33 is read for every firmware revision,
                // without a gate.
                n = System.BitConverter.ToUInt16(ret_data, 33);
                info.minSW_rev = n;

                // These standby and thermal flags from bytes 17 and 18 are read for every
                // revision.
                info.available_standBy_manual = Utility.Int2Bool(ret_data[17] >> 7 & 1) == true;
                info.available_standBy_auto = Utility.Int2Bool(ret_data[18] >> 6 & 1) == true;
                info.available_thermalMonitor = Utility.Int2Bool(ret_data[18] >> 7 & 1) == true;
                info.available_amplistandBy_auto = Utility.Int2Bool(ret_data[18] >> 5 & 1) == true;

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.M22COMPATIBILITY))
                {
                    byte b = 0;
                    b = ret_data[35];
                    // Delay limits are stored in hundredths, so 150 becomes 1.5.
                    info.delaymax_in = (double)b / 100.0;
                    b = ret_data[36];
                    info.delaymax_out = (double)b / 100.0;
                }
                else
                {
                    // Older firmware gets limits from the conversion helper, using 100 for input
                    // and 10 for output with the MS and SAMPLE unit types.
                    info.delaymax_in = Utility.ConvertDelay(UMType.MS, 100, UMType.SAMPLE, 0);
                    info.delaymax_out = Utility.ConvertDelay(UMType.MS, 10, UMType.SAMPLE, 0);
                }

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.RTINFOLOWPOWER))
                    info.available_LowPowerRTInfo = Utility.Int2Bool(ret_data[48] >> 7 & 1) == true;
                else info.available_LowPowerRTInfo = false;

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.MICFRONTREAR))
                {
                    info.bPathMicFrontRear = Utility.Int2Bool(ret_data[18] >> 0 & 1) == true;
                    info.bSRDante = Utility.Int2Bool(ret_data[48] >> 4 & 1) == true;
                }
                else
                {
                    info.bPathMicFrontRear = false;
                    info.bSRDante = false;
                }

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.IsDMAT_FLAG))
                    info.IsDMAT32 = Utility.Int2Bool(ret_data[18] >> 2 & 1) == true;
                else info.IsDMAT32 = false;

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.LOGDEVICEEVENT))
                    info.available_logevent = Utility.Int2Bool(ret_data[18] >> 3 & 1) == true;
                else info.available_logevent = false;

                int unit;
                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.MAXRECLEN))
                {
                    // The low 7 bits of byte 50 are a count and bit 7 picks the unit. For example
                    // 0x05 gives 5 × 1024 = 5120, while 0x85 gives 5 × 131072 = 655360. A zero
                    // count disables pin diagnostics.
                    info.diagnostics_reclen = ret_data[50] & 0x7F;
                    unit = (ret_data[50] >> 7) & 0x1;
                    if (unit == 0) info.diagnostics_reclen *= 1024;
                    else info.diagnostics_reclen *= 128 * 1024;
                    info.bPinDiagnostics = info.diagnostics_reclen > 0;
                }
                else if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.PINDIAGNOSTICS))
                {
                    info.bPinDiagnostics = Utility.Int2Bool(ret_data[48] >> 5 & 1) == true;
                    // In this middle revision range the diagnostics flag comes from bit 5 of byte
                    // 48, and the record length is set to -1 rather than read.
                    info.diagnostics_reclen = -1;
                }
                else
                {
                    info.diagnostics_reclen = 0;
                    info.bPinDiagnostics = false;
                }

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.PINRTA))
                    info.bPinRTA = Utility.Int2Bool(ret_data[18] >> 4 & 1) == true;
                else info.bPinRTA = false;

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCK))
                {
                    // Byte 49 is masked with the decimal constant 99 and cast straight to the
                    // AvailablePerceptBlock enum.
                    int data = ret_data[49] & 99;
                    info.available_perceptblock = (AvailablePerceptBlock)data;
                }
                else
                {
                    info.available_perceptblock = AvailablePerceptBlock.None;
                }

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.NEWPROTOCOL))
                    info.available_HLProtocol = Utility.Int2Bool(ret_data[49] >> 7 & 1) == true;
                else info.available_HLProtocol = false;

                if (info.version.Revision >= CommonDef.GetFWRevChange(RevChange.PERCEPT_SUBSWEEP))
                {
                    // The low 3 bits of byte 44 select the maximum sweep length. Codes 0 to 3 map
                    // to 16384, 4096, 8192 and 32768, and any other code falls back to 16384.
                    switch (ret_data[44]&7)
                    {
                        case 0: info.maxsweep_len = 16384; break;
                        case 1: info.maxsweep_len = 4096; break;
                        case 2: info.maxsweep_len = 8192; break;
                        case 3: info.maxsweep_len = 32768; break;
                        default: info.maxsweep_len = 16384; break;
                    }

                    // Bits 3-5 of byte 44 select the test-loop path limit. Codes 0 to 4 give 32,
                    // 16, 8, 4 and 2, and codes 5 to 7 fall back to 32.
                    switch ((ret_data[44] >> 3) & 7)
                    {
                        case 0: info.testloopIO_maxpath = 32; break;
                        case 1: info.testloopIO_maxpath = 16; break;
                        case 2: info.testloopIO_maxpath = 8; break;
                        case 3: info.testloopIO_maxpath = 4; break;
                        case 4: info.testloopIO_maxpath = 2; break;
                        default: info.testloopIO_maxpath = 32; break;
                    }
                }
                else
                {
                    info.maxsweep_len = 16384;
                    info.testloopIO_maxpath = 32;
                }

				// These checks run only after every field is filled, each passed by ref with the
				// firmware-info request opcode.
				CheckSignedIntData( ref info.num_inmod, DevOpcode.DEVINFO_GET_FWINFO );
				CheckSignedIntData( ref info.num_outmod, DevOpcode.DEVINFO_GET_FWINFO );
				CheckSignedIntData( ref info.num_preset, DevOpcode.DEVINFO_GET_FWINFO );
				CheckSignedIntData( ref info.num_inmod_light, DevOpcode.DEVINFO_GET_FWINFO );
				CheckSignedIntData( ref info.num_outmod_light, DevOpcode.DEVINFO_GET_FWINFO );
            }
            return e;
        }


        /// <summary>
        /// rev is supplied by the caller, not read from this reply, and decides whether the extra
        /// 16-channel nibbles are merged into the pin tables.
        /// </summary>
        public static ErrorLog Parse_GetDeviceBoardInfo(uint rev, byte[] ret_data, int len, ref BoardInfo info, ref ulong firstlic)
        {
            ErrorLog e = ErrorLog.NORMAL;

            // With no target object, the method returns NORMAL without reading the reply or
            // touching firstlic.
            if (info == null)
                return e;

            // Byte 0 must echo the board-info ACK opcode; otherwise no field is written.
            if (ret_data[0] != DevOpcode.DEVINFO_ACK_BOARDINFO)
            {
                e = ErrorLog.DEVICE_MSG_ERROR;
                //device has returned corrupt data
            }
            else
            {
                ushort n;

                info.CoreVer = ret_data[1];   // v0.1.0
                info.BoardVer = ret_data[2];    //v1.0.0
                // BoardFamily and BTModel are read from the tail of the reply at bytes 162 and
                // 161, so the buffer must reach at least byte 162.
                info.BoardFamily = ret_data[162]; //v3.1.7
                info.num_HW_in = ret_data[3]; // v1.0.0  
                info.num_HW_out = ret_data[4];    // v1.0.0
                // 0xFF in a hardware count is read as zero. This is done before InitAllocPINVect,
                // so that call sees the final counts.
                if (info.num_HW_in == 0xFF) info.num_HW_in = 0;
                if (info.num_HW_out == 0xFF) info.num_HW_out = 0;

                info.InitAllocPINVect();

                info.DSPModel = ret_data[5];                          // v0.8.1
                info.MCUModel = ret_data[6];                          // v0.8.1
                info.FlashModel = ret_data[7];        // v0.8.1   // v1.0.0
                info.clock = ret_data[8];             //v1.3.7
                info.BTModel = ret_data[161];   //v3.1.0
                // Byte 9 holds interface flags: bit 0 RS232, bit 1 RS485, bit 2 Ethernet, bit 3
                // USB, bit 4 Bluetooth.
                info.comm_interface.bRS232 = Utility.Int2Bool(ret_data[9] >> 0 & 1) == true;    // v1.0.0
                info.comm_interface.bRS485 = Utility.Int2Bool(ret_data[9] >> 1 & 1) == true;    // v1.0.0
                info.comm_interface.bEthernet = Utility.Int2Bool(ret_data[9] >> 2 & 1) == true;    // v1.0.0
                info.comm_interface.bUSB = Utility.Int2Bool(ret_data[9] >> 3 & 1) == true;
                info.comm_interface.bBluetooth = Utility.Int2Bool(ret_data[9] >> 4 & 1) == true;    //v3.1.7
                // A Bluetooth-capable board that reports model 0 is treated as model 1.
                if (info.comm_interface.bBluetooth==true && info.BTModel==0) //ex)fw=2.7.0, dsp v3.1.0 //bt_model==0: not supported by this source code version
                    info.BTModel = 1;   //bt_model==1: support 2.0, bt_model==2: support 4.0 LE

                // The serial number is 8 bytes at offset 11. It is also the key passed to licence
                // decoding below.
                info.SN = System.BitConverter.ToUInt64(ret_data, 11);    // v1.0.0

                n = System.BitConverter.ToUInt16(ret_data, 19);
                info.manufacturer_id = (int)n;

                // At most 20 bytes from offset 21 are copied, one byte per char, stopping at the
                // first zero. The 21st slot and any unfilled slots stay zero and are trimmed
                // afterwards.
                char[] temp = new char[21];
                int i=0;
                for(; i<20; i++)
			    {
				    temp[i] = (char)ret_data[21+i];
				    if( temp[i] == 0 )			//null = end of string
					    break;
			    }
			    info.model_name = new string(temp);
                info.model_name = info.model_name.Trim(new char[] { (char)0 });

                // ERROR_INFO TABLE => RETURN AS THE LITTLE ENDIAN
                
                int num;
                // Each pin table is walked only up to the smaller of the channel maximum and the
                // array length InitAllocPINVect produced.
                num = Math.Min(CommonDef.NUMCHDSP_MAX, info.pin_amplifier.Length);

                for (i = 0; i < num; ++i)
                {
                    // Amplifier pins take a 16-bit type from 41 + 2i and a packed byte from 57 +
                    // i, where the high nibble is idx and the low nibble is ch.
                    n = System.BitConverter.ToUInt16(ret_data, 41 + 2 * i);
                    info.pin_amplifier[i].IDtype = (int)n;

                    info.pin_amplifier[i].idx = (ret_data[57 + i] >> 4) & 0x0F;		// v1.0.0
                    info.pin_amplifier[i].ch = ret_data[57 + i] & 0x0F;

                    if (rev >= CommonDef.GetFWRevChange(RevChange._16CHANNEL))
					{
						// From the 16-channel revision, byte 113 + i supplies bits 4-7. For
						// example 0x23 at 57 + i and 0x10 at 113 + i give idx 2 | 16 = 18 and ch
						// 3.
						info.pin_amplifier[i].idx |= ((ret_data[113 + i] >> 4) & 0x0F) << 4;
                        info.pin_amplifier[i].ch |= ((ret_data[113 + i]) & 0x0F) << 4;
					}
                    CheckLibrary_NOTDEF_Val(ref info.pin_amplifier[i]);
                }

                num = Math.Min(CommonDef.NUMCHDSP_MAX, info.pin_adc.Length);

                for (i = 0; i < num; ++i)
                {
                    // ADC pins follow the same layout: types from 65 + 2i, packed nibbles from 81
                    // + i, and extra high nibbles from 121 + i.
                    n = System.BitConverter.ToUInt16(ret_data, 65 + 2 * i);
                    info.pin_adc[i].IDtype = (int)n;

                    info.pin_adc[i].idx = (ret_data[81 + i] >> 4) & 0x0F;		// v1.0.0
                    info.pin_adc[i].ch = ret_data[81 + i] & 0x0F;
                    if (rev >= CommonDef.GetFWRevChange(RevChange._16CHANNEL))
					{
						info.pin_adc[i].idx |= ((ret_data[121 + i] >> 4) & 0x0F) << 4;
						info.pin_adc[i].ch |= ((ret_data[121 + i]) & 0x0F) << 4;
					}
                    CheckLibrary_NOTDEF_Val(ref info.pin_adc[i]);
                }

                num = Math.Min(CommonDef.NUMCHDSP_MAX, info.pin_dac.Length);

                for (i = 0; i < num; ++i)
                {
                    // DAC pins use types from 89 + 2i, packed nibbles from 105 + i, and extra high
                    // nibbles from 129 + i.
                    n = System.BitConverter.ToUInt16(ret_data, 89 + 2 * i);
                    info.pin_dac[i].IDtype = (int)n;

                    info.pin_dac[i].idx = (ret_data[105 + i] >> 4) & 0x0F;		// v1.0.0
                    info.pin_dac[i].ch = ret_data[105 + i] & 0x0F;
                    if (rev >= CommonDef.GetFWRevChange(RevChange._16CHANNEL))
					{
						info.pin_dac[i].idx |= ((ret_data[129 + i] >> 4) & 0x0F) << 4;
						info.pin_dac[i].ch |= ((ret_data[129 + i]) & 0x0F) << 4;
					}
                    CheckLibrary_NOTDEF_Val(ref info.pin_dac[i]);
                }

                // The 8 bytes at offset 153 are passed to the licence decoder with the serial
                // number. A zero value is returned to the caller as zero without decoding.
                var vv = System.BitConverter.ToUInt64(ret_data, 153);
                if (vv == 0) firstlic = vv;
                else firstlic = LicenceManager.DeCryptLicence(info.SN, vv);

                // As in the firmware parser, the checks run only after all fields are set, here
                // with the board-info request opcode.
                CheckSignedIntData(ref info.num_HW_in, DevOpcode.DEVINFO_GET_BOARDINFO);
                CheckSignedIntData(ref info.num_HW_out, DevOpcode.DEVINFO_GET_BOARDINFO);
                num = Math.Min(CommonDef.NUMCHDSP_MAX, info.pin_adc.Length);
                for (i = 0; i < num; ++i)
				{
					CheckSignedIntData( ref info.pin_adc[i].IDtype, DevOpcode.DEVINFO_GET_BOARDINFO );
					CheckSignedIntData( ref info.pin_adc[i].idx, DevOpcode.DEVINFO_GET_BOARDINFO );
					CheckSignedIntData( ref info.pin_adc[i].ch, DevOpcode.DEVINFO_GET_BOARDINFO );
				}
                num = Math.Min(CommonDef.NUMCHDSP_MAX, info.pin_amplifier.Length);
                for (i = 0; i < num; ++i)
				{
					CheckSignedIntData( ref info.pin_amplifier[i].IDtype, DevOpcode.DEVINFO_GET_BOARDINFO );
					CheckSignedIntData( ref info.pin_amplifier[i].idx, DevOpcode.DEVINFO_GET_BOARDINFO);
					CheckSignedIntData( ref info.pin_amplifier[i].ch, DevOpcode.DEVINFO_GET_BOARDINFO );
				}
                num = Math.Min(CommonDef.NUMCHDSP_MAX, info.pin_dac.Length);
                for (i = 0; i < num; ++i)
				{
					CheckSignedIntData( ref info.pin_dac[i].IDtype, DevOpcode.DEVINFO_GET_BOARDINFO );
					CheckSignedIntData( ref info.pin_dac[i].idx, DevOpcode.DEVINFO_GET_BOARDINFO );
					CheckSignedIntData( ref info.pin_dac[i].ch, DevOpcode.DEVINFO_GET_BOARDINFO );
				}
            }            

            return e;
        }

            
        #endregion

        #region System Information
        public static ErrorLog Parse_GetDeviceNameAndID(byte[] ret_data, int len, DeviceInfo info)
        {
            ErrorLog err = ErrorLog.NORMAL;
            // Byte 0 must echo the ID/name ACK opcode; otherwise info is left untouched.
            if (ret_data[0] != DevOpcode.DEVINFO_ACK_IDNAME)
            {
                err = ErrorLog.DEVICE_MSG_ERROR;
            }
            else
            {
				// The device ID is the single byte at offset 9.
				info.ID = ret_data[9];
                // The name starts at byte 10 and is read byte by byte up to DSPNAME_MAXLEN
                // characters or the first zero. The extra array slot keeps a trailing zero that
                // Trim then removes.
                char[] strName = new char[CommonDef.DSPNAME_MAXLEN + 1];
				int j=0;
				for(; j<CommonDef.DSPNAME_MAXLEN; j++)
				{
					strName[j] = (char)ret_data[10+j];
					if( strName[j] == 0 )			//null = end of string
						break;
				}
				string newName = new string(strName);
                newName = newName.Trim(new char[] { (char)0 });
				info.Name = newName;
                
				// The ID is checked only after both ID and name are stored.
				CheckSignedIntData(ref info.ID, DevOpcode.DEVINFO_GET_IDNAME);
			}
			return err;
        }
        #endregion
    }

}
