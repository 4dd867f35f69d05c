/*
 * Describes what a firmware image reports about itself: its version, module and pin counts, preset
 * and feature flags, per-pin CODEC limits, sampling-rate tables, delay limits and nested target,
 * multi-firmware and lock settings. The constructor sets up the fixed-size arrays and nested
 * objects, while the CODEC arrays start null until InitAllocVect sizes them from num_pinin and
 * num_pinout. Copy pulls every field from another instance and calls InitAllocVect once the pin
 * counts are set, so the destination's CODEC arrays follow the source's counts. DataCompare checks
 * fields in a fixed order and stops at the first difference, naming it in errstr. The smaller
 * classes hold library element, port channel, library default and interface data.
 */
using System;
using System.Linq.Expressions;
using CommonDefLibrary;
using static Shared.LogManager;

namespace Shared
{
	/// <summary>
	/// Plain public-field container; CodecRefData, TargetFWInfo, LockFeatures and MultiFWInfo
	/// entries are nested objects, so Copy and DataCompare call their methods instead of assigning
	/// or comparing them directly.
	/// </summary>
	public class FirmwareInfo
    {
		// Version of FW
		public VersType					version;
		// Revision of FW patch
		public int						patch_rev;
		// Revision of Bootloader
		public int						bootloader_rev;

		// FW type
		public CommonDefLibrary.FWType  type;
		// Number of input modules (normal)
		public int						num_inmod;
		// Number of output modules (normal)
		public int						num_outmod;
		// Number of input modules (light-mixer)
		public int						num_inmod_light;
		// Number of output modules (light-mixer)
		public int						num_outmod_light;
		// Number of input pins
		public int						num_pinin;
		// Number of output pins
		public int						num_pinout;
		public int						num_preset;
		public int						num_livemem;
		// statu for using LiveData Preset
		public bool						bLiveDataPreset;
		// statu for using FactoryDefault Preset
		public bool						bFactoryDefaultPreset;
		// statu for using LinkBlockMan Preset
		public bool						bLinkBlockManPreset;
		// statu for using FIR Editor Preset
		public bool						bFirEditorPreset;
		// Maximum length of FIR
		public int						fir_ordermax;
		/// <summary>
		/// Still copied by Copy and compared exactly by DataCompare, so a difference here alone
		/// makes two instances unequal.
		/// </summary>
		public double					out_level_deprecated;

		// Maximum CODEC Gain and Attenuation value
		public CodecRefData[]			incodec_ref;
		public CodecRefData[]			outcodec_ref;
		
		// Available sampling rates/frequencies
		public bool[]					availableSR;
		/// <summary>
		/// Fixed at 20 entries by the constructor; Copy and DataCompare walk this instance's length
		/// and index the source with the same positions.
		/// </summary>
		public bool[]					availableFS;

		// Available Unit Control Settings
		public bool						available_LCD;
		public bool						available_standBy_manual;
		public bool						available_standBy_auto;
		public bool						available_amplistandBy_auto;
		public bool						available_LowPowerRTInfo;
		public bool						available_thermalMonitor;
		public bool						available_HLProtocol;

		// Available System-Clock [Hz]
		public int						dspclock;

		// Features action w/NOT Chip lock by LockTool
		public LockFeatures				lock_features;

		// each target FW infomation
		public TargetFWInfo[]			target;
		/// <summary>
		/// Allocated in the constructor and never replaced, so Copy writes into the existing object
		/// through multifw.Copy.
		/// </summary>
		public MultiFWInfo				multifw;		// multifw set-up infomation

		// Minimum AudioCore version which supports OSD-Compatible by this firmware
		public uint						minSW_rev;

		// Maximum Delay time of Ports
		public double					delaymax_in;
		public double					delaymax_out;

		// statu for using BypassEngine by PortChange
		public bool						bExternalChange;

		// LAYOUT-INFO

		// Check of correspondence given for Front/Rear of Mic1-12 Input
		public bool						bPathMicFrontRear;
		// Check of using SRModule Module
		public bool						IsDMAT32;
		// Statu of supported SRDante inputs for RM4CH
		public bool						bSRDante;

		// LogEvent section
		public bool						available_logevent;

		// PortDiagnostics section
		public bool						bPinDiagnostics;
		public int						diagnostics_reclen;

