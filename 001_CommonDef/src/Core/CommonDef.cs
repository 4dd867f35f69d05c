/*
 * Exposes three groups of named integer values, LenSend, LenRcvd and DevLogOpcode, as static
 * read-only properties. Each getter returns the result of one NativeDefs function whose name joins
 * the class name, an underscore and the property name, so the numbers are fetched on every read
 * rather than kept in these classes. No field, cache or shared state exists here, and no property
 * reads another, so the only order the code needs is that NativeDefs can answer when a getter
 * runs. The classes can be created and disposed, but instances hold nothing, and every property is
 * read through the type name. Because the values come from calls rather than constants, they can't
 * appear in const declarations, switch case labels or attribute arguments.
 */
using System;
using System.Dynamic;
namespace CommonDefLibrary
{
/// <summary>
/// Sealed, so no subclass can add properties. A new value means a new property here plus a
/// NativeDefs function named LenSend_ followed by the same name, because each getter is tied to its
/// source only by that naming. The IDisposable members at the end of the class release nothing,
/// because the class holds nothing.
/// </summary>
sealed public class LenSend : IDisposable
{

    /// <summary>
    /// Chains only to object's constructor and sets no fields. No instance is needed to read the
    /// static properties below.
    /// </summary>
    public LenSend() : base()
    {
    }

    /// <summary>
    /// Private and empty. It is not a C# destructor, which would be written ~LenSend(), so the only
    /// caller shown is Dispose(bool) with disposing set to false.
    /// </summary>
    private void Finalize()
    {
    }


    /// <summary>
    /// Each property in this class has only a getter. The getter forwards to its NativeDefs
    /// counterpart and returns that int unchanged, so callers can read the value but never assign
    /// it.
    /// </summary>
    public static int PININ_SET_DATA
    {

        get
        {
            // No range check, default or fallback exists here. Whatever int NativeDefs returns,
            // whether zero, negative or large, reaches the caller as is, and any exception from
            // the call passes straight out of the getter. Each read repeats the call, so code that
            // uses the value many times, for example inside a loop, can copy it into a local once.
            return NativeDefs.LenSend_PININ_SET_DATA();
        }
    }

    /// <summary>
    /// Read separately from PININ_SET_DATA, with its own NativeDefs function. Nothing here ties the
    /// values of a SET/GET name pair together, so a caller that needs both must read both.
    /// </summary>
    public static int PININ_GET_DATA
    {

        get
        {
            return NativeDefs.LenSend_PININ_GET_DATA();
        }
    }

    /// <summary>
    /// PININ_SET_CODECDATA and PINOUT_SET_CODECDATA, further down, differ only in prefix but call
    /// different NativeDefs functions. Taking one for the other silently yields whatever number the
    /// other function returns.
    /// </summary>
    public static int PININ_SET_CODECDATA
    {

        get
        {
            return NativeDefs.LenSend_PININ_SET_CODECDATA();
        }
    }

    public static int PININ_SET_LABEL
    {

        get
        {
            return NativeDefs.LenSend_PININ_SET_LABEL();
        }
    }

    /// <summary>
    /// PININ_SET_MUTE has a PINOUT_SET_MUTE twin later in this class. Each has its own call, so
    /// code that mutes in both places reads both properties.
    /// </summary>
    public static int PININ_SET_MUTE
    {

        get
        {
            return NativeDefs.LenSend_PININ_SET_MUTE();
        }
    }

    /// <summary>
    /// INMOD_SET_CONFIG and INMOD_SET_ENABLEANDCONFIG are backed by separate functions, and neither
    /// is derived from the other here. Code that switches from one to the other must also switch
    /// which property it reads.
    /// </summary>
    public static int INMOD_SET_CONFIG
    {

        get
        {
            return NativeDefs.LenSend_INMOD_SET_CONFIG();
        }
    }

    public static int INMOD_SET_ENABLEANDCONFIG
    {

        get
        {
            return NativeDefs.LenSend_INMOD_SET_ENABLEANDCONFIG();
        }
    }

    public static int INMOD_SET_MIXERXOMAP
    {

        get
        {
            return NativeDefs.LenSend_INMOD_SET_MIXERXOMAP();
        }
    }

    /// <summary>
    /// The name lines up with LenRcvd.INMOD_ACK_MIXERXOMAP in the next class, but the two getters
    /// share no code and call different functions. Matching a GET value with its ACK value is the
    /// caller's job.
    /// </summary>
    public static int INMOD_GET_MIXERXOMAP
    {

        get
        {
            return NativeDefs.LenSend_INMOD_GET_MIXERXOMAP();
        }
    }

    /// <summary>
    /// IOMOD_ entries sit among the INMOD_ ones here and again further down. Callers look values up
    /// only by property name, so the order in the class has no effect on any value and can be
    /// rearranged.
    /// </summary>
    public static int IOMOD_SET_GAINDELAY
    {

        get
        {
            return NativeDefs.LenSend_IOMOD_SET_GAINDELAY();
        }
    }

    public static int INMOD_SET_EQ
    {

        get
        {
            return NativeDefs.LenSend_INMOD_SET_EQ();
        }
    }

    /// <summary>
    /// IOMOD_SET_EQMULTI_TAPS and IOMOD_SET_EQMULTI_HEADER share a name stem but come from two
    /// calls. Code that handles one of them must not assume the other returns the same number.
    /// </summary>
    public static int IOMOD_SET_EQMULTI_TAPS
    {

        get
        {
            return NativeDefs.LenSend_IOMOD_SET_EQMULTI_TAPS();
        }
    }

    public static int IOMOD_SET_EQMULTI_HEADER
    {

        get
        {
            return NativeDefs.LenSend_IOMOD_SET_EQMULTI_HEADER();
        }
    }

    public static int INMOD_GET_DATA
    {

        get
        {
            return NativeDefs.LenSend_INMOD_GET_DATA();
        }
    }

    public static int INMOD_GET_CONF
    {

        get
        {
            return NativeDefs.LenSend_INMOD_GET_CONF();
        }
    }

    public static int INMOD_SET_NMASKING
    {

        get
        {
            return NativeDefs.LenSend_INMOD_SET_NMASKING();
        }
    }

    public static int INMOD_SET_VBASS
    {

        get
        {
            return NativeDefs.LenSend_INMOD_SET_VBASS();
        }
    }

    public static int INMOD_GET_NMRTCURVE
    {

        get
        {
            return NativeDefs.LenSend_INMOD_GET_NMRTCURVE();
        }
    }

    public static int INMOD_SET_IIRFILTER
    {

        get
        {
            return NativeDefs.LenSend_INMOD_SET_IIRFILTER();
        }
    }

    public static int INMOD_SET_ANC
    {

        get
        {
            return NativeDefs.LenSend_INMOD_SET_ANC();
        }
    }

    public static int INMOD_SET_ANCWFILTER
    {

        get
        {
            return NativeDefs.LenSend_INMOD_SET_ANCWFILTER();
        }
    }

    public static int INMOD_GET_ANCWFILTER
    {

        get
        {
            return NativeDefs.LenSend_INMOD_GET_ANCWFILTER();
        }
    }

    public static int INMOD_SET_SPATIALIZER
    {

        get
        {
            return NativeDefs.LenSend_INMOD_SET_SPATIALIZER();
        }
    }

    public static int INMOD_SET_RACE
    {

        get
        {
            return NativeDefs.LenSend_INMOD_SET_RACE();
        }
    }

    public static int INMOD_SET_UPMIXER
    {

        get
        {
            return NativeDefs.LenSend_INMOD_SET_UPMIXER();
        }
    }

    /// <summary>
    /// Returns a number like its neighbours. The property reads a value and does not act on any
    /// module, so reading it has no side effect beyond the NativeDefs call.
    /// </summary>
    public static int IOMOD_SET_BYPASSALL
    {

        get
        {
            return NativeDefs.LenSend_IOMOD_SET_BYPASSALL();
        }
    }

    public static int IOMOD_SET_FIRFILTER
    {

        get
        {
            return NativeDefs.LenSend_IOMOD_SET_FIRFILTER();
        }
    }

    public static int IOMOD_GET_FIRCUSTOM
    {

        get
        {
            return NativeDefs.LenSend_IOMOD_GET_FIRCUSTOM();
        }
    }

    public static int IOMOD_GET_FIRFILTER
    {

        get
        {
            return NativeDefs.LenSend_IOMOD_GET_FIRFILTER();
        }
    }

