/*
 * Builds the manufacturer profiles and a mock-device source for the DSP application.
 * ManufacturerList is a lazily created singleton whose constructor makes one instance of each
 * Manufacturer subclass in a fixed order. Each subclass constructor runs after the base
 * Manufacturer constructor, then overwrites the ID, description and passwords, and in one case the
 * feature flags and lock structures. Callers read those locks globally through GetLockFuncts or
 * per firmware type through GetAdvLevelLockFuncts, and a loaded AdminSettingsManager overrides
 * some of them. MockManager reads device descriptions from Admin/MockDSP.info next to the entry
 * assembly into DeviceInfo objects, and CopyInfo copies one of them, plus fixed simulated
 * capabilities, into a caller's DeviceInfo.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace Shared
{
	/// <summary>
	/// Instance gives a shared copy, but the constructor is public, so any new ManufacturerList
	/// builds its own fresh list of profiles.
	/// </summary>
	public class ManufacturerList
	{
		/// <summary>
		/// Stays null until the first read of Instance creates the list.
		/// </summary>
		private static ManufacturerList instance = null;
		private static readonly object padlock = new object();

		/// <summary>
		/// Public and mutable, so callers can reorder or change entries; list position follows the
		/// order of the Add calls below.
		/// </summary>
		public List<Manufacturer> list; 


		public static ManufacturerList Instance
		{
			get
			{
				// Holding the lock around both the null test and the creation keeps two threads
				// from each building a list.
				lock (padlock)
				{
					if (instance == null)
					{
						instance = new ManufacturerList();
					}
					return instance;
				}
			}
		}

		public ManufacturerList()
		{
			// Every entry is a distinct new object, so changing one profile's fields does not
			// affect other lists or Manufacturer.Instance.
			list = new List<Manufacturer>(); 

			// NOTE !!
			// Ordine della creazione --> Ordine apparizione nell'About DSP (drop-down menu)

			// TALROTOR.
			Man_Talrotor talrotor = new Man_Talrotor();
			list.Add(talrotor); 

			// DEMO Construction
			Man_DEMO demo = new Man_DEMO();
			list.Add(demo); 

			// Norberia
			Man_Norberia norberia = new Man_Norberia();
			list.Add(norberia); 

			// SOLNEREX
			Man_SOLNEREX solnerex = new Man_SOLNEREX();
			list.Add(solnerex); 

			// THOMAS GARBENEX
			Man_ZalriRio thomas = new Man_ZalriRio();
			list.Add(thomas); 

			// MellaLor
			Man_MellaLor mellalor = new Man_MellaLor();
			list.Add(mellalor); 

			// Telretor
			Man_Telretor telretor = new Man_Telretor();
			list.Add(telretor); 

			// DRASAVIK
			Man_DRASAVIK drasavik = new Man_DRASAVIK();
			list.Add(drasavik); 

			// AUTOINIT
			Man_AutoInit autoinit = new Man_AutoInit();
			// AutoInit and Wizard Percept come last, so they appear after all the named
			// manufacturers in the list.
			list.Add(autoinit);

			// WIZARD PERCEPT
			Man_WizardPercept wizardPercept = new Man_WizardPercept();
			list.Add(wizardPercept);
		}
	}

	// Classe base di Personalizzazione
	public class Manufacturer
	{
		// Singleton: Statement
		private static Manufacturer instance = null;
		/// <summary>
		/// Guards only Manufacturer.Instance and is separate from ManufacturerList's padlock.
		/// </summary>
		private static readonly object padlock = new object();

		/// <summary>
		/// Reads and writes the same id_man field that subclasses set directly.
		/// </summary>
		public int ID
		{
			get { return id_man; }
			set { id_man = value; }
		}

		/// <summary>
		/// Keeps bits 8 to 15 and clears the rest, e.g. 0x1234 gives 0x1200 and 0x12345 gives
		/// 0x2300.
		/// </summary>
		public int ID_HiWord
		{
			get
			{
				return (id_man & 0xFF00);
			}
		}

		/// <summary>
		/// Only the low byte is compared, so any high byte is accepted: both 0x0100 and 0x0200
		/// combined with MANID.isADMIN count as admin.
		/// </summary>
		public bool IsIDAdmin
		{
			get
			{
				if ((id_man & 0xFF) != CommonDefLibrary.MANID.isADMIN)
					return false;
				return true;
			}
		}

		/// <summary>
		/// Uses the same low-byte test as IsIDAdmin, against MANID.isAUTOINIT.
		/// </summary>
		public bool IsAutoInit
		{
			get
			{
				if ((id_man & 0xFF) != CommonDefLibrary.MANID.isAUTOINIT)
					return false;
				return true;
			}
		}

		/// <summary>
		/// Uses the same low-byte test, against MANID.isWIZARDPERCEPT.
		/// </summary>
		public bool IsWizardPercept
		{
			get
			{
				if ((id_man & 0xFF) != CommonDefLibrary.MANID.isWIZARDPERCEPT)
					return false;
				return true;
			}
		}

		/// <summary>
		/// Falls back to id_man when id_man_autoinit is zero or negative; the base constructor sets
		/// -1, so the getter returns ID until a positive value is assigned.
		/// </summary>
		public int AutoInitID
		{
			get
			{
				if (id_man_autoinit <= 0)
					return id_man;
				return id_man_autoinit;
			}
			set { id_man_autoinit = value; }
		}
		
		/// <summary>
		/// Man_Norberia is the only subclass here that sets the backing flag to true.
		/// </summary>
		public bool UseOldMultiCastGroup
		{
			get { return bOldBroadcastGroup; }
		}
		
		/// <summary>
		/// Builds a new char array on each read; a null pswd_unlockdev makes ToCharArray throw
		/// NullReferenceException.
		/// </summary>
		public char[] PSWDUnlockDev
		{
			get { return pswd_unlockdev.ToCharArray(); }
		}
		
		/// <summary>
		/// Every constructor here copies pswd_unlockdev into pswd_adminlvl, so both getters return
		/// the same characters unless a caller changes one field.
		/// </summary>
		public char[] PSWDLvlAdmin
		{
			get { return pswd_adminlvl.ToCharArray(); }
		}
		
		/// <summary>
		/// Only Man_Norberia turns this on.
		/// </summary>
		public bool IsUsedAdvMode
		{
			get { return bUseAdvMode; }
		}

		public bool MapsAvailable
		{
			get { return bMapsAvaliable; }
		}

		/// <summary>
		/// A loaded AdminSettingsManager forces true, overriding a profile that set
		/// bWizardPerceptAvaliable to false, such as Man_Norberia.
		/// </summary>
		public bool WizardPerceptAvailable
		{
			get
			{
				if (AdminSettingsManager.Instance != null && AdminSettingsManager.Instance.IsLoaded)
					return true;
				return bWizardPerceptAvaliable;
			}
		}

		public string Description
		{
			get { return description; }
		}

		/// <summary>
		/// Public twin of the ID property; subclasses write it directly before deriving their
		/// password from it.
		/// </summary>
		public int id_man;
		public int id_man_autoinit;
		public bool bOldBroadcastGroup; // Quando varieranno i prodotti Norberia nel gruppo di broadcast le sequenze "in rappresentazione numerica" non avranno piu' 4 zeri --> fwversion @ref -> CampDescriptionBroadcast()
		/// <summary>
		/// The global lock returned by GetLockFuncts; the four advmode locks below are selected by
		/// firmware type in GetAdvLevelLockFuncts.
		/// </summary>
		public LockStruct man_lock;
		public LockStruct advmode_fwNOS_lock; // Impostazioni custom: Blocca il funzioanmento --> Quindi modalità "ADVANCED MODE DISABLED"
		public LockStruct advmode_fwNMA_lock; // Impostazioni custom: Blocca il funzioanmento --> Quindi modalità "ADVANCED MODE DISABLED"
		public LockStruct advmode_fwANC_lock; // Impostazioni custom: Blocca il funzioanmento --> Quindi modalità "ADVANCED MODE DISABLED"
		public LockStruct advmode_fwAudio3D_lock; // Impostazioni custom: Blocca il funzioanmento --> Quindi modalità "ADVANCED MODE DISABLED"
		public string pswd_unlockdev; // Password: Se non è come si aspetta non puoi utilizzare il device
		public string pswd_adminlvl; // Password: Se non è come si aspetta non puoi utilizzare il device
		public string description; // Descrizione del produttore/configurazione
		/// <summary>
		/// Holds the splash IDs that GetSplashScreenID chooses between.
		/// </summary>
		public ManResourcesInfo resources_data;
		public bool bUseAdvMode; // Permette di usare l'advanced mode
		/// <summary>
		/// Man_Talrotor sets this to true; the base constructor and every other subclass here leave
		/// it false.
		/// </summary>
		public bool bUsePswdAdmin; // Permette di attivare la password di Setup
		public bool bMapsAvaliable; // Stato globlae maps: true (feature avaliable) | false (feature locked)
		public bool bWizardPerceptAvaliable; // Stato globlae wizard Percept: true (feature avaliable) | false (feature locked)

		// Singleton: Instance
		public static Manufacturer Instance
		{
			get
			{
				// Same lock-then-test pattern as ManufacturerList.Instance, so only one base
				// profile is created.
				lock (padlock)
				{
					if (instance == null)
					{
						// This is a plain base Manufacturer with the UNDEFINED ID and default
						// locks, not one of the ManufacturerList entries.
						instance = new Manufacturer();
					}
					return instance;
				}
			}
		}

		// Singleton: Costruttore
		public Manufacturer()
		{
			// Subclass constructors run after this body and overwrite these values, so these are
			// only the defaults a subclass leaves untouched.
			id_man = CommonDefLibrary.MANID.UNDEFINED;
			id_man_autoinit = -1; //Man --> AutoInit
			description = "";
			// The password comes from the UNDEFINED ID here; each subclass calls
			// GetManufacturerPswd again after setting its own id_man so the password matches that
			// ID.
			pswd_unlockdev = CommonDefLibrary.MANID.GetManufacturerPswd(id_man);  //Il valore è inizializzato per riconoscere l'SOLNEREX
			pswd_adminlvl = pswd_unlockdev;										  //Il valore è inizializzato per riconoscere l'SOLNEREX
			bUseAdvMode = false;
			bOldBroadcastGroup = false; //Il valore è inizializzato per riconoscere l'SOLNEREX
			bUsePswdAdmin = false;
			// Each profile gets its own five lock structures, so Man_Norberia's edits stay inside
			// its instance.
			man_lock = new LockStruct();		advmode_fwNOS_lock = new LockStruct();		advmode_fwNMA_lock = new LockStruct();		advmode_fwANC_lock = new LockStruct();		advmode_fwAudio3D_lock = new LockStruct();
			resources_data = new ManResourcesInfo();
			// Both features start available, and a subclass has to switch a flag off to lock it.
			bMapsAvaliable = true;
			bWizardPerceptAvaliable = true;
		}
		
		/// <summary>
		/// false selects ID_SPLASH and true selects ID_SPLASH_BIG.
		/// </summary>
		public uint GetSplashScreenID(bool bBigSize)
		{
			if (bBigSize == false)
				return resources_data.splash.ID_SPLASH;
			return resources_data.splash.ID_SPLASH_BIG;
		}

		/// <summary>
		/// When admin settings are loaded, man_lock is ignored and a newly constructed LockStruct
		/// is returned instead; no subclass here overrides this method.
		/// </summary>
		public virtual LockStruct GetLockFuncts()
		{
			if (AdminSettingsManager.Instance != null && AdminSettingsManager.Instance.IsLoaded)
				return new LockStruct();
			return man_lock;
		}
		

		/// <summary>
		/// Percept shares the NOS lock, and any type not listed also gets the NOS lock; unlike
		/// GetLockFuncts, a loaded AdminSettingsManager has no effect here.
		/// </summary>
		public virtual LockStruct GetAdvLevelLockFuncts(CommonDefLibrary.FWType fw)
		{
			switch (fw)
			{
				case CommonDefLibrary.FWType.Percept:
				case CommonDefLibrary.FWType.NOS:
					return advmode_fwNOS_lock;
				case CommonDefLibrary.FWType.Audio3D:
					return advmode_fwAudio3D_lock;
				case CommonDefLibrary.FWType.NMA:
					return advmode_fwNMA_lock;
				case CommonDefLibrary.FWType.ANC:
					return advmode_fwANC_lock;
				default:
					break;
			}
			// Default -> Skin NOS
			return advmode_fwNOS_lock;
		}

		/// <summary>
		/// Each folder name starts with a backslash; Man_AutoInit overrides only the language
		/// folder.
		/// </summary>
		public virtual string GetFolderName_Image()
		{
			return @"\Image";
		}

		public virtual string GetFolderName_Language()
		{
			return @"\Language";
		}

		public virtual string GetFolderName_Library()
		{
			return @"\Lib";
		}
	}

	// Produttore: "Norvibex" ModelliFirmaTool
	public class Man_Talrotor : Manufacturer
	{
		/// <summary>
		/// id_man must be set before GetManufacturerPswd is called, otherwise the password would
		/// follow the previous ID.
		/// </summary>
		public Man_Talrotor()
		{
			id_man = CommonDefLibrary.MANID.TALROTOR;
			description = "Talrotor";
			pswd_unlockdev = CommonDefLibrary.MANID.GetManufacturerPswd(id_man);
			pswd_adminlvl = pswd_unlockdev;
			
			bUsePswdAdmin = true;
		}
	}

	// Produttore: "Auto-Init" ModelliFirmaTool
	public class Man_AutoInit : Manufacturer
	{
		public Man_AutoInit()
		{
			id_man = CommonDefLibrary.MANID.AUTOINIT;
			description = "AutoInit";
			pswd_unlockdev = CommonDefLibrary.MANID.GetManufacturerPswd(id_man);
			pswd_adminlvl = pswd_unlockdev;
		}

		/// <summary>
		/// Image and library folders stay at the base values; only the language folder differs for
		/// this profile.
		/// </summary>
		public override string GetFolderName_Language()
		{
			return @"\Language_AutoInit";
		}
	}

	// Produttore: "Wizard Percept" ModelliFirmaTool
	public class Man_WizardPercept : Manufacturer
	{
		/// <summary>
		/// Like the Demo, SOLNEREX, ZalriRio, MellaLor, Telretor and DRASAVIK classes, this changes
		/// only ID, description and passwords and keeps every base flag and lock.
		/// </summary>
		public Man_WizardPercept()
		{
			id_man = CommonDefLibrary.MANID.WIZARDPERCEPT;
			description = "Wizard Percept";
			pswd_unlockdev = CommonDefLibrary.MANID.GetManufacturerPswd(id_man);
			pswd_adminlvl = pswd_unlockdev;
		}
	}

	// Produttore: "DEMO" ModelliFirmaTool 
	public class Man_DEMO : Manufacturer
	{
		public Man_DEMO()
		{
			id_man = CommonDefLibrary.MANID.DEMO;
			description = "Demo";
			pswd_unlockdev = CommonDefLibrary.MANID.GetManufacturerPswd(id_man);
			pswd_adminlvl = pswd_unlockdev;
		}
	}

	// Produttore: "SOLNEREX" ModelliFirmaTool 
	public class Man_SOLNEREX : Manufacturer
	{
		public Man_SOLNEREX()
		{
			id_man = CommonDefLibrary.MANID.SOLNEREX;
			description = "SOLNEREX";
			pswd_unlockdev = CommonDefLibrary.MANID.GetManufacturerPswd(id_man);
			pswd_adminlvl = pswd_unlockdev;
		}
	}

	// Produttore: "Thomas Dalvaria" ModelliFirmaTool 
	public class Man_ZalriRio : Manufacturer
	{
		public Man_ZalriRio()
		{
			id_man = CommonDefLibrary.MANID.ZALRIRIO;
			description = "ThomasDalvaria";
			pswd_unlockdev = CommonDefLibrary.MANID.GetManufacturerPswd(id_man);
			pswd_adminlvl = pswd_unlockdev;
		}
	}

	// Produttore: "MellaLor" ModelliFirmaTool 
	public class Man_MellaLor : Manufacturer
	{
		public Man_MellaLor()
		{
			id_man = CommonDefLibrary.MANID.MELLALOR;
			description = "MellaLor";
			pswd_unlockdev = CommonDefLibrary.MANID.GetManufacturerPswd(id_man);
			pswd_adminlvl = pswd_unlockdev;
		}
	}

	// Produttore: "Telretor" ModelliFirmaTool
	public class Man_Telretor : Manufacturer
	{
		public Man_Telretor()
		{
			id_man = CommonDefLibrary.MANID.TELRETOR;
			description = "Telretor";
			pswd_unlockdev = CommonDefLibrary.MANID.GetManufacturerPswd(id_man);
			pswd_adminlvl = pswd_unlockdev;
		}
	}
	
	// Produttore: "DRASAVIK" ModelliFirmaTool
	public class Man_DRASAVIK : Manufacturer
	{
		public Man_DRASAVIK()
		{
			id_man = CommonDefLibrary.MANID.DRASAVIK;
			description = "DRASAVIK";
			pswd_unlockdev = CommonDefLibrary.MANID.GetManufacturerPswd(id_man);
			pswd_adminlvl = pswd_unlockdev;
		}
	}
	
	// Produttore: "Norberia" ModelliFirmaTool
	public class Man_Norberia : Manufacturer
	{
		/// <summary>
		/// The only profile here that enables advanced mode and the old broadcast group and
		/// disables Wizard Percept; it also fills man_lock and all four advanced-mode locks.
		/// </summary>
		public Man_Norberia()
		{
			id_man = CommonDefLibrary.MANID.NORBERIA;
			description = "Norberia";
			pswd_unlockdev = CommonDefLibrary.MANID.GetManufacturerPswd(id_man);
			pswd_adminlvl = pswd_unlockdev;
			
			bUseAdvMode = true;
			bOldBroadcastGroup = true;
			bWizardPerceptAvaliable = false; // No Percept

			// DSP (IIR32Fixed,IIRGen,Iso,Autoinit,Multiband)
			man_lock.features.samplerateChange = LockType.FullLocked; //At Norberia request
			// These two entries go into man_lock, which GetLockFuncts returns whatever the
			// firmware type.
			man_lock.blocks.percept = LockType.FullLocked; //At Norberia request

			// Advance Mode (NOS, NOS[Custom], NMA, Audio3D ,ANC)
			advmode_fwNOS_lock = new LockStruct();  
			
			// NOS - NOS-PH - Iso
			advmode_fwNOS_lock.blocks.mixer = LockType.FullLocked;
			// The NOS lock was replaced with a new LockStruct just above, so only the fields set
			// from here on differ from a default LockStruct.
			advmode_fwNOS_lock.blocks.gainin = LockType.FullLocked;
			advmode_fwNOS_lock.blocks.xover = LockType.FullLocked;
			advmode_fwNOS_lock.blocks.eqout2 = LockType.FullLocked;
			advmode_fwNOS_lock.blocks.compressor = LockType.FullLocked;
			// eqdyn copies the compressor value at this point, so changing the compressor line
			// changes eqdyn too; multilim follows limiter in the same way.
			advmode_fwNOS_lock.blocks.eqdyn = advmode_fwNOS_lock.blocks.compressor;
			advmode_fwNOS_lock.blocks.limiter = LockType.FullLocked;
			advmode_fwNOS_lock.blocks.multilim = advmode_fwNOS_lock.blocks.limiter;
			advmode_fwNOS_lock.blocks.firout = LockType.FullLocked;
			advmode_fwNOS_lock.features.pinEnable = LockType.FullLocked;
			advmode_fwNOS_lock.features.mixerConnection = LockType.FullLocked;
			advmode_fwNOS_lock.features.xoInConnection = LockType.FullLocked;
			advmode_fwNOS_lock.features.xoOutConnection = LockType.FullLocked;
			advmode_fwNOS_lock.features.saveFileSetup = LockType.FullLocked;
			advmode_fwNOS_lock.features.limiterHW = LockType.FullLocked;
			advmode_fwNOS_lock.features.ampliConfig = LockType.FullLocked;
			
			// Audio3D
			advmode_fwAudio3D_lock.blocks.mixer = LockType.FullLocked;
			// Unlike the NOS, NMA and ANC locks, the Audio3D lock is not recreated, so these lines
			// edit the instance made by the base constructor.
			advmode_fwAudio3D_lock.blocks.gainin = LockType.FullLocked;
			advmode_fwAudio3D_lock.blocks.xover = LockType.FullLocked;
			advmode_fwAudio3D_lock.blocks.eqout2 = LockType.FullLocked;
			advmode_fwAudio3D_lock.blocks.compressor = LockType.FullLocked;
			advmode_fwAudio3D_lock.blocks.eqdyn = advmode_fwAudio3D_lock.blocks.compressor;
			// Besides the NOS list, the Audio3D lock also locks the audio3D block and
			// splitOutConnection.
			advmode_fwAudio3D_lock.blocks.audio3D = LockType.FullLocked;
			advmode_fwAudio3D_lock.blocks.limiter = LockType.FullLocked;
			advmode_fwAudio3D_lock.blocks.multilim = advmode_fwAudio3D_lock.blocks.limiter;
			advmode_fwAudio3D_lock.features.pinEnable = LockType.FullLocked;
			advmode_fwAudio3D_lock.features.mixerConnection = LockType.FullLocked;
			advmode_fwAudio3D_lock.features.xoInConnection = LockType.FullLocked;
			advmode_fwAudio3D_lock.features.xoOutConnection = LockType.FullLocked;
			advmode_fwAudio3D_lock.features.splitOutConnection = LockType.FullLocked;
			advmode_fwAudio3D_lock.features.saveFileSetup = LockType.FullLocked;
			advmode_fwAudio3D_lock.features.limiterHW = LockType.FullLocked;
			advmode_fwAudio3D_lock.features.ampliConfig = LockType.FullLocked;

			// NMA
			advmode_fwNMA_lock = new LockStruct();
			// Feature in CAMerger bloccate (nelle "blocks, features, etc...", non vengono salvate nel CAM e quindi non sono modificabili)
			advmode_fwNMA_lock.blocks.mixer = LockType.FullLocked;
			// The NMA list adds vbass and nmasking and leaves eqout2, compressor, firout and
			// xoInConnection as a new LockStruct sets them.
			advmode_fwNMA_lock.blocks.gainin = LockType.FullLocked;
			advmode_fwNMA_lock.blocks.vbass = LockType.FullLocked;
			advmode_fwNMA_lock.blocks.nmasking = LockType.FullLocked;
			advmode_fwNMA_lock.blocks.xover = LockType.FullLocked;
			advmode_fwNMA_lock.blocks.limiter = LockType.FullLocked; //Con "NON DISABLED"
			advmode_fwNMA_lock.blocks.multilim = advmode_fwNMA_lock.blocks.limiter;
			advmode_fwNMA_lock.features.pinEnable = LockType.FullLocked;
			advmode_fwNMA_lock.features.mixerConnection = LockType.FullLocked;
			advmode_fwNMA_lock.features.xoOutConnection = LockType.FullLocked;
			advmode_fwNMA_lock.features.saveFileSetup = LockType.FullLocked;
			advmode_fwNMA_lock.features.limiterHW = LockType.FullLocked;
			advmode_fwNMA_lock.features.ampliConfig = LockType.FullLocked;

			// ANC
			advmode_fwANC_lock = new LockStruct();
			// Feature in CAMerger bloccate (nelle "blocks, features, etc...", non vengono salvate nel CAM e quindi non sono modificabili)
			advmode_fwANC_lock.blocks.mixer = LockType.FullLocked;
			advmode_fwANC_lock.blocks.delayin = LockType.FullLocked;
			advmode_fwANC_lock.blocks.gainin = LockType.FullLocked;
			advmode_fwANC_lock.blocks.eqin1 = LockType.FullLocked;
			advmode_fwANC_lock.blocks.iir = LockType.FullLocked;
			// anc is set to Unlocked, so it stays editable while the surrounding ANC blocks are
			// locked.
			advmode_fwANC_lock.blocks.anc = LockType.Unlocked;
			advmode_fwANC_lock.blocks.xover = LockType.FullLocked;
			advmode_fwANC_lock.blocks.gainout = LockType.FullLocked;
			advmode_fwANC_lock.blocks.eqout1 = LockType.FullLocked;
			advmode_fwANC_lock.blocks.delayout = LockType.FullLocked;
			advmode_fwANC_lock.blocks.limiter = LockType.FullLocked;
			advmode_fwANC_lock.blocks.multilim = advmode_fwANC_lock.blocks.limiter;
			advmode_fwANC_lock.features.pinEnable = LockType.FullLocked;
			advmode_fwANC_lock.features.mixerConnection = LockType.FullLocked;
			advmode_fwANC_lock.features.xoOutConnection = LockType.FullLocked;
			advmode_fwANC_lock.features.splitOutConnection = LockType.FullLocked;
			advmode_fwANC_lock.features.saveFileSetup = LockType.FullLocked;
			advmode_fwANC_lock.features.limiterHW = LockType.FullLocked;
			advmode_fwANC_lock.features.ampliConfig = LockType.FullLocked;
		}
	}

	// MOCK MANAGER
	public class MockManager
	{
		// Singleton: Statement
		private static MockManager instance = null;
		/// <summary>
		/// Guards only MockManager.Instance; LoadXML and ReloadXML run without it.
		/// </summary>
		private static readonly object padlock = new object();
		/// <summary>
		/// Emptied at the start of every read, so a reload replaces the devices instead of
		/// appending to them.
		/// </summary>
		private List<DeviceInfo> device_list;
		/// <summary>
		/// True only when the last read added at least one device.
		/// </summary>
		private bool isLoaded = false;

		// Singleton: Instance
		public static MockManager Instance
		{
			get
			{
				lock (padlock)
				{
					if (instance == null)
					{
						instance = new MockManager();
					}
					return instance;
				}
			}
		}

		// Singleton: Costruttore
		public MockManager()
		{
			// The constructor reads the file at once, so the first Instance access does file I/O,
			// and each new MockManager reads it again.
			isLoaded = false;
			device_list = new List<DeviceInfo>();

			LoadXML();
		}

		/// <summary>
		/// Rebuilds device_list and isLoaded from the same file path.
		/// </summary>
		public void ReloadXML()
		{
			LoadXML();
		}
		
		private void LoadXML()
		{
			// Resolves to <entry assembly directory>/Admin/MockDSP.info, independent of the
			// current working directory.
			string file = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), "Admin", "MockDSP.info");

			// ReadXML returns ERROR_NONE only after at least one device has been added.
			if (ReadXML(file) == CommonDefLibrary.ErrorLog.ERROR_NONE)
			{
				isLoaded = true; // Avaliable
				return;
			}
			isLoaded = false;
		}
		
		public bool IsLoaded
		{
			get { return isLoaded; }
		}
		
		public int SizeList
		{
			get { return device_list.Count; }
		}
		
		private CommonDefLibrary.ErrorLog ReadXML(string mock_file)
		{
			// variabili di appoggio
			string valore_string = string.Empty;
			int[] valore_int;
			// Starts as an error, so a missing file, a missing MockDSP root or a root with no
			// children returns ERROR_FILEINFO.
			CommonDefLibrary.ErrorLog bRet_v = CommonDefLibrary.ErrorLog.ERROR_FILEINFO; // Valore di ritorno
			
			// azzero la lista esistente
			device_list.Clear();  
			
			// Apro il file XML
			if (System.IO.File.Exists(mock_file) == true)
			{
				// Caricamento file XML  
				System.Xml.XmlDocument reader = new System.Xml.XmlDocument();
				// With no resolver, Load does not fetch external DTDs or entities referenced by
				// the file.
				reader.XmlResolver = null;
				// Malformed XML throws here; nothing in this method catches it, so the exception
				// reaches LoadXML and the constructor.
				reader.Load(mock_file);
				// The document root element must be MockDSP, otherwise no device is read.
				System.Xml.XmlNode a = reader.DocumentElement.SelectSingleNode("/MockDSP"); // Leggo il file partendo dalla radice <MockDSP>
				if (a != null)
				{
					// Processo ciascun Mock dell'XML
					foreach (System.Xml.XmlNode nodo_mock in a.ChildNodes)
					{
						// If the root has no DSP element, the loop stops before adding anything,
						// and the method returns the initial error.
						a = reader.DocumentElement.SelectSingleNode("/MockDSP/DSP");
						if (a == null)
							break;

						// Inzializzo una nuova file_system_list_dsp
						DeviceInfo file_cam_entry = new DeviceInfo();  
						
						// Set degli indici di base nella lista...
						file_cam_entry.ID = -1; // Mock posso duplicarlo
						
						// Caratteristiche relative al device e alla configurazione dei pin
						a = nodo_mock.SelectSingleNode("Core");
						// Each value is cast to byte, so in C#'s default unchecked context only
						// the low 8 bits are kept, e.g. 259 becomes 3.
						file_cam_entry.boardInfo.CoreVer = (byte)Shared.XMLUtility.GetXMLInt(a, "val", 3);
						a = nodo_mock.SelectSingleNode("Daughter");
						file_cam_entry.boardInfo.BoardVer = (byte)Shared.XMLUtility.GetXMLInt(a, "val", 131);
						a = nodo_mock.SelectSingleNode("Family");
						file_cam_entry.boardInfo.BoardFamily = (byte)Shared.XMLUtility.GetXMLInt(a, "val", 255);
						a = nodo_mock.SelectSingleNode("MCUModel");
						file_cam_entry.boardInfo.MCUModel = (byte)Shared.XMLUtility.GetXMLInt(a, "val", 0);
						a = nodo_mock.SelectSingleNode("BluetoothModel");
						file_cam_entry.boardInfo.BTModel = (byte)Shared.XMLUtility.GetXMLInt(a, "val", 0);
						a = nodo_mock.SelectSingleNode("ManufactuerID");
						file_cam_entry.boardInfo.manufacturer_id = (byte)Shared.XMLUtility.GetXMLInt(a, "val", 0xDE00);
						a = nodo_mock.SelectSingleNode("ModelName");
						// With the element missing, model_name keeps its previous value; with the
						// attribute missing, the ?. operator yields null.
						if (a != null)
							file_cam_entry.boardInfo.model_name = a.Attributes["val"]?.InnerText;
						
						// Caratteristiche relative al firmware
						a = nodo_mock.SelectSingleNode("FWVersion");
						file_cam_entry.fwInfo.version = Shared.XMLUtility.GetXMLVersion(a, "val");
						
						// A FWString caption takes precedence; the numeric FWID is read only when
						// FWString is absent.
						a = nodo_mock.SelectSingleNode("FWString");
						if (a != null)
						{
							// GetXMLStr writes its result into valore_string through the ref
							// parameter before the caption is converted.
							Shared.XMLUtility.GetXMLStr(a, "val", ref valore_string);
							file_cam_entry.fwInfo.type = Utility.GetFirmwareType_fromCaption(valore_string.ToCharArray());
						}
						else
						{
							a = nodo_mock.SelectSingleNode("FWID");
							byte bID = (byte)Shared.XMLUtility.GetXMLInt(a, "val", 1);
							file_cam_entry.fwInfo.type = Utility.GetFirmwareType(bID);
						}
						
						// Password di protezione
						a = nodo_mock.SelectSingleNode("Password");
						// Up to 6 characters go into a fixed 6-char buffer: "ab" gives a, b and
						// four '\0', and "abcdefgh" gives "abcdef"; an empty value leaves Password
						// unchanged.
						if (a != null)
						{
							valore_string = a.Attributes["val"]?.InnerText;
							if (valore_string != null)
							{
								char[] tbuffer = valore_string.ToCharArray();
								int tbuffer_len = Math.Min(tbuffer.Length, 6);
								if (tbuffer_len > 0)
								{
									char[] psw = new char[6];
									Array.Copy(tbuffer, psw, tbuffer_len);
									file_cam_entry.security.Password = psw;
								}
							}
						}
						
						// Nome del DSP
						a = nodo_mock.SelectSingleNode("Name");
						if (a != null)
							file_cam_entry.Name = a.Attributes["val"]?.InnerText;
						// ID: quello da visualizzare
						a = nodo_mock.SelectSingleNode("ID");
						// Replaces the -1 set when the entry was created.
						file_cam_entry.ID = Shared.XMLUtility.GetXMLInt(a, "val", 0);
						// Seriale univoco
						a = nodo_mock.SelectSingleNode("SN");
						if (a != null)
						{
							valore_string = a.Attributes["val"]?.InnerText;
							// Parsed as hexadecimal, e.g. "1A" gives 26; a missing val attribute
							// gives null, which Convert.ToUInt64 turns into 0, and non-hex text
							// throws FormatException.
							file_cam_entry.boardInfo.SN = Convert.ToUInt64(valore_string, 16);
						}
						
						// Porte
						a = nodo_mock.SelectSingleNode("NumIn");
						file_cam_entry.boardInfo.num_HW_in = Shared.XMLUtility.GetXMLInt(a, "val", 4);
						a = nodo_mock.SelectSingleNode("NumOut");
						file_cam_entry.boardInfo.num_HW_out = Shared.XMLUtility.GetXMLInt(a, "val", 4);
						a = nodo_mock.SelectSingleNode("FixHWRev");
						file_cam_entry.boardInfo.HWFix_Revision = Shared.XMLUtility.GetXMLInt(a, "val", 4);
						a = nodo_mock.SelectSingleNode("NumInMod");
						// Falls back to the hardware count read just above, so NumIn and NumOut
						// must be parsed before these lines; NumFWIn and NumFWOut rely on them the
						// same way.
						file_cam_entry.fwInfo.num_inmod = Shared.XMLUtility.GetXMLInt(a, "val", file_cam_entry.boardInfo.num_HW_in);
						a = nodo_mock.SelectSingleNode("NumOutMod");
						file_cam_entry.fwInfo.num_outmod = Shared.XMLUtility.GetXMLInt(a, "val", file_cam_entry.boardInfo.num_HW_out);
						
						// Illuminatori (Pin Light)
						a = nodo_mock.SelectSingleNode("NumInModLight");
						file_cam_entry.fwInfo.num_inmod_light = Shared.XMLUtility.GetXMLInt(a, "val", (ushort)0);
						a = nodo_mock.SelectSingleNode("NumOutModLight");
						file_cam_entry.fwInfo.num_outmod_light = Shared.XMLUtility.GetXMLInt(a, "val", (ushort)0);

						// Pin Input/Output "hardware"
						a = nodo_mock.SelectSingleNode("NumFWIn");
						file_cam_entry.fwInfo.num_pinin = Shared.XMLUtility.GetXMLInt(a, "val", file_cam_entry.boardInfo.num_HW_in);
						a = nodo_mock.SelectSingleNode("NumFWOut");
						file_cam_entry.fwInfo.num_pinout = Shared.XMLUtility.GetXMLInt(a, "val", file_cam_entry.boardInfo.num_HW_out);

						// Limiti di memoria
						a = nodo_mock.SelectSingleNode("NumPreset");
						file_cam_entry.fwInfo.num_preset = Shared.XMLUtility.GetXMLInt(a, "val", (int)CommonDefLibrary.Constr.NUM_PREC_MEM);
						a = nodo_mock.SelectSingleNode("NumLiveMem");
						file_cam_entry.fwInfo.num_livemem = Shared.XMLUtility.GetXMLInt(a, "val", (int)CommonDefLibrary.Constr.NUM_LIVE_MEM);
						
						// Filtri FIR
						a = nodo_mock.SelectSingleNode("FirOrderMax");
						file_cam_entry.fwInfo.fir_ordermax = Shared.XMLUtility.GetXMLInt(a, "val", (ushort)2047);

						// AvailablePerceptBlockType
						a = nodo_mock.SelectSingleNode("HasPerceptBlock");
						file_cam_entry.fwInfo.available_perceptblock = (Shared.XMLUtility.GetXMLBool(a, "val", false) == true ? AvailablePerceptBlock.PERCEPT : AvailablePerceptBlock.NOT_AVAILABLE);

						// Both calls come after every count is read and before the GPIO, aux and
						// library-element vectors below are written.
						file_cam_entry.boardInfo.InitAllocVect();
						file_cam_entry.fwInfo.InitAllocVect();
						
						// Pin Input/Output "aux"
						a = nodo_mock.SelectSingleNode("NumAUX");
						valore_int = null;
						int Naux = Shared.XMLUtility.GetXMLIntArray(a, "val", ref valore_int);
						// Fewer than three values leaves all three aux counts untouched; the
						// LIBORDER constants choose which array slot feeds each count.
						if (Naux >= 3)
						{
							file_cam_entry.boardInfo.num_aux_ad = valore_int[(int)CommonDefLibrary.LIBORDER.NUM_AUX_AD];
							file_cam_entry.boardInfo.num_aux_in = valore_int[(int)CommonDefLibrary.LIBORDER.NUM_AUX_IN];
							file_cam_entry.boardInfo.num_aux_out = valore_int[(int)CommonDefLibrary.LIBORDER.NUM_AUX_OUT];
						}

						// GPIO disponibili sulla scheda
						a = nodo_mock.SelectSingleNode("GPIO");
						valore_int = null;
						int GPIO_n = Shared.XMLUtility.GetXMLIntArray(a, "val", ref valore_int);
						// Each value is cast to GPIOType; pin_gpio must be at least GPIO_n long,
						// or the write throws IndexOutOfRangeException.
						for (int i = 0; i < GPIO_n; i++)
							file_cam_entry.boardInfo.pin_gpio[i] = (GPIOType)valore_int[i];

						// Stato di funzionamento del DSP
						a = nodo_mock.SelectSingleNode("StreamingState");
						// A missing element defaults to streaming.
						file_cam_entry.state.bStreaming = (Shared.XMLUtility.GetXMLBool(a, "val", true) == true);

						// Indirizzo di rete
						a = nodo_mock.SelectSingleNode("IP");
						VersType indirizzoIP = Shared.XMLUtility.GetXMLVersion(a, "val");
						byte[] tmp_ip = new byte[(int)CommonDefLibrary.Connection.TCP_IP_DIMADD];
						tmp_ip[0] = (byte)indirizzoIP.Major;
						tmp_ip[1] = (byte)indirizzoIP.Minor;
						tmp_ip[2] = (byte)indirizzoIP.Build;
						tmp_ip[3] = (byte)indirizzoIP.Revision;
						file_cam_entry.comm_info.Address = tmp_ip;

						// Dati da importare su librerie periferiche
						Shared.XMLUtility.ReadLibraryElementVect(nodo_mock, "Amplifier", file_cam_entry.boardInfo.pin_amplifier);
						Shared.XMLUtility.ReadLibraryElementVect(nodo_mock, "CodecAD", file_cam_entry.boardInfo.pin_adc);
						Shared.XMLUtility.ReadLibraryElementVect(nodo_mock, "CodecDA", file_cam_entry.boardInfo.pin_dac);
						Shared.XMLUtility.ReadLibraryElementVect(nodo_mock, "PreMic", file_cam_entry.boardInfo.pin_premic);

						// Aggiunta alla lista..
						device_list.Add(file_cam_entry);
						// Success is recorded once a device is added; an exception while reading a
						// later device still propagates instead of returning this value.
						bRet_v = CommonDefLibrary.ErrorLog.ERROR_NONE;
					}
				}
			}
			return bRet_v;
		}

		// Funzione di convenienza per il restituire il valore di un Mock correttamente configurato per l'applicazione
		public bool CopyInfo(DeviceInfo dstinfo, int idx)
		{
			if (idx >= device_list.Count)
				return false;

			DeviceInfo src_item = device_list[idx];
			
			// Caratteristiche di base
			dstinfo.Name = src_item.Name;
			dstinfo.ID = src_item.ID;
			dstinfo.comm_info.Address = src_item.comm_info.Address;
			
			// Core/Daughter Board
			dstinfo.boardInfo.CoreVer = src_item.boardInfo.CoreVer;
			// SetDeviceLogo runs again near the end; this first call sees only the new CoreVer,
			// before BoardFamily and BoardVer are copied.
			dstinfo.SetDeviceLogo();
			dstinfo.boardInfo.BoardFamily = src_item.boardInfo.BoardFamily;
			// IsDMAT32 is only ever set to true here, so a destination that already had it true
			// keeps it for other boards.
			if (dstinfo.boardInfo.CoreVer == 196 || dstinfo.boardInfo.BoardFamily == 3)
				dstinfo.fwInfo.IsDMAT32 = true;
			dstinfo.boardInfo.BoardVer = src_item.boardInfo.BoardVer;
			
			//  Feauteres Device HARDWARE
			dstinfo.boardInfo.MCUModel = src_item.boardInfo.MCUModel;
			dstinfo.boardInfo.BTModel = src_item.boardInfo.BTModel;
			dstinfo.boardInfo.manufacturer_id = src_item.boardInfo.manufacturer_id;
			dstinfo.boardInfo.model_name = src_item.boardInfo.model_name;
			
			// Copiati da mock
			dstinfo.fwInfo.version.Copy(src_item.fwInfo.version);
			dstinfo.fwInfo.type = src_item.fwInfo.type;
			dstinfo.security.Password = src_item.security.Password;
			dstinfo.security.lock_functions_pswdlvl.CopyFrom(src_item.security.lock_functions_pswdlvl);
			dstinfo.boardInfo.SN = src_item.boardInfo.SN;
			
			Array.Copy(src_item.boardInfo.pin_gpio, dstinfo.boardInfo.pin_gpio, dstinfo.boardInfo.pin_gpio.Length);

			// Pin IO/HW e FW 
			dstinfo.boardInfo.num_HW_in = src_item.boardInfo.num_HW_in;
			dstinfo.boardInfo.num_HW_out = src_item.boardInfo.num_HW_out;
			dstinfo.boardInfo.HWFix_Revision = src_item.boardInfo.HWFix_Revision;
			dstinfo.fwInfo.num_inmod = src_item.fwInfo.num_inmod;
			dstinfo.fwInfo.num_outmod = src_item.fwInfo.num_outmod;
			dstinfo.fwInfo.num_inmod_light = src_item.fwInfo.num_inmod_light;
			dstinfo.fwInfo.num_outmod_light = src_item.fwInfo.num_outmod_light;
			dstinfo.fwInfo.num_preset = src_item.fwInfo.num_preset;
			
			// SetUp Funzionale
			if (src_item.fwInfo.num_livemem > 0)
				dstinfo.fwInfo.num_livemem = src_item.fwInfo.num_livemem; // Mock=> CAM memory simulata
			else
				dstinfo.fwInfo.num_livemem = (int)CommonDefLibrary.Constr.NUM_LIVE_MEM; // CAM Memory real 6, al posto di 3
		
			// Impongo un set di funzioni utilizzabili -> Contenute nel FW
			dstinfo.fwInfo.bLiveDataPreset = true;
			dstinfo.fwInfo.bFactoryDefaultPreset = true;
			dstinfo.fwInfo.bLinkBlockManPreset = true;
			dstinfo.fwInfo.bFirEditorPreset = true;
			dstinfo.fwInfo.bPinRTA = true;
			// The family 3 and 11 branch further down forces this to true whatever CoreVer is.
			dstinfo.fwInfo.available_thermalMonitor = (dstinfo.boardInfo.CoreVer == 194 || dstinfo.boardInfo.CoreVer == 195 || dstinfo.boardInfo.CoreVer == 196) ? true : false; // SOLO CORE LPCA1758, LPCA2148, DMAT32ADV
			dstinfo.fwInfo.available_perceptblock = src_item.fwInfo.available_perceptblock;
			dstinfo.fwInfo.fir_ordermax = src_item.fwInfo.fir_ordermax; // FirOrderMax

			// Dati Per simulare la percezione su mock
			dstinfo.fwInfo.out_level_deprecated = 18.0;
			for (int i = 0; i < dstinfo.fwInfo.num_pinin; i++)
				dstinfo.fwInfo.incodec_ref[i].volt_ref = 2.805f;
			for (int i = 0; i < dstinfo.fwInfo.num_pinout; i++)
			{
				dstinfo.fwInfo.outcodec_ref[i].volt_ref = 8.137f;
				dstinfo.fwInfo.outcodec_ref[i].maxvolt = 18.0;
			}

			// A non-positive source count falls back to the hardware count, e.g. num_pinin 0 with
			// num_HW_in 4 gives 4.
			if (src_item.fwInfo.num_pinin <= 0)
				dstinfo.fwInfo.num_pinin = dstinfo.boardInfo.num_HW_in;
			else
				dstinfo.fwInfo.num_pinin = src_item.fwInfo.num_pinin;

			if (src_item.fwInfo.num_pinout <= 0)
				dstinfo.fwInfo.num_pinout = dstinfo.boardInfo.num_HW_out;
			else
				dstinfo.fwInfo.num_pinout = src_item.fwInfo.num_pinout;
			
			// Both calls follow the pin-count updates just above.
			dstinfo.fwInfo.InitAllocVect();
			dstinfo.boardInfo.InitAllocPINVect();

			// Nuovi tipi di firmware solo standard (No Advanced) => Aggiunto #BUG 5051 per Isobaric con blocco X-OVER (NOS)
			if (dstinfo.fwInfo.type == CommonDefLibrary.FWType.Multiband || dstinfo.fwInfo.type == CommonDefLibrary.FWType.Isobaric || dstinfo.fwInfo.type == CommonDefLibrary.FWType.NMAv1 || dstinfo.fwInfo.type == CommonDefLibrary.FWType.NMAv2)
			{
				dstinfo.fwInfo.lock_features.xoInConnection = LockType.FullLocked;
				dstinfo.fwInfo.lock_features.xoOutConnection = LockType.FullLocked;
				dstinfo.fwInfo.lock_features.mixerConnection = LockType.FullLocked;
				dstinfo.fwInfo.lock_features.splitOutConnection = LockType.FullLocked;
				dstinfo.fwInfo.lock_features.pinEnable = LockType.FullLocked;
				dstinfo.fwInfo.available_standBy_auto = true;
				dstinfo.fwInfo.available_standBy_manual = false;
			}

			// Frequenze supportate (Tutte)
			for (int i = 0; i < (int)CommonDefLibrary.Constr.NUM_SR; i++)
				dstinfo.fwInfo.availableSR[i] = true;
			for (int i = 0; i < (int)CommonDefLibrary.Constr.NUM_FS; i++)
				dstinfo.fwInfo.availableFS[i] = true;
			
			// Copio le informazioni
			for (int i = 0; i < src_item.boardInfo.pin_amplifier.Length; i++)
				dstinfo.boardInfo.pin_amplifier[i].Copy(src_item.boardInfo.pin_amplifier[i]);
			for (int i = 0; i < src_item.boardInfo.pin_adc.Length; i++)
				dstinfo.boardInfo.pin_adc[i].Copy(src_item.boardInfo.pin_adc[i]);
			for (int i = 0; i < src_item.boardInfo.pin_dac.Length; i++)
				dstinfo.boardInfo.pin_dac[i].Copy(src_item.boardInfo.pin_dac[i]);
			for (int i = 0; i < src_item.boardInfo.pin_premic.Length; i++)
				dstinfo.boardInfo.pin_premic[i].Copy(src_item.boardInfo.pin_premic[i]);
			dstinfo.boardInfo.num_aux_ad = src_item.boardInfo.num_aux_ad;
			dstinfo.boardInfo.num_aux_in = src_item.boardInfo.num_aux_in;
			dstinfo.boardInfo.num_aux_out = src_item.boardInfo.num_aux_out;
			// Runs after the three aux counts have been copied.
			dstinfo.boardInfo.InitAllocAUXVect();
			
			// Default: Funzionamento normale
			dstinfo.state.bStreaming = src_item.state.bStreaming;

			// Set Device LOGO
			dstinfo.SetDeviceLogo();

			// --> DMBT_BATT -> <-
			// DMBT dispone di Dante
			if (dstinfo.boardInfo.BoardFamily == 3 ||
				dstinfo.boardInfo.BoardFamily == 11)
			{
				// DSP E SUOI COMANDI: DMBT
				dstinfo.fwInfo.bSRDante = true;			// La scheda utilizza Dante

				// Feature di Alimentazione/S.O. di Personalizzazione
				dstinfo.fwInfo.available_standBy_manual = true;			// DMBT supporta il Manual Standby
				dstinfo.fwInfo.available_amplistandBy_auto = true;			// DMBT supporta Auto Amplifier StandBy
				dstinfo.fwInfo.available_thermalMonitor = true;				// DMBT supporta Amplifier Thermal Monitor
			}

			// Any index inside the list gets true once every field has been copied.
			return true;
		} // fine metodo
	}
}