		// PortRTA section
		public bool						bPinRTA;

		// Available PerceptBlocks information
		public AvailablePerceptBlock	available_perceptblock;

		// sweep test
		public int						maxsweep_len;

		// io test loop path
		public int						testloopIO_maxpath;

		/// <summary>
		/// Sets up the objects that Copy and DataCompare write into or read without null checks:
		/// version, lock_features, multifw, two 20-entry rate tables and two target entries.
		/// incodec_ref and outcodec_ref stay null here.
		/// </summary>
		public FirmwareInfo()
		{
			version = new VersType();
			patch_rev = 0;
			bootloader_rev = 0;
			lock_features = new LockFeatures();
			multifw = new MultiFWInfo();
			availableSR = new bool[20];
			availableFS = new bool[20];
			target = new TargetFWInfo[2];
			// Fills every target slot so Copy and DataCompare can call into each entry directly.
			for( int i = 0; i < target.Length; i++ )
			{
				target[i] = new TargetFWInfo();
			}
		}

		// allocate the CODEC reference arrays according to the pin counts
		public void InitAllocVect()
		{
			// Reallocates only when the array is missing or its length differs from the pin count.
			// A matching array keeps its existing entries. For example, with num_pinin 8 and a
			// 4-entry array, a new array of 8 default entries replaces the old one and discards
			// its data.
			if( incodec_ref == null || incodec_ref.Length != num_pinin )
			{
				incodec_ref = new CodecRefData[num_pinin];
				for( int i = 0; i < num_pinin; i++ )
				{
					incodec_ref[i] = new CodecRefData();
				}
			}
			if( outcodec_ref == null || outcodec_ref.Length != num_pinout )
			{
				outcodec_ref = new CodecRefData[num_pinout];
				for( int i = 0; i < num_pinout; i++ )
				{
					outcodec_ref[i] = new CodecRefData();
				}
			}
		}

		// copy
		public void Copy( FirmwareInfo src )
		{
			version.Copy( src.version );
			patch_rev             = src.patch_rev;
			bootloader_rev        = src.bootloader_rev;
			type                  = src.type;
			num_inmod             = src.num_inmod;
			num_outmod            = src.num_outmod;
			num_inmod_light       = src.num_inmod_light;
			num_outmod_light      = src.num_outmod_light;
			num_pinin             = src.num_pinin;
			num_pinout            = src.num_pinout;
			num_preset            = src.num_preset;
			num_livemem           = src.num_livemem;
			bLiveDataPreset       = src.bLiveDataPreset;
			bFactoryDefaultPreset = src.bFactoryDefaultPreset;
			bLinkBlockManPreset   = src.bLinkBlockManPreset;
			bFirEditorPreset      = src.bFirEditorPreset;
			fir_ordermax          = src.fir_ordermax;
			out_level_deprecated  = src.out_level_deprecated;

			// Runs after num_pinin and num_pinout are copied, so the CODEC arrays are resized to
			// the source's pin counts before their entries are filled.
			InitAllocVect();
			// Copies only the overlapping entries. A null source array gives a count of 0, so the
			// freshly sized entries keep their defaults. For example, 8 pins here and 6 source
			// entries copy indices 0 to 5 only.
			int count = Math.Min( incodec_ref.Length, src.incodec_ref?.Length ?? 0 );
			for( int i = 0; i < count; i++ )
			{
				incodec_ref[i].CopyFrom( src.incodec_ref[i] );
			}
			count = Math.Min( outcodec_ref.Length, src.outcodec_ref?.Length ?? 0 );
			for( int i = 0; i < count; i++ )
			{
				outcodec_ref[i].CopyFrom( src.outcodec_ref[i] );
			}

			// The length comes from the destination (20), so the source must hold at least that
			// many entries.
			Array.Copy( src.availableSR, availableSR, availableSR.Length );
			Array.Copy( src.availableFS, availableFS, availableFS.Length );

			available_LCD               = src.available_LCD;
			available_standBy_auto      = src.available_standBy_auto;
			available_standBy_manual    = src.available_standBy_manual;
			available_amplistandBy_auto = src.available_amplistandBy_auto;
			available_thermalMonitor    = src.available_thermalMonitor;
			available_LowPowerRTInfo    = src.available_LowPowerRTInfo;
			available_HLProtocol        = src.available_HLProtocol;
			dspclock                    = src.dspclock;
			lock_features.CopyFrom( src.lock_features );
			// Iterates over this instance's two targets and expects src.target to match that
			// length.
			for( int i = 0; i < target.Length; i++ )
			{
				target[i].CopyFrom( src.target[i] );
			}
			multifw.Copy( src.multifw );
			minSW_rev              = src.minSW_rev;
			delaymax_in            = src.delaymax_in;
			delaymax_out           = src.delaymax_out;
			bExternalChange        = src.bExternalChange;
			bSRDante               = src.bSRDante;
			bPathMicFrontRear      = src.bPathMicFrontRear;
			IsDMAT32               = src.IsDMAT32;
			available_logevent     = src.available_logevent;
			available_perceptblock = src.available_perceptblock;
			bPinDiagnostics        = src.bPinDiagnostics;
			diagnostics_reclen     = src.diagnostics_reclen;
			bPinRTA                = src.bPinRTA;
			maxsweep_len           = src.maxsweep_len;
			testloopIO_maxpath     = src.testloopIO_maxpath;
		}