    public static int IOMOD_SET_EQ
    {

        get
        {
            return NativeDefs.LenSend_IOMOD_SET_EQ();
        }
    }

    public static int IOMOD_GET_EQ
    {

        get
        {
            return NativeDefs.LenSend_IOMOD_GET_EQ();
        }
    }

    public static int IOMOD_SET_EQCUSTOM
    {

        get
        {
            return NativeDefs.LenSend_IOMOD_SET_EQCUSTOM();
        }
    }

    public static int IOMOD_SET_FIRCUSTOM_HL
    {

        get
        {
            return NativeDefs.LenSend_IOMOD_SET_FIRCUSTOM_HL();
        }
    }

    public static int IOMOD_GET_FIRCUSTOM_HL
    {

        get
        {
            return NativeDefs.LenSend_IOMOD_GET_FIRCUSTOM_HL();
        }
    }

    /// <summary>
    /// Because the getter runs at run time, this value can't be a case label. Code that branches
    /// over several OUTMOD_ values has to compare with if/else or use a dictionary filled when the
    /// program starts.
    /// </summary>
    public static int OUTMOD_SET_CONFIG
    {

        get
        {
            return NativeDefs.LenSend_OUTMOD_SET_CONFIG();
        }
    }

    public static int OUTMOD_SET_ENABLE
    {

        get
        {
            return NativeDefs.LenSend_OUTMOD_SET_ENABLE();
        }
    }

    public static int OUTMOD_SET_XOVER
    {

        get
        {
            return NativeDefs.LenSend_OUTMOD_SET_XOVER();
        }
    }

    public static int OUTMOD_SET_LIMITER
    {

        get
        {
            return NativeDefs.LenSend_OUTMOD_SET_LIMITER();
        }
    }

    /// <summary>
    /// OUTMOD_SET_LIMITER, OUTMOD_SET_LIMITERMULTI and OUTMOD_SET_LIMITER_BYPASS are three
    /// independent properties. Picking the wrong one gives no compiler error, because all three are
    /// plain ints.
    /// </summary>
    public static int OUTMOD_SET_LIMITERMULTI
    {

        get
        {
            return NativeDefs.LenSend_OUTMOD_SET_LIMITERMULTI();
        }
    }

    public static int OUTMOD_SET_LIMITER_BYPASS
    {

        get
        {
            return NativeDefs.LenSend_OUTMOD_SET_LIMITER_BYPASS();
        }
    }

    public static int OUTMOD_SET_COMPRESSOR
    {

        get
        {
            return NativeDefs.LenSend_OUTMOD_SET_COMPRESSOR();
        }
    }

    public static int OUTMOD_SET_EQDYNAMIC
    {

        get
        {
            return NativeDefs.LenSend_OUTMOD_SET_EQDYNAMIC();
        }
    }

    public static int OUTMOD_SET_PHASEINV
    {

        get
        {
            return NativeDefs.LenSend_OUTMOD_SET_PHASEINV();
        }
    }

    public static int OUTMOD_GET_DATA
    {

        get
        {
            return NativeDefs.LenSend_OUTMOD_GET_DATA();
        }
    }

    public static int OUTMOD_GET_CONF
    {

        get
        {
            return NativeDefs.LenSend_OUTMOD_GET_CONF();
        }
    }

    public static int OUTMOD_SET_SPKBLOCK
    {

        get
        {
            return NativeDefs.LenSend_OUTMOD_SET_SPKBLOCK();
        }
    }

    public static int OUTMOD_GET_SPKBLOCK
    {

        get
        {
            return NativeDefs.LenSend_OUTMOD_GET_SPKBLOCK();
        }
    }

    public static int OUTMOD_SET_PERCEPTBLK
    {

        get
        {
            return NativeDefs.LenSend_OUTMOD_SET_PERCEPTBLK();
        }
    }

    public static int OUTMOD_GET_PERCEPTBLK
    {

        get
        {
            return NativeDefs.LenSend_OUTMOD_GET_PERCEPTBLK();
        }
    }

    /// <summary>
    /// Start of the PINOUT_ names. Their getters follow the same forward-and-return pattern as the
    /// PININ_ ones above but call LenSend_PINOUT_ functions.
    /// </summary>
    public static int PINOUT_SET_DATA
    {

        get
        {
            return NativeDefs.LenSend_PINOUT_SET_DATA();
        }
    }

    public static int PINOUT_GET_DATA
    {

        get
        {
            return NativeDefs.LenSend_PINOUT_GET_DATA();
        }
    }

    public static int PINOUT_SET_CODECDATA
    {

        get
        {
            return NativeDefs.LenSend_PINOUT_SET_CODECDATA();
        }
    }

    public static int PINOUT_SET_LIMITERHW
    {

        get
        {
            return NativeDefs.LenSend_PINOUT_SET_LIMITERHW();
        }
    }

    public static int PINOUT_SET_AMPLICONFIG
    {

        get
        {
            return NativeDefs.LenSend_PINOUT_SET_AMPLICONFIG();
        }
    }

    public static int PINOUT_GET_AMPLICONFIG
    {

        get
        {
            return NativeDefs.LenSend_PINOUT_GET_AMPLICONFIG();
        }
    }

    public static int PINOUT_SET_MUTE
    {

        get
        {
            return NativeDefs.LenSend_PINOUT_SET_MUTE();
        }
    }

    /// <summary>
    /// SOURCE_SET_PARAMS and SOURCE_SET_LIVEPARAMS, a few entries below, are separate values.
    /// Neither getter consults the other.
    /// </summary>
    public static int SOURCE_SET_PARAMS
    {

        get
        {
            return NativeDefs.LenSend_SOURCE_SET_PARAMS();
        }
    }

    public static int SOURCE_GET_PARAMS
    {

        get
        {
            return NativeDefs.LenSend_SOURCE_GET_PARAMS();
        }
    }

    public static int SOURCE_GET_SELSOURCE
    {

        get
        {
            return NativeDefs.LenSend_SOURCE_GET_SELSOURCE();
        }
    }

    public static int SOURCE_SET_LIVEPARAMS
    {

        get
        {
            return NativeDefs.LenSend_SOURCE_SET_LIVEPARAMS();
        }
    }

    /// <summary>
    /// LenRcvd also declares ZONE_SET_PARAMS, whose getter calls LenRcvd_ZONE_SET_PARAMS instead.
    /// The class name written in front decides which function runs, and so which number comes back.
    /// </summary>
    public static int ZONE_SET_PARAMS
    {

        get
        {
            return NativeDefs.LenSend_ZONE_SET_PARAMS();
        }
    }

    public static int ZONE_GET_PARAMS
    {

        get
        {
            return NativeDefs.LenSend_ZONE_GET_PARAMS();
        }
    }

    public static int ZONE_GET_IDLIST
    {

        get
        {
            return NativeDefs.LenSend_ZONE_GET_IDLIST();
        }
    }

    /// <summary>
    /// Like the other SEND names, this is still only an int getter. Reading it transmits nothing by
    /// itself.
    /// </summary>
    public static int ZONE_SEND_REMOVEALL
    {

        get
        {
            return NativeDefs.LenSend_ZONE_SEND_REMOVEALL();
        }
    }

    public static int AMPLI_GET_AVAILABLE
    {

        get
        {
            return NativeDefs.LenSend_AMPLI_GET_AVAILABLE();
        }
    }

    /// <summary>
    /// GROUP_SET_DEVLIST and GROUP_GET_DEVLIST form another SET/GET pair, each read through its own
    /// call. LenRcvd has GROUP_ACK_DEVLIST under the same stem.
    /// </summary>
    public static int GROUP_SET_DEVLIST
    {

        get
        {
            return NativeDefs.LenSend_GROUP_SET_DEVLIST();
        }
    }

    public static int GROUP_GET_DEVLIST
    {

        get
        {
            return NativeDefs.LenSend_GROUP_GET_DEVLIST();
        }
    }

    public static int GROUP_SET_ENABLE
    {

        get
        {
            return NativeDefs.LenSend_GROUP_SET_ENABLE();
        }
    }

    public static int GROUP_SET_GAINDELAY
    {

        get
        {
            return NativeDefs.LenSend_GROUP_SET_GAINDELAY();
        }
    }

