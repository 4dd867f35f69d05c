/*
 * Static helpers shared across the program: sizes for workspace elements, GPIO channel counts,
 * unit conversions for level, temperature and delay, packing of tree-view IDs, serial numbers and
 * MAC values, firmware type mapping, EQ and FIR design through DSPWrapper, fixed-length string
 * I/O, registry reads, folder cleanup and text for device log entries and error codes. The class
 * holds only a constant and static methods and keeps no state, so calls need no set order. The
 * outside state it reads includes the AdminSettingsManager and Manufacturer singletons, Defines
 * tables, the registry and the clock. Several methods come in pairs that convert in opposite
 * directions and must be changed together, such as DeviceID2TreeViewID and TreeViewID2DeviceID,
 * CreateSNArray and CreateSNString, GetFirmwareType and GetFirmwareID, and the sample-rate and
 * frame-size converters. Log text is built by GetTextEntry, which parses the entry header and
 * hands the payload to GetTextLogDataEntry.
 */
using CommonDefLibrary;
using DSPComponent;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Shared
{
    /// <summary>
    /// Holds only a constant and static methods, so members are called through the type name and no
    /// instance is needed.
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// Bit count of a 32-bit uint, exposed as a public constant.
        /// </summary>
        public const int BITSINUINT = 32;
        /// <summary>
        /// Rejects only the exact empty string and any path holding a character from
        /// Path.GetInvalidPathChars; a whitespace-only string passes both checks. The path is not
        /// checked for existence.
        /// </summary>
        public static bool IsValidPath(string path)
        {
            if (path == string.Empty) return false;

            // Check if the path contains invalid characters
            return path.IndexOfAny(Path.GetInvalidPathChars()) == -1;
        }
        /// <summary>
        /// Sizes a workspace element from its pin counts. The width is fixed at 250 and the height
        /// grows by 48 for each block of four pins on the side with more pins. Example: numin 6 and
        /// numout 3 give len = 1 + (6 - 1) / 4 = 2 and h = 60 + 96 = 156, while 1 to 4 pins give
        /// len 1 and h 108.
        /// </summary>
        public static void GetWorkspaceElementDim(int numin, int numout, ref double w, ref double h)
        {
            // Integer division truncates toward zero, so with no pins at all (max 0) len is 1 +
            // (-1 / 4) = 1 and the element still gets one row.
            int len = 1 + (Math.Max(numin, numout) - 1 )/ 4;

            w = 250;
            h = 60 + len * 48;    // 60 -> 30 + 30

        }
        /// <summary>
        /// Writes the fixed 180 by 40 size of a map workspace element; the incoming values are
        /// ignored.
        /// </summary>
        public static void GetMapWorkspaceElementDim(ref double w, ref double h)
        {
            w = 180;
            h = 40;
        }
        /// <summary>
        /// Writes a fixed 150 by 150 square for zone elements on the map; unlike
        /// GetWorkspaceElementDim it depends on no count.
        /// </summary>
        public static void GetMapWorkspaceZoneElementDim(ref double w, ref double h)
        {
            w = 150;
            h = 150;
        }
        // FUNZIONI PER IL CONTROLLO DEL NUMERO DI MOD. GPI/O
        public static int GetGPIONumChannels(int dir, int type, int NumPinIn, int NumModIn, int NumModOut, int NumPinOut, ref bool bOnlyAmpliCh)
        {
            // Returns how many channels a GPI/O module of the given type acts on. dir 1 reads type
            // as GPOutType and any other dir as GPInType. Types marked as global or fixed count 0,
            // mute types count input or output pins, and gain types count modules. EnableAmp and
            // Powermute also set bOnlyAmpliCh to true; no path sets it back to false, so the
            // caller's value is kept unless one of those cases hits.
            int t = 0;
            if (dir == 1) // MOD. GPO
            {
                // The output list has no gain or _ON/_OFF types; any value not named here falls to
                // default and leaves t at 0.
                switch ((GPOutType)type)
                {
                    case GPOutType.None:
                        t = 0;
                        break;
                    case GPOutType.Standby:
                        t = 0;	// Globale
                        break;
                    case GPOutType.MuteIN:
                        t = NumPinIn;
                        break;
                    case GPOutType.MuteOUT:
                        t = NumPinOut;
                        break;
                    case GPOutType.MuteANC:
                        t = 0;	// Globale
                        break;
                    // EnableAmp and Powermute count every output pin and raise the amplifier-only
                    // flag, which the caller sees through the ref parameter.
                    case GPOutType.EnableAmp:
                        t = NumPinOut;	// simula attivazione di NumPinOut gpo
                        bOnlyAmpliCh = true;
                        break;
                    case GPOutType.Powermute:
                        t = NumPinOut;	// simula attivazione di NumPinOut gpo
                        bOnlyAmpliCh = true;
                        break;
                    case GPOutType.StreamON:
                        t = 0;	// Globale
                        break;
                    case GPOutType.Fixed:
                        t = 0;	// Fisso
                        break;
                    default:
                        break;
                }
            }
            else    // MOD. GPI
            {
                // Inputs add edge variants: Standby_ON and Standby_OFF count 0 like Standby, while
                // MutIn_ON/OFF and MuteOut_ON/OFF count pins like the plain mute types.
                switch ((GPInType)type)
                {
                    case GPInType.None:
                        t = 0;
                        break;
                    case GPInType.Standby:
                        t = 0;	// Globale
                        break;
                    case GPInType.MuteIN:
                        t = NumPinIn;
                        break;
                    case GPInType.MuteOUT:
                        t = NumPinOut;
                        break;
                    case GPInType.MuteANC:
                        t = 0;	// Globale
                        break;
                    case GPInType.EnableAmp:
                        t = NumPinOut;	// simula attivazione di NumPinOut gpo
                        bOnlyAmpliCh = true;
                        break;
                    case GPInType.Powermute:
                        t = NumPinOut;	// simula attivazione di NumPinOut gpo
                        bOnlyAmpliCh = true;
                        break;
                    case GPInType.Standby_ON:
                        t = 0;
                        break;
                    case GPInType.Standby_OFF:
                        t = 0;
                        break;
                    // Gain controls count modules rather than pins, so NumModIn and NumModOut are
                    // used here instead of the pin counts.
                    case GPInType.GainIn:
                        t = NumModIn;
                        break;
                    case GPInType.GainOut:
                        t = NumModOut;
                        break;
                    case GPInType.MutIn_ON:
                        t = NumPinIn;
                        break;
                    case GPInType.MutIn_OFF:
                        t = NumPinIn;
                        break;
                    case GPInType.MuteOut_ON:
                        t = NumPinOut;
                        break;
                    case GPInType.MuteOut_OFF:
                        t = NumPinOut;
                        break;
                    case GPInType.SwitchFW:
                        t = 0;	// Globale
                        break;
                    case GPInType.StreamON:
                        t = 0;	// Globale
                        break;
                    default:
                        break;
                }
            }
            return t;
        }
        // AGGIUNTO CON LA REV 480
        public static double GetCurrentScaleMaxValue(uint rev, AmpMaxScaleMan val)
        {
            // Only firmware at or above the NEW_AMPLIMANAGER revision from
            // CommonDef.GetFWRevChange gets a real scale; older revisions always get a factor of
            // 1. For newer firmware _A10, _A20, _A50 and _A100 map to 10, 20, 50 and 100.
            if (rev < CommonDef.GetFWRevChange(RevChange.NEW_AMPLIMANAGER))
            {
                return 1;
            }
            else
            {
                // The final else covers _A200 and any other enum value alike, so every unlisted
                // value reads as 200.
                if (val == AmpMaxScaleMan._A10)
                    return 10;
                else if (val == AmpMaxScaleMan._A20)
                    return 20;
                else if (val == AmpMaxScaleMan._A50)
                    return 50;
                else if (val == AmpMaxScaleMan._A100)
                    return 100;
                else
                    return 200;
            }
        }
        // AGGIUNTO CON LA REV 480
        public static double GetVoltageScaleMaxValue(uint rev, VoltMaxScaleMan val)
        {
            // Same revision gate as GetCurrentScaleMaxValue: below NEW_AMPLIMANAGER the result is
            // 1. Otherwise _V20, _V40, _V100 and _V200 map to 20, 40, 100 and 200, and everything
            // else to 400.
            if (rev < CommonDef.GetFWRevChange(RevChange.NEW_AMPLIMANAGER))
            {
                return 1;
            }
            else
            {
                if (val == VoltMaxScaleMan._V20)
                    return 20;
                else if (val == VoltMaxScaleMan._V40)
                    return 40;
                else if (val == VoltMaxScaleMan._V100)
                    return 100;
                else if (val == VoltMaxScaleMan._V200)
                    return 200;
                else
                    return 400;
            }
        }
        // NEW REV 480
        public static AmpMaxScaleMan GetCurrentScaleMax(double val)
        {
            // Picks the smallest current scale whose maximum is at least val. Thresholds are
            // tested in rising order, so the first match wins: 15 gives _A20, exactly 50 gives
            // _A50 and 120 gives _A200. Zero and negative values land on _A10, and NaN fails every
            // comparison and reaches _A200.
            if (val <= 10)
            {
                return AmpMaxScaleMan._A10;
            }
            else if (val <= 20)
            {
                return AmpMaxScaleMan._A20;
            }
            else if (val <= 50)
            {
                return AmpMaxScaleMan._A50;
            }
            else if (val <= 100)
            {
                return AmpMaxScaleMan._A100;
            }

            // Anything above 100, with no upper limit, maps to the top scale.
            return AmpMaxScaleMan._A200;

        }
        // NEW REV 480
        public static VoltMaxScaleMan GetVoltageScaleMax(double val)
        {
            // Chooses the smallest voltage scale that can hold val: 30 gives _V40, 200 gives _V200
            // and 250 gives _V400. Values at or below 20, negatives included, give _V20. On new
            // enough firmware, passing the result to GetVoltageScaleMaxValue returns a bound that
            // is not below val unless val exceeds 400.
            if (val <= 20)
            {
                return VoltMaxScaleMan._V20;
            }
            else if (val <= 40)
            {
                return VoltMaxScaleMan._V40;
            }
            else if (val <= 100)
            {
                return VoltMaxScaleMan._V100;
            }
            else if (val <= 200)
            {
                return VoltMaxScaleMan._V200;
            }

            return VoltMaxScaleMan._V400;

        }
        // NEW
        public static int GetPerceptSide(ZoneSideType type, ZoneXoverType xotype, bool bSimple = false)
        {
            // Reduces a zone side and crossover type to a small side index: 2 for any sub, found
            // by side or by crossover, 5 for central, 3 for rear left, 4 for rear right, 1 for
            // sides whose upper nibble equals FrontRight, and 0 otherwise. With bSimple the
            // central and rear tests are skipped, so those sides fall through to the nibble test
            // and give 1 or 0. The sub test runs first, so a Sub crossover wins over any side.
            if (type == ZoneSideType.SubMono || xotype == ZoneXoverType.Sub)
                return 2;
            else if (!bSimple && type == ZoneSideType.CentralMono)
                return 5;
            else if (!bSimple && type == ZoneSideType.RearLeft)
                return 3;
            else if (!bSimple && type == ZoneSideType.RearRight)
                return 4;
            else if ((type & (ZoneSideType)0xF0) == ZoneSideType.FrontRight)
                return 1;
            else
                return 0;

        }
        /// <summary>
        /// Resets a buffer of six-coefficient sections so that each one holds 1, 0, 0, 1, 0, 0, the
        /// same pattern DesignEqBank writes for disabled bands. A length that is not a multiple of
        /// six leaves the tail at zero: 14 entries get two sections, and indexes 12 and 13 stay 0.
        /// </summary>
        public static void InitSOS(float[] vect)
        {
            int n = vect.Length;
            // The clear must come first because the loop writes only slots 0 and 3 of each
            // section; the other four keep the zero written here.
            Array.Clear(vect, 0, n);
            int m = n / 6;
            for (int i = 0; i < m; i++)
            {
                vect[i * 6] = 1;
                vect[i * 6 + 3] = 1;
            }
        }
        /// <summary>
        /// Double-precision twin of the float overload, with the same six-value layout and the same
        /// zero tail for lengths that are not a multiple of six.
        /// </summary>
        public static void InitSOS(double[] vect)
        {
            int n = vect.Length;
            Array.Clear(vect, 0, n);
            int m = n / 6;
            for (int i = 0; i < m; i++)
            {
                vect[i * 6] = 1;
                vect[i * 6 + 3] = 1;
            }
        }
        /// <summary>
        /// Labels a direction code: 1 is "Out" and every other value, 0 and negatives included, is
        /// "In". GetGPIONumChannels uses the same test on dir.
        /// </summary>
        public static string GetDirectionString(int dir)
        {
            return dir == 1 ? "Out" : "In";
        }
        /// <summary>
        /// Unpacks an ID built by DeviceID2TreeViewID: the low 16 bits are the device index, bits
        /// 16-23 the module and bits 24-31 the group. A -1 stored by the packer comes back as
        /// 0xFFFF, 255 and 255, not as -1. Example: 0x02030005 gives device 5, module 3 and group
        /// 2.
        /// </summary>
        public static void TreeViewID2DeviceID(int idx, ref int idxdev, ref int idxmod, ref int idxgr)
        {
            idxdev = (int)(idx & 0xFFFF);
            idxmod = (int)((idx >> 16) & 0xFF);
            // The arithmetic shift of a negative idx fills with ones, but the 0xFF mask drops
            // them, so the group stays in 0-255.
            idxgr = (int)((idx >> 24) & 0xFF);
        }
        /// <summary>
        /// Packs device, module and group indexes into one int, in fields 16, 8 and 8 bits wide; -1
        /// in a slot sets that whole field to ones. Each value is masked, so an out-of-range index
        /// wraps: module 260 is stored as 4. Example: device 5, module 3 and group 2 give 5 +
        /// 0x30000 + 0x2000000 = 0x02030005.
        /// </summary>
        public static void DeviceID2TreeViewID(int idxdev, int idxmod, int idxgr, ref int idx)
        {
            if (idxdev == -1)
                idx = 0xFFFF;
            else
                idx = (int)(idxdev & 0xFFFF);

            if (idxmod == -1)
                idx += 0xFF0000;
            else
                idx += ((idxmod & 0xFF) << 16);

            if (idxgr == -1)
                idx += unchecked((int)0xFF000000);
            else
                idx += ((idxgr & 0xFF) << 24);
        }
        /// <summary>
        /// Builds the item text from the device name, " - Mod." and the module letter from
        /// GetModuleCaption with dir 0, so module 0 reads "dev - Mod.A" and module 27 reads "dev -
        /// Mod.AB".
        /// </summary>
        public static string CreateTreeViewItemName(string dev_name, int idxmod)
        {
            string strfull = string.Empty;
            string label = Utility.GetModuleCaption(0, idxmod);
            strfull = dev_name + " - Mod." + label;
            return strfull;
        }
        /// <summary>
        /// Joins the zone's label and the side label from GetZoneSideTypeLabel, separated by a
        /// newline when bMultiLine is set and by " - " otherwise. A null zone gives an empty
        /// string. The side comes from zone_type, not from the zone object, and an unlisted side
        /// leaves the label followed by a bare separator.
        /// </summary>
        public static string GetZoneCaption(ZoneParams zn, ZoneSideType zone_type, bool bMultiLine)
        {
            string strCaption = string.Empty;
            if (zn == null)
                return strCaption;

            strCaption = zn.label;
            if (bMultiLine) strCaption += "\n"; else strCaption += " - ";

            strCaption += Utility.GetZoneSideTypeLabel(zone_type);

            return strCaption;
        }
        /// <summary>
        /// Appends, and never clears, the side types offered in lists. The ten front, rear, central
        /// and sub entries are always added, and bExtended adds three entries for each of the eight
        /// extended groups. bAddReconstructed adds each group's L+R type, after the front and rear
        /// pairs and at the end of each extended group, giving 10, 12, 34 or 44 entries. Calling
        /// twice on the same list adds duplicates.
        /// </summary>
        public static void CreateZoneSideTypeList(ref List<ZoneSideType> list, bool bExtended, bool bAddReconstructed)
        {
            list.Add(ZoneSideType.FrontLeft);
            list.Add(ZoneSideType.FrontRight);
            if (bAddReconstructed) list.Add(ZoneSideType.FrontLpR);
            list.Add(ZoneSideType.RearLeft);
            list.Add(ZoneSideType.RearRight);
            if (bAddReconstructed) list.Add(ZoneSideType.RearLpR);
            list.Add(ZoneSideType.CentralMono);
            list.Add(ZoneSideType.SubMono);
            list.Add(ZoneSideType.FrontMono);
            list.Add(ZoneSideType.RearMono);
            list.Add(ZoneSideType.SubLeft);
            list.Add(ZoneSideType.SubRight);

            if (bExtended)
            {
                list.Add(ZoneSideType.Ext1Left); list.Add(ZoneSideType.Ext1Right); list.Add(ZoneSideType.Ext1Mono); if (bAddReconstructed) list.Add(ZoneSideType.Ext1LpR);
                list.Add(ZoneSideType.Ext2Left); list.Add(ZoneSideType.Ext2Right); list.Add(ZoneSideType.Ext2Mono); if (bAddReconstructed) list.Add(ZoneSideType.Ext2LpR);
                list.Add(ZoneSideType.Ext3Left); list.Add(ZoneSideType.Ext3Right); list.Add(ZoneSideType.Ext3Mono); if (bAddReconstructed) list.Add(ZoneSideType.Ext3LpR);
                list.Add(ZoneSideType.Ext4Left); list.Add(ZoneSideType.Ext4Right); list.Add(ZoneSideType.Ext4Mono); if (bAddReconstructed) list.Add(ZoneSideType.Ext4LpR);
                list.Add(ZoneSideType.Ext5Left); list.Add(ZoneSideType.Ext5Right); list.Add(ZoneSideType.Ext5Mono); if (bAddReconstructed) list.Add(ZoneSideType.Ext5LpR);
                list.Add(ZoneSideType.Ext6Left); list.Add(ZoneSideType.Ext6Right); list.Add(ZoneSideType.Ext6Mono); if (bAddReconstructed) list.Add(ZoneSideType.Ext6LpR);
                list.Add(ZoneSideType.Ext7Left); list.Add(ZoneSideType.Ext7Right); list.Add(ZoneSideType.Ext7Mono); if (bAddReconstructed) list.Add(ZoneSideType.Ext7LpR);
                list.Add(ZoneSideType.Ext8Left); list.Add(ZoneSideType.Ext8Right); list.Add(ZoneSideType.Ext8Mono); if (bAddReconstructed) list.Add(ZoneSideType.Ext8LpR);
            }
        }
        /// <summary>
        /// Returns the display name for a side. Mono sides drop the word Mono ("Front", "Extended
        /// 3"), and the ANC types get numbered "Path" and "Reference" names. A value not listed
        /// gives an empty string; "Unknown" is returned only for the Unknown member.
        /// </summary>
        public static string GetZoneSideTypeLabel(ZoneSideType type)
        {
            switch (type)
            {
                case ZoneSideType.FrontMono:
                    return "Front";
                case ZoneSideType.FrontLeft:
                    return "Front Left";
                case ZoneSideType.FrontRight:
                    return "Front Right";
                case ZoneSideType.RearMono:
                    return "Rear";
                case ZoneSideType.RearLeft:
                    return "Rear Left";
                case ZoneSideType.RearRight:
                    return "Rear Right";
                case ZoneSideType.CentralMono:
                    return "Central";
                case ZoneSideType.SubMono:
                    return "Subwoofer";
                case ZoneSideType.SubLeft:
                    return "Sub Left";
                case ZoneSideType.SubRight:
                    return "Sub Right";
                case ZoneSideType.Ext1Mono:
                    return "Extended 1";
                case ZoneSideType.Ext1Left:
                    return "Extended 1 Left";
                case ZoneSideType.Ext1Right:
                    return "Extended 1 Right";
                case ZoneSideType.Ext2Mono:
                    return "Extended 2";
                case ZoneSideType.Ext2Left:
                    return "Extended 2 Left";
                case ZoneSideType.Ext2Right:
                    return "Extended 2 Right";
                case ZoneSideType.Ext3Mono:
                    return "Extended 3";
                case ZoneSideType.Ext3Left:
                    return "Extended 3 Left";
                case ZoneSideType.Ext3Right:
                    return "Extended 3 Right";
                case ZoneSideType.Ext4Mono:
                    return "Extended 4";
                case ZoneSideType.Ext4Left:
                    return "Extended 4 Left";
                case ZoneSideType.Ext4Right:
                    return "Extended 4 Right";
                case ZoneSideType.Ext5Mono:
                    return "Extended 5";
                case ZoneSideType.Ext5Left:
                    return "Extended 5 Left";
                case ZoneSideType.Ext5Right:
                    return "Extended 5 Right";
                case ZoneSideType.Ext6Mono:
                    return "Extended 6";
                case ZoneSideType.Ext6Left:
                    return "Extended 6 Left";
                case ZoneSideType.Ext6Right:
                    return "Extended 6 Right";
                case ZoneSideType.Ext7Mono:
                    return "Extended 7";
                case ZoneSideType.Ext7Left:
                    return "Extended 7 Left";
                case ZoneSideType.Ext7Right:
                    return "Extended 7 Right";
                case ZoneSideType.Ext8Mono:
                    return "Extended 8";
                case ZoneSideType.Ext8Left:
                    return "Extended 8 Left";
                case ZoneSideType.Ext8Right:
                    return "Extended 8 Right";
                case ZoneSideType.Unknown:
                    return "Unknown";
                case ZoneSideType.ANC_MIC1SPK1:
                    return "Path 1";
                case ZoneSideType.ANC_MIC2SPK2:
                    return "Path 2";
                case ZoneSideType.ANC_MIC3SPK3:
                    return "Path 3";
                case ZoneSideType.ANC_MIC4SPK4:
                    return "Path 4";
                case ZoneSideType.ANC_RMIC1:
                    return "Reference 1";
                case ZoneSideType.ANC_RMIC2:
                    return "Reference 2";
                case ZoneSideType.FrontLpR:
                    return "Front L+R";
                case ZoneSideType.RearLpR:
                    return "Rear L+R";
                case ZoneSideType.Ext1LpR:
                    return "Extended 1 L+R";
                case ZoneSideType.Ext2LpR:
                    return "Extended 2 L+R";
                case ZoneSideType.Ext3LpR:
                    return "Extended 3 L+R";
                case ZoneSideType.Ext4LpR:
                    return "Extended 4 L+R";
                case ZoneSideType.Ext5LpR:
                    return "Extended 5 L+R";
                case ZoneSideType.Ext6LpR:
                    return "Extended 6 L+R";
                case ZoneSideType.Ext7LpR:
                    return "Extended 7 L+R";
                case ZoneSideType.Ext8LpR:
                    return "Extended 8 L+R";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Appends the seven crossover types in display order, FullRange first and Custom last, and
        /// adds SpeakerPreset as an eighth entry only when bSpeakerPreset is set. Unknown is never
        /// added. Like CreateZoneSideTypeList, it adds to whatever the list already holds.
        /// </summary>
        public static void CreateZoneXoverTypeList(ref List<ZoneXoverType> list, bool bSpeakerPreset)
        {
            list.Add(ZoneXoverType.FullRange);
            list.Add(ZoneXoverType.Woofer);
            list.Add(ZoneXoverType.Midrange);
            list.Add(ZoneXoverType.Tweeter);
            list.Add(ZoneXoverType.Sub);
            list.Add(ZoneXoverType.Shaker);
            list.Add(ZoneXoverType.Custom);
            if (bSpeakerPreset)
                list.Add(ZoneXoverType.SpeakerPreset);
        }
        /// <summary>
        /// Display names for crossover types. Sub shares the label "Subwoofer" with
        /// ZoneSideType.SubMono, and an unlisted value gives an empty string.
        /// </summary>
        public static string GetZoneXoverTypeLabel(ZoneXoverType type)
        {
            switch (type)
            {
                case ZoneXoverType.FullRange:
                    return "Full Range";
                case ZoneXoverType.Sub:
                    return "Subwoofer";
                case ZoneXoverType.Woofer:
                    return "Woofer";
                case ZoneXoverType.Midrange:
                    return "Midrange";
                case ZoneXoverType.Tweeter:
                    return "Tweeter";
                case ZoneXoverType.Shaker:
                    return "Shaker";
                case ZoneXoverType.Custom:
                    return "Custom";
                case ZoneXoverType.Unknown:
                    return "Unknown";
                case ZoneXoverType.SpeakerPreset:
                    return "Speaker Preset";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Formats a three-line message with ID in decimal and cmd and ret as at least four
        /// upper-case hex digits. Example: ID 3, cmd 0x1A and ret 5 give "ID = 3", "Code = 0x001A"
        /// and "Error = 0x0005". A negative int prints all eight hex digits of its two's
        /// complement, so -1 shows as FFFFFFFF.
        /// </summary>
        public static string GetGenericErrorString(int ID, int cmd, int ret)
        {
            return "Device Communication Error\nID = " + ID + "\nCode = 0x" + cmd.ToString("X4") + "\nError = 0x" + ret.ToString("X4");
        }
        /// <summary>
        /// For dir 0 turns a channel index into letters: 0-25 give A-Z and 26 onward give "A" plus
        /// a second letter, so 26 is "AA" and 27 is "AB". This letter scheme covers indexes 0 to
        /// 51. Any other dir gives the 1-based number, so channel 0 prints as "1".
        /// </summary>
        public static string GetModuleCaption(int dir, int ch)
        {
            if (dir == 0)
            {
                char[] ret = null;
                // Indexes from 26 are rebased so that the second letter starts again at A.
                if (ch >= 26)
                {
                    ch -= 26;
                    ret = new char[2];
                    ret[0] = 'A';
                    ret[1] = (char)('A' + ch);
                }
                else
                {
                    ret = new char[1];
                    ret[0] = (char)('A' + ch);
                }
                return new string(ret);
            }
            else
            {
                return (ch + 1).ToString();
            }
        }
        /// <summary>
        /// Decides whether a device's manufacturer ID is accepted, and returns true at the first
        /// test that passes. In order: a zero device ID when bCanBeZero allows it, a loaded
        /// AdminSettingsManager instance, bootloader or untyped firmware, an exact match, an
        /// SW_manID whose low byte is the auto-init marker, and, for admin IDs, a device ID equal
        /// to SW_manID with its low byte cleared. If no test passes it returns false.
        /// </summary>
        public static bool IsDeviceIDCompatible(FWType fwtype, int dev_manID, int SW_manID, bool bCanBeZero)
        {
            if (bCanBeZero && dev_manID == 0)
                return true;

            // NEW: wizard bypassa alcuni controlli...
            if (AdminSettingsManager.Instance != null && AdminSettingsManager.Instance.IsLoaded)
            {
                // Once admin settings are loaded, every later check is skipped, whatever the IDs
                // or firmware type.
                return true;
            }

            bool ret = false;
            // Bootloader and NoType firmware pass whatever the IDs. In the admin case the device
            // must match SW_manID with its low byte cleared, so an SW_manID of 0x1234 accepts
            // device ID 0x1200.
            if (fwtype == FWType.BOOTLOADER || fwtype == FWType.NoType)
                ret = true;
            else if (dev_manID == SW_manID || (SW_manID & 0xFF) == MANID.isAUTOINIT)
                ret = true;
            else if (Manufacturer.Instance.IsIDAdmin && dev_manID == (SW_manID & 0xFF00))
                ret = true;
            return ret;
        }
        /// <summary>
        /// Rejects exactly three four-byte values: all zeros, the loopback value tested here and
        /// all 255. Every other value is accepted. Only the first four bytes are read, so the array
        /// needs at least four.
        /// </summary>
        public static bool isValidIP(byte[] IP)
        {
            if (IP[0] == 0 && IP[1] == 0 && IP[2] == 0 && IP[3] == 0)
                return false;
            else if (IP[0] == 127 && IP[1] == 0 && IP[2] == 0 && IP[3] == 1)
                return false;
            else if (IP[0] == 255 && IP[1] == 255 && IP[2] == 255 && IP[3] == 255)
                return false;

            return true;
        }
        /// <summary>
        /// Treats a password as set only when its first six characters are all ASCII digits '0' to
        /// '9'; a NUL, letter or space in any of those slots means it is not set. Characters after
        /// the sixth are ignored, and the array must hold at least six.
        /// </summary>
        public static bool PswdIsSet(char[] pswd)
        {
            for (int i = 0; i < 6; i++)
            {
                if (pswd[i] < '0' || pswd[i] > '9')
                    return false;
            }
            return true;
        }

        public static string GetVersionString(VersType ver, int patch_rev = 0)
        {
            string ret = ver.Major + "." + ver.Minor + "." + ver.Build + "." + ver.Revision;

            if (patch_rev > 0)
            {
                char[] suffix = new char[1];
                // 65 is the code of 'A', so the letter is 'A' + (patch_rev - 1), and patch_rev 1
                // to 26 map to A to Z.
                suffix[0] = (char)(65 + (patch_rev - 1));
                ret += "-" + new string(suffix);
            }

            return ret;
        }
        /// <summary>
        /// Copies a System.Version field by field into a VersType and reuses the VersType overload,
        /// so both forms print the same text and the same suffix.
        /// </summary>
        public static string GetVersionString(System.Version ver, int patch_rev = 0)
        {
            return GetVersionString(new VersType()
            {
                Major = (uint)ver.Major,
                Minor = (uint)ver.Minor,
                Build = (uint)ver.Build,
                Revision = (uint)ver.Revision
            }, patch_rev);
        }
        /// <summary>
        /// Normalises a serial-number string by parsing it with CreateSNArray and printing it again
        /// with CreateSNString, so any part the parser skips or cannot read is lost. string_out
        /// must not be null on entry, because CreateSNString leaves a null reference untouched.
        /// </summary>
        public static void ConvertSNString_forServer(string string_in, ref string string_out)
        {
            ulong sn = 0;
            CreateSNArray(string_in, ref sn);
            CreateSNString(sn, ref string_out, true);
        }
        /// <summary>
        /// Prints a packed serial as two hex bytes, a dash and a decimal of at least five digits.
        /// Bits 24-31 give the first byte and bits 16-20 the second. The low 16 bits, plus bits
        /// 21-23 moved down to 16-18, give the number. Example: 0x0A05C350 prints "0A05-50000".
        /// Numbers from 100000 up print with six digits.
        /// </summary>
        public static void CreateSNString(ulong SN, ref string SNstring, bool bServerFormat = false)
        {
            // A null reference is left as it is and nothing is written, so callers pass a non-null
            // string to receive the result.
            if (SNstring == null)
                return;

            SNstring = string.Empty;
            byte val1 = (byte)((SN & 0xFF000000) >> 24);
            // Only five bits belong to the second byte, because the top three bits of that byte
            // carry the high part of the number.
            byte val2 = (byte)((SN & 0x001F0000) >> 16);
            // Bits 21-23 shifted right by 5 land in bits 16-18 and extend the number to 19 bits,
            // so the largest is 524287.
            uint val3 = ((uint)SN & 0xFFFF) + (((uint)SN & 0xE00000) >> 5);
            SNstring = val1.ToString("X2") + val2.ToString("X2") + "-";
            SNstring += val3.ToString("00000");
        }
        /// <summary>
        /// Parses text shaped as four hex characters, a separator and six decimal digits.
        /// Characters 0-1 and 2-3 are read as hex bytes by DSPWrapper.HEX2INT_Wrapper, character 4
        /// is skipped, and characters 5-10 are the number. The result is packed in the layout
        /// CreateSNString reads. The input is cut or NUL-padded to 11 characters, and every path
        /// that completes returns Success.
        /// </summary>
        public static ErrorLog CreateSNArray(string s_strSN, ref ulong valSN)
        {
            int v1 = 0;
            int v2 = 0;
            int v3 = 0;

            var vect_strSN = s_strSN.ToCharArray();
            char[] strSN = new char[11];
            int len = Math.Min(vect_strSN.Length, 11);
            for (int i = 0; i < len; i++)
                strSN[i] = vect_strSN[i];

            // The third slot of each buffer stays NUL; the wrapper is told to read only two
            // characters.
            char[] chraux = new char[3];
            char[] chraux2 = new char[3];
            chraux[0] = strSN[0];
            chraux[1] = strSN[1];
            v1 = DSPWrapper.HEX2INT_Wrapper(chraux, 2);
            chraux2[0] = strSN[2];
            chraux2[1] = strSN[3];
            v2 = DSPWrapper.HEX2INT_Wrapper(chraux2, 2);
            string strnum = new string(strSN, 5, 6);     // metto i caratteri da 5 a 5+6-1 (l'ultimo è escluso)
            // NULs from a short input are trimmed before parsing. An empty or non-numeric number
            // part makes Convert.ToInt32 throw, and the empty catch leaves v3 at 0.
            strnum = strnum.Trim('\0');
            try
            {
                v3 = Convert.ToInt32(strnum);
            }
            catch { }

            valSN = 0;
            // The low 16 bits stay in place and bits 16-18 move up to 21-23, so 100000 (0x186A0)
            // packs as 0x86A0 + 0x200000.
            valSN += (UInt64)((v3 & 0xFFFF) + ((v3 & 0x70000) << 5));
            // The second byte is cut to five bits, so 0x25 is stored as 0x05 and prints back
            // differently.
            valSN += (UInt64)((v2 & 0x1F) << 16);
            valSN += (UInt64)(((UInt64)(v1 & 0xFF)) << 24);

            return ErrorLog.Success;
        }
        /// <summary>
        /// Turns six MAC bytes into a 12-digit upper-case hex string in array order, with mac[0] as
        /// the first two digits. The bytes are reversed into the low six slots of an eight-byte
        /// buffer, so that BitConverter.ToUInt64 on a little-endian host reads mac[0] as the most
        /// significant byte. The top two bytes stay zero.
        /// </summary>
        public static void CreateMACString(byte[] mac, ref string mac_str)
        {
            byte[] arr = new byte[8];
            for (int i = 0; i < 6; i++)
                arr[i] = mac[5 - i];

            ulong mac_value = BitConverter.ToUInt64(arr, 0);
            // X12 pads to exactly twelve digits, so leading zero bytes stay visible.
            mac_str = mac_value.ToString("X12");
        }
        /// <summary>
        /// Reads hex pairs from the string into mac in order, stopping after six bytes or when the
        /// characters run out. Twelve hex digits fill all six bytes, four digits fill only mac[0]
        /// and mac[1], and an empty string leaves mac as it was. Bytes past the parsed ones keep
        /// their old values.
        /// </summary>
        public static void CreateMACArray(string mac_str, byte[] mac)
        {
            int len_str = mac_str.Length;
            if (len_str > 0)
            {
                for (int i = 0; i < 6; i++)
                {
                    string strb2 = string.Empty;
                    int length = Math.Min(len_str, 2);
                    // Each pair is read in base 16, so "0F" becomes 15.
                    byte val = (byte)Convert.ToUInt64(mac_str.Substring(i * 2, 2), 16);
                    mac[i] = val;

                    // len_str counts the characters still unread; when it reaches zero the loop
                    // ends early.
                    len_str -= 2;
                    if (len_str <= 0)
                        break;  // for
                }
            }
        }
        /// <summary>
        /// Maps a firmware ID byte to FWType and reverses GetFirmwareID for bytes 0-11. Any other
        /// byte is read as NUCORE, not UNKNOWN_FW.
        /// </summary>
        public static FWType GetFirmwareType(byte val)
        {
            switch (val)
            {
                case 0: return FWType.BOOTLOADER;
                case 1: return FWType.NUCORE;
                case 2: return FWType.NOISE_MASKING;
                case 3: return FWType.ANC;
                case 4: return FWType.BT_AUDIO;
                case 5: return FWType.Audio3D;
                case 6: return FWType.ARCH;
                case 7: return FWType.SOLNEREX;
                case 8: return FWType.SOLNEREX_SUB;
                case 9: return FWType.NUCOREFIRIN;
                case 10: return FWType.SOLNEREX_Adv;
                case 11: return FWType.SOLNEREX_SUB_Adv;
                default: return FWType.NUCORE;
            }
        }
        /// <summary>
        /// Gives the ID byte for each firmware type, matching GetFirmwareType. Types without a
        /// case, such as FAKE, UNKNOWN_FW and NoType, fall to 0, the same byte as BOOTLOADER, so
        /// they do not come back unchanged.
        /// </summary>
        public static byte GetFirmwareID(FWType val)
        {
            switch (val)
            {
                case FWType.BOOTLOADER: return 0x00;
                case FWType.NUCORE: return 0x01;
                case FWType.NOISE_MASKING: return 0x02;
                case FWType.ANC: return 0x03;
                case FWType.BT_AUDIO: return 0x04;
                case FWType.Audio3D: return 0x05;
                // ARCH_FW
                case FWType.ARCH: return 0x06;
                // SOLNEREX_FW
                case FWType.SOLNEREX: return 0x07;
                case FWType.SOLNEREX_SUB: return 0x08;
                case FWType.NUCOREFIRIN: return 0x09;
                case FWType.SOLNEREX_Adv: return 0x0A;
                case FWType.SOLNEREX_SUB_Adv: return 0x0B;
                default: return 0x00;
            }
        }
        /// <summary>
        /// Identifies firmware from the first five characters of a caption by comparing them, NULs
        /// included, with fixed five-character tags. A caption shorter than five is padded with
        /// NULs, so a tag of three or four letters matches only when those letters are followed by
        /// NULs. A caption whose first five slots are all NUL counts as NUCORE, only the first five
        /// characters matter, and no match gives UNKNOWN_FW.
        /// </summary>
        public static FWType GetFirmwareType_fromCaption(char[] caption)
        {
            char[] chrFW = new char[5];

            // Left all NUL, so it matches a blank caption.
            char[] chr_empty = new char[5];

            char[] chr_boot = new char[5];    // mantengo per retrocompatibilità
            chr_boot[0] = 'N';
            chr_boot[1] = 'B';
            chr_boot[2] = 'O';
            chr_boot[3] = 'O';
            chr_boot[4] = 'T';

            char[] chr_nucore = new char[5];  // mantengo per retrocompatibilità
            chr_nucore[0] = 'N';
            chr_nucore[1] = 'O';
            chr_nucore[2] = 'S';
            chr_nucore[3] = '\0';
            chr_nucore[4] = '\0';

            char[] chr_nm = new char[5];  // mantengo per retrocompatibilità
            chr_nm[0] = 'N';
            chr_nm[1] = 'M';
            chr_nm[2] = 'A';
            chr_nm[3] = '\0';
            chr_nm[4] = '\0';

            char[] chr_anc = new char[5]; // mantengo per retrocompatibilità
            chr_anc[0] = 'N';
            chr_anc[1] = 'A';
            chr_anc[2] = 'N';
            chr_anc[3] = 'C';
            chr_anc[4] = '\0';

            char[] chr_nbst = new char[5];    // mantengo per retrocompatibilità
            chr_nbst[0] = 'N';
            chr_nbst[1] = 'O';
            chr_nbst[2] = 'S';
            chr_nbst[3] = 'B';
            chr_nbst[4] = 'T';

            char[] chr_3d = new char[5];  // mantengo per retrocompatibilità
            chr_3d[0] = 'N';
            chr_3d[1] = 'A';
            chr_3d[2] = '3';
            chr_3d[3] = 'D';
            chr_3d[4] = '\0';

            char[] chr_arch = new char[5];  // NEW
            chr_arch[0] = 'N';
            chr_arch[1] = 'A';
            chr_arch[2] = 'R';
            chr_arch[3] = 'C';
            chr_arch[4] = 'H';

            char[] chr_fake = new char[5];    // mantengo per retrocompatibilità
            chr_fake[0] = 'F';
            chr_fake[1] = 'a';
            chr_fake[2] = 'k';
            chr_fake[3] = 'e';
            chr_fake[4] = '\0';

            char[] chr_solnerex = new char[5];    // NEW
            chr_solnerex[0] = 'N';
            chr_solnerex[1] = 'H';
            chr_solnerex[2] = 'D';
            chr_solnerex[3] = 'L';
            chr_solnerex[4] = 'S';

            char[] chr_solnerex_sub = new char[5];    // NEW
            chr_solnerex_sub[0] = 'N';
            chr_solnerex_sub[1] = 'H';
            chr_solnerex_sub[2] = 'D';
            chr_solnerex_sub[3] = 'S';
            chr_solnerex_sub[4] = 'B';

            char[] chr_infi = new char[5];    // NEW
            chr_infi[0] = 'N';
            chr_infi[1] = 'I';
            chr_infi[2] = 'N';
            chr_infi[3] = 'F';
            chr_infi[4] = 'I';

            // copia la stringa
            int lenmin = Math.Min(chrFW.Length, caption.Length);
            // Copies at most five characters; the rest of chrFW keeps its NULs, which is how the
            // shorter tags can compare equal.
            Array.Copy(caption, chrFW, lenmin);

            // SequenceEqual compares element by element over five characters each, so case matters
            // and a lower-case tag does not match.
            if (chrFW.SequenceEqual(chr_boot))
                return FWType.BOOTLOADER;
            else if (chrFW.SequenceEqual(chr_nucore))
                return FWType.NUCORE;
            else if (chrFW.SequenceEqual(chr_empty))
                return FWType.NUCORE;
            else if (chrFW.SequenceEqual(chr_arch))
                return FWType.ARCH;
            else if (chrFW.SequenceEqual(chr_nbst))
                return FWType.BT_AUDIO;
            else if (chrFW.SequenceEqual(chr_3d))
                return FWType.Audio3D;
            else if (chrFW.SequenceEqual(chr_nm))
                return FWType.NOISE_MASKING;
            else if (chrFW.SequenceEqual(chr_anc))
                return FWType.ANC;
            else if (chrFW.SequenceEqual(chr_solnerex))
                return FWType.SOLNEREX;
            else if (chrFW.SequenceEqual(chr_solnerex_sub))
                return FWType.SOLNEREX_SUB;
            else if (chrFW.SequenceEqual(chr_infi))
                return FWType.NUCOREFIRIN;
            else if (chrFW.SequenceEqual(chr_fake))
                return FWType.FAKE;
            else
                return FWType.UNKNOWN_FW;
        }
        /// <summary>
        /// Display name for each firmware type; UNKNOWN_FW gives "Unknown", while NoType and any
        /// other unlisted value give an empty string.
        /// </summary>
        public static string GetFirmwareString(FWType type)
        {
            switch (type)
            {
                case FWType.BOOTLOADER: return "Bootloader";
                case FWType.NUCORE: return "NUCore FW";
                case FWType.NOISE_MASKING: return "Noise Masking";
                case FWType.ANC: return "ANC";
                case FWType.BT_AUDIO: return "BTAudio FW";
                case FWType.Audio3D: return "Audio 3D";
                case FWType.FAKE: return "Fake FW";
                case FWType.ARCH: return "Arch FW";
                case FWType.SOLNEREX: return "SOLNEREX Loudspeaker";
                case FWType.SOLNEREX_SUB: return "SOLNEREX Subwoofer";
                case FWType.NUCOREFIRIN: return "NUCore FW (FIR IN)";
                case FWType.SOLNEREX_Adv: return "SOLNEREX Loudspeaker Adv";
                case FWType.SOLNEREX_SUB_Adv: return "SOLNEREX Subwoofer Adv";
                case FWType.UNKNOWN_FW: return "Unknown";
                default:
                    break;
            }
            return string.Empty;
        }
        /// <summary>
        /// Maps a raw status code: 4 and 7 mean Defect, and every other value, unexpected ones
        /// included, means QCPassed.
        /// </summary>
        public static SOLNEREXStatus GetSOLNEREXStatus(int status)
        {
            if (status == 4)
                return SOLNEREXStatus.Defect;
            else if (status == 7)
                return SOLNEREXStatus.Defect;
            else
                return SOLNEREXStatus.QCPassed;
        }
        /// <summary>
        /// Text for the two known states; any other value, such as one cast from an out-of-range
        /// int, gives "unknown".
        /// </summary>
        public static string GetSOLNEREXStatusDescription(SOLNEREXStatus status)
        {
            switch (status)
            {
                case SOLNEREXStatus.QCPassed: return "QC Passed";
                case SOLNEREXStatus.Defect: return "defect";
            }

            return "unknown";
        }
        /// <summary>
        /// Passes its arguments unchanged to CommonDef.ForwardBytes, so the effect on chunk_data is
        /// the one defined there.
        /// </summary>
        public static void ForwardBytes(byte[] chunk_data, int start, int read)
        {
            CommonDef.ForwardBytes(chunk_data, start, read);
        }
        /// <summary>
        /// Returns CommonDef.ForwardBits for the same arguments, with no extra checks here.
        /// </summary>
        public static ulong ForwardBits(byte[] data, int start, int size)
        {
            return CommonDef.ForwardBits(data, start, size);
        }
        /// <summary>
        /// Computes headroom in dB. The gain in dB becomes a linear factor, the peak voltage
        /// divided by it and by √2 gives an RMS voltage, that voltage is expressed in dBu against
        /// 0.7746 V, and the result is subtracted from out_lvl. Example: gain 0 dB, 10 V and
        /// out_lvl 20 give vrms ≈ 7.071, about 19.2 dBu, so about 0.8 dB.
        /// </summary>
        public static double GetHeadroom(double gain, double volt, double out_lvl)
        {
            // The gain parameter is reused for the linear factor, so +6 dB becomes about 2.0.
            gain = Math.Pow(10, gain / 20);
            double vrms = volt / gain / Math.Sqrt(2);     // la tensione l'ho sempre di picco, la converto in RMS
            double dbu = 20 * Math.Log10(vrms / 0.7746);  // converto in dBu
            double hr = out_lvl - dbu;
            return hr;
        }
        /// <summary>
        /// Maps 1 to true, 0 to false and any other int to null; Bool2Int reverses this three-state
        /// encoding.
        /// </summary>
        public static bool? Int2Bool(int tmp)
        {
            if (tmp == 1)
            {
                return true;
            }
            else if (tmp == 0)
            {
                return false;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Reverses Int2Bool, except that null always becomes 2, so 5 passed through Int2Bool comes
        /// back as 2, not 5.
        /// </summary>
        public static int Bool2Int(bool? tmp)
        {
            if (tmp == true)
            {
                return 1;
            }
            else if (tmp == false)
            {
                return 0;
            }
            else
            {
                return 2;
            }
        }
        // *************************************************************
        // Conversions for codec level
        public static string GetCodecUM_Caption(CodecUMEnum um)
        {
            // Caption for a codec level unit; every unit not named here, dBFwd and dBInv included,
            // is shown as "dBFS".
            if (um == CodecUMEnum.VoltRMS)
                return "Vrms";
            else if (um == CodecUMEnum.VoltPP)
                return "Vpp";
            else if (um == CodecUMEnum.dBu)
                return "dBu";
            else if (um == CodecUMEnum.dBV)
                return "dBV";
            else if (um == CodecUMEnum.watt)
                return "watt";
            else if (um == CodecUMEnum.VoltPeak)
                return "Vpeak";
            else
            {

                return "dBFS";
            }
        }
        public static int GetCodecUM_NumDigits(CodecUMEnum um)
        {
            // Two decimals for the voltage and power units, one for all dB-style units.
            if (um == CodecUMEnum.VoltRMS || um == CodecUMEnum.VoltPP || um == CodecUMEnum.VoltPeak || um == CodecUMEnum.watt)
                return 2;
            else
            {

                return 1;
            }
        }
        /// <summary>
        /// Converts a level between codec units by way of a reference sine. refval is that sine's
        /// peak, or its RMS when bValIsRMS is set, and it also marks 0 dB for dBFwd and dBInv. The
        /// method works out the sine's RMS and peak-to-peak values, then picks a formula by output
        /// unit and then by input unit. Watts use P = V² / load with V as RMS, and load defaults to
        /// 1. A unit pair with no branch returns val unchanged.
        /// </summary>
        public static double ConvertLevel(CodecUMEnum um_in, double val, CodecUMEnum um_out, double refval, double load = 1, bool bValIsRMS = false)
        {
            // decide il valore della sinusoide a seconda di quanto è il valore di riferimento
            double valrms = 0;
            // With bValIsRMS false and refval 1, valrms ≈ 0.7071 and valpp = 2; with it true,
            // valrms = 1 and valpp ≈ 2.828.
            double valpp = 0;
            if (bValIsRMS)
            {
                valrms = refval;
                valpp = 2 * refval * Math.Sqrt(2);
            }
            else
            {
                valrms = refval / Math.Sqrt(2);
                valpp = 2 * refval;
            }

            // dBFwd is the level in dB relative to the reference sine's matching measure, so
            // 0.7071 Vrms against a peak refval of 1 gives 0 dB.
            if (um_out == CodecUMEnum.dBFwd)
            {
                if (um_in == CodecUMEnum.dBFwd)
                    return val;
                else if (um_in == CodecUMEnum.dBInv)
                    return -val;
                else if (um_in == CodecUMEnum.VoltRMS)
                    return 20 * Math.Log10(val / valrms);
                else if (um_in == CodecUMEnum.VoltPP)
                    return 20 * Math.Log10(val / valpp);
                else if (um_in == CodecUMEnum.VoltPeak)
                    return 20 * Math.Log10(val / refval);
                else if (um_in == CodecUMEnum.dBu)
                    return 20 * Math.Log10(Math.Pow(10, val / 20) * 0.7746 / valrms);
                else if (um_in == CodecUMEnum.dBV)
                    return 20 * Math.Log10(Math.Pow(10, val / 20) * 1.0 / valrms);
                else if (um_in == CodecUMEnum.watt)
                    return 20 * Math.Log10(Math.Sqrt(val * load) / valrms);
            }
            else if (um_out == CodecUMEnum.dBInv)
            {
                // Each formula here is the negative of the matching dBFwd one, so +6 dB forward
                // reads as -6 dB inverted.
                if (um_in == CodecUMEnum.dBFwd)
                    return -val;
                else if (um_in == CodecUMEnum.dBInv)
                    return val;
                else if (um_in == CodecUMEnum.VoltRMS)
                    return -20 * Math.Log10(val / valrms);
                else if (um_in == CodecUMEnum.VoltPP)
                    return -20 * Math.Log10(val / valpp);
                else if (um_in == CodecUMEnum.VoltPeak)
                    return -20 * Math.Log10(val / refval);
                else if (um_in == CodecUMEnum.dBu)
                    return -20 * Math.Log10(Math.Pow(10, val / 20) * 0.7746 / valrms);
                else if (um_in == CodecUMEnum.dBV)
                    return -20 * Math.Log10(Math.Pow(10, val / 20) * 1.0 / valrms);
                else if (um_in == CodecUMEnum.watt)
                    return -20 * Math.Log10(Math.Sqrt(val * load) / valrms);
            }
            else if (um_out == CodecUMEnum.VoltRMS)
            {
                // dB inputs scale the reference RMS by 10^(dB/20). dBu and dBV ignore the
                // reference and use 0.7746 V and 1 V. Watts give sqrt(P · load), so 1 W into a
                // load of 8 is about 2.83 Vrms.
                if (um_in == CodecUMEnum.dBFwd)
                    return valrms * Math.Pow(10, val / 20);
                else if (um_in == CodecUMEnum.dBInv)
                    return valrms * Math.Pow(10, -val / 20);
                else if (um_in == CodecUMEnum.VoltRMS)
                    return val;
                else if (um_in == CodecUMEnum.VoltPP)
                    return val / valpp * valrms;
                else if (um_in == CodecUMEnum.VoltPeak)
                    return val / refval * valrms;
                else if (um_in == CodecUMEnum.dBu)
                    return Math.Pow(10, val / 20) * 0.7746;
                else if (um_in == CodecUMEnum.dBV)
                    return Math.Pow(10, val / 20) * 1.0;
                else if (um_in == CodecUMEnum.watt)
                    return Math.Sqrt(val * load);
            }
            else if (um_out == CodecUMEnum.VoltPP)
            {
                // Peak-to-peak results rescale an RMS value by valpp / valrms, which is 2√2 in
                // both reference modes. A peak input is simply doubled without the reference.
                if (um_in == CodecUMEnum.dBFwd)
                    return valpp * Math.Pow(10, val / 20);
                else if (um_in == CodecUMEnum.dBInv)
                    return valpp * Math.Pow(10, -val / 20);
                else if (um_in == CodecUMEnum.VoltRMS)
                    return val / valrms * valpp;
                else if (um_in == CodecUMEnum.VoltPP)
                    return val;
                else if (um_in == CodecUMEnum.VoltPeak)
                    return val * 2;
                else if (um_in == CodecUMEnum.dBu)
                    return Math.Pow(10, val / 20) * 0.7746 / valrms * valpp;
                else if (um_in == CodecUMEnum.dBV)
                    return Math.Pow(10, val / 20) * 1.0 / valrms * valpp;
                else if (um_in == CodecUMEnum.watt)
                    return Math.Sqrt(val * load) / valrms * valpp;
            }
            else if (um_out == CodecUMEnum.VoltPeak)
            {
                // Peak results scale an RMS value by refval / valrms, which is √2 when bValIsRMS
                // is false and 1 when it is true. A peak-to-peak input is halved directly.
                if (um_in == CodecUMEnum.dBFwd)
                    return refval * Math.Pow(10, val / 20);
                else if (um_in == CodecUMEnum.dBInv)
                    return refval * Math.Pow(10, -val / 20);
                else if (um_in == CodecUMEnum.VoltRMS)
                    return val / valrms * refval;
                else if (um_in == CodecUMEnum.VoltPP)
                    return val / 2;
                else if (um_in == CodecUMEnum.VoltPeak)
                    return val;
                else if (um_in == CodecUMEnum.dBu)
                    return Math.Pow(10, val / 20) * 0.7746 / valrms * refval;
                else if (um_in == CodecUMEnum.dBV)
                    return Math.Pow(10, val / 20) * 1.0 / valrms * refval;
                else if (um_in == CodecUMEnum.watt)
                    return Math.Sqrt(val * load) / valrms * refval;
            }
            else if (um_out == CodecUMEnum.dBu)
            {
                // dBu results are 20·log10 of the RMS voltage over 0.7746 V, so a dBV input of 0
                // becomes about 2.22 dBu.
                if (um_in == CodecUMEnum.dBFwd)
                    return 20 * Math.Log10(valrms * Math.Pow(10, val / 20) / 0.7746);
                else if (um_in == CodecUMEnum.dBInv)
                    return 20 * Math.Log10(valrms * Math.Pow(10, -val / 20) / 0.7746);
                else if (um_in == CodecUMEnum.VoltRMS)
                    return 20 * Math.Log10(val / 0.7746);
                else if (um_in == CodecUMEnum.VoltPP)
                    return 20 * Math.Log10(val / valpp * valrms / 0.7746);
                else if (um_in == CodecUMEnum.VoltPeak)
                    return 20 * Math.Log10(val / refval * valrms / 0.7746);
                else if (um_in == CodecUMEnum.dBu)
                    return val;
                else if (um_in == CodecUMEnum.dBV)
                    return 20 * Math.Log10(Math.Pow(10, val / 20) / 0.7746);
                else if (um_in == CodecUMEnum.watt)
                    return 20 * Math.Log10(Math.Sqrt(val * load) / 0.7746);
            }
            else if (um_out == CodecUMEnum.dBV)
            {
                // dBV results use 1 V as the reference, so the "/ 1" terms change nothing; 0 dBu
                // gives about -2.22 dBV.
                if (um_in == CodecUMEnum.dBFwd)
                    return 20 * Math.Log10(valrms * Math.Pow(10, val / 20) / 1);
                else if (um_in == CodecUMEnum.dBInv)
                    return 20 * Math.Log10(valrms * Math.Pow(10, -val / 20) / 1);
                else if (um_in == CodecUMEnum.VoltRMS)
                    return 20 * Math.Log10(val / 1);
                else if (um_in == CodecUMEnum.VoltPP)
                    return 20 * Math.Log10(val / valpp * valrms / 1);
                else if (um_in == CodecUMEnum.VoltPeak)
                    return 20 * Math.Log10(val / refval * valrms / 1);
                else if (um_in == CodecUMEnum.dBu)
                    return 20 * Math.Log10(Math.Pow(10, val / 20) * 0.7746);
                else if (um_in == CodecUMEnum.dBV)
                    return val;
                else if (um_in == CodecUMEnum.watt)
                    return 20 * Math.Log10(Math.Sqrt(val * load) / 1);
            }
            else if (um_out == CodecUMEnum.watt)
            {
                // Each case first finds the RMS voltage and then returns V² / load, so 10 Vrms
                // into 4 gives 25 W; with the default load of 1, watts equal V² numerically.
                if (um_in == CodecUMEnum.dBFwd)
                {
                    double v1 = valrms * Math.Pow(10, val / 20);
                    return v1 * v1 / load;
                }
                else if (um_in == CodecUMEnum.dBInv)
                {
                    double v1 = valrms * Math.Pow(10, -val / 20);
                    return v1 * v1 / load;
                }
                else if (um_in == CodecUMEnum.VoltRMS)
                {
                    return val * val / load;
                }
                else if (um_in == CodecUMEnum.VoltPP)
                {
                    double v1 = val / valpp * valrms;
                    return v1 * v1 / load;
                }
                else if (um_in == CodecUMEnum.VoltPeak)
                {
                    double v1 = val / refval * valrms;
                    return v1 * v1 / load;
                }
                else if (um_in == CodecUMEnum.dBu)
                {
                    double v1 = Math.Pow(10, val / 20) * 0.7746;
                    return v1 * v1 / load;
                }
                else if (um_in == CodecUMEnum.dBV)
                {
                    double v1 = Math.Pow(10, val / 20) * 1.0;
                    return v1 * v1 / load;
                }
                else if (um_in == CodecUMEnum.watt)
                {
                    return val;
                }

            }

            // Reached only when no branch above handled the pair; the input comes back untouched.
            return val;
        }
        // *************************************************************
        // Conversions for temp
        public static double ConvertTemp(UMTemp um_in, double val, UMTemp um_out)
        {
            // Converts between Celsius and Fahrenheit with F = 1.8·C + 32 and its inverse, so 25
            // °C gives 77 °F and 212 °F gives 100 °C. The same unit in and out, or any other pair,
            // returns val unchanged.
            if (um_out == UMTemp.celsius)
            {
                if (um_in == UMTemp.celsius)
                    return val;
                else if (um_in == UMTemp.fahrenheit)
                    return (val - 32.0) / 1.8;
            }
            else if (um_out == UMTemp.fahrenheit)
            {
                if (um_in == UMTemp.celsius)
                    return 1.8 * val + 32.0;
                else if (um_in == UMTemp.fahrenheit)
                    return val;
            }

            return val;
        }
        // *************************************************************
        // Conversions for delay
        public static double ConvertDelay(UMType um_in, double val, UMType um_out, double SR = 0)
        {
            // Converts a delay between units, where reference is seconds. Milliseconds are divided
            // by 1000, metres by 343.7 (so 343.7 m is one second), feet go through 0.3048 m each,
            // and samples are divided by SR. Example: 10 ms to metres is 10 · 343.7 / 1000 = 3.437
            // m.
            if (um_out == UMType.reference)
            {
                if (um_in == UMType.reference)
                    return val;
                else if (um_in == UMType.msec)
                    return val / 1000;
                else if (um_in == UMType.meter)
                    return val / 343.7;
                else if (um_in == UMType.feet)
                    return 0.3048 * val / 343.7;
                else if (um_in == UMType.samples)
                {
                    // With SR 0 a division would not be possible, so the sample count is returned
                    // as if SR were 1; the metre, feet and msec branches below do the same.
                    if (SR != 0)
                        return (val / SR);          // secondi
                    else
                        return (val);
                }
            }
            else if (um_out == UMType.meter)
            {
                if (um_in == UMType.reference)
                    return (val * 343.7);
                else if (um_in == UMType.msec)
                    return (val * 343.7 / 1000);
                else if (um_in == UMType.meter)
                    return (val);
                else if (um_in == UMType.feet)
                    return (val * 0.3048);
                else if (um_in == UMType.samples)
                {
                    if (SR != 0)
                        return (val * 343.7 / SR);
                    else
                        return (val * 343.7);
                }
            }
            else if (um_out == UMType.feet)
            {
                if (um_in == UMType.reference)
                    return (val * 343.7 / 0.3048);
                else if (um_in == UMType.msec)
                    return (val * 343.7 / 1000 / 0.3048);
                else if (um_in == UMType.meter)
                    return (val / 0.3048);
                else if (um_in == UMType.feet)
                    return (val);
                else if (um_in == UMType.samples)
                {
                    if (SR != 0)
                        return (val * 343.7 / (0.3048 * SR));
                    else
                        return (val * 343.7 / 0.3048);
                }
            }
            else if (um_out == UMType.msec)
            {
                if (um_in == UMType.reference)
                    return (val * 1000);
                else if (um_in == UMType.msec)
                    return (val);
                else if (um_in == UMType.meter)
                    return (val * 1000 / 343.7);
                else if (um_in == UMType.feet)
                    return (val * 1000 * 0.3048 / 343.7);
                else if (um_in == UMType.samples)
                {
                    if (SR != 0)
                        return (val * 1000 / SR);
                    else
                        return (val * 1000);
                }
            }
            else if (um_out == UMType.samples)
            {
                // Sample outputs are truncated to whole samples after adding EPSILON, so a product
                // such as 479.99999 from rounding still gives 480, not 479. Example: 10 ms at
                // 48000 Hz is 480 samples. With SR left at 0, every non-sample input gives 0
                // samples, and negative results truncate toward zero.
                double EPSILON = 0.0001;
                if (um_in == UMType.reference)
                    return (int)(val * SR + EPSILON);
                else if (um_in == UMType.msec)
                    return (int)(val * SR / 1000 + EPSILON);
                else if (um_in == UMType.meter)
                    return (int)(val * SR / 343.7 + EPSILON);
                else if (um_in == UMType.feet)
                    return (int)(0.3048 * val * SR / 343.7 + EPSILON);
                else if (um_in == UMType.samples)
                    return (int)val;
            }

            // Any unit pair without a branch returns val unchanged.
            return val;
        }
        // NEW
        public static int SRenum2SRval(SampleRateEnum sr)
        {
            // Gives the rate in Hz for each sample-rate enum member; unlisted values fall back to
            // 48000.
            switch (sr)
            {
                case SampleRateEnum._48000:
                    return 48000;
                case SampleRateEnum._96000:
                    return 96000;
                case SampleRateEnum._32000:
                    return 32000;
                case SampleRateEnum._16000:
                    return 16000;
                case SampleRateEnum._8000:
                    return 8000;
                case SampleRateEnum._4000:
                    return 4000;
                case SampleRateEnum._192000:
                    return 192000;
                case SampleRateEnum._384000:
                    return 384000;
                default:
                    return 48000;
            }
        }
        // NEW
        public static int FSenum2FSval(FrameSizeEnum fs)
        {
            // Frame-size enum to sample count, powers of two from 1 to 512; any other value counts
            // as 128.
            switch (fs)
            {
                case FrameSizeEnum._1:
                    return 1;
                case FrameSizeEnum._2:
                    return 2;
                case FrameSizeEnum._4:
                    return 4;
                case FrameSizeEnum._8:
                    return 8;
                case FrameSizeEnum._16:
                    return 16;
                case FrameSizeEnum._32:
                    return 32;
                case FrameSizeEnum._64:
                    return 64;
                case FrameSizeEnum._128:
                    return 128;
                case FrameSizeEnum._256:
                    return 256;
                case FrameSizeEnum._512:
                    return 512;
                default:
                    return 128;
            }
        }
        // NEW
        public static SampleRateEnum SRval2SRenum(int sr)
        {
            // Only 48000 and 96000 map back to their own members. Every other rate, including
            // 32000 or 192000 that SRenum2SRval can produce, becomes _48000, so the two methods
            // reverse each other only for those two rates.
            switch (sr)
            {
                case 48000:
                    return SampleRateEnum._48000;
                case 96000:
                    return SampleRateEnum._96000;
                default:
                    return SampleRateEnum._48000;
            }
        }
        // NEW
        public static FrameSizeEnum FSval2FSenum(int fs)
        {
            // Reverses FSenum2FSval for the ten power-of-two sizes; any other number, such as 100,
            // becomes _128.
            switch (fs)
            {
                case 1:
                    return FrameSizeEnum._1;
                case 2:
                    return FrameSizeEnum._2;
                case 4:
                    return FrameSizeEnum._4;
                case 8:
                    return FrameSizeEnum._8;
                case 16:
                    return FrameSizeEnum._16;
                case 32:
                    return FrameSizeEnum._32;
                case 64:
                    return FrameSizeEnum._64;
                case 128:
                    return FrameSizeEnum._128;
                case 256:
                    return FrameSizeEnum._256;
                case 512:
                    return FrameSizeEnum._512;
                default:
                    return FrameSizeEnum._128;
            }
        }
        /// <summary>
        /// Parses the two characters starting at start as one hex byte, so 'F','0' give 240, in
        /// either case. The array must hold start + 2 characters, and both must be hex digits, or
        /// the string constructor or Convert.ToByte throws.
        /// </summary>
        public static byte Hex2Byte(char[] vect, int start)
        {
            string tmp = new string(vect, start, 2);
            return Convert.ToByte(tmp, 16);
        }
        /// <summary>
        /// Four-character counterpart that reads a 16-bit value, so "1A2B" gives 6699.
        /// </summary>
        public static ushort Hex2Short(char[] vect, int start)
        {
            string tmp = new string(vect, start, 4);
            return Convert.ToUInt16(tmp, 16);
        }

        /// <summary>
        /// Spreads up to n characters of str over a new array of 2n slots, with character i at
        /// index 2i and the odd slots left NUL. Example: "AB" with n 3 gives A, NUL, B, NUL, NUL,
        /// NUL. Whatever tchar held before is replaced; TCHAR2String reads back the even slots.
        /// </summary>
        public static void String2TCHAR(string str, int n, ref char[] tchar)
        {
            // versione per windows
            tchar = new char[2 * n];
            char[] keyString = str.ToCharArray();
            int nn = Math.Min(n, keyString.Length);
            for (int i = 0; i < nn; i++)
            {
                tchar[2 * i] = keyString[i];
            }

        }

        /// <summary>
        /// Gathers the characters at even indexes of tchar into a string of exactly n characters,
        /// NUL-padded at the end. It expects the 2n-slot layout that String2TCHAR writes.
        /// </summary>
        public static void TCHAR2String(char[] tchar, int n, ref string str)
        {
            // versione per windows
            char[] chrtmp = new char[n];
            int nn = Math.Min(n, tchar.Length);
            for (int i = 0; i < nn; i++)
            {
                chrtmp[i] = tchar[2 * i];
            }
            str = new string(chrtmp); // il trim lo faccio fuori

            /* STRINGHE UTF8
             * utf8 encodes the 26 letters of the Latin alphabet
             * plus the ten numeric digits 
             * plus punctuation and other symbols card commonly used in programming as a single byte; 
             * each is encoded exactly the same as in ASCII. (ASCII character utf8 keeps ordinal = ascii value)
             */
        }

        /// <summary>
        /// Prints the first four bytes in dotted decimal; any further bytes are ignored.
        /// </summary>
        public static string ConvertIP2String(byte[] ip)
        {
            return ip[0] + "." + ip[1] + "." + ip[2] + "." + ip[3];
        }
        /// <summary>
        /// Finds state in Defines.filterStateOrder by linear search. A state not in the table
        /// returns 0, the same as the first entry, so a miss cannot be told apart from a hit at
        /// index 0.
        /// </summary>
        public static int FilterState_State2Idx(FilterShapeCtrlState state)
        {
            for (int i = 0; i < Defines.filterStateOrder.Length; i++)
            {
                if (Defines.filterStateOrder[i] == state)
                    return i;
            }
            return 0;
        }
        /// <summary>
        /// Reverse lookup with bounds checks: indexes below 0 or past the table give Empty instead
        /// of throwing.
        /// </summary>
        public static FilterShapeCtrlState FilterState_Idx2State(int idx)
        {
            int len = Defines.filterStateOrder.Length;
            if (idx < 0)
                return FilterShapeCtrlState.Empty;
            if (idx >= len)
                return FilterShapeCtrlState.Empty;

            return Defines.filterStateOrder[idx];
        }
        /// <summary>
        /// Maps the four shapes that have a control state (all-pass, band-pass, low-pass,
        /// high-pass) to it; every other shape gives Empty.
        /// </summary>
        public static FilterShapeCtrlState FilterState_Shape2State(FilterShape shape)
        {
            if (shape == FilterShape.FS_APF)
                return FilterShapeCtrlState.AP;
            else if (shape == FilterShape.FS_BPF)
                return FilterShapeCtrlState.BP;
            else if (shape == FilterShape.FS_LPF)
                return FilterShapeCtrlState.LP;
            else if (shape == FilterShape.FS_HPF)
                return FilterShapeCtrlState.HP;

            return FilterShapeCtrlState.Empty;
        }
        /// <summary>
        /// Reverses FilterState_Shape2State. Empty and any other state give default(FilterShape),
        /// the enum's zero value.
        /// </summary>
        public static FilterShape FilterState_State2Shape(FilterShapeCtrlState state)
        {
            if (state == FilterShapeCtrlState.AP)
                return FilterShape.FS_APF;
            else if (state == FilterShapeCtrlState.BP)
                return FilterShape.FS_BPF;
            else if (state == FilterShapeCtrlState.LP)
                return FilterShape.FS_LPF;
            else if (state == FilterShapeCtrlState.HP)
                return FilterShape.FS_HPF;

            return default(FilterShape);
        }
        // legge una stringa

        public static int ReadRegKey(string ValueName, ref string str)
        {
            // Reads a string value from a fixed subkey under HKEY_CURRENT_USER and returns its
            // length. When the key is missing, str keeps what the caller passed in. When only the
            // value is missing, Convert.ToString turns the null into an empty string and the
            // result is 0.
            RegistryKey rk;
            rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Talrotor\\veltaVik");
            if (rk != null)
            {
                str = Convert.ToString(rk.GetValue(ValueName));
                // The key is closed right after the single read; this overload opens it read-only.
                rk.Close();
            }
            return str.Length;
        }

        /// <summary>
        /// Reads a QWORD value from the same subkey. It returns def_value when the key or the value
        /// is missing, or when the value is stored with another type. The BitConverter round trip
        /// yields the same Int64 as the cast.
        /// </summary>
        public static Int64 ReadRegKey(string ValueName, Int64 def_value)
        {
            Int64 val = def_value;
            RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Talrotor\\veltaVik", true);
            if (rk != null)
            {
                object obj = rk.GetValue(ValueName);
                if (obj is System.Int64)
                    val = BitConverter.ToInt64(BitConverter.GetBytes((Int64)obj), 0);
                rk.Close();
            }
            return val;
        }
        /// <summary>
        /// DWORD variant. The registry returns a 32-bit value as Int32, and the BitConverter round
        /// trip reads its bits as UInt32, so a stored -1 becomes 4294967295. Any other type, or a
        /// missing key, gives def_value.
        /// </summary>
        public static UInt32 ReadRegKey(string ValueName, UInt32 def_value)
        {
            UInt32 val = def_value;
            RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Talrotor\\veltaVik", true);
            if (rk != null)
            {
                object obj = rk.GetValue(ValueName);
                if (obj is System.Int32)
                    val = BitConverter.ToUInt32(BitConverter.GetBytes((Int32)obj), 0);

                rk.Close();
            }
            return val;
        }
        // NEW REV 455
        public static uint CreatePresetID()
        {
            // Builds a 32-bit preset ID from the local clock. From the lowest bit up it packs
            // second, minute, hour, day, month and year minus 2015 into fields of 6, 6, 5, 5, 4
            // and 4 bits. Example: second 30, minute 20, hour 10, day 15, month 3 and year offset
            // 9 give 30 + 1280 + 40960 + 1966080 + 12582912 + 603979776 = 618571038. Two calls in
            // the same second give the same ID, and the year field repeats every 16 years.
            uint uu1 = 0;
            DateTime ct = DateTime.Now;
            return (uint)(uu1 + ((ct.Second & 0b111111)) +
                ((ct.Minute & 0b111111) << 6) +
                ((ct.Hour & 0b11111) << 12) +
                ((ct.Day & 0b11111) << 17) +
                (((ct.Month) & 0b1111) << 22) +
                (((ct.Year - 2015) & 0b1111) << 26)
                );
            // primi 6 bit: secondi (min = 0, max = 59)
            // 2^6 = 64 quindi va bene fino a 63
            // secondi 6 bit: minuti (min = 0, max = 59)
            // successivi 5 bit: ore (min = 0, max = 23)
            // 2^5 = 32 quindi va bene anche fino a 31
            // successivi 5 bit: giorno (min = 1, max = 31)
            // successivi 4 bit: mese (min = 0, max = 11) 
            // 2^4 = 16 quindi va bene anche fino a 15
            // ultimi 4 bit: anno      (scelgo un min = 2015 e un max = 2031)

            // prossimi anni (2032)?
            // dovranno cambiare le libererie
        }
        /// <summary>
        /// Groups codec channel types into pin display states: Analog is Normal, AESEBU, SPDIF, I2S
        /// and PWM share Digital, and Bluetooth and the last named type each have their own state.
        /// Unlisted types default to Normal.
        /// </summary>
        public static PinObjStatus GetPinObjStatus(CodecChType type)
        {
            switch (type)
            {
                case CodecChType.Analog:
                    return PinObjStatus.Normal;
                case CodecChType.AESEBU:
                    return PinObjStatus.Digital;
                case CodecChType.SPDIF:
                    return PinObjStatus.Digital;
                case CodecChType.I2S:
                    return PinObjStatus.Digital;
                case CodecChType.PWM:
                    return PinObjStatus.Digital;
                case CodecChType.Bluetooth:
                    return PinObjStatus.Bluetooth;
                case CodecChType.Dante:
                    return PinObjStatus.Dante;
                default:
                    break;
            }
            return PinObjStatus.Normal;
        }
        /// <summary>
        /// Classifies an EQ filter type by prototype: the six plain PEQ types are Butterworth,
        /// their _T counterparts are Chebyshev1, and any other type is Undefined.
        /// </summary>
        public static EQProt GetPrototypeFromType(EQFilterType type)
        {
            if (type == PEQFilterType.PEQ_None20 ||
                type == PEQFilterType.PEQ_Pass20 ||
                type == PEQFilterType.PEQ_BP20 ||
                type == PEQFilterType.PEQ_Notch20 ||
                type == PEQFilterType.PEQ_Shelving12 ||
                type == PEQFilterType.PEQ_Shelving20)
            {
                return EQProt.Butterworth;

            }
            else if (type == PEQFilterType.PEQ_None20_T ||
                type == PEQFilterType.PEQ_Pass20_T ||
                type == PEQFilterType.PEQ_BP20_T ||
                type == PEQFilterType.PEQ_Notch20_T ||
                type == PEQFilterType.PEQ_Shelving12_T ||
                type == PEQFilterType.PEQ_Shelving20_T)
            {
                return EQProt.Chebyshev1;
            }
            return EQProt.Undefined;
        }
        /// <summary>
        /// Returns the band count for an EQ type; the combined PEQ and PhEQ types add both counts,
        /// and any other type gives 0. If vBand is not null it is replaced by a new array of
        /// CommonDef.NUMBAND_EQDSP flags, with the first num_bands entries true. A null vBand stays
        /// null, so a caller can ask for the count alone.
        /// </summary>
        public static int EnableBandVector(EQType type, ref bool[] vBand)
        {
            int num_bands = 0;
            if (type == EQType.GEQ)
            {
                num_bands = CommonDef.NUMBAND_GEQ30;
            }
            else if (type == EQType.PEQ_5Band)
            {
                num_bands = CommonDef.NUMBAND_PEQ5;
            }
            else if (type == EQType.PEQ_10Band)
            {
                num_bands = CommonDef.NUMBAND_PEQ10;
            }
            else if (type == EQType.PhEQ)
            {
                num_bands = CommonDef.NUMBAND_PhEQ;
            }
            else if (type == EQType.PEQ_10Band_PhEQ || type == EQType.PEQ_10Band_PhEQ_SLIDER)
            {
                num_bands = CommonDef.NUMBAND_PEQ10 + CommonDef.NUMBAND_PhEQ;
            }

            if (vBand != null)
            {
                // The old array's contents are dropped, and the new array must hold at least
                // num_bands entries.
                vBand = new bool[CommonDef.NUMBAND_EQDSP];
                for (int i = 0; i < num_bands; i++)
                    vBand[i] = true;
            }
            return num_bands;
        }
        /// <summary>
        /// Moves a filter type to the same kind under the other prototype: Butterworth removes the
        /// _T variant and Chebyshev1 adds it. A type already in the target form, a type outside the
        /// six pairs, or any other prototype leaves type unchanged, so calling it with the current
        /// prototype has no effect.
        /// </summary>
        public static void ChangeEQTypeByPrototype(EQProt new_prot, ref EQFilterType type)
        {
            if (new_prot == EQProt.Butterworth)
            {
                if (type == PEQFilterType.PEQ_None20_T)
                    type = PEQFilterType.PEQ_None20;
                else if (type == PEQFilterType.PEQ_Pass20_T)
                    type = PEQFilterType.PEQ_Pass20;
                else if (type == PEQFilterType.PEQ_BP20_T)
                    type = PEQFilterType.PEQ_BP20;
                else if (type == PEQFilterType.PEQ_Notch20_T)
                    type = PEQFilterType.PEQ_Notch20;
                else if (type == PEQFilterType.PEQ_Shelving12_T)
                    type = PEQFilterType.PEQ_Shelving12;
                else if (type == PEQFilterType.PEQ_Shelving20_T)
                    type = PEQFilterType.PEQ_Shelving20;

            }
            else if (new_prot == EQProt.Chebyshev1)
            {
                if (type == PEQFilterType.PEQ_None20)
                    type = PEQFilterType.PEQ_None20_T;
                else if (type == PEQFilterType.PEQ_Pass20)
                    type = PEQFilterType.PEQ_Pass20_T;
                else if (type == PEQFilterType.PEQ_BP20)
                    type = PEQFilterType.PEQ_BP20_T;
                else if (type == PEQFilterType.PEQ_Notch20)
                    type = PEQFilterType.PEQ_Notch20_T;
                else if (type == PEQFilterType.PEQ_Shelving12)
                    type = PEQFilterType.PEQ_Shelving12_T;
                else if (type == PEQFilterType.PEQ_Shelving20)
                    type = PEQFilterType.PEQ_Shelving20_T;
            }
        }
        /// <summary>
        /// Designs FIR taps into param according to param.system.method by calling the matching
        /// DSPWrapper routine. Windowing either rebuilds a custom filter from loaded taps or
        /// designs a system filter. The other three methods clear the custom choice and loaded
        /// taps, take back the decimation factor and actual length through ref arguments, and store
        /// the wrapper's error code. An unknown method changes nothing.
        /// </summary>
        public static void DesignFIRFilter(FIRChannelParams param, int SampleRate)
        {
            if (param.system.method == FIRFilterDesign.FIRFILTDESIGN_WINDOWING)
            {
                // bUseCustom is nullable, and only an explicit true selects the custom path; null
                // and false both design the system filter.
                if (param.bUseCustom.HasValue && param.bUseCustom == true)
                {
                    DSPWrapper.DesignCustomFIRFilter_Wrapper((int)param.custom.original_decf, (int)param.custom.decf,
                        param.custom.len, ref param.custom.bUpdate, param.custom.taps_dec,
                        param.custom.taps_loaded, SampleRate);
                    // The display copy takes as many taps as taps_display holds, so taps_dec must
                    // be at least that long.
                    Array.Copy(param.custom.taps_dec, param.custom.taps_display, param.custom.taps_display.Length);
                    // The smoothing depends on this exact file name and changes only the display
                    // copy, not taps_dec.
                    if (param.custom.file_name == "Percept Filter")
                    {
                        // apply a little bit of smoothing
                        DSPWrapper.SmoothIR_Wrapper(param.custom.taps_display, param.custom.taps_display.Length, 6);
                    }
                }
                else
                {
                    DSPWrapper.DesignWindowingFIRFilter_Wrapper(param.system.shape, param.system.win_type,
                        (int)param.system.decf, (int)param.system.len, param.system.freq1,
                        param.system.freq2, param.system.taps_dec, SampleRate);
                    // The windowing design returns no code, so its error is set to OK; the custom
                    // branch above leaves the stored error as it was.
                    param.system.error = FIRFilterError.FIRFILTERERR_OK;
                }
            }
            else if (param.system.method == FIRFilterDesign.FIRFILTDESIGN_PARKSMC)
            {
                // Clearing the custom choice means a later windowing call designs the system
                // filter unless bUseCustom is set to true again.
                param.bUseCustom = null;
                param.custom.taps_loaded = null;
                // decf and len go in as 1 and the requested length and come back with the values
                // the designer chose; len_accurate keeps the actual length apart from the
                // requested len.
                int decf = 1;
                int len = (int)param.system.len;
                param.system.error = DSPWrapper.DesignParksMcClellanFIRFilter_Wrapper(param.system.shape, param.system.pm_type,
                    ref decf, ref len, param.system.max_len,
                    param.system.freq1, param.system.freq2, param.system.tBand,
                    param.system.ripple_pass, param.system.ripple_stop, param.system.ripple_fixed,
                    (int)param.system.slope_fixed, param.system.taps_dec, SampleRate);
                param.system.decf = (FIRFilterDec)decf;
                param.system.len_accurate = len;
            }
            else if (param.system.method == FIRFilterDesign.FIRFILTDESIGN_IFIR)
            {
                param.bUseCustom = null;
                param.custom.taps_loaded = null;
                int decf = 1;
                int len = (int)param.system.len;
                int firlen1 = 0;
                int firlen2 = 0;
                int Lfact = 0;
                // The IFIR design also returns its two stage lengths and its L factor, which are
                // stored next to the decimation and length.
                param.system.error = DSPWrapper.DesignIFIRFilter_Wrapper(param.system.shape, ref decf, ref len, param.system.max_len,
                    param.system.freq1, param.system.freq2, param.system.freq1_stop, param.system.freq2_stop,
                    param.system.ripple_pass, param.system.ripple_stop, ref firlen1, ref firlen2, ref Lfact,
                    param.custom.taps_dec, SampleRate);
                param.system.decf = (FIRFilterDec)decf;
                param.system.len_accurate = len;
                param.system.IFIR_firlen1 = firlen1;
                param.system.IFIR_firlen2 = firlen2;
                param.system.IFIR_Lfact = Lfact;
            }
            else if (param.system.method == FIRFilterDesign.FIRFILTDESIGN_EIGEN)
            {
                param.bUseCustom = null;
                param.custom.taps_loaded = null;
                int decf = 1;
                int len = (int)param.system.len;
                // The eigen design uses only the second edge frequency, its stop edge and the
                // eigen_alpha weight.
                param.system.error = DSPWrapper.DesignEigenFIRFilter_Wrapper(param.system.shape, ref decf, ref len,
                    param.system.max_len,
                    param.system.freq2, param.system.freq2_stop, param.system.eigen_alpha,
                    param.system.taps_dec, SampleRate);
                param.system.decf = (FIRFilterDec)decf;
                param.system.len_accurate = len;
            }
        }
        // CAMBIATO CON LA rev 0.3.99
        public static void DesignEqBank(EQType curr_eq, EQChannelParams param, int SampleRate)
        {
            // Fills param.taps with six coefficients per band for the given EQ type and sets
            // param.nSez to the number of bands. The graphic EQ designs every band at the fixed
            // centre frequencies in Defines.freqC and has no enable flag. The PEQ and PhEQ banks
            // design enabled bands through DesignParametric_Wrapper and write the 1, 0, 0, 1, 0, 0
            // pattern for disabled ones. An EQ type with no branch leaves taps and nSez untouched.
            if (curr_eq == EQType.GEQ)
            {
                param.nSez = CommonDef.NUMBAND_GEQ30;
                for (int n = 0; n < (int)CommonDef.NUMBAND_GEQ30; n++)
                {
                    // Each band is designed into a fresh six-element buffer and copied to offset
                    // 6·n, so band 3 fills taps[18] to taps[23].
                    double[] taps2 = new double[6];
                    DSPWrapper.DesignParametricBJ_Wrapper(Defines.freqC[n],
                        param.geq30[n].gain, taps2, SampleRate);
                    Array.Copy(taps2, 0, param.taps, 6 * n, 6);
                }
            }
            else if (curr_eq == EQType.PEQ_5Band)
            {
                param.nSez = CommonDef.NUMBAND_PEQ5;
                for (int n = 0; n < (int)CommonDef.NUMBAND_PEQ5; n++)
                {
                    if (param.peq5[n].enable)
                    {
                        double[] taps2 = new double[6];
                        DSPWrapper.DesignParametric_Wrapper(param.peq5[n].type,
                            param.peq5[n].freq, param.peq5[n].gain, param.peq5[n].Q, param.peq5[n].ripple,
                            param.speaker_freq, param.speaker_q, taps2, SampleRate);
                        Array.Copy(taps2, 0, param.taps, 6 * n, 6);
                    }
                    else
                    {
                        // A disabled band gets the same pattern InitSOS writes, replacing any
                        // coefficients an earlier call designed for it.
                        param.taps[6 * n + 0] = 1.0;
                        param.taps[6 * n + 1] = 0.0;
                        param.taps[6 * n + 2] = 0.0;
                        param.taps[6 * n + 3] = 1.0;
                        param.taps[6 * n + 4] = 0.0;
                        param.taps[6 * n + 5] = 0.0;
                    }
                }
            }
            else if (curr_eq == EQType.PEQ_10Band)
            {
                param.nSez = CommonDef.NUMBAND_PEQ10;
                for (int n = 0; n < (int)CommonDef.NUMBAND_PEQ10; n++)
                {
                    if (param.peq10[n].enable)
                    {
                        double[] taps2 = new double[6];
                        DSPWrapper.DesignParametric_Wrapper(param.peq10[n].type,
                            param.peq10[n].freq, param.peq10[n].gain, param.peq10[n].Q, param.peq10[n].ripple,
                            param.speaker_freq, param.speaker_q, taps2, SampleRate);
                        Array.Copy(taps2, 0, param.taps, 6 * n, 6);
                    }
                    else
                    {
                        param.taps[6 * n + 0] = 1.0;
                        param.taps[6 * n + 1] = 0.0;
                        param.taps[6 * n + 2] = 0.0;
                        param.taps[6 * n + 3] = 1.0;
                        param.taps[6 * n + 4] = 0.0;
                        param.taps[6 * n + 5] = 0.0;
                    }
                }
            }
            else if (curr_eq == EQType.PhEQ)
            {
                param.nSez = CommonDef.NUMBAND_PhEQ;
                for (int n = 0; n < (int)CommonDef.NUMBAND_PhEQ; n++)
                {
                    if (param.pheq[n].enable)
                    {
                        // Phase bands pass angle in the gain slot and zeros for ripple, speaker
                        // frequency and Q.
                        double[] taps2 = new double[6];
                        DSPWrapper.DesignParametric_Wrapper(param.pheq[n].type,
                            param.pheq[n].freq, param.pheq[n].angle, param.pheq[n].Q, 0f, 0f, 0f, taps2, SampleRate);
                        Array.Copy(taps2, 0, param.taps, 6 * n, 6);
                    }
                    else
                    {
                        param.taps[6 * n + 0] = 1.0;
                        param.taps[6 * n + 1] = 0.0;
                        param.taps[6 * n + 2] = 0.0;
                        param.taps[6 * n + 3] = 1.0;
                        param.taps[6 * n + 4] = 0.0;
                        param.taps[6 * n + 5] = 0.0;
                    }
                }
            }
            else if (curr_eq == EQType.PEQ_10Band_PhEQ || curr_eq == EQType.PEQ_10Band_PhEQ_SLIDER)
            {
                param.nSez = (int)CommonDef.NUMBAND_PEQ10 + (int)CommonDef.NUMBAND_PhEQ;
                for (int n = 0; n < (int)CommonDef.NUMBAND_PEQ10; n++)
                {
                    if (param.peq10[n].enable)
                    {
                        double[] taps2 = new double[6];
                        DSPWrapper.DesignParametric_Wrapper(param.peq10[n].type,
                            param.peq10[n].freq, param.peq10[n].gain, param.peq10[n].Q, param.peq10[n].ripple,
                            param.speaker_freq, param.speaker_q, taps2, SampleRate);
                        Array.Copy(taps2, 0, param.taps, 6 * n, 6);
                    }
                    else
                    {
                        param.taps[6 * n + 0] = 1.0;
                        param.taps[6 * n + 1] = 0.0;
                        param.taps[6 * n + 2] = 0.0;
                        param.taps[6 * n + 3] = 1.0;
                        param.taps[6 * n + 4] = 0.0;
                        param.taps[6 * n + 5] = 0.0;
                    }
                }
                // The phase bands follow the PEQ10 sections in the same taps array; SOSzero is the
                // coefficient offset where they begin, six per PEQ band.
                int SOSzero = (int)CommonDef.NUMBAND_PEQ10 * 6;
                for (int n = 0; n < (int)CommonDef.NUMBAND_PhEQ; n++)
                {
                    if (param.pheq[n].enable)
                    {
                        double[] taps2 = new double[6];
                        DSPWrapper.DesignParametric_Wrapper(param.pheq[n].type,
                            param.pheq[n].freq, param.pheq[n].angle, param.pheq[n].Q, 0f, 0f, 0f, taps2, SampleRate);
                        Array.Copy(taps2, 0, param.taps, 6 * n + SOSzero, 6);
                    }
                    else
                    {
                        param.taps[6 * n + 0 + SOSzero] = 1.0;
                        param.taps[6 * n + 1 + SOSzero] = 0.0;
                        param.taps[6 * n + 2 + SOSzero] = 0.0;
                        param.taps[6 * n + 3 + SOSzero] = 1.0;
                        param.taps[6 * n + 4 + SOSzero] = 0.0;
                        param.taps[6 * n + 5 + SOSzero] = 0.0;
                    }
                }
            }
        }
        // CAMBIATO CON LA rev 0.3.99
        public static void DesignEqBank(GroupPresetParams param)
        {
            // Group presets are always designed at 48000 Hz, with 0 passed for speaker frequency
            // and Q. Unlike the channel overload, this one sets no section count.
            int SampleRate = 48000;

            for (int n = 0; n < (int)CommonDef.NUMBAND_PEQGROUP; n++)
            {
                if (param.group_peq[n].enable)
                {
                    double[] taps2 = new double[6];
                    DSPWrapper.DesignParametric_Wrapper(param.group_peq[n].type,
                        param.group_peq[n].freq, param.group_peq[n].gain, param.group_peq[n].Q, param.group_peq[n].ripple,
                        0, 0, taps2, SampleRate);
                    Array.Copy(taps2, 0, param.taps, 6 * n, 6);
                }
                else
                {
                    param.taps[6 * n + 0] = 1.0;
                    param.taps[6 * n + 1] = 0.0;
                    param.taps[6 * n + 2] = 0.0;
                    param.taps[6 * n + 3] = 1.0;
                    param.taps[6 * n + 4] = 0.0;
                    param.taps[6 * n + 5] = 0.0;
                }
            }

        }
        /// <summary>
        /// Passes the curve and the filter's settings to DesignEQDyn_Wrapper, which fills the three
        /// tap buffers in param; currgain is passed through and defaults to 0.
        /// </summary>
        public static void DesignEQDyn(EQDynCurve curve, EQDynFilterParams param, int SampleRate, float currgain = 0)
        {
            DSPWrapper.DesignEQDyn_Wrapper(curve, param.enable, param.type, param.freq, param.gain, param.gain_target, currgain,
                param.Q, param.taps_peq, param.taps_target, param.taps_current, SampleRate);
        }
        /// <summary>
        /// Writes a fixed field of n chars through BinaryWriter.Write(char[]), cutting the label or
        /// padding it with NULs. In UTF-16 mode at most n/2 characters are encoded to UTF-16 bytes,
        /// and each byte is written as its own char. When the writer stores each char as one byte,
        /// this matches the n-byte read in LoadStringFromFile. The bytes per char on disk depend on
        /// the writer's encoding.
        /// </summary>
        public static void SaveStringInFile(BinaryWriter bw, string label, int n, bool bUTF16 = false)
        {
            char[] strLabel = new char[n];
            if (bUTF16)
            {
                byte[] vect = new byte[n];
                // Example: "Hi" with n 8 encodes to 48 00 69 00, and the other four bytes stay 0.
                System.Text.Encoding.Unicode.GetBytes(label, 0, Math.Min(label.Length, n / 2), vect, 0);
                for (int i = 0; i < n; i++)
                {
                    strLabel[i] = (char)vect[i];
                }
            }
            else
            {
                var vect_label = label.ToCharArray();
                int len = Math.Min(n, vect_label.Length);
                for (int i = 0; i < len; i++)
                    strLabel[i] = vect_label[i];
            }
            bw.Write(strLabel);
        }
        /// <summary>
        /// Reads back a field written by SaveStringInFile. In Unicode mode it decodes n bytes as
        /// UTF-16; otherwise it reads n chars through the reader's encoding. NULs are then stripped
        /// from both ends. If the stream ends early, fewer bytes or chars come back and the label
        /// is just shorter.
        /// </summary>
        public static void LoadStringFromFile(BinaryReader br, ref string label, int n, bool bUTF16 = false)
        {
            if (bUTF16)
            {
                byte[] vect = new byte[n];
                vect = br.ReadBytes(n);
                label = System.Text.Encoding.Unicode.GetString(vect);
            }
            else
            {
                char[] inLabel = new char[n];
                inLabel = br.ReadChars(n);
                label = new string(inLabel);
            }
            label = label.Trim('\0');
        }
        /// <summary>
        /// Replaces the first '$' with "L" and the 1-based live number, so "Preset $ A" with
        /// curr_live 0 gives "Preset L1 A". Text after a second '$' is dropped, and a string
        /// without '$' comes back as is.
        /// </summary>
        public static string InsertLiveLabelOnString(string sin, int curr_live)
        {
            string sout = string.Empty;
            var vs = sin.Split('$');
            if (vs.Length > 0)
                sout = vs[0];

            if (vs.Length > 1)
            {
                sout += "L" + (curr_live + 1).ToString();
                sout += vs[1];
            }

            return sout;
        }
        /// <summary>
        /// Deletes the files directly in path, not in subfolders, whose extension equals an entry
        /// in filter_list exactly; a null list deletes every file. A failure on one file is logged
        /// through LogManager and skipped. The method returns true whenever Directory.GetFiles
        /// succeeds.
        /// </summary>
        public static bool ClearFolder(string path, List<string> filter_list, bool bShowWait)
        {
            string[] files = Directory.GetFiles(path);
            for (int index = 0; index < files.Length; index++)
            {
                // Path.GetExtension includes the leading dot and the comparison is case-sensitive,
                // so filter entries need the dot and ".txt" does not match ".TXT".
                string ext = System.IO.Path.GetExtension(files[index]);
                bool del_file = false;
                if (filter_list != null)
                {
                    foreach (string curr_ext in filter_list)
                    {
                        if (ext == curr_ext)
                        {
                            del_file = true;
                            break;
                        }
                    }
                }
                else
                {
                    del_file = true;
                }

                if (del_file)
                {
                    try
                    {
                        File.Delete(files[index]);
                    }
                    catch (Exception ee)
                    {
                        LogManager.Instance.OutDebugString(ee.Message, false);
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Reads a 12-bit log entry ID from bytes 6 and 7, low byte first, keeping only the low
        /// nibble of byte 7. Example: bytes 0x34 and 0xF2 give 0x234.
        /// </summary>
        public static int GetLogIDEntry(byte[] data)
        {
            return data[6] + ((data[7] & 0x0F) << 8);
        }
        /// <summary>
        /// Fills logdata for three software log IDs, with err in byte 0 and the low byte of wParam
        /// in byte 1; any other ID leaves the buffer all zero.
        /// </summary>
        public static void CreateSWLogData_forDSP(int logid, int err, int wParam, byte[] logdata)
        {
            // svuoto perchè a volte non lo cambio e ci sono dei valori impreviti...
            Array.Clear(logdata, 0, logdata.Length);

            switch (logid)
            {
                // All three handled IDs use the same two-byte layout; the byte cast keeps only the
                // low eight bits of err.
                case 0x8042:
                    // giusto errore ACK
                    logdata[0] = (byte)err;
                    logdata[1] = (byte)(wParam & 0xFF);
                    break;
                case 0x8051:
                    // errore ACK: ho ACK_OK ma non ho il messaggio. Come si comportano le altre funzioni?
                    logdata[0] = (byte)err;
                    logdata[1] = (byte)(wParam & 0xFF);
                    break;
                case 0x8052:
                    // errore GET MESSAGE
                    logdata[0] = (byte)err;
                    logdata[1] = (byte)(wParam & 0xFF);
                    break;
            }
        }
        /// <summary>
        /// Appends readable text for a log payload to stringa and returns true when the entry
        /// reports a fault. The high byte of IDEntry picks the log family and the low byte the
        /// event, and numbers spread over several bytes are put together low byte first. In the
        /// device families an unknown event dumps len_data and every payload byte in hex, while an
        /// unknown family appends nothing. data starts at the payload, after the header that
        /// GetTextEntry removes.
        /// </summary>
        public static bool GetTextLogDataEntry(int IDEntry, int len_data, byte[] data, ref string stringa)
        {
            // overtemp is set only by the power, fault-status and amplifier branches below, never
            // from a temperature byte.
            bool overtemp = false;

            // Example: 0x8842 splits into entry 0x8800 and sub 0x42.
            int entry = IDEntry & 0xFF00;
            int sub = IDEntry & 0x00FF;



            if (entry == DevLogOpcode.LOGTYPE_SWLOG)
            {
                // DEVLOG
                if (sub == 0x42) //0x42 - 0xXX2
                {
                    // Two hex digits each for the error and opcode bytes, e.g. "err: 0x05
                    // sm_opcode: 0x1C".
                    stringa += "err: 0x" + data[0].ToString("X02");
                    stringa += " sm_opcode: 0x" + data[1].ToString("X02");
                }
                else if (sub == 0x51 ||
                    sub == 0x52)    //0x51 - 0xXX3
                {
                    stringa += "sm_opcode: 0x" + data[1].ToString("X02");
                }
            }
            else if (entry == DevLogOpcode.LOGTYPE_DEVLOG || entry == DevLogOpcode.LOGTYPE_DEVICEEVENT)
            {
                // DEVLOG
                if (sub == DevLogOpcode.MCU_START) //0x8800 - 0x00
                {
                    // Three 16-bit counters: total hours, then last and maximum session minutes;
                    // bytes 0x10 and 0x00 read as 16.
                    stringa += "tot " + ((uint)data[0] | ((uint)data[1] << 8)) + "h, last " +
                        ((uint)data[2] | ((uint)data[3] << 8)) + "m, max " +
                        ((uint)data[4] | ((uint)data[5] << 8)) + "m";
                }
                else if (sub == DevLogOpcode.POWERON) //0x8800 - 0x01
                {
                    // Byte 0 is the firmware ID, bytes 1-2 a 16-bit revision and bytes 3-6 a
                    // 32-bit start count.
                    stringa += "fw id: 0x" + data[0].ToString("X2") + ", rev: " + ((uint)data[1] | ((uint)data[2] << 8)) +
                        ", " + ((uint)data[3] | (((uint)data[4] << 8)) | (((uint)data[5]) << 16) | ((uint)data[6] << 24)) + " starts";
                }
                else if (sub == DevLogOpcode.TS_UPDATED) //0x8801 - 0x01
                {
                    // The timestamp starts at byte 2 and is parsed into UTC fields, then shown in
                    // local time; the fields must form a valid date or the DateTime constructor
                    // throws.
                    NtpTimeMan t = new NtpTimeMan();
                    DSPWrapper.ParseTimeStamp_Wrapper(data, 2, t);
                    DateTime dt = TimeZoneInfo.ConvertTimeFromUtc(
                            new DateTime((int)t.year, (int)t.month, (int)t.day, (int)t.hour, (int)t.min, (int)t.sec, (int)t.mSec, DateTimeKind.Utc),
                            TimeZoneInfo.Local);

                    stringa += dt.ToString("dd/MM/yyyy HH:mm:ss.fff");

                }
                else if (sub == DevLogOpcode.IP_CHANGED || //0x8806 - 0x00
                    sub == DevLogOpcode.IP_SWTCP_RESTART || //0x8807 - 0x00
                    sub == DevLogOpcode.IP_AUTO_ASSIGNED || //0x8808 - 0x00
                    sub == DevLogOpcode.EXT_CONNECTED)  // 0x880e
                {
                    // Bytes 0-3 are printed in dotted decimal in the order they are stored.
                    stringa += data[0] + "." + data[1] + "." + data[2] + "." + data[3];
                }
                else if (sub == DevLogOpcode.IP_ASSIGNED_BY_DHCP) //0x8808 - 0x01
                {
                    stringa += data[0] + "." + data[1] + "." + data[2] + "." + data[3];
                    stringa += " (DHCP IP: " + data[4] + "." + data[5] + "." + data[6] + "." + data[7] + ")";
                }
                else if (sub == DevLogOpcode.FACTORY_DEF) //0x8821 - 0x00
                {
                    // Only codes 2 and 4 carry text; the other codes append nothing.
                    switch (data[0])
                    {
                        case 0x00: stringa += ""; break;
                        case 0x01: stringa += ""; break;
                        case 0x02: stringa += "Presets First Fw"; break;
                        case 0x03: stringa += ""; break;
                        case 0x04: stringa += "Presets Second Fw"; break;
                        default: stringa += ""; break;
                    }
                }
                else if (sub == DevLogOpcode.FACTORY_DEF_AUTO) //0x8821 - 0x01
                {
                    stringa += "Automatic";
                }
                else if (sub == DevLogOpcode.PRESET_RESET) //0x8823 - 0x00
                {
                    stringa += "preset: " + data[0].ToString();
                }
                else if (sub == DevLogOpcode.FINALIZED) //0x8823 - 0x01
                {
                    stringa += "def preset: " + data[0].ToString();
                }
                else if (sub == DevLogOpcode.AUTOFINALIZE) //0x8824 - 0x00
                {
                    if (data[0] == 0x01)
                        stringa += "on";
                    else
                        stringa += "off";
                }
                else if (sub == DevLogOpcode.PRESET_SAVED) //0x8825 - 0x00
                {
                    stringa += "preset: " + data[0].ToString() + ", live: " + data[1].ToString();
                }
                else if (sub == DevLogOpcode.PRESET_LOADED) //0x8826 - 0x00
                {
                    // An error id other than 0 and 0xFF puts "!!! " in front of the line, so both
                    // of those values count as no error.
                    if (data[2] != 0x00 && data[2] != 0xFF)
                        stringa += "!!! ";
                    stringa += "preset: " + data[0].ToString() + ", live: " + data[1].ToString() +
                        ", error id: " + data[2].ToString();
                }
                else if (sub == DevLogOpcode.DSP_START_R549 ||
                    sub == DevLogOpcode.DSP_START_ERR_R549) //0x8827 - 0x00
                {
                    // Same three counters as MCU_START, followed by the last and maximum
                    // temperature bytes printed as unsigned degrees.
                    stringa += "tot " + ((uint)data[0] | ((uint)data[1] << 8)) + "h, last " +
                        ((uint)data[2] | ((uint)data[3] << 8)) + "m, max " +
                        ((uint)data[4] | ((uint)data[5] << 8)) + "m, lastT " +
                        data[6] + "°C, maxT " + data[7] + "°C";
                }
                else if (sub == DevLogOpcode.RUNNING ||
                    sub == DevLogOpcode.SET_AUDIODATA) // 0x8828 - 0x02, 0x8831 - 0x00 (NEW REV 543)
                {
                    // The low nibble of byte 0 is a sample-rate code. Codes with no case add
                    // nothing, so 0x0A to 0x0D and 0x0F print no rate.
                    switch (data[0] & 0x0f)
                    {
                        case 0x05: stringa += "dsp sr: 4 kHz"; break;
                        case 0x04: stringa += "dsp sr: 8 kHz"; break;
                        case 0x03: stringa += "dsp sr: 16 kHz"; break;
                        case 0x02: stringa += "dsp sr: 32 kHz"; break;
                        case 0x08: stringa += "dsp sr: 44.1 kHz"; break;
                        case 0x00: stringa += "dsp sr: 48 kHz"; break;
                        case 0x09: stringa += "dsp sr: 88.2 kHz"; break;
                        case 0x01: stringa += "dsp sr: 96 kHz"; break;
                        case 0x0E: stringa += "dsp sr: 176.4 kHz"; break;
                        case 0x06: stringa += "dsp sr: 192 kHz"; break;
                        case 0x07: stringa += "dsp sr: 384 kHz"; break;
                    }
                    // Bit 7 of byte 1 marks a second rate. Its low nibble uses the same codes as
                    // byte 0, and bit 6 is printed as 1 or 0.
                    if ((data[1] & 0x80) == 0x80)
                    {
                        switch (data[1] & 0x0f)
                        {
                            case 0x05: stringa += ", use dante 4 kHz: " + (((data[1] & 0x40) != 0) ? "1" : "0"); break;
                            case 0x04: stringa += ", use dante 8 kHz: " + (((data[1] & 0x40) != 0) ? "1" : "0"); break;
                            case 0x03: stringa += ", use dante 16 kHz: " + (((data[1] & 0x40) != 0) ? "1" : "0"); break;
                            case 0x02: stringa += ", use dante 32 kHz: " + (((data[1] & 0x40) != 0) ? "1" : "0"); break;
                            case 0x08: stringa += ", use dante 44.1 kHz: " + (((data[1] & 0x40) != 0) ? "1" : "0"); break;
                            case 0x00: stringa += ", use dante 48 kHz: " + (((data[1] & 0x40) != 0) ? "1" : "0"); break;
                            case 0x09: stringa += ", use dante 88.2 kHz: " + (((data[1] & 0x40) != 0) ? "1" : "0"); break;
                            case 0x01: stringa += ", use dante 96 kHz: " + (((data[1] & 0x40) != 0) ? "1" : "0"); break;
                            case 0x0E: stringa += ", use dante 176.4 kHz: " + (((data[1] & 0x40) != 0) ? "1" : "0"); break;
                            case 0x06: stringa += ", use dante 192 kHz: " + (((data[1] & 0x40) != 0) ? "1" : "0"); break;
                            case 0x07: stringa += ", use dante 384 kHz: " + (((data[1] & 0x40) != 0) ? "1" : "0"); break;
                        }
                    }

                    // Only SET_AUDIODATA carries a standby flag, in bit 0 of byte 3.
                    if (sub == DevLogOpcode.SET_AUDIODATA)
                    {
                        if ((data[3] & 0x01) == 0x01)
                            stringa += ", standby ON";
                        else
                            stringa += ", standby OFF";
                    }
                }
                else if (sub == DevLogOpcode.WDT_EXPIRED ||  //0x8829 - 0x00
                    sub == DevLogOpcode.EXCEPTION ||   //0x8829 - 0x01
                    sub == DevLogOpcode.RESET_STATS)    //0x8832 - 0x00  (OLD REV 543)
                {
                    // These events have no payload text, so only what the caller already put in
                    // stringa remains.
                    stringa += "";
                }
                else if (sub == DevLogOpcode.ACK_NOT_OK) //0x8830 - 0x00
                {
                    // Four bytes in hex: source, sent ack, received opcode and, in brackets, byte
                    // 3.
                    stringa += "src: 0x" + data[0].ToString("X2") + ", tx ack: 0x" + data[1].ToString("X2") + ", rx op: 0x" + data[2].ToString("X2") +
                        " (0x" + data[3].ToString("X2") + ")";
                }
                else if (sub == DevLogOpcode.SW_CONNECTED) //0x8840 - 0x00
                {
                    // Bytes 0-1 are a revision, bytes 2-3 a manufacturer code printed as four hex
                    // digits, and bytes 4-7 a dotted address.
                    stringa += "rev: " + ((uint)data[0] | ((uint)data[1] << 8)) + ", man: 0x" + ((uint)data[2] | ((uint)data[3] << 8)).ToString("X4") + ", " +
                        data[4] + "." + data[5] + "." + data[6] + "." + data[7];
                }
                else if (sub == DevLogOpcode.SW_DISCONNECTED ||
                    sub == DevLogOpcode.EXT_DISCONNECTED)
                {
                    // codici speciali
                    switch (data[0])
                    {
                        // Codes outside 1-7 are printed as raw hex, so no value is lost.
                        case 0x02: stringa += "Cable not connected"; break;
                        case 0x01: stringa += "TCP socket closed"; break;
                        case 0x03: stringa += "Timeout"; break;
                        case 0x04: stringa += "Error"; break;
                        case 0x05: stringa += "External closed by renleRel"; break;
                        case 0x06: stringa += "Level compare test"; break;
                        case 0x07: stringa += "Dsp Reboot"; break;  // (NEW REV 543)
                        default:
                            stringa += "0x" + data[0].ToString("X2");
                            break;
                    }
                }
                else if (sub == DevLogOpcode.STANDBY) //0x8860 - 0x00
                {
                    // Standby reasons 1-4 have text; other codes add nothing.
                    switch (data[0])
                    {
                        case 0x01: stringa += "User selection"; break;
                        case 0x02: stringa += "High temperature"; break;
                        case 0x03: stringa += "No audio on inputs"; break;
                        case 0x04: stringa += "Comp Test"; break;
                    }
                }
                else if (sub == DevLogOpcode.FAN_STATUS) //0x8866 - 0x00
                {
                    stringa += "max temp: " + data[0].ToString() + ", fan speeds: " + data[1].ToString();
                    // One speed per fan from byte 1 on. The loop starts at 1 because the first
                    // speed is already printed, so the payload needs Defines.NUM_FANS + 1 bytes.
                    for (int i = 1; i < Defines.NUM_FANS; i++)
                        stringa += ", " + data[1 + i].ToString();
                }
                else if (sub == DevLogOpcode.POWER_STATUS) //0x8869 - 0x00
                {
                    // Bit 0 is reported alone and hides the other bits. Otherwise bits 3, 1 and 2
                    // are decoded; bits 3 and 1 set the return flag, but bit 2, the power
                    // reduction, does not.
                    if ((data[0] & 0x01) == 0x01)
                    {
                        overtemp = true;
                        stringa += "needs to reboot";
                    }
                    else
                    {
                        if ((data[0] & 0x08) == 0x08)
                        {
                            overtemp = true;
                            stringa += "3V3: fault";
                        }
                        else
                        {
                            stringa += "3V3: ok";
                        }
                        if ((data[0] & 0x02) == 0x02)
                        {
                            overtemp = true;
                            stringa += ", 15V: fault";
                        }
                        else
                        {
                            stringa += ", 15V: ok";
                        }
                        if ((data[0] & 0x04) == 0x04)
                        {
                            stringa += ", amp output: power reduction";
                        }
                        else
                        {
                            stringa += ", amp output: full power";
                        }
                        // The second byte is printed only when the entry's length says it is
                        // present.
                        if (len_data > 1)
                        {
                            stringa += ", fb 15V = 0x" + data[1].ToString("X2");
                        }
                    }
                }
                else if (sub == DevLogOpcode.DANTE_STATUS) //0x886A - 0x00
                {
                    switch (data[0])
                    {
                        case 0x00: stringa += "missing"; break;
                        case 0x01: stringa += "working"; break;
                        // Only the fault state sets the return flag; missing and working do not.
                        case 0x02: overtemp = true; stringa += "fault"; break;
                    }
                }
                else if (sub == DevLogOpcode.AMP_STATUS) //0x886B - 0x00
                {
                    // Each nibble of bytes 0 and 1 holds one amplifier's state, amp1 to amp4 in
                    // low-then-high order. A zero nibble counts as off and sets the flag; any
                    // other value counts as on.
                    if ((data[0] & 0x0f) == 0x00)
                    {
                        overtemp = true;
                        stringa += "amp1 off";
                    }
                    else
                    {
                        stringa += "amp1 on";
                    }
                    if ((data[0] & 0xf0) == 0x00)
                    {
                        overtemp = true;
                        stringa += ", amp2 off";
                    }
                    else
                    {
                        stringa += ", amp2 on";
                    }
                    if ((data[1] & 0x0f) == 0x00)
                    {
                        overtemp = true;
                        stringa += ", amp3 off";
                    }
                    else
                    {
                        stringa += ", amp3 on";
                    }
                    if ((data[1] & 0xf0) == 0x00)
                    {
                        overtemp = true;
                        stringa += ", amp4 off";
                    }
                    else
                    {
                        stringa += ", amp4 on";
                    }
                }
                else if (sub == DevLogOpcode.DSP_START_ERR_R824) //0x886E - 0x00
                {
                    switch (data[0])
                    {
                        case 0x00: stringa += "No error"; break;
                        case 0x01: stringa += "SPI error"; break;
                        case 0x02: stringa += "Clock error"; break;
                        case 0x03: stringa += "Error on fw load"; break;
                        default: stringa += "General error"; break;
                    }
                    // Error codes 0-3 have names and any other code reads "General error"; a
                    // 16-bit minute count and a temperature byte follow.
                    stringa += ", last " + ((uint)data[1] | ((uint)data[2] << 8)) + "m, lastT " + data[3] + "°C";
                }
                else if (sub == DevLogOpcode.POWERON_R854) //0x886F - 0x00
                {
                    // Like the older POWERON entry but without the start count; it adds a DHCP
                    // flag byte and a dotted address in bytes 4-7.
                    stringa += "fw id: 0x" + data[0].ToString("X2") + ", rev: " + ((uint)data[1] | ((uint)data[2] << 8)) + ", useDhcp: " + data[3] +
                        ", ip: " + data[4] + "." + data[5] + "." + data[6] + "." + data[7];
                }
                else if (sub == DevLogOpcode.MCU_START_R854) //0x8870 - 0x00
                {
                    // A 32-bit minute count from bytes 0-3.
                    stringa += "last " + ((uint)data[0] | ((uint)data[1] << 8) | ((uint)data[2] << 16) | ((uint)data[3] << 24)) + "m";
                }
                else if (sub == DevLogOpcode.DSP_START_R854) //0x8871 - 0x00
                {
                    // Here the minutes start at byte 1, not 0, byte 5 is the maximum temperature,
                    // and byte 0 is not printed.
                    stringa += "last " + ((uint)data[1] | ((uint)data[2] << 8) | ((uint)data[3] << 16) | ((uint)data[4] << 24)) + "m";
                    stringa += ", Tmax " + data[5] + "°C";
                }
                else if (sub == DevLogOpcode.DSP_START_ERR_R854) //0x8872 - 0x00
                {
                    switch (data[0])
                    {
                        case 0x00: stringa += "No error"; break;
                        case 0x01: stringa += "SPI error"; break;
                        case 0x02: stringa += "Clock error"; break;
                        case 0x03: stringa += "Error on fw load"; break;
                        case 0x04: stringa += "Fw non valido"; break;
                        case 0x05: stringa += "Errore di checksum"; break;
                        default: stringa += "General error"; break;
                    }
                    // The minutes and temperature use the same byte positions as DSP_START_R854.
                    stringa += ", last " + ((uint)data[1] | ((uint)data[2] << 8) | ((uint)data[3] << 16) | ((uint)data[4] << 24)) + "m";
                    stringa += ", Tmax " + data[5] + "°C";
                }
                else if (sub == DevLogOpcode.MEMORY_STATUS) //0x8873 - 0x00
                {
                    // If any of the eight bytes has a non-zero high nibble, the whole line gets a
                    // "!!! " prefix before the per-area values.
                    bool warning = false;
                    for (int i = 0; i < 8; i++)
                    {
                        if ((data[i] & 0xf0) != 0)
                        {
                            warning = true;
                            break;
                        }
                    }
                    if (warning)
                        stringa += "!!! ";
                    stringa += "brd 0x" + data[0].ToString("X02") + ", comm 0x" + data[1].ToString("X02") + ", sec 0x" + data[2].ToString("X02") +
                        ", sys 0x" + data[3].ToString("X02") + ", log 0x" + data[4].ToString("X02") + ", fw 0x" + data[5].ToString("X02") +
                        ", dsp 0x" + data[6].ToString("X02") + ", fact 0x" + data[7].ToString("X02");
                }
                else if (sub == DevLogOpcode.SWITCH_FW) //0x8874 - 0x00
                {
                    switch (data[0])
                    {
                        case 0x00: stringa += "default"; break;
                        case 0x01: stringa += "bootloader"; break;
                        case 0x02: stringa += "target 1"; break;
                        case 0x03: stringa += "target 2"; break;
                        default: stringa += "unknown"; break;
                    }
                }
                else if (sub == DevLogOpcode.AUTOTEST_FLASH_REP) //0x8875 - 0x00
                {
                    stringa += "id = 0x" + data[0].ToString("X2");
                }
                else if (sub == DevLogOpcode.MCU_RESUME) //0x8876 - 0x00
                {
                    // BitConverter reads bytes 0-3 as a signed minute count in host byte order,
                    // which is little-endian on the usual platforms.
                    int val = BitConverter.ToInt32(data, 0);
                    stringa += "standby  = " + val.ToString() + "m";
                }
                else if (sub == DevLogOpcode.REQ_DHCPADDR) //0x8877 - 0x00
                {
                    int val = BitConverter.ToInt32(data, 0);
                    // Bytes 0-3 are printed as the requested address.
                    stringa += "DHCP req ip: " + data[0] + "." + data[1] + "." + data[2] + "." + data[3];
                }
                else
                {
                    // The fallback dumps the whole data array, which can be longer than len_data.
                    stringa += "Data Len: " + len_data;
                    stringa += "\tData: ";
                    for (int index = 0; index < data.Length; index++)
                    {
                        stringa += " 0x" + data[index].ToString("X2");
                    }
                }
            }

            return overtemp;
        }
        /// <summary>
        /// Splits a minute count into hours and a two-digit remainder: 135 gives "2h 15m" and 59
        /// gives "0h 59m". A negative input keeps the sign on both parts, so -75 gives "-1h -15m".
        /// </summary>
        public static string GetHoursMinutesString(int min)
        {
            int h = min / 60;
            int m = min - h * 60;

            return h.ToString() + "h " + m.ToString("D2") + "m";
        }
        /// <summary>
        /// Rebuilds stringa with the power-on count and total on-time. With bAllData it adds the
        /// DSP and session times, the temperatures and, when nSes is positive, one line per
        /// session. Each field ends with separator, and session fields are joined by tabs. Sessions
        /// with a negative timeOn are skipped but keep their number, so the printed indexes can
        /// have gaps.
        /// </summary>
        public static void GetTextStatistics(DevStatisticsInfo info, string separator, bool bAllData, ref string stringa)
        {
            stringa = string.Empty;
            stringa += "Num Power On: " + info.nPowerOn + separator;
            stringa += "Total Time Power On: " + Utility.GetHoursMinutesString(info.timeTotOn) + separator;
            if (true == bAllData)
            {
                stringa += "Total Time DSP On: " + Utility.GetHoursMinutesString(info.timeTotDspOn) + separator;
                stringa += "Current Session Time Power On: " + Utility.GetHoursMinutesString(info.timeCurrOn) + separator;
                stringa += "Current Session Time DSP On: " + Utility.GetHoursMinutesString(info.timeCurrDspOn) + separator;
                stringa += "Maximum Time Power On: " + Utility.GetHoursMinutesString(info.timeMaxOn) + separator;
                stringa += "Maximum Time DSP On: " + Utility.GetHoursMinutesString(info.timeMaxDspOn) + separator;
                stringa += "Current Session Max Temp: " + info.tempCurr + "°C" + separator;
                stringa += "Absolute Max Temp: " + info.tempMax + "°C" + separator;

                if (info.nSes > 0)
                {
                    stringa += "Num WakeUp: " + info.nWakeUp + separator;
                    // info.session must hold at least nSes entries.
                    for (int i = 0; i < info.nSes; i++)
                    {
                        if (info.session[i].timeOn >= 0)
                        {
                            stringa += (i + 1).ToString("D2") + ")\t";
                            stringa += "Time Power On: " + Utility.GetHoursMinutesString(info.session[i].timeOn) + "\t";
                            stringa += "Max Temp: " + info.session[i].tempMax + "°C\t";
                            stringa += "Min Temp: " + info.session[i].tempMin + "°C\t";
                            stringa += "Temp Power On: " + info.session[i].powerOnTemp + "°C\t";
                            stringa += "Temp Power Off: " + info.session[i].powerOffTemp + "°C" + separator;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Formats one device log entry. DSPWrapper.ParseLogData_Wrapper reads the entry ID,
        /// payload length and timestamp from info.data. The header is built from the optional
        /// index, the page numbers, the local time and the ID's name, and the bytes after the first
        /// eight go to GetTextLogDataEntry. An invalid entry gets a fixed "NOT VALID" line, and a
        /// negative id leaves out the numbering.
        /// </summary>
        public static void GetTextEntry(int id, DevLogEntryInfo info, string separator, ref string stringa)
        {
            stringa = string.Empty;
            if (info.bValid)
            {
                int iii = 0;
                int len_data = 0;
                NtpTimeMan t = new NtpTimeMan();

                // iii receives the entry ID, len_data the payload length and t the timestamp
                // fields.
                DSPWrapper.ParseLogData_Wrapper(info.data, ref iii, ref len_data, t);

                // The index is zero-padded to three digits, so 7 becomes "007) ".
                if (id >= 0)
                    stringa = id.ToString("D3") + ") ";

                stringa += "ID/page:\t" + info.idPage.ToString("D3") + "/" + info.nPage;
                DateTime dt = TimeZoneInfo.ConvertTimeFromUtc(
                        new DateTime((int)t.year, (int)t.month, (int)t.day, (int)t.hour, (int)t.min, (int)t.sec, (int)t.mSec, DateTimeKind.Utc),
                        TimeZoneInfo.Local);

                string strdt = dt.ToString("dd/MM/yyyy HH:mm:ss.fff");
                stringa += separator + "[" + strdt + "]";
                // The ID name is right-aligned in 22 characters and followed by the ID in four hex
                // digits, e.g. "[0x8842]".
                stringa += separator + "ID Entry: " + string.Format("{0,22}", LogManager.IDEntryToString(iii)) + " [0x" + iii.ToString("X4") + "]";
                stringa += separator;

                // The first eight bytes are the header parsed above and the rest is the payload,
                // so info.data must hold at least eight bytes.
                int len = 1 * 8;
                byte[] array = new byte[info.data.Length - len];
                Array.Copy(info.data, len, array, 0, info.data.Length - len);
                // The returned fault flag is not used here; only the text goes into stringa.
                GetTextLogDataEntry(iii, len_data, array, ref stringa);
            }
            else
            {
                if (id >= 0)
                    stringa = id + ") ID Entry NOT VALID";
                else
                    stringa = "-- ID Entry NOT VALID --";
            }
        }
        /// <summary>
        /// Deletes every file directly inside path and, when bDelete is set, then removes the
        /// folder; subfolders are left alone. A missing folder returns at once. The first exception
        /// ends the loop and is swallowed, so a file that cannot be deleted leaves the later files
        /// and the folder in place. Directory.Delete also fails silently if subfolders remain.
        /// </summary>
        public static void EmptyFolder(string path, bool bDelete)
        {
            if (Directory.Exists(path) == false) return;

            // -- svuoto tutti i file interni alla cartella di log (senza togliere la cartella)
            string[] files = Directory.GetFiles(path);
            try
            {
                foreach (string file in files)
                {
                    // Files that disappear between listing and deletion are skipped.
                    if (File.Exists(file))
                    {
                        File.Delete(file);  // cancella un file per volta
                    }
                }

                // ---- tolgo la cartella
                if (bDelete == true)
                    Directory.Delete(path);
            }
            catch { }
        }
        /// <summary>
        /// Returns the full path of the first file in folder whose extension equals ext exactly,
        /// dot and case included, taken in the order Directory.GetFiles returns them. It returns an
        /// empty string when the folder is missing or no file matches.
        /// </summary>
        public static string GetFirstFile(string folder, string ext)
        {
            if (Directory.Exists(folder) == false)
                return string.Empty;

            // -- cerca la prima estensione che trova
            string[] files = Directory.GetFiles(folder);
            foreach (var file in files)
            {
                string fileext = Path.GetExtension(file);
                if (fileext == ext)
                {
                    // trovato
                    return file;
                }
            }

            return string.Empty;
        }
        /// <summary>
        /// Returns display text for an ErrorLog code and changes no state. Unlisted codes give an
        /// empty string, and InvalidData and WrongData share the text "Invalid Data".
        /// </summary>
        public static string SetErrorStatusString(ErrorLog ret)
        {
            switch (ret)
            {
                case ErrorLog.FailedWait:
                    return "Failed Wait Error";
                case ErrorLog.AbandonedWait:
                    return "Abandoned Wait Error";
                case ErrorLog.TimeoutWait:
                    return "Timout Error";
                case ErrorLog.Success:
                    return "Success";
                case ErrorLog.GenericError:
                    return "Generic Error";
                case ErrorLog.ChecksumFailed:
                    return "Checksum Failed";
                case ErrorLog.DeviceAckError:
                    return "Device ACK Error";
                case ErrorLog.DeviceTimeout:
                    return "Device ACK Timeout";
                case ErrorLog.DeviceAckOverflow:
                    return "Device ACK Overload";
                case ErrorLog.DeviceAckUnknown:
                    return "Device ACK Unknown";
                case ErrorLog.DeviceMsgLen:
                    return "Wrong message len";
                case ErrorLog.SenderError:
                    return "Sender Unknown";
                case ErrorLog.ReceiverError:
                    return "Wrong Receiver Address";
                case ErrorLog.NullPointer:
                    return "Null Pointer";
                case ErrorLog.DeviceMessageNotOK:
                    return "Device Message not valid";
                case ErrorLog.DeviceSynchFailed:
                    return "Device Synchronization Failed";
                case ErrorLog.DeviceOffLine:
                    return "Device is Offline";
                case ErrorLog.COMPortError:
                    return "COM Port Error";
                case ErrorLog.InvalidData:
                    return "Invalid Data";
                case ErrorLog.BlankDevice:
                    return "Blank Device";
                case ErrorLog.ThreadShoudStop:
                    return "Operation interrupted by the user";
                case ErrorLog.SuspendOn:
                    return "Device communication is suspended";
                case ErrorLog.Disconnect:
                    return "Device is disconnected";
                case ErrorLog.NotSupported:
                    return "Device is not supported";
                case ErrorLog.UpdateFailed:
                    return "Firmware Update Failed";
                case ErrorLog.RescueMode:
                    return "Device is on Rescue Mode";
                case ErrorLog.SendFailedGeneric:
                    return "Send message failed";
                case ErrorLog.EmptyFilter:
                    return "Empty Filter";
                case ErrorLog.WrongIndChannel:
                    return "Incoherent Index Channel";
                case ErrorLog.WrongIndLive:
                    return "Incoherent Index Live";
                case ErrorLog.WrongData:
                    return "Invalid Data";
                case ErrorLog.AlreadyExistingServer:
                    return "There is another server";
                case ErrorLog.SenderAddressError:
                    return "Wrong Sender Address";
                case ErrorLog.WrongPacketIndex:
                    return "Wrong packet index";
                case ErrorLog.GroupIsFull:
                    return "Current group is full";
                case ErrorLog.GroupIsAlreadySelected:
                    return "Current group is already selected";
                case ErrorLog.NotImplemented:
                    return "OPCODE not implemented";
                case ErrorLog.NoMessage:
                    return "No Message";
                case ErrorLog.SwitchFw:
                    return "Switch Firmaware Failed";
                case ErrorLog.AlreadyExistingIP:
                    return "IP address already Exist";
                case ErrorLog.InvalidHeader:
                    return "Invalid Header";
                case ErrorLog.InvalidLen:
                    return "Invalid Length";
                case ErrorLog.WrongManufacturer:
                    return "Incoherent Manufacturer ID";
                case ErrorLog.ChangeIpFailed:
                    return "Change Ip Operation Failed";
                case ErrorLog.ReconnectionFailed:
                    return "Device Reconnect Failed";
                case ErrorLog.RA_SignalLow:
                    return "Identification Error: Singla low level";
                case ErrorLog.RA_HighNoiseRoom:
                    return "Identification Error: Noisy Environment";
                case ErrorLog.RA_InvalidIR:
                    return "Identification Error: Invalid IR";
                case ErrorLog.RA_InvalidIR_L:
                    return "Identification Error: Invalid Left IR";
                case ErrorLog.RA_InvalidIR_R:
                    return "Identification Error: Invalid Right IR";
                case ErrorLog.RA_InvalidMich:
                    return "Identification Error: NO Mich";
                case ErrorLog.RA_FileNotLoad:
                    return "Loading File Error";
                case ErrorLog.RA_FileNotFound:
                    return "File not found";
                case ErrorLog.RA_InvalidIR_W:
                    return "Identification Warning: Invalid IR";
                case ErrorLog.RA_InvalidIR_L_W:
                    return "Identification Warning: Invalid Left IR";
                case ErrorLog.RA_InvalidIR_R_W:
                    return "Identification Warning: Invalid Right IR";
                case ErrorLog.RA_InvalidIR_SUB:
                    return "Identification Error: Invalid SUB IR";
                case ErrorLog.RA_InvalidIR_SUB_W:
                    return "Identification Warning: Invalid SUB IR";
                case ErrorLog.StreamingMessage:
                    return "Device ACK Streaming Warning";
                case ErrorLog.AsyncMessage:
                    return "Device ACK Async Error";
                case ErrorLog.ServerError:
                    return "Server Error";
                case ErrorLog.InvalidSN:
                    return "Invalid Serial Number";

                default:
                    break;
            };

            return string.Empty;
        }
    }
}