		// appends the name of the differing member and reports a mismatch
		private static bool Mismatch<T>( ref string errstr, Expression<Func<T>> member )
		{
			errstr = errstr + MemberInfoGetting.GetMemberName( member );
			return false;
		}

		// compare; errstr receives the name of the first differing member
		public bool DataCompare( FirmwareInfo src, ref string errstr )
		{
			// The prefix is appended even when everything matches, so on success errstr ends with
			// "FirmwareInfo - " and no member name.
			errstr = errstr + "FirmwareInfo - ";

			// The version is compared part by part, with Major first, so only the first differing
			// part is reported.
			if( version.Major != src.version.Major )			return Mismatch( ref errstr, () => version.Major );
			if( version.Minor != src.version.Minor )			return Mismatch( ref errstr, () => version.Minor );
			if( version.Build != src.version.Build )			return Mismatch( ref errstr, () => version.Build );
			if( version.Revision != src.version.Revision )		return Mismatch( ref errstr, () => version.Revision );
			if( patch_rev != src.patch_rev )					return Mismatch( ref errstr, () => patch_rev );
			if( bootloader_rev != src.bootloader_rev )			return Mismatch( ref errstr, () => bootloader_rev );
			if( type != src.type )								return Mismatch( ref errstr, () => type );
			if( num_inmod != src.num_inmod )					return Mismatch( ref errstr, () => num_inmod );
			if( num_outmod != src.num_outmod )					return Mismatch( ref errstr, () => num_outmod );
			if( num_inmod_light != src.num_inmod_light )		return Mismatch( ref errstr, () => num_inmod_light );
			if( num_outmod_light != src.num_outmod_light )		return Mismatch( ref errstr, () => num_outmod_light );
			if( num_pinin != src.num_pinin )					return Mismatch( ref errstr, () => num_pinin );
			if( num_pinout != src.num_pinout )					return Mismatch( ref errstr, () => num_pinout );
			if( num_preset != src.num_preset )					return Mismatch( ref errstr, () => num_preset );
			if( num_livemem != src.num_livemem )				return Mismatch( ref errstr, () => num_livemem );
			if( bLiveDataPreset != src.bLiveDataPreset )		return Mismatch( ref errstr, () => bLiveDataPreset );
			if( bFactoryDefaultPreset != src.bFactoryDefaultPreset )	return Mismatch( ref errstr, () => bFactoryDefaultPreset );
			if( bLinkBlockManPreset != src.bLinkBlockManPreset )		return Mismatch( ref errstr, () => bLinkBlockManPreset );
			if( bFirEditorPreset != src.bFirEditorPreset )		return Mismatch( ref errstr, () => bFirEditorPreset );
			if( fir_ordermax != src.fir_ordermax )				return Mismatch( ref errstr, () => fir_ordermax );
			// Doubles are compared with exact equality, with no tolerance.
			if( out_level_deprecated != src.out_level_deprecated )		return Mismatch( ref errstr, () => out_level_deprecated );

			// Loops over this instance's lengths and indexes src with the same positions, so src
			// needs at least as many CODEC entries. Nested DataCompare calls write their own text
			// into errstr, and this method returns false without appending anything itself.
			for( int i = 0; i < incodec_ref.Length; i++ )
			{
				if( !incodec_ref[i].DataCompare( src.incodec_ref[i], ref errstr ) )	return false;
			}
			for( int i = 0; i < outcodec_ref.Length; i++ )
			{
				if( !outcodec_ref[i].DataCompare( src.outcodec_ref[i], ref errstr ) )	return false;
			}
			for( int i = 0; i < availableSR.Length; i++ )
			{
				// Reports only the array name, not which index differed.
				if( availableSR[i] != src.availableSR[i] )		return Mismatch( ref errstr, () => availableSR );
			}
			for( int i = 0; i < availableFS.Length; i++ )
			{
				if( availableFS[i] != src.availableFS[i] )		return Mismatch( ref errstr, () => availableFS );
			}

			if( available_LCD != src.available_LCD )			return Mismatch( ref errstr, () => available_LCD );
			if( available_standBy_auto != src.available_standBy_auto )		return Mismatch( ref errstr, () => available_standBy_auto );
			if( available_standBy_manual != src.available_standBy_manual )	return Mismatch( ref errstr, () => available_standBy_manual );
			if( available_amplistandBy_auto != src.available_amplistandBy_auto )	return Mismatch( ref errstr, () => available_amplistandBy_auto );
			if( available_thermalMonitor != src.available_thermalMonitor )	return Mismatch( ref errstr, () => available_thermalMonitor );
			if( available_LowPowerRTInfo != src.available_LowPowerRTInfo )	return Mismatch( ref errstr, () => available_LowPowerRTInfo );
			if( available_HLProtocol != src.available_HLProtocol )			return Mismatch( ref errstr, () => available_HLProtocol );
			if( dspclock != src.dspclock )						return Mismatch( ref errstr, () => dspclock );

			// Nested objects are compared in this order: lock features, then each target, then the
			// multi-firmware set-up. The first one to fail ends the comparison.
			if( !lock_features.DataCompare( src.lock_features, ref errstr ) )	return false;
			for( int i = 0; i < target.Length; i++ )
			{
				if( !target[i].DataCompare( src.target[i], ref errstr ) )		return false;
			}
			if( !multifw.DataCompare( src.multifw, ref errstr ) )	return false;

			if( minSW_rev != src.minSW_rev )					return Mismatch( ref errstr, () => minSW_rev );
			if( delaymax_in != src.delaymax_in )				return Mismatch( ref errstr, () => delaymax_in );
			if( delaymax_out != src.delaymax_out )				return Mismatch( ref errstr, () => delaymax_out );
			if( bExternalChange != src.bExternalChange )		return Mismatch( ref errstr, () => bExternalChange );
			if( bSRDante != src.bSRDante )						return Mismatch( ref errstr, () => bSRDante );
			if( bPathMicFrontRear != src.bPathMicFrontRear )	return Mismatch( ref errstr, () => bPathMicFrontRear );
			if( IsDMAT32 != src.IsDMAT32 )						return Mismatch( ref errstr, () => IsDMAT32 );
			if( available_logevent != src.available_logevent )	return Mismatch( ref errstr, () => available_logevent );
			// Uses the != operator of AvailablePerceptBlock, not a member-wise DataCompare.
			if( available_perceptblock != src.available_perceptblock )	return Mismatch( ref errstr, () => available_perceptblock );
			if( bPinDiagnostics != src.bPinDiagnostics )		return Mismatch( ref errstr, () => bPinDiagnostics );
			if( diagnostics_reclen != src.diagnostics_reclen )	return Mismatch( ref errstr, () => diagnostics_reclen );
			if( bPinRTA != src.bPinRTA )						return Mismatch( ref errstr, () => bPinRTA );
			if( maxsweep_len != src.maxsweep_len )				return Mismatch( ref errstr, () => maxsweep_len );
			if( testloopIO_maxpath != src.testloopIO_maxpath )	return Mismatch( ref errstr, () => testloopIO_maxpath );

			return true;
		}
	}