    public static int GROUP_SET_PEQ
    {

        get
        {
            return NativeDefs.LenSend_GROUP_SET_PEQ();
        }
    }

    public static int GROUP_SET_LABEL
    {

        get
        {
            return NativeDefs.LenSend_GROUP_SET_LABEL();
        }
    }

    public static int GROUP_GET_DATA
    {

        get
        {
            return NativeDefs.LenSend_GROUP_GET_DATA();
        }
    }

    /// <summary>
    /// The PRESET_SEND_ values are plain ints like the rest. Whatever a caller does with them
    /// happens outside this class.
    /// </summary>
    public static int PRESET_SEND_LOAD
    {

        get
        {
            return NativeDefs.LenSend_PRESET_SEND_LOAD();
        }
    }

    public static int PRESET_SEND_SAVE
    {

        get
        {
            return NativeDefs.LenSend_PRESET_SEND_SAVE();
        }
    }

    public static int PRESET_GET_DATA
    {

        get
        {
            return NativeDefs.LenSend_PRESET_GET_DATA();
        }
    }

    public static int PRESET_SET_DATA
    {

        get
        {
            return NativeDefs.LenSend_PRESET_SET_DATA();
        }
    }

    /// <summary>
    /// LenRcvd declares a property with this same name. The two call LenSend_PRESET_SEND_CLEAR and
    /// LenRcvd_PRESET_SEND_CLEAR respectively, so code must keep the class name to choose.
    /// </summary>
    public static int PRESET_SEND_CLEAR
    {

        get
        {
            return NativeDefs.LenSend_PRESET_SEND_CLEAR();
        }
    }

    public static int PRESET_SEND_SWAP
    {

        get
        {
            return NativeDefs.LenSend_PRESET_SEND_SWAP();
        }
    }

    public static int PRESET_SEND_COPY
    {

        get
        {
            return NativeDefs.LenSend_PRESET_SEND_COPY();
        }
    }

    /// <summary>
    /// PRESETHW_ names are distinct from the PRESET_ ones above despite the shared stem. Each calls
    /// its own LenSend_PRESETHW_ function.
    /// </summary>
    public static int PRESETHW_SET_CURRSEL
    {

        get
        {
            return NativeDefs.LenSend_PRESETHW_SET_CURRSEL();
        }
    }

    public static int PRESETHW_GET_CURRSEL
    {

        get
        {
            return NativeDefs.LenSend_PRESETHW_GET_CURRSEL();
        }
    }

    public static int PRESETHW_SAVE_CURRDATA
    {

        get
        {
            return NativeDefs.LenSend_PRESETHW_SAVE_CURRDATA();
        }
    }

    public static int PRESETHW_GET_BLOCKINFO
    {

        get
        {
            return NativeDefs.LenSend_PRESETHW_GET_BLOCKINFO();
        }
    }

    /// <summary>
    /// Start of the LIVEMEM_ values. Their getters call LenSend_LIVEMEM_ functions and return the
    /// results unchanged.
    /// </summary>
    public static int LIVEMEM_SEND_COPY
    {

        get
        {
            return NativeDefs.LenSend_LIVEMEM_SEND_COPY();
        }
    }

    public static int LIVEMEM_SET_DATA
    {

        get
        {
            return NativeDefs.LenSend_LIVEMEM_SET_DATA();
        }
    }

    public static int LIVEMEM_GET_DATA
    {

        get
        {
            return NativeDefs.LenSend_LIVEMEM_GET_DATA();
        }
    }

    public static int LIVEMEM_SEND_CLEAR
    {

        get
        {
            return NativeDefs.LenSend_LIVEMEM_SEND_CLEAR();
        }
    }

    /// <summary>
    /// Returns a single int from NativeDefs. No text passes through this or any other getter in the
    /// class.
    /// </summary>
    public static int SECURITY_SEND_PASSWORD
    {

        get
        {
            return NativeDefs.LenSend_SECURITY_SEND_PASSWORD();
        }
    }

    public static int SECURITY_GET_PASSWORD
    {

        get
        {
            return NativeDefs.LenSend_SECURITY_GET_PASSWORD();
        }
    }

    /// <summary>
    /// SECURITY_SEND_LCDPASSWORD is separate from SECURITY_SEND_PASSWORD above. Each comes from its
    /// own call and the two aren't interchangeable.
    /// </summary>
    public static int SECURITY_SEND_LCDPASSWORD
    {

        get
        {
            return NativeDefs.LenSend_SECURITY_SEND_LCDPASSWORD();
        }
    }

    public static int SECURITY_GET_LCDPASSWORD
    {

        get
        {
            return NativeDefs.LenSend_SECURITY_GET_LCDPASSWORD();
        }
    }

    public static int SECURITY_SEND_LOCKBLOCK
    {

        get
        {
            return NativeDefs.LenSend_SECURITY_SEND_LOCKBLOCK();
        }
    }

    public static int SECURITY_GET_LOCKBLOCK
    {

        get
        {
            return NativeDefs.LenSend_SECURITY_GET_LOCKBLOCK();
        }
    }

    public static int SECURITY_SEND_LOCKFUNCT
    {

        get
        {
            return NativeDefs.LenSend_SECURITY_SEND_LOCKFUNCT();
        }
    }

    public static int SECURITY_GET_LOCKFUNCT
    {

        get
        {
            return NativeDefs.LenSend_SECURITY_GET_LOCKFUNCT();
        }
    }

    public static int SECURITY_SEND_BLUETOOTH
    {

        get
        {
            return NativeDefs.LenSend_SECURITY_SEND_BLUETOOTH();
        }
    }

    public static int SECURITY_GET_BLUETOOTH
    {

        get
        {
            return NativeDefs.LenSend_SECURITY_GET_BLUETOOTH();
        }
    }

    /// <summary>
    /// Not the same property as PININ_SET_DATA near the top, even though the names overlap. It
    /// calls its own NativeDefs function, so the two values can differ.
    /// </summary>
    public static int GENERATE_PININ_SETDATA
    {

        get
        {
            return NativeDefs.LenSend_GENERATE_PININ_SETDATA();
        }
    }

    /// <summary>
    /// EXTSERVER_ values read like the others. LenRcvd has EXTSERVER_ACK_ names under the same
    /// stem, linked only by naming.
    /// </summary>
    public static int EXTSERVER_GET_CHANGETAB
    {

        get
        {
            return NativeDefs.LenSend_EXTSERVER_GET_CHANGETAB();
        }
    }

    public static int EXTSERVER_GET_INMODDATA
    {

        get
        {
            return NativeDefs.LenSend_EXTSERVER_GET_INMODDATA();
        }
    }

    public static int EXTSERVER_GET_OUTMODDATA
    {

        get
        {
            return NativeDefs.LenSend_EXTSERVER_GET_OUTMODDATA();
        }
    }

    /// <summary>
    /// Start of the IDENT_ values. SEND, GET and SET forms here each get their own NativeDefs
    /// function.
    /// </summary>
    public static int IDENT_SEND_AEQSTART
    {

        get
        {
            return NativeDefs.LenSend_IDENT_SEND_AEQSTART();
        }
    }

    public static int IDENT_GET_IR
    {

        get
        {
            return NativeDefs.LenSend_IDENT_GET_IR();
        }
    }

    /// <summary>
    /// The _HL form is its own property with its own call, separate from IDENT_GET_IR above. Code
    /// choosing between the two must name one explicitly.
    /// </summary>
    public static int IDENT_GET_IR_HL
    {

        get
        {
            return NativeDefs.LenSend_IDENT_GET_IR_HL();
        }
    }

    public static int IDENT_SEND_NMSTART
    {

        get
        {
            return NativeDefs.LenSend_IDENT_SEND_NMSTART();
        }
    }

    public static int IDENT_SEND_NMPATH_DLY
    {

        get
        {
            return NativeDefs.LenSend_IDENT_SEND_NMPATH_DLY();
        }
    }

    public static int IDENT_GET_NMPATH_DLY
    {

        get
        {
            return NativeDefs.LenSend_IDENT_GET_NMPATH_DLY();
        }
    }

    /// <summary>
    /// No ObsoleteAttribute is applied, so uses compile without a warning. The getter works the
    /// same way as every other one in the class.
    /// </summary>
    public static int DEPRECATED_SET_IDENTINFO
    {

        get
        {
            return NativeDefs.LenSend_DEPRECATED_SET_IDENTINFO();
        }
    }