    // Check the availability of block and library functions.
	public class LibraryElemInfo
	{
		// indicate IDType
		public int	IDtype;
		// indicate Index
		public int	idx;
		// indicate Channel
		public int	ch;
		// indicate Mode (for CommonDefLibrary.LibBlock)
		public int	mode;

		/// <summary>
		/// Every field starts at 0, so a new instance compares equal to any other new instance.
		/// </summary>
		public LibraryElemInfo()
		{
			IDtype = 0;
			idx = 0;
			ch = 0;
			mode = 0;
		}
		public void Copy( LibraryElemInfo src )
		{
			IDtype =src.IDtype;
			idx = src.idx;
			ch = src.ch;
			mode = src.mode;
		}
		/// <summary>
		/// Equal only when all four fields match; mode counts even for elements where it is unused.
		/// </summary>
		public bool CompareWith( LibraryElemInfo src )
		{
			if( IDtype != src.IDtype )		return false;
			if( idx != src.idx )			return false;
			if( ch != src.ch )				return false;
			if( mode != src.mode )			return false;

			return true;
		}
	}

	// Information for CH (Auxin/Auxout/Ad) of Port
	public class PinAuxInfo
	{
		// indicate BlockType
		public int		IDtype;
		// indicate Channel
		public int		ch;