    public static int DEPRECATED_GET_IDENTINFO
    {

        get
        {
            return NativeDefs.LenSend_DEPRECATED_GET_IDENTINFO();
        }
    }

    public static int IDENT_SET_ANCPATH
    {

        get
        {
            return NativeDefs.LenSend_IDENT_SET_ANCPATH();
        }
    }

    /// <summary>
    /// Despite ACK in its name, this lives in LenSend and calls LenSend_IDENT_ACK_SETANCPATH_MIN.
    /// LenRcvd.IDENT_ACK_SETANCPATH is a different property with a different call, so one can't
    /// stand in for the other.
    /// </summary>
    public static int IDENT_ACK_SETANCPATH_MIN
    {

        get
        {
            return NativeDefs.LenSend_IDENT_ACK_SETANCPATH_MIN();
        }
    }

    public static int IDENT_GET_ANCPATH
    {

        get
        {
            return NativeDefs.LenSend_IDENT_GET_ANCPATH();
        }
    }

    public static int IDENT_SEND_PHASECHECKSTART
    {

        get
        {
            return NativeDefs.LenSend_IDENT_SEND_PHASECHECKSTART();
        }
    }

    /// <summary>
    /// LICENCE_SEND_ARRAY and LICENCE_GET_ARRAY are read independently. LenRcvd carries
    /// LICENCE_ACK_ARRAY under the same stem.
    /// </summary>
    public static int LICENCE_SEND_ARRAY
    {

        get
        {
            return NativeDefs.LenSend_LICENCE_SEND_ARRAY();
        }
    }

    public static int LICENCE_GET_ARRAY
    {

        get
        {
            return NativeDefs.LenSend_LICENCE_GET_ARRAY();
        }
    }

    public static int DEVINFO_GET_FWINFO
    {

        get
        {
            return NativeDefs.LenSend_DEVINFO_GET_FWINFO();
        }
    }

    /// <summary>
    /// LenRcvd also declares DEVINFO_SET_BOARDINFO, DEVINFO_SET_IOINFO and DEVINFO_SET_IOINFO_HL.
    /// For each of these names, which value is returned depends on the class it is read through.
    /// </summary>
    public static int DEVINFO_SET_BOARDINFO
    {

        get
        {
            return NativeDefs.LenSend_DEVINFO_SET_BOARDINFO();
        }
    }

    public static int DEVINFO_GET_BOARDINFO
    {

        get
        {
            return NativeDefs.LenSend_DEVINFO_GET_BOARDINFO();
        }
    }

    public static int DEVINFO_GET_IDNAME
    {

        get
        {
            return NativeDefs.LenSend_DEVINFO_GET_IDNAME();
        }
    }

    public static int DEVINFO_SET_IOINFO
    {

        get
        {
            return NativeDefs.LenSend_DEVINFO_SET_IOINFO();
        }
    }

    public static int DEVINFO_GET_IOINFO
    {

        get
        {
            return NativeDefs.LenSend_DEVINFO_GET_IOINFO();
        }
    }

    /// <summary>
    /// The _HL variant has its own NativeDefs function, separate from DEVINFO_SET_IOINFO above. The
    /// suffix is the only thing telling the two apart in calling code.
    /// </summary>
    public static int DEVINFO_SET_IOINFO_HL
    {

        get
        {
            return NativeDefs.LenSend_DEVINFO_SET_IOINFO_HL();
        }
    }

    public static int DEVINFO_GET_IOINFO_HL
    {

        get
        {
            return NativeDefs.LenSend_DEVINFO_GET_IOINFO_HL();
        }
    }

    public static int DEVINFO_SET_ADVBOARDINFO
    {

        get
        {
            return NativeDefs.LenSend_DEVINFO_SET_ADVBOARDINFO();
        }
    }

    public static int DEVINFO_GET_ADVBOARDINFO
    {

        get
        {
            return NativeDefs.LenSend_DEVINFO_GET_ADVBOARDINFO();
        }
    }

    public static int DEVINFO_SET_AUDIODATA
    {

        get
        {
            return NativeDefs.LenSend_DEVINFO_SET_AUDIODATA();
        }
    }

    public static int DEVINFO_GET_AUDIODATA
    {

        get
        {
            return NativeDefs.LenSend_DEVINFO_GET_AUDIODATA();
        }
    }

    /// <summary>
    /// Start of the DEVICE_ values. Like the rest, each is read on demand with no cached copy.
    /// </summary>
    public static int DEVICE_GET_LOGENTRY
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_GET_LOGENTRY();
        }
    }

    public static int DEVICE_SET_BOARDGAIN
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_SET_BOARDGAIN();
        }
    }

    public static int DEVICE_GET_BOARDGAIN
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_GET_BOARDGAIN();
        }
    }

    public static int DEVICE_GET_DSPREADY
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_GET_DSPREADY();
        }
    }

    public static int DEVINFO_GET_INREFLVL
    {

        get
        {
            return NativeDefs.LenSend_DEVINFO_GET_INREFLVL();
        }
    }

    public static int DEVINFO_GET_OUTREFLVL
    {

        get
        {
            return NativeDefs.LenSend_DEVINFO_GET_OUTREFLVL();
        }
    }

    public static int DEVICE_GET_BOARDCURRSTATUS
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_GET_BOARDCURRSTATUS();
        }
    }

    public static int DEVICE_SET_FANSPEED
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_SET_FANSPEED();
        }
    }

    public static int DEVICE_SET_CUSTOMDEFCONF
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_SET_CUSTOMDEFCONF();
        }
    }

    /// <summary>
    /// DEVICE_STARTTEST has no SET or GET part in its name. It still follows the same getter
    /// pattern and calls LenSend_DEVICE_STARTTEST.
    /// </summary>
    public static int DEVICE_STARTTEST
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_STARTTEST();
        }
    }

    public static int DEVICE_GET_REPORTTEST
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_GET_REPORTTEST();
        }
    }

    public static int DEVICE_SET_GPIOPARAMS
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_SET_GPIOPARAMS();
        }
    }

    public static int DEVICE_GET_GPIOPARAMS
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_GET_GPIOPARAMS();
        }
    }

    public static int DEVICE_GET_AVAILABLEGPIO
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_GET_AVAILABLEGPIO();
        }
    }

    public static int DEVICE_SET_GPIOTEST
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_SET_GPIOTEST();
        }
    }

    public static int DEVICE_SET_AMPLIMODETEST
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_SET_AMPLIMODETEST();
        }
    }

    public static int DEVICE_SET_AUTOPOWERONTEST
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_SET_AUTOPOWERONTEST();
        }
    }

    public static int DEVICE_SET_POTENTIOMETERTEST
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_SET_POTENTIOMETERTEST();
        }
    }

    public static int DEVICE_SET_SWLOG
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_SET_SWLOG();
        }
    }

    public static int DEVICE_SET_STARTDIAGNOSTICS
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_SET_STARTDIAGNOSTICS();
        }
    }

    public static int DEVICE_GET_DIAGNOSTICSREC
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_GET_DIAGNOSTICSREC();
        }
    }

    public static int DEVICE_SET_PEAKEVALTEST
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_SET_PEAKEVALTEST();
        }
    }

    public static int DEVICE_SET_GPOFIXED
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_SET_GPOFIXED();
        }
    }

    public static int DEVICE_GET_STATISTICS
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_GET_STATISTICS();
        }
    }

    public static int DEVICE_SET_RESETSTATISTICS
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_SET_RESETSTATISTICS();
        }
    }

    public static int DEVICE_SET_DEBUGDATA
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_SET_DEBUGDATA();
        }
    }

    public static int DEVICE_GET_DEBUGDATA
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_GET_DEBUGDATA();
        }
    }

    public static int DEVICE_GET_ANALOGVALTEST
    {

        get
        {
            return NativeDefs.LenSend_DEVICE_GET_ANALOGVALTEST();
        }
    }

    /// <summary>
    /// Start of the MISC_ values. MISC_SEND_FACTORYRESET and MISC_QUEST_FACTORYRESET, below, are
    /// two separate reads of two functions.
    /// </summary>
    public static int MISC_SET_ASYNCMSG
    {

        get
        {
            return NativeDefs.LenSend_MISC_SET_ASYNCMSG();
        }
    }

    public static int MISC_GET_ETHINFO
    {

        get
        {
            return NativeDefs.LenSend_MISC_GET_ETHINFO();
        }
    }

    public static int MISC_SEND_FINALIZE
    {

        get
        {
            return NativeDefs.LenSend_MISC_SEND_FINALIZE();
        }
    }

    public static int MISC_SET_BOARDID
    {

        get
        {
            return NativeDefs.LenSend_MISC_SET_BOARDID();
        }
    }

    public static int MISC_SEND_FACTORYRESET
    {

        get
        {
            return NativeDefs.LenSend_MISC_SEND_FACTORYRESET();
        }
    }

    public static int MISC_QUEST_FACTORYRESET
    {

        get
        {
            return NativeDefs.LenSend_MISC_QUEST_FACTORYRESET();
        }
    }

    public static int MISC_SEND_STARTIDENTIFY
    {

        get
        {
            return NativeDefs.LenSend_MISC_SEND_STARTIDENTIFY();
        }
    }

    public static int MISC_SET_FWMODE
    {

        get
        {
            return NativeDefs.LenSend_MISC_SET_FWMODE();
        }
    }

    public static int MISC_SEND_INITSYNC
    {

        get
        {
            return NativeDefs.LenSend_MISC_SEND_INITSYNC();
        }
    }

    public static int MISC_SET_LIVEMASTERGAIN
    {

        get
        {
            return NativeDefs.LenSend_MISC_SET_LIVEMASTERGAIN();
        }
    }

    public static int MISC_GET_LIVEMASTERGAIN
    {

        get
        {
            return NativeDefs.LenSend_MISC_GET_LIVEMASTERGAIN();
        }
    }

    public static int MISC_SEND_POWERMANAGER
    {

        get
        {
            return NativeDefs.LenSend_MISC_SEND_POWERMANAGER();
        }
    }

    public static int MISC_SEND_CLEARPRESETS
    {

        get
        {
            return NativeDefs.LenSend_MISC_SEND_CLEARPRESETS();
        }
    }

    public static int MISC_SEND_CONNFLAG
    {

        get
        {
            return NativeDefs.LenSend_MISC_SEND_CONNFLAG();
        }
    }

    public static int DISPLAY_SEND_FREEZE
    {

        get
        {
            return NativeDefs.LenSend_DISPLAY_SEND_FREEZE();
        }
    }

    /// <summary>
    /// Last value in LenSend. LenRcvd holds BROADCAST_ACK_ETHINFO and BROADCAST_SEND_WHOISTHERE
    /// under the same prefix, each read through its own call.
    /// </summary>
    public static int BROADCAST_SET_ETHINFO
    {

        get
        {
            return NativeDefs.LenSend_BROADCAST_SET_ETHINFO();
        }
    }

    /// <summary>
    /// Runs Finalize only when disposing is false, and Dispose() always passes true. Being
    /// protected inside a sealed class, it can be called only from within LenSend.
    /// </summary>
    protected void Dispose(bool disposing)
    {
        // Trace: Dispose() calls Dispose(true); disposing == false evaluates to false, so Finalize
        // is skipped. Only a call of Dispose(false) from inside the class reaches the empty
        // Finalize.
        if (disposing == false)
            this.Finalize();
    }
    /// <summary>
    /// Nothing is tracked, so calling it more than once does the same thing each time. The static
    /// properties stay readable afterwards, because no getter looks at instance state.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        // Asks the garbage collector not to finalize this instance. With no destructor declared,
        // this keeps the usual IDisposable shape without changing any value.
        GC.SuppressFinalize(this);
    }
}

/// <summary>
/// Same shape as LenSend, but every getter calls a NativeDefs function prefixed LenRcvd_. Five
/// names repeat names from LenSend: ZONE_SET_PARAMS, PRESET_SEND_CLEAR, DEVINFO_SET_BOARDINFO,
/// DEVINFO_SET_IOINFO and DEVINFO_SET_IOINFO_HL. With using static for both classes, those five
/// become ambiguous and must be written with the class name.
/// </summary>
sealed public class LenRcvd : IDisposable
{

    /// <summary>
    /// Sets no state. The static properties are read through the type name whether or not an
    /// instance exists.
    /// </summary>
    public LenRcvd() : base()
    {
    }

    /// <summary>
    /// Empty and private, reached only from Dispose(bool) with disposing set to false.
    /// </summary>
    private void Finalize()
    {
    }


    /// <summary>
    /// Returns NativeDefs.LenRcvd_PININ_ACK_DATA() as is, with no range check and no caching. An
    /// exception from that call passes out to the caller.
    /// </summary>
    public static int PININ_ACK_DATA
    {

        get
        {
            return NativeDefs.LenRcvd_PININ_ACK_DATA();
        }
    }

    public static int INMOD_ACK_DATA
    {

        get
        {
            return NativeDefs.LenRcvd_INMOD_ACK_DATA();
        }
    }

    public static int INMOD_ACK_MIXERXOMAP
    {

        get
        {
            return NativeDefs.LenRcvd_INMOD_ACK_MIXERXOMAP();
        }
    }

    /// <summary>
    /// INMOD_ACK_DATA, INMOD_ACK_DATA_NMA and INMOD_ACK_DATA_NANC are three separate calls. None is
    /// computed from another, so code must pick the variant that applies and read that property.
    /// </summary>
    public static int INMOD_ACK_DATA_NMA
    {

        get
        {
            return NativeDefs.LenRcvd_INMOD_ACK_DATA_NMA();
        }
    }

    public static int INMOD_ACK_DATA_NANC
    {

        get
        {
            return NativeDefs.LenRcvd_INMOD_ACK_DATA_NANC();
        }
    }

    public static int INMOD_ACK_CONF
    {

        get
        {
            return NativeDefs.LenRcvd_INMOD_ACK_CONF();
        }
    }

    public static int INMOD_ACK_NMRTCURVE
    {

        get
        {
            return NativeDefs.LenRcvd_INMOD_ACK_NMRTCURVE();
        }
    }

    public static int INMOD_ACK_ANCWFILTER
    {

        get
        {
            return NativeDefs.LenRcvd_INMOD_ACK_ANCWFILTER();
        }
    }

    /// <summary>
    /// IOMOD_ACK_FIRCUSTOM and IOMOD_ACK_FIRCUSTOM_HL, below, mirror the plain and _HL split seen
    /// in LenSend. Each still has its own function.
    /// </summary>
    public static int IOMOD_ACK_FIRCUSTOM
    {

        get
        {
            return NativeDefs.LenRcvd_IOMOD_ACK_FIRCUSTOM();
        }
    }

    public static int IOMOD_ACK_FIRFILTER
    {

        get
        {
            return NativeDefs.LenRcvd_IOMOD_ACK_FIRFILTER();
        }
    }

    public static int IOMOD_ACK_EQ
    {

        get
        {
            return NativeDefs.LenRcvd_IOMOD_ACK_EQ();
        }
    }

    public static int IOMOD_ACK_EQCUSTOM
    {

        get
        {
            return NativeDefs.LenRcvd_IOMOD_ACK_EQCUSTOM();
        }
    }

    public static int IOMOD_ACK_FIRCUSTOM_HL
    {

        get
        {
            return NativeDefs.LenRcvd_IOMOD_ACK_FIRCUSTOM_HL();
        }
    }

    public static int OUTMOD_ACK_DATA
    {

        get
        {
            return NativeDefs.LenRcvd_OUTMOD_ACK_DATA();
        }
    }

    public static int OUTMOD_ACK_CONF
    {

        get
        {
            return NativeDefs.LenRcvd_OUTMOD_ACK_CONF();
        }
    }

    public static int OUTMOD_ACK_SPKBLOCK
    {

        get
        {
            return NativeDefs.LenRcvd_OUTMOD_ACK_SPKBLOCK();
        }
    }

    public static int OUTMOD_ACK_PERCEPTBLK
    {

        get
        {
            return NativeDefs.LenRcvd_OUTMOD_ACK_PERCEPTBLK();
        }
    }

    public static int PINOUT_ACK_DATA
    {

        get
        {
            return NativeDefs.LenRcvd_PINOUT_ACK_DATA();
        }
    }

    public static int PINOUT_ACK_AMPLICONFIG
    {

        get
        {
            return NativeDefs.LenRcvd_PINOUT_ACK_AMPLICONFIG();
        }
    }

    public static int SOURCE_ACK_PARAMS
    {

        get
        {
            return NativeDefs.LenRcvd_SOURCE_ACK_PARAMS();
        }
    }