		/// <summary>
		/// Goes through Reset, so a new instance and a reset one hold the same -1 pair.
		/// </summary>
		public PinAuxInfo()
		{
			Reset();
		}
		/// <summary>
		/// -1 in both fields marks a channel slot with no block or channel assigned.
		/// </summary>
		public void Reset()
		{
			IDtype = -1;
			ch     = -1;
		}
		public void Copy( PinAuxInfo src )
		{
			IDtype = src.IDtype;
			ch     = src.ch;
		}
	}

	// Default Element of LibraryDefault.xml
	public class LibDefaultElement
	{
		// list of AmpliID
		public System.Collections.Generic.List<int>	ampli_id_list;

		// list of BoardID
		public System.Collections.Generic.List<int> board_id_list;

		// description of Block
		public string		description;

		// Index:  0~(Max Index-1), -1: Disable
		public int			index;

		// only CODEC block: if == chN then reference codec_ref;
		// ad, da, ch_ref == -1; 
		public int			ch_ref;

		// Information for CH of Port  ( IN/OUT for Index )
		public PinAuxInfo[] pin_aux_in;
		public PinAuxInfo[] pin_aux_out;
		/// <summary>
		/// All three arrays are fixed at 16 slots by the constructor, whatever index or ch_ref
		/// hold.
		/// </summary>
		public PinAuxInfo[] pin_aux_ad;		// for input block only


		/// <summary>
		/// ch_ref starts at -1, the value that the field comment gives for non-CODEC blocks. index
		/// starts at 0, not the -1 disable value.
		/// </summary>
		public LibDefaultElement()
		{
			ampli_id_list = new System.Collections.Generic.List<int>();
			board_id_list = new System.Collections.Generic.List<int>();
			description = string.Empty;
			index = 0;
			ch_ref = -1;

			pin_aux_in  = new PinAuxInfo[16];
			pin_aux_out = new PinAuxInfo[16];
			pin_aux_ad  = new PinAuxInfo[16];
			// Each slot gets its own PinAuxInfo in the reset state (-1, -1), so slots can be
			// changed one by one without affecting the others.
			for( int i = 0; i < 16; i++ )
			{
				pin_aux_in[i]  = new PinAuxInfo();
				pin_aux_out[i] = new PinAuxInfo();
				pin_aux_ad[i]  = new PinAuxInfo();
			}
		}
	}

	// Information about the interface
	public class BoardInfo_Interface
	{
		// null: Not Available
		public bool?		bRS232;
		public bool?		bRS485;
		public bool?		bUSB;
		public bool?		bEthernet;
		public bool?		bBluetooth;

		public BoardInfo_Interface()
		{
			bRS232        = null;
			bRS485        = null;
			bUSB          = null;
			bEthernet     = null;
			bBluetooth    = null;
		}
		
		// copy
		public void Copy( BoardInfo_Interface src )
		{
			// The fields are nullable bools, so the null "not available" state copies across
			// unchanged.
			bRS232     = src.bRS232;
			bRS485     = src.bRS485;
			bUSB       = src.bUSB;
			bEthernet  = src.bEthernet;
			bBluetooth = src.bBluetooth;
		}		
	}

}