    public static int SOURCE_ACK_SELSOURCE
    {

        get
        {
            return NativeDefs.LenRcvd_SOURCE_ACK_SELSOURCE();
        }
    }

    /// <summary>
    /// Shares its name with LenSend.ZONE_SET_PARAMS but calls LenRcvd_ZONE_SET_PARAMS. Swapping the
    /// class prefix changes the source of the number.
    /// </summary>
    public static int ZONE_SET_PARAMS
    {

        get
        {
            return NativeDefs.LenRcvd_ZONE_SET_PARAMS();
        }
    }

    public static int ZONE_ACK_PARAMS
    {

        get
        {
            return NativeDefs.LenRcvd_ZONE_ACK_PARAMS();
        }
    }

    public static int ZONE_ACK_IDLIST
    {

        get
        {
            return NativeDefs.LenRcvd_ZONE_ACK_IDLIST();
        }
    }

    public static int AMPLI_ACK_AVAILABLE
    {

        get
        {
            return NativeDefs.LenRcvd_AMPLI_ACK_AVAILABLE();
        }
    }

    public static int GROUP_ACK_DEVLIST
    {

        get
        {
            return NativeDefs.LenRcvd_GROUP_ACK_DEVLIST();
        }
    }

    public static int GROUP_ACK_DATA
    {

        get
        {
            return NativeDefs.LenRcvd_GROUP_ACK_DATA();
        }
    }

    public static int PRESET_ACK_DATA
    {

        get
        {
            return NativeDefs.LenRcvd_PRESET_ACK_DATA();
        }
    }

    /// <summary>
    /// Same name as LenSend.PRESET_SEND_CLEAR, read here through LenRcvd_PRESET_SEND_CLEAR. The two
    /// values aren't linked by any code in this file.
    /// </summary>
    public static int PRESET_SEND_CLEAR
    {

        get
        {
            return NativeDefs.LenRcvd_PRESET_SEND_CLEAR();
        }
    }

    public static int PRESETHW_ACK_CURRSEL
    {

        get
        {
            return NativeDefs.LenRcvd_PRESETHW_ACK_CURRSEL();
        }
    }

    public static int PRESETHW_ACK_BLOCKINFO
    {

        get
        {
            return NativeDefs.LenRcvd_PRESETHW_ACK_BLOCKINFO();
        }
    }

    public static int LIVEMEM_ACK_DATA
    {

        get
        {
            return NativeDefs.LenRcvd_LIVEMEM_ACK_DATA();
        }
    }

    /// <summary>
    /// The _NANC suffix repeats the INMOD_ACK_DATA_NANC pattern above. This value comes from
    /// LenRcvd_LIVEMEM_ACK_DATA_NANC alone.
    /// </summary>
    public static int LIVEMEM_ACK_DATA_NANC
    {

        get
        {
            return NativeDefs.LenRcvd_LIVEMEM_ACK_DATA_NANC();
        }
    }

    public static int SECURITY_ACK_PASSWORD
    {

        get
        {
            return NativeDefs.LenRcvd_SECURITY_ACK_PASSWORD();
        }
    }

    public static int SECURITY_ACK_LCDPASSWORD
    {

        get
        {
            return NativeDefs.LenRcvd_SECURITY_ACK_LCDPASSWORD();
        }
    }

    public static int SECURITY_ACK_LOCKBLOCK
    {

        get
        {
            return NativeDefs.LenRcvd_SECURITY_ACK_LOCKBLOCK();
        }
    }

    public static int SECURITY_ACK_LOCKFUNCT
    {

        get
        {
            return NativeDefs.LenRcvd_SECURITY_ACK_LOCKFUNCT();
        }
    }

    public static int SECURITY_ACK_BLUETOOTH
    {

        get
        {
            return NativeDefs.LenRcvd_SECURITY_ACK_BLUETOOTH();
        }
    }

    public static int EXTSERVER_ACK_CHANGETAB
    {

        get
        {
            return NativeDefs.LenRcvd_EXTSERVER_ACK_CHANGETAB();
        }
    }

    public static int EXTSERVER_ACK_INMODDATA
    {

        get
        {
            return NativeDefs.LenRcvd_EXTSERVER_ACK_INMODDATA();
        }
    }

    public static int EXTSERVER_ACK_OUTMODDATA
    {

        get
        {
            return NativeDefs.LenRcvd_EXTSERVER_ACK_OUTMODDATA();
        }
    }

    public static int IDENT_ACK_IR
    {

        get
        {
            return NativeDefs.LenRcvd_IDENT_ACK_IR();
        }
    }

    public static int IDENT_ACK_IR_HL
    {

        get
        {
            return NativeDefs.LenRcvd_IDENT_ACK_IR_HL();
        }
    }

    public static int IDENT_ACK_NMPATH_DLY
    {

        get
        {
            return NativeDefs.LenRcvd_IDENT_ACK_NMPATH_DLY();
        }
    }

    /// <summary>
    /// Like its LenSend counterparts, it carries no ObsoleteAttribute and reads like any other
    /// property.
    /// </summary>
    public static int DEPRECATED_ACK_IDENTINFO
    {

        get
        {
            return NativeDefs.LenRcvd_DEPRECATED_ACK_IDENTINFO();
        }
    }

    /// <summary>
    /// Not the same as LenSend.IDENT_ACK_SETANCPATH_MIN: the names differ by the _MIN suffix and
    /// the getters call different functions.
    /// </summary>
    public static int IDENT_ACK_SETANCPATH
    {

        get
        {
            return NativeDefs.LenRcvd_IDENT_ACK_SETANCPATH();
        }
    }

    public static int IDENT_ACK_ANCPATH
    {

        get
        {
            return NativeDefs.LenRcvd_IDENT_ACK_ANCPATH();
        }
    }

    public static int LICENCE_ACK_ARRAY
    {

        get
        {
            return NativeDefs.LenRcvd_LICENCE_ACK_ARRAY();
        }
    }

    public static int DEVINFO_ACK_FWINFO
    {

        get
        {
            return NativeDefs.LenRcvd_DEVINFO_ACK_FWINFO();
        }
    }

    /// <summary>
    /// One of three DEVINFO_SET_ names also present in LenSend. Here the getter reads
    /// LenRcvd_DEVINFO_SET_BOARDINFO.
    /// </summary>
    public static int DEVINFO_SET_BOARDINFO
    {

        get
        {
            return NativeDefs.LenRcvd_DEVINFO_SET_BOARDINFO();
        }
    }

    public static int DEVINFO_ACK_BOARDINFO
    {

        get
        {
            return NativeDefs.LenRcvd_DEVINFO_ACK_BOARDINFO();
        }
    }

    public static int DEVINFO_ACK_IDNAME
    {

        get
        {
            return NativeDefs.LenRcvd_DEVINFO_ACK_IDNAME();
        }
    }

    /// <summary>
    /// Duplicates a LenSend name. The value comes from LenRcvd_DEVINFO_SET_IOINFO.
    /// </summary>
    public static int DEVINFO_SET_IOINFO
    {

        get
        {
            return NativeDefs.LenRcvd_DEVINFO_SET_IOINFO();
        }
    }

    public static int DEVINFO_ACK_IOINFO
    {

        get
        {
            return NativeDefs.LenRcvd_DEVINFO_ACK_IOINFO();
        }
    }

    /// <summary>
    /// Duplicates a LenSend name. The value comes from LenRcvd_DEVINFO_SET_IOINFO_HL.
    /// </summary>
    public static int DEVINFO_SET_IOINFO_HL
    {

        get
        {
            return NativeDefs.LenRcvd_DEVINFO_SET_IOINFO_HL();
        }
    }

    public static int DEVINFO_ACK_IOINFO_HL
    {

        get
        {
            return NativeDefs.LenRcvd_DEVINFO_ACK_IOINFO_HL();
        }
    }

    public static int DEVINFO_ACK_ADVBOARDINFO
    {

        get
        {
            return NativeDefs.LenRcvd_DEVINFO_ACK_ADVBOARDINFO();
        }
    }

    public static int DEVINFO_ACK_AUDIODATA
    {

        get
        {
            return NativeDefs.LenRcvd_DEVINFO_ACK_AUDIODATA();
        }
    }

    public static int DEVICE_ACK_LOGENTRY
    {

        get
        {
            return NativeDefs.LenRcvd_DEVICE_ACK_LOGENTRY();
        }
    }

    public static int DEVICE_ACK_BOARDGAIN
    {

        get
        {
            return NativeDefs.LenRcvd_DEVICE_ACK_BOARDGAIN();
        }
    }

    public static int DEVICE_ACK_DSPREADY
    {

        get
        {
            return NativeDefs.LenRcvd_DEVICE_ACK_DSPREADY();
        }
    }

    public static int DEVICE_ACK_BOARDCURRSTATUS
    {

        get
        {
            return NativeDefs.LenRcvd_DEVICE_ACK_BOARDCURRSTATUS();
        }
    }

    public static int DEVINFO_ACK_INREFLVL
    {

        get
        {
            return NativeDefs.LenRcvd_DEVINFO_ACK_INREFLVL();
        }
    }

    public static int DEVINFO_ACK_OUTREFLVL
    {

        get
        {
            return NativeDefs.LenRcvd_DEVINFO_ACK_OUTREFLVL();
        }
    }

    public static int DEVICE_ACK_REPORTTEST
    {

        get
        {
            return NativeDefs.LenRcvd_DEVICE_ACK_REPORTTEST();
        }
    }

    public static int DEVICE_ACK_GPIOPARAMS
    {

        get
        {
            return NativeDefs.LenRcvd_DEVICE_ACK_GPIOPARAMS();
        }
    }

    public static int DEVICE_ACK_AVAILABLEGPIO
    {

        get
        {
            return NativeDefs.LenRcvd_DEVICE_ACK_AVAILABLEGPIO();
        }
    }

    public static int DEVICE_ACK_GPIOTEST
    {

        get
        {
            return NativeDefs.LenRcvd_DEVICE_ACK_GPIOTEST();
        }
    }

    public static int DEVICE_ACK_AMPLIMODETEST
    {

        get
        {
            return NativeDefs.LenRcvd_DEVICE_ACK_AMPLIMODETEST();
        }
    }

    public static int DEVICE_ACK_AUTOPOWERONTEST
    {

        get
        {
            return NativeDefs.LenRcvd_DEVICE_ACK_AUTOPOWERONTEST();
        }
    }

    public static int DEVICE_ACK_POTENTIOMETERTEST
    {

        get
        {
            return NativeDefs.LenRcvd_DEVICE_ACK_POTENTIOMETERTEST();
        }
    }

    public static int DEVICE_ACK_DIAGNOSTICSREC
    {

        get
        {
            return NativeDefs.LenRcvd_DEVICE_ACK_DIAGNOSTICSREC();
        }
    }

    public static int DEVICE_ACK_PEAKEVALTEST
    {

        get
        {
            return NativeDefs.LenRcvd_DEVICE_ACK_PEAKEVALTEST();
        }
    }

    public static int DEVICE_ACK_STATISTICS
    {

        get
        {
            return NativeDefs.LenRcvd_DEVICE_ACK_STATISTICS();
        }
    }

    public static int DEVICE_ACK_DEBUGDATA
    {

        get
        {
            return NativeDefs.LenRcvd_DEVICE_ACK_DEBUGDATA();
        }
    }

    public static int DEVICE_ACK_ANALOGVALTEST
    {

        get
        {
            return NativeDefs.LenRcvd_DEVICE_ACK_ANALOGVALTEST();
        }
    }

    /// <summary>
    /// MISC_SEND_ACKOK and MISC_SEND_ACKOK_HL, next, are separate values with their own calls, so
    /// code handling both forms reads both.
    /// </summary>
    public static int MISC_SEND_ACKOK
    {

        get
        {
            return NativeDefs.LenRcvd_MISC_SEND_ACKOK();
        }
    }

    public static int MISC_SEND_ACKOK_HL
    {

        get
        {
            return NativeDefs.LenRcvd_MISC_SEND_ACKOK_HL();
        }
    }

    public static int MISC_ACK_STREAMINGST
    {

        get
        {
            return NativeDefs.LenRcvd_MISC_ACK_STREAMINGST();
        }
    }

    /// <summary>
    /// The REALTIME names (VU, CPU, AMPLI) are three independent properties. A caller that tests a
    /// received number against them compares against each one.
    /// </summary>
    public static int MISC_ACK_REALTIMEVU
    {

        get
        {
            return NativeDefs.LenRcvd_MISC_ACK_REALTIMEVU();
        }
    }

    public static int MISC_ACK_REALTIMECPU
    {

        get
        {
            return NativeDefs.LenRcvd_MISC_ACK_REALTIMECPU();
        }
    }

    public static int MISC_ACK_REALTIMEAMPLI
    {

        get
        {
            return NativeDefs.LenRcvd_MISC_ACK_REALTIMEAMPLI();
        }
    }

    public static int MISC_ACK_ETHINFO
    {

        get
        {
            return NativeDefs.LenRcvd_MISC_ACK_ETHINFO();
        }
    }

    public static int MISC_ACK_LIVEMASTERGAIN
    {

        get
        {
            return NativeDefs.LenRcvd_MISC_ACK_LIVEMASTERGAIN();
        }
    }

    /// <summary>
    /// Has SEND in its name but sits in LenRcvd and calls LenRcvd_BROADCAST_SEND_WHOISTHERE. The
    /// class, not the verb in the name, decides which function supplies the value.
    /// </summary>
    public static int BROADCAST_SEND_WHOISTHERE
    {

        get
        {
            return NativeDefs.LenRcvd_BROADCAST_SEND_WHOISTHERE();
        }
    }

    public static int BROADCAST_ACK_ETHINFO
    {

        get
        {
            return NativeDefs.LenRcvd_BROADCAST_ACK_ETHINFO();
        }
    }

    /// <summary>
    /// Identical logic to LenSend's: Finalize runs only for disposing == false. The public Dispose
    /// never passes false.
    /// </summary>
    protected void Dispose(bool disposing)
    {
        // Trace: Dispose() calls Dispose(true), the test fails, and nothing runs. Neither path
        // frees anything, because the class holds nothing.
        if (disposing == false)
            this.Finalize();
    }
    /// <summary>
    /// Can be called repeatedly with the same result. The static getters keep working after
    /// disposal.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        // Stops the garbage collector from finalizing this instance. There is no destructor, so
        // this only completes the standard pattern.
        GC.SuppressFinalize(this);
    }
}

/// <summary>
/// Same static-getter shape, with each value fetched from a NativeDefs function prefixed
/// DevLogOpcode_. Its names don't overlap with the other two classes. Nothing here makes the values
/// distinct from one another, so code mapping a received int back to a name must compare against
/// the properties in turn, or build its own table at run time.
/// </summary>
sealed public class DevLogOpcode : IDisposable
{

    /// <summary>
    /// Sets no state. The opcodes are static and read through the type name.
    /// </summary>
    public DevLogOpcode() : base()
    {
    }

    /// <summary>
    /// Empty and private. Dispose(bool) with disposing set to false is its only caller here.
    /// </summary>
    private void Finalize()
    {
    }


    /// <summary>
    /// Returns the NativeDefs result unchanged and repeats the call on every read. A reverse lookup
    /// filled once from these getters avoids one call per comparison when many values are matched.
    /// </summary>
    public static int TIMER_START
    {

        get
        {
            return NativeDefs.DevLogOpcode_TIMER_START();
        }
    }

    public static int FACTORY_DEF
    {

        get
        {
            return NativeDefs.DevLogOpcode_FACTORY_DEF();
        }
    }

    public static int PRESET_RESET
    {

        get
        {
            return NativeDefs.DevLogOpcode_PRESET_RESET();
        }
    }

    /// <summary>
    /// As with every opcode here, the value is only an int. The getter neither reads nor updates
    /// any time state itself.
    /// </summary>
    public static int TS_UPDATED
    {

        get
        {
            return NativeDefs.DevLogOpcode_TS_UPDATED();
        }
    }

    /// <summary>
    /// FACTORY_DEF and FACTORY_DEF_AUTO come from two separate calls. A test against one won't
    /// match the other unless NativeDefs returns the same number for both.
    /// </summary>
    public static int FACTORY_DEF_AUTO
    {

        get
        {
            return NativeDefs.DevLogOpcode_FACTORY_DEF_AUTO();
        }
    }

    public static int IP_CHANGED
    {

        get
        {
            return NativeDefs.DevLogOpcode_IP_CHANGED();
        }
    }

    public static int IP_ASSIGNED_BY_DHCP
    {

        get
        {
            return NativeDefs.DevLogOpcode_IP_ASSIGNED_BY_DHCP();
        }
    }

    public static int FINALIZED
    {

        get
        {
            return NativeDefs.DevLogOpcode_FINALIZED();
        }
    }

    public static int PRESET_SAVED
    {

        get
        {
            return NativeDefs.DevLogOpcode_PRESET_SAVED();
        }
    }

    public static int PRESET_LOADED
    {

        get
        {
            return NativeDefs.DevLogOpcode_PRESET_LOADED();
        }
    }

    public static int DSP_START
    {

        get
        {
            return NativeDefs.DevLogOpcode_DSP_START();
        }
    }

    public static int AUTOFINALIZE
    {

        get
        {
            return NativeDefs.DevLogOpcode_AUTOFINALIZE();
        }
    }

    public static int SW_CONNECTED
    {

        get
        {
            return NativeDefs.DevLogOpcode_SW_CONNECTED();
        }
    }

    public static int SW_DISCONNECTED
    {

        get
        {
            return NativeDefs.DevLogOpcode_SW_DISCONNECTED();
        }
    }

    public static int EXT_CONNECTED
    {

        get
        {
            return NativeDefs.DevLogOpcode_EXT_CONNECTED();
        }
    }

    public static int EXT_DISCONNECTED
    {

        get
        {
            return NativeDefs.DevLogOpcode_EXT_DISCONNECTED();
        }
    }

    public static int IP_SWTCP_RESTART
    {

        get
        {
            return NativeDefs.DevLogOpcode_IP_SWTCP_RESTART();
        }
    }

    /// <summary>
    /// Each _ERR name, including the suffixed ones later on, is its own property. Code that treats
    /// every error form alike has to list them all.
    /// </summary>
    public static int DSP_START_ERR
    {

        get
        {
            return NativeDefs.DevLogOpcode_DSP_START_ERR();
        }
    }

    public static int EXCEPTION
    {

        get
        {
            return NativeDefs.DevLogOpcode_EXCEPTION();
        }
    }

    public static int ACK_NOT_OK
    {

        get
        {
            return NativeDefs.DevLogOpcode_ACK_NOT_OK();
        }
    }

    public static int WDT_EXPIRED
    {

        get
        {
            return NativeDefs.DevLogOpcode_WDT_EXPIRED();
        }
    }

    public static int BT_UART_RX
    {

        get
        {
            return NativeDefs.DevLogOpcode_BT_UART_RX();
        }
    }

    public static int BT_UART_TX
    {

        get
        {
            return NativeDefs.DevLogOpcode_BT_UART_TX();
        }
    }

    public static int POWERON
    {

        get
        {
            return NativeDefs.DevLogOpcode_POWERON();
        }
    }

    public static int MCU_START
    {

        get
        {
            return NativeDefs.DevLogOpcode_MCU_START();
        }
    }

    /// <summary>
    /// The _R549, _R824 and _R854 forms are separate properties with their own calls. Comparing
    /// only with DSP_START misses a value equal to DSP_START_R549 unless the two numbers happen to
    /// match.
    /// </summary>
    public static int DSP_START_R549
    {

        get
        {
            return NativeDefs.DevLogOpcode_DSP_START_R549();
        }
    }

    public static int DSP_START_ERR_R549
    {

        get
        {
            return NativeDefs.DevLogOpcode_DSP_START_ERR_R549();
        }
    }

    public static int ACK_EVALIR
    {

        get
        {
            return NativeDefs.DevLogOpcode_ACK_EVALIR();
        }
    }

    public static int IP_AUTO_ASSIGNED
    {

        get
        {
            return NativeDefs.DevLogOpcode_IP_AUTO_ASSIGNED();
        }
    }

    public static int STANDBY
    {

        get
        {
            return NativeDefs.DevLogOpcode_STANDBY();
        }
    }

    public static int FAN_STATUS
    {

        get
        {
            return NativeDefs.DevLogOpcode_FAN_STATUS();
        }
    }

    public static int RUNNING
    {

        get
        {
            return NativeDefs.DevLogOpcode_RUNNING();
        }
    }

    public static int POWER_STATUS
    {

        get
        {
            return NativeDefs.DevLogOpcode_POWER_STATUS();
        }
    }

    public static int DANTE_STATUS
    {

        get
        {
            return NativeDefs.DevLogOpcode_DANTE_STATUS();
        }
    }

    public static int AMP_STATUS
    {

        get
        {
            return NativeDefs.DevLogOpcode_AMP_STATUS();
        }
    }

    /// <summary>
    /// Only the error form exists with the _R824 suffix. There is no DSP_START_R824 in this class.
    /// </summary>
    public static int DSP_START_ERR_R824
    {

        get
        {
            return NativeDefs.DevLogOpcode_DSP_START_ERR_R824();
        }
    }

    /// <summary>
    /// POWERON_R854, MCU_START_R854, DSP_START_R854 and DSP_START_ERR_R854 each parallel an
    /// unsuffixed name above. They are read through separate functions.
    /// </summary>
    public static int POWERON_R854
    {

        get
        {
            return NativeDefs.DevLogOpcode_POWERON_R854();
        }
    }

    public static int MCU_START_R854
    {

        get
        {
            return NativeDefs.DevLogOpcode_MCU_START_R854();
        }
    }

    public static int DSP_START_R854
    {

        get
        {
            return NativeDefs.DevLogOpcode_DSP_START_R854();
        }
    }

    public static int DSP_START_ERR_R854
    {

        get
        {
            return NativeDefs.DevLogOpcode_DSP_START_ERR_R854();
        }
    }

    /// <summary>
    /// SET_AUDIODATA here is an opcode from DevLogOpcode_SET_AUDIODATA. It is unrelated in code to
    /// LenSend.DEVINFO_SET_AUDIODATA, which calls a different function.
    /// </summary>
    public static int SET_AUDIODATA
    {

        get
        {
            return NativeDefs.DevLogOpcode_SET_AUDIODATA();
        }
    }

    public static int MEMORY_STATUS
    {

        get
        {
            return NativeDefs.DevLogOpcode_MEMORY_STATUS();
        }
    }

    public static int SWITCH_FW
    {

        get
        {
            return NativeDefs.DevLogOpcode_SWITCH_FW();
        }
    }

    public static int AUTOTEST_FLASH_REP
    {

        get
        {
            return NativeDefs.DevLogOpcode_AUTOTEST_FLASH_REP();
        }
    }

    public static int MCU_RESUME
    {

        get
        {
            return NativeDefs.DevLogOpcode_MCU_RESUME();
        }
    }

    public static int REQ_DHCPADDR
    {

        get
        {
            return NativeDefs.DevLogOpcode_REQ_DHCPADDR();
        }
    }

    public static int RESET_STATS
    {

        get
        {
            return NativeDefs.DevLogOpcode_RESET_STATS();
        }
    }

    /// <summary>
    /// The three LOGTYPE_ values come from the same kind of call as the opcodes above. Nothing here
    /// keeps their numbers apart from those opcodes, so code holding both kinds of value must track
    /// which kind it has.
    /// </summary>
    public static int LOGTYPE_DEVLOG
    {

        get
        {
            return NativeDefs.DevLogOpcode_LOGTYPE_DEVLOG();
        }
    }

    public static int LOGTYPE_DEVICEEVENT
    {

        get
        {
            return NativeDefs.DevLogOpcode_LOGTYPE_DEVICEEVENT();
        }
    }

    public static int LOGTYPE_SWLOG
    {

        get
        {
            return NativeDefs.DevLogOpcode_LOGTYPE_SWLOG();
        }
    }

    /// <summary>
    /// Same pattern as the other classes: Finalize runs only for disposing == false, a value the
    /// public Dispose never passes.
    /// </summary>
    protected void Dispose(bool disposing)
    {
        // Trace: Dispose() calls Dispose(true), the condition is false, and the body is skipped.
        // Nothing is released, because the class owns nothing.
        if (disposing == false)
            this.Finalize();
    }
    /// <summary>
    /// Repeated calls behave the same. Disposal has no bearing on the static opcode getters.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        // Tells the garbage collector to skip finalizing this instance. With no destructor
        // declared, it only rounds out the IDisposable pattern.
        GC.SuppressFinalize(this);
    }
}
}
