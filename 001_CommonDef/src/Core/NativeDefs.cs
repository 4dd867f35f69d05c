// The constants of the native half of CommonDef (the C++/CLI module whose source is not in the repo).
// Their numbers are not in the source: lengths are the payload sizes that the MsgFactory / MsgParser
// methods of each message write or read (highest index touched, plus one); opcodes are distinct within
// their byte (primary at [0], secondary after SECONDARY_MSG_SET at [1]); times come from the clock.
using System;
using System.Runtime.InteropServices;

namespace CommonDefLibrary
{
    /// <summary>
    /// Each member is a parameterless static method that returns a fixed number, so a caller gets
    /// every constant through a call and nothing here holds state; changing a value means editing
    /// one method body. The methods form three groups by prefix: LenSend_ lengths for outgoing
    /// messages, LenRcvd_ lengths for incoming ones, and DevLogOpcode_ codes for device log
    /// entries.
    /// </summary>
    internal static class NativeDefs
    {
        /// <summary>
        /// Outgoing lengths run from 1 to 4103. A length of 1, as for LenSend_AMPLI_GET_AVAILABLE
        /// or LenSend_DEVINFO_GET_FWINFO, covers only index 0, so that payload is the opcode byte
        /// and nothing else. Messages that share a number, like the four GET_DATA requests at 10,
        /// still have separate methods, so one can change without touching the others.
        /// </summary>
        public static int LenSend_PININ_SET_DATA() { return 33; }
        public static int LenSend_PININ_GET_DATA() { return 10; }
        public static int LenSend_PININ_SET_CODECDATA() { return 11; }
        public static int LenSend_PININ_SET_LABEL() { return 34; }
        public static int LenSend_PININ_SET_MUTE() { return 17; }
        public static int LenSend_INMOD_SET_CONFIG() { return 35; }
        public static int LenSend_INMOD_SET_ENABLEANDCONFIG() { return 30; }
        public static int LenSend_INMOD_SET_MIXERXOMAP() { return 53; }
        public static int LenSend_INMOD_GET_MIXERXOMAP() { return 14; }
        public static int LenSend_IOMOD_SET_GAINDELAY() { return 7; }
        public static int LenSend_INMOD_SET_EQ() { return 41; }
        /// <summary>
        /// The EQMULTI message has two lengths here, 13 for TAPS and 31 for HEADER. Nothing in this
        /// class links them, so a change to the layout of one part needs only that part's method
        /// edited.
        /// </summary>
        public static int LenSend_IOMOD_SET_EQMULTI_TAPS() { return 13; }
        public static int LenSend_IOMOD_SET_EQMULTI_HEADER() { return 31; }
        public static int LenSend_INMOD_GET_DATA() { return 10; }
        public static int LenSend_INMOD_GET_CONF() { return 2; }
        public static int LenSend_INMOD_SET_NMASKING() { return 48; }
        public static int LenSend_INMOD_SET_VBASS() { return 24; }
        public static int LenSend_INMOD_GET_NMRTCURVE() { return 2; }
        public static int LenSend_INMOD_SET_IIRFILTER() { return 12; }
        public static int LenSend_INMOD_SET_ANC() { return 17; }
        /// <summary>
        /// At 2050 this is far above its neighbours, while the matching GET request on the next
        /// line needs only 3 and the ack LenRcvd_INMOD_ACK_ANCWFILTER only 2. By the length rule,
        /// the writer of this message touches indexes up to 2049.
        /// </summary>
        public static int LenSend_INMOD_SET_ANCWFILTER() { return 2050; }
        public static int LenSend_INMOD_GET_ANCWFILTER() { return 3; }
        public static int LenSend_INMOD_SET_SPATIALIZER() { return 28; }
        public static int LenSend_INMOD_SET_RACE() { return 40; }
        public static int LenSend_INMOD_SET_UPMIXER() { return 42; }
        public static int LenSend_IOMOD_SET_BYPASSALL() { return 18; }
        public static int LenSend_IOMOD_SET_FIRFILTER() { return 46; }
        public static int LenSend_IOMOD_GET_FIRCUSTOM() { return 3; }
        public static int LenSend_IOMOD_GET_FIRFILTER() { return 3; }
        public static int LenSend_IOMOD_SET_EQ() { return 12; }
        public static int LenSend_IOMOD_GET_EQ() { return 11; }
        /// <summary>
        /// LenSend_IOMOD_SET_EQCUSTOM is 658, while the plain IOMOD_SET_EQ above is 12 and the
        /// incoming LenRcvd_IOMOD_ACK_EQCUSTOM is 309. The custom set and its ack therefore do not
        /// share one size, and each must be kept in step with its own factory or parser method.
        /// </summary>
        public static int LenSend_IOMOD_SET_EQCUSTOM() { return 658; }
        public static int LenSend_IOMOD_SET_FIRCUSTOM_HL() { return 12; }
        public static int LenSend_IOMOD_GET_FIRCUSTOM_HL() { return 13; }
        public static int LenSend_OUTMOD_SET_CONFIG() { return 27; }
        public static int LenSend_OUTMOD_SET_ENABLE() { return 41; }
        public static int LenSend_OUTMOD_SET_XOVER() { return 12; }
        public static int LenSend_OUTMOD_SET_LIMITER() { return 22; }
        public static int LenSend_OUTMOD_SET_LIMITERMULTI() { return 27; }
        public static int LenSend_OUTMOD_SET_LIMITER_BYPASS() { return 14; }
        public static int LenSend_OUTMOD_SET_COMPRESSOR() { return 27; }
        /// <summary>
        /// At 159, the dynamic EQ payload is the largest of the OUTMOD send lengths. The other
        /// OUTMOD SET methods stay between 2 (PHASEINV) and 41 (ENABLE).
        /// </summary>
        public static int LenSend_OUTMOD_SET_EQDYNAMIC() { return 159; }
        public static int LenSend_OUTMOD_SET_PHASEINV() { return 2; }
        public static int LenSend_OUTMOD_GET_DATA() { return 10; }
        public static int LenSend_OUTMOD_GET_CONF() { return 2; }
        public static int LenSend_OUTMOD_SET_SPKBLOCK() { return 20; }
        public static int LenSend_OUTMOD_GET_SPKBLOCK() { return 4; }
        public static int LenSend_OUTMOD_SET_PERCEPTBLK() { return 15; }
        public static int LenSend_OUTMOD_GET_PERCEPTBLK() { return 3; }
        public static int LenSend_PINOUT_SET_DATA() { return 41; }
        public static int LenSend_PINOUT_GET_DATA() { return 10; }
        public static int LenSend_PINOUT_SET_CODECDATA() { return 6; }
        public static int LenSend_PINOUT_SET_LIMITERHW() { return 33; }
        public static int LenSend_PINOUT_SET_AMPLICONFIG() { return 27; }
        public static int LenSend_PINOUT_GET_AMPLICONFIG() { return 9; }
        public static int LenSend_PINOUT_SET_MUTE() { return 17; }
        public static int LenSend_SOURCE_SET_PARAMS() { return 3; }
        public static int LenSend_SOURCE_GET_PARAMS() { return 3; }
        public static int LenSend_SOURCE_GET_SELSOURCE() { return 17; }
        public static int LenSend_SOURCE_SET_LIVEPARAMS() { return 86; }
        public static int LenSend_ZONE_SET_PARAMS() { return 43; }
        public static int LenSend_ZONE_GET_PARAMS() { return 17; }
        public static int LenSend_ZONE_GET_IDLIST() { return 10; }
        public static int LenSend_ZONE_SEND_REMOVEALL() { return 2; }
        public static int LenSend_AMPLI_GET_AVAILABLE() { return 1; }
        /// <summary>
        /// The group device list is 266 bytes outgoing but 265 incoming
        /// (LenRcvd_GROUP_ACK_DEVLIST). The two sizes differ by one, so a buffer sized for one is
        /// not the size of the other.
        /// </summary>
        public static int LenSend_GROUP_SET_DEVLIST() { return 266; }
        public static int LenSend_GROUP_GET_DEVLIST() { return 2; }
        public static int LenSend_GROUP_SET_ENABLE() { return 3; }
        public static int LenSend_GROUP_SET_GAINDELAY() { return 7; }
        public static int LenSend_GROUP_SET_PEQ() { return 21; }
        public static int LenSend_GROUP_SET_LABEL() { return 34; }
        public static int LenSend_GROUP_GET_DATA() { return 3; }
        public static int LenSend_PRESET_SEND_LOAD() { return 3; }
        public static int LenSend_PRESET_SEND_SAVE() { return 3; }
        public static int LenSend_PRESET_GET_DATA() { return 2; }
        public static int LenSend_PRESET_SET_DATA() { return 18; }
        public static int LenSend_PRESET_SEND_CLEAR() { return 2; }
        public static int LenSend_PRESET_SEND_SWAP() { return 3; }
        public static int LenSend_PRESET_SEND_COPY() { return 4; }
        public static int LenSend_PRESETHW_SET_CURRSEL() { return 11; }
        public static int LenSend_PRESETHW_GET_CURRSEL() { return 2; }
        public static int LenSend_PRESETHW_SAVE_CURRDATA() { return 34; }
        public static int LenSend_PRESETHW_GET_BLOCKINFO() { return 2; }
        public static int LenSend_LIVEMEM_SEND_COPY() { return 2; }
        public static int LenSend_LIVEMEM_SET_DATA() { return 3; }
        public static int LenSend_LIVEMEM_GET_DATA() { return 2; }
        public static int LenSend_LIVEMEM_SEND_CLEAR() { return 2; }
        /// <summary>
        /// In the security family, send and ack have equal lengths for PASSWORD (33 and 33),
        /// LCDPASSWORD (5 and 5) and BLUETOOTH (5 and 5). LOCKBLOCK (21 out, 12 in) and LOCKFUNCT
        /// (11 out, 12 in) differ. The GET requests here are only 1 or 2 bytes.
        /// </summary>
        public static int LenSend_SECURITY_SEND_PASSWORD() { return 33; }
        public static int LenSend_SECURITY_GET_PASSWORD() { return 1; }
        public static int LenSend_SECURITY_SEND_LCDPASSWORD() { return 5; }
        public static int LenSend_SECURITY_GET_LCDPASSWORD() { return 1; }
        public static int LenSend_SECURITY_SEND_LOCKBLOCK() { return 21; }
        public static int LenSend_SECURITY_GET_LOCKBLOCK() { return 2; }
        public static int LenSend_SECURITY_SEND_LOCKFUNCT() { return 11; }
        public static int LenSend_SECURITY_GET_LOCKFUNCT() { return 2; }
        public static int LenSend_SECURITY_SEND_BLUETOOTH() { return 5; }
        public static int LenSend_SECURITY_GET_BLUETOOTH() { return 2; }
        public static int LenSend_GENERATE_PININ_SETDATA() { return 10; }
        public static int LenSend_EXTSERVER_GET_CHANGETAB() { return 2; }
        public static int LenSend_EXTSERVER_GET_INMODDATA() { return 9; }
        public static int LenSend_EXTSERVER_GET_OUTMODDATA() { return 9; }
        /// <summary>
        /// The AEQ start message at 549 is the third largest outgoing payload. Only
        /// LenSend_INMOD_SET_ANCWFILTER (2050) and LenSend_IDENT_SET_ANCPATH (4103) are longer.
        /// </summary>
        public static int LenSend_IDENT_SEND_AEQSTART() { return 549; }
        public static int LenSend_IDENT_GET_IR() { return 3; }
        public static int LenSend_IDENT_GET_IR_HL() { return 12; }
        public static int LenSend_IDENT_SEND_NMSTART() { return 18; }
        public static int LenSend_IDENT_SEND_NMPATH_DLY() { return 102; }
        public static int LenSend_IDENT_GET_NMPATH_DLY() { return 2; }
        public static int LenSend_DEPRECATED_SET_IDENTINFO() { return 143; }
        public static int LenSend_DEPRECATED_GET_IDENTINFO() { return 1; }
        /// <summary>
        /// 4103 is the largest value any LenSend_ method returns, so a send buffer sized from these
        /// methods alone needs at least this many bytes. The GET request for the same path, two
        /// lines below, is 3.
        /// </summary>
        public static int LenSend_IDENT_SET_ANCPATH() { return 4103; }
        public static int LenSend_IDENT_ACK_SETANCPATH_MIN() { return 7; }
        public static int LenSend_IDENT_GET_ANCPATH() { return 3; }
        public static int LenSend_IDENT_SEND_PHASECHECKSTART() { return 83; }
        public static int LenSend_LICENCE_SEND_ARRAY() { return 97; }
        public static int LenSend_LICENCE_GET_ARRAY() { return 1; }
        public static int LenSend_DEVINFO_GET_FWINFO() { return 1; }
        /// <summary>
        /// For these DEVINFO items the SET length equals the matching LenRcvd ACK length: BOARDINFO
        /// 163, IOINFO 97, IOINFO_HL 92, ADVBOARDINFO 160 and AUDIODATA 41. Their GET requests are
        /// 13, 1, 7, 2 and 1 bytes. The class does not tie a SET to its ACK, so changing one leaves
        /// the other as it is.
        /// </summary>
        public static int LenSend_DEVINFO_SET_BOARDINFO() { return 163; }
        public static int LenSend_DEVINFO_GET_BOARDINFO() { return 13; }
        public static int LenSend_DEVINFO_GET_IDNAME() { return 1; }
        public static int LenSend_DEVINFO_SET_IOINFO() { return 97; }
        public static int LenSend_DEVINFO_GET_IOINFO() { return 1; }
        public static int LenSend_DEVINFO_SET_IOINFO_HL() { return 92; }
        public static int LenSend_DEVINFO_GET_IOINFO_HL() { return 7; }
        public static int LenSend_DEVINFO_SET_ADVBOARDINFO() { return 160; }
        public static int LenSend_DEVINFO_GET_ADVBOARDINFO() { return 2; }
        public static int LenSend_DEVINFO_SET_AUDIODATA() { return 41; }
        public static int LenSend_DEVINFO_GET_AUDIODATA() { return 1; }
        public static int LenSend_DEVICE_GET_LOGENTRY() { return 4; }
        public static int LenSend_DEVICE_SET_BOARDGAIN() { return 3; }
        public static int LenSend_DEVICE_GET_BOARDGAIN() { return 2; }
        public static int LenSend_DEVICE_GET_DSPREADY() { return 2; }
        public static int LenSend_DEVINFO_GET_INREFLVL() { return 3; }
        public static int LenSend_DEVINFO_GET_OUTREFLVL() { return 3; }
        public static int LenSend_DEVICE_GET_BOARDCURRSTATUS() { return 7; }
        public static int LenSend_DEVICE_SET_FANSPEED() { return 11; }
        public static int LenSend_DEVICE_SET_CUSTOMDEFCONF() { return 3; }
        /// <summary>
        /// The test start message at 147 bytes is the longest DEVICE send length. The report
        /// request that follows it is 3, and LenRcvd_DEVICE_ACK_REPORTTEST is 30.
        /// </summary>
        public static int LenSend_DEVICE_STARTTEST() { return 147; }
        public static int LenSend_DEVICE_GET_REPORTTEST() { return 3; }
        public static int LenSend_DEVICE_SET_GPIOPARAMS() { return 40; }
        public static int LenSend_DEVICE_GET_GPIOPARAMS() { return 11; }
        public static int LenSend_DEVICE_GET_AVAILABLEGPIO() { return 2; }
        public static int LenSend_DEVICE_SET_GPIOTEST() { return 72; }
        public static int LenSend_DEVICE_SET_AMPLIMODETEST() { return 35; }
        public static int LenSend_DEVICE_SET_AUTOPOWERONTEST() { return 3; }
        public static int LenSend_DEVICE_SET_POTENTIOMETERTEST() { return 3; }
        public static int LenSend_DEVICE_SET_SWLOG() { return 11; }
        public static int LenSend_DEVICE_SET_STARTDIAGNOSTICS() { return 21; }
        public static int LenSend_DEVICE_GET_DIAGNOSTICSREC() { return 8; }
        public static int LenSend_DEVICE_SET_PEAKEVALTEST() { return 3; }
        public static int LenSend_DEVICE_SET_GPOFIXED() { return 6; }
        public static int LenSend_DEVICE_GET_STATISTICS() { return 4; }
        /// <summary>
        /// A length of 1 means the reset-statistics message carries only its opcode. The same holds
        /// for the finalize, factory-reset, factory-reset question and start-identify messages a
        /// few lines below.
        /// </summary>
        public static int LenSend_DEVICE_SET_RESETSTATISTICS() { return 1; }
        public static int LenSend_DEVICE_SET_DEBUGDATA() { return 6; }
        /// <summary>
        /// The debug-data SET and GET requests are both 6 bytes, while the incoming
        /// LenRcvd_DEVICE_ACK_DEBUGDATA is only 2.
        /// </summary>
        public static int LenSend_DEVICE_GET_DEBUGDATA() { return 6; }
        public static int LenSend_DEVICE_GET_ANALOGVALTEST() { return 45; }
        public static int LenSend_MISC_SET_ASYNCMSG() { return 12; }
        public static int LenSend_MISC_GET_ETHINFO() { return 1; }
        public static int LenSend_MISC_SEND_FINALIZE() { return 1; }
        public static int LenSend_MISC_SET_BOARDID() { return 42; }
        public static int LenSend_MISC_SEND_FACTORYRESET() { return 1; }
        public static int LenSend_MISC_QUEST_FACTORYRESET() { return 1; }
        public static int LenSend_MISC_SEND_STARTIDENTIFY() { return 1; }
        public static int LenSend_MISC_SET_FWMODE() { return 2; }
        public static int LenSend_MISC_SEND_INITSYNC() { return 2; }
        public static int LenSend_MISC_SET_LIVEMASTERGAIN() { return 6; }
        public static int LenSend_MISC_GET_LIVEMASTERGAIN() { return 2; }
        public static int LenSend_MISC_SEND_POWERMANAGER() { return 14; }
        public static int LenSend_MISC_SEND_CLEARPRESETS() { return 3; }
        public static int LenSend_MISC_SEND_CONNFLAG() { return 3; }
        public static int LenSend_DISPLAY_SEND_FREEZE() { return 2; }
        /// <summary>
        /// The Ethernet info set message is 28 bytes. Both incoming Ethernet info acks,
        /// LenRcvd_MISC_ACK_ETHINFO and LenRcvd_BROADCAST_ACK_ETHINFO, are 22, so the set layout is
        /// six bytes longer than what comes back.
        /// </summary>
        public static int LenSend_BROADCAST_SET_ETHINFO() { return 28; }
        /// <summary>
        /// Incoming lengths run from 1 (LenRcvd_MISC_SEND_ACKOK, index 0 only) up to 4112
        /// (LenRcvd_IDENT_ACK_IR), so a receive buffer sized from these methods alone needs at
        /// least 4112 bytes. By the length rule, a parser given fewer bytes than the value here
        /// would read past the end of the message.
        /// </summary>
        public static int LenRcvd_PININ_ACK_DATA() { return 65; }
        /// <summary>
        /// The three INMOD data acks, plain, _NMA and _NANC, all return 601. They remain separate
        /// methods, so one variant can change size without the others.
        /// </summary>
        public static int LenRcvd_INMOD_ACK_DATA() { return 601; }
        public static int LenRcvd_INMOD_ACK_MIXERXOMAP() { return 53; }
        public static int LenRcvd_INMOD_ACK_DATA_NMA() { return 601; }
        public static int LenRcvd_INMOD_ACK_DATA_NANC() { return 601; }
        public static int LenRcvd_INMOD_ACK_CONF() { return 67; }
        public static int LenRcvd_INMOD_ACK_NMRTCURVE() { return 101; }
        public static int LenRcvd_INMOD_ACK_ANCWFILTER() { return 2; }
        public static int LenRcvd_IOMOD_ACK_FIRCUSTOM() { return 16; }
        public static int LenRcvd_IOMOD_ACK_FIRFILTER() { return 33; }
        public static int LenRcvd_IOMOD_ACK_EQ() { return 493; }
        public static int LenRcvd_IOMOD_ACK_EQCUSTOM() { return 309; }
        public static int LenRcvd_IOMOD_ACK_FIRCUSTOM_HL() { return 272; }
        public static int LenRcvd_OUTMOD_ACK_DATA() { return 1181; }
        public static int LenRcvd_OUTMOD_ACK_CONF() { return 27; }
        public static int LenRcvd_OUTMOD_ACK_SPKBLOCK() { return 16; }
        public static int LenRcvd_OUTMOD_ACK_PERCEPTBLK() { return 15; }
        public static int LenRcvd_PINOUT_ACK_DATA() { return 81; }
        public static int LenRcvd_PINOUT_ACK_AMPLICONFIG() { return 161; }
        public static int LenRcvd_SOURCE_ACK_PARAMS() { return 1030; }
        public static int LenRcvd_SOURCE_ACK_SELSOURCE() { return 130; }
        /// <summary>
        /// Fifteen incoming lengths here return 12. Among them are entries named after SET and SEND
        /// messages: this one, PRESET_SEND_CLEAR, the three DEVINFO SET entries, MISC_SEND_ACKOK_HL
        /// and BROADCAST_SEND_WHOISTHERE. Each still has its own method.
        /// </summary>
        public static int LenRcvd_ZONE_SET_PARAMS() { return 12; }
        public static int LenRcvd_ZONE_ACK_PARAMS() { return 121; }
        public static int LenRcvd_ZONE_ACK_IDLIST() { return 130; }
        public static int LenRcvd_AMPLI_ACK_AVAILABLE() { return 100; }
        public static int LenRcvd_GROUP_ACK_DEVLIST() { return 265; }
        public static int LenRcvd_GROUP_ACK_DATA() { return 80; }
        public static int LenRcvd_PRESET_ACK_DATA() { return 58; }
        public static int LenRcvd_PRESET_SEND_CLEAR() { return 12; }
        public static int LenRcvd_PRESETHW_ACK_CURRSEL() { return 18; }
        public static int LenRcvd_PRESETHW_ACK_BLOCKINFO() { return 2; }
        public static int LenRcvd_LIVEMEM_ACK_DATA() { return 3; }
        public static int LenRcvd_LIVEMEM_ACK_DATA_NANC() { return 12; }
        public static int LenRcvd_SECURITY_ACK_PASSWORD() { return 33; }
        public static int LenRcvd_SECURITY_ACK_LCDPASSWORD() { return 5; }
        public static int LenRcvd_SECURITY_ACK_LOCKBLOCK() { return 12; }
        public static int LenRcvd_SECURITY_ACK_LOCKFUNCT() { return 12; }
        public static int LenRcvd_SECURITY_ACK_BLUETOOTH() { return 5; }
        public static int LenRcvd_EXTSERVER_ACK_CHANGETAB() { return 23; }
        public static int LenRcvd_EXTSERVER_ACK_INMODDATA() { return 242; }
        public static int LenRcvd_EXTSERVER_ACK_OUTMODDATA() { return 242; }
        /// <summary>
        /// The impulse response ack at 4112 is the largest incoming payload; its _HL counterpart is
        /// 1052. Both GET requests are short (3 and 12 bytes), so the size of the exchange lies
        /// almost wholly in the reply.
        /// </summary>
        public static int LenRcvd_IDENT_ACK_IR() { return 4112; }
        public static int LenRcvd_IDENT_ACK_IR_HL() { return 1052; }
        public static int LenRcvd_IDENT_ACK_NMPATH_DLY() { return 102; }
        public static int LenRcvd_DEPRECATED_ACK_IDENTINFO() { return 143; }
        public static int LenRcvd_IDENT_ACK_SETANCPATH() { return 4; }
        public static int LenRcvd_IDENT_ACK_ANCPATH() { return 6; }
        public static int LenRcvd_LICENCE_ACK_ARRAY() { return 97; }
        public static int LenRcvd_DEVINFO_ACK_FWINFO() { return 51; }
        public static int LenRcvd_DEVINFO_SET_BOARDINFO() { return 12; }
        public static int LenRcvd_DEVINFO_ACK_BOARDINFO() { return 163; }
        public static int LenRcvd_DEVINFO_ACK_IDNAME() { return 42; }
        public static int LenRcvd_DEVINFO_SET_IOINFO() { return 12; }
        public static int LenRcvd_DEVINFO_ACK_IOINFO() { return 97; }
        public static int LenRcvd_DEVINFO_SET_IOINFO_HL() { return 12; }
        public static int LenRcvd_DEVINFO_ACK_IOINFO_HL() { return 92; }
        public static int LenRcvd_DEVINFO_ACK_ADVBOARDINFO() { return 160; }
        public static int LenRcvd_DEVINFO_ACK_AUDIODATA() { return 41; }
        public static int LenRcvd_DEVICE_ACK_LOGENTRY() { return 233; }
        public static int LenRcvd_DEVICE_ACK_BOARDGAIN() { return 3; }
        public static int LenRcvd_DEVICE_ACK_DSPREADY() { return 6; }
        public static int LenRcvd_DEVICE_ACK_BOARDCURRSTATUS() { return 242; }
        public static int LenRcvd_DEVINFO_ACK_INREFLVL() { return 77; }
        /// <summary>
        /// Both reference level requests are 3 bytes, but the replies differ: 77 for the input
        /// levels and 321 for the output levels.
        /// </summary>
        public static int LenRcvd_DEVINFO_ACK_OUTREFLVL() { return 321; }
        public static int LenRcvd_DEVICE_ACK_REPORTTEST() { return 30; }
        public static int LenRcvd_DEVICE_ACK_GPIOPARAMS() { return 40; }
        public static int LenRcvd_DEVICE_ACK_AVAILABLEGPIO() { return 50; }
        public static int LenRcvd_DEVICE_ACK_GPIOTEST() { return 2; }
        public static int LenRcvd_DEVICE_ACK_AMPLIMODETEST() { return 2; }
        public static int LenRcvd_DEVICE_ACK_AUTOPOWERONTEST() { return 2; }
        public static int LenRcvd_DEVICE_ACK_POTENTIOMETERTEST() { return 132; }
        public static int LenRcvd_DEVICE_ACK_DIAGNOSTICSREC() { return 12; }
        public static int LenRcvd_DEVICE_ACK_PEAKEVALTEST() { return 2; }
        public static int LenRcvd_DEVICE_ACK_STATISTICS() { return 109; }
        public static int LenRcvd_DEVICE_ACK_DEBUGDATA() { return 2; }
        public static int LenRcvd_DEVICE_ACK_ANALOGVALTEST() { return 2; }
        /// <summary>
        /// At 1 byte this is the smallest incoming length: only the opcode at index 0 is read. The
        /// _HL variant on the next line is 12.
        /// </summary>
        public static int LenRcvd_MISC_SEND_ACKOK() { return 1; }
        public static int LenRcvd_MISC_SEND_ACKOK_HL() { return 12; }
        public static int LenRcvd_MISC_ACK_STREAMINGST() { return 12; }
        public static int LenRcvd_MISC_ACK_REALTIMEVU() { return 12; }
        public static int LenRcvd_MISC_ACK_REALTIMECPU() { return 12; }
        public static int LenRcvd_MISC_ACK_REALTIMEAMPLI() { return 12; }
        public static int LenRcvd_MISC_ACK_ETHINFO() { return 22; }
        public static int LenRcvd_MISC_ACK_LIVEMASTERGAIN() { return 6; }
        public static int LenRcvd_BROADCAST_SEND_WHOISTHERE() { return 12; }
        public static int LenRcvd_BROADCAST_ACK_ETHINFO() { return 22; }
        /// <summary>
        /// Every event code below LOGTYPE_DEVLOG fits in one byte and no two share a value. The
        /// fifteen codes from TIMER_START (0x80) to RUNNING (0x8E) fill that range with no gap, and
        /// all the others lie below 0x80, with MCU_START as the only zero.
        /// </summary>
        public static int DevLogOpcode_TIMER_START() { return 0x0080; }
        public static int DevLogOpcode_FACTORY_DEF() { return 0x0021; }
        public static int DevLogOpcode_PRESET_RESET() { return 0x0023; }
        public static int DevLogOpcode_TS_UPDATED() { return 0x0001; }
        public static int DevLogOpcode_FACTORY_DEF_AUTO() { return 0x0081; }
        public static int DevLogOpcode_IP_CHANGED() { return 0x0006; }
        public static int DevLogOpcode_IP_ASSIGNED_BY_DHCP() { return 0x0082; }
        public static int DevLogOpcode_FINALIZED() { return 0x0083; }
        public static int DevLogOpcode_PRESET_SAVED() { return 0x0025; }
        public static int DevLogOpcode_PRESET_LOADED() { return 0x0026; }
        public static int DevLogOpcode_DSP_START() { return 0x0084; }
        public static int DevLogOpcode_AUTOFINALIZE() { return 0x0024; }
        public static int DevLogOpcode_SW_CONNECTED() { return 0x0040; }
        public static int DevLogOpcode_SW_DISCONNECTED() { return 0x0085; }
        public static int DevLogOpcode_EXT_CONNECTED() { return 0x000E; }
        public static int DevLogOpcode_EXT_DISCONNECTED() { return 0x0086; }
        public static int DevLogOpcode_IP_SWTCP_RESTART() { return 0x0007; }
        public static int DevLogOpcode_DSP_START_ERR() { return 0x0087; }
        public static int DevLogOpcode_EXCEPTION() { return 0x0088; }
        public static int DevLogOpcode_ACK_NOT_OK() { return 0x0030; }
        public static int DevLogOpcode_WDT_EXPIRED() { return 0x0029; }
        public static int DevLogOpcode_BT_UART_RX() { return 0x0089; }
        public static int DevLogOpcode_BT_UART_TX() { return 0x008A; }
        public static int DevLogOpcode_POWERON() { return 0x008B; }
        public static int DevLogOpcode_MCU_START() { return 0x0000; }
        /// <summary>
        /// The suffixed variants are codes distinct from the plain ones. DSP_START is 0x84,
        /// DSP_START_R549 0x8C and DSP_START_R854 0x71; DSP_START_ERR is 0x87, and its R549, R824
        /// and R854 variants are 0x27, 0x6E and 0x72. A match on one value never matches another
        /// variant.
        /// </summary>
        public static int DevLogOpcode_DSP_START_R549() { return 0x008C; }
        public static int DevLogOpcode_DSP_START_ERR_R549() { return 0x0027; }
        public static int DevLogOpcode_ACK_EVALIR() { return 0x008D; }
        public static int DevLogOpcode_IP_AUTO_ASSIGNED() { return 0x0008; }
        public static int DevLogOpcode_STANDBY() { return 0x0060; }
        public static int DevLogOpcode_FAN_STATUS() { return 0x0066; }
        public static int DevLogOpcode_RUNNING() { return 0x008E; }
        public static int DevLogOpcode_POWER_STATUS() { return 0x0069; }
        public static int DevLogOpcode_DANTE_STATUS() { return 0x006A; }
        public static int DevLogOpcode_AMP_STATUS() { return 0x006B; }
        public static int DevLogOpcode_DSP_START_ERR_R824() { return 0x006E; }
        public static int DevLogOpcode_POWERON_R854() { return 0x006F; }
        public static int DevLogOpcode_MCU_START_R854() { return 0x0070; }
        public static int DevLogOpcode_DSP_START_R854() { return 0x0071; }
        public static int DevLogOpcode_DSP_START_ERR_R854() { return 0x0072; }
        public static int DevLogOpcode_SET_AUDIODATA() { return 0x0031; }
        public static int DevLogOpcode_MEMORY_STATUS() { return 0x0073; }
        public static int DevLogOpcode_SWITCH_FW() { return 0x0074; }
        public static int DevLogOpcode_AUTOTEST_FLASH_REP() { return 0x0075; }
        public static int DevLogOpcode_MCU_RESUME() { return 0x0076; }
        public static int DevLogOpcode_REQ_DHCPADDR() { return 0x0077; }
        public static int DevLogOpcode_RESET_STATS() { return 0x0032; }
        /// <summary>
        /// The three LOGTYPE values have a zero low byte and consecutive high bytes 0x88, 0x89 and
        /// 0x8A. Every event code above is below 0x100, so no LOGTYPE value equals an event code.
        /// </summary>
        public static int DevLogOpcode_LOGTYPE_DEVLOG() { return 0x8800; }
        public static int DevLogOpcode_LOGTYPE_DEVICEEVENT() { return 0x8900; }
        public static int DevLogOpcode_LOGTYPE_SWLOG() { return 0x8A00; }
    }

    /// <summary>
    /// Holds the clock helpers, a shared unmanaged pointer for co(int), and a long run of
    /// parameterless methods that each return one fixed ID or opcode. The two static fields are set
    /// once, at type initialization, before any member here is first used.
    /// </summary>
    internal static class Module1
    {
        /// <summary>
        /// The epoch is marked Utc, but DateTime subtraction ignores Kind. The count comes out
        /// right only because GetNTPTimeStamp subtracts it from UtcNow; subtracting it from local
        /// time would shift the result by the UTC offset.
        /// </summary>
        private static readonly DateTime ntp_epoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Two bytes from the unmanaged heap hold one UTF-16 char. The block is allocated once per
        /// process and nothing in this class frees it, so every co(int) call writes into the same
        /// memory and every pointer it returns is that one address.
        /// </summary>
        private static readonly IntPtr no_pswd = Marshal.AllocHGlobal(2);

        // NTP time stamp: seconds since 1900 in the high 32 bits, fraction of a second in the low 32 bits
        public static UInt64 GetNTPTimeStamp()
        {
            // UtcNow is read once and both halves below come from this single TimeSpan, so seconds
            // and fraction describe the same instant. Ticks are 100 ns units, 10,000,000 per
            // second.
            TimeSpan t = DateTime.UtcNow - ntp_epoch;
            // Whole seconds since the epoch. Only the low 32 bits survive the shift on the return
            // line, so the seconds field counts modulo 2^32, as NTP eras do.
            ulong sec = (ulong)(t.Ticks / TimeSpan.TicksPerSecond);
            // The leftover ticks, 0 to 9,999,999, become a 32-bit binary fraction. Multiplying by
            // 2^32 before dividing keeps precision, and the largest product, about 4.3e16, fits in
            // a ulong. For example, 5,000,000 ticks (half a second) give 2,147,483,648, which is
            // 0x80000000. The result stays below 2^32, and one tick is about 429.5 fraction units,
            // so the resolution is one tick.
            ulong frac = (ulong)(t.Ticks % TimeSpan.TicksPerSecond) * 0x100000000UL / TimeSpan.TicksPerSecond;
            // For 1.5 s after the epoch, sec is 1 and frac is 0x80000000, and the result is
            // 0x0000000180000000. The OR cannot disturb the seconds because frac never reaches bit
            // 32.
            return (sec << 32) | frac;
        }

        /// <summary>
        /// Reads the Stopwatch high-resolution counter and converts it to microseconds. The
        /// counter's starting point is not tied to the wall clock, so only the difference between
        /// two calls has meaning.
        /// </summary>
        public static Double GetMicroSec()
        {
            // The 1000000.0 literal makes the whole expression double arithmetic, so the long
            // timestamp is converted before scaling and no integer product can overflow. With a
            // Frequency of 10,000,000 and a timestamp of 25,000,000, the result is 2,500,000 µs. A
            // double keeps sub-microsecond resolution for any uptime well below 2^53 µs, which is
            // about 285 years.
            return System.Diagnostics.Stopwatch.GetTimestamp() * 1000000.0 / System.Diagnostics.Stopwatch.Frequency;
        }

        // the manufacturers' unlock passwords are held by the native module only: none is known here
        public unsafe static char* co(int id)
        {
            *(char*)no_pswd = '\0';
            // The id argument is never read, so every id yields the same pointer to the same
            // two-byte block. The pointer refers to memory owned by this class: a caller that
            // freed it or wrote past its two bytes would affect every later call.
            return (char*)no_pswd;
        }

        public static int abj() { return 1024; } // MANID.DEVCOM_LENDATAPACKET
        /// <summary>
        /// The IDs in steps of 0x0100 run from aac() at 0x0100 to zi() at 0x1400, and co()
        /// continues at 0x1500. Their low byte is zero, so the high byte alone tells them apart.
        /// The zl() and zd() entries below have a zero high byte and cannot equal any of these.
        /// </summary>
        public static int aac() { return 0x0100; } // MANID.DRASAVIK
        public static int aab() { return 0x0200; } // MANID.SOLNEREX
        public static int aaa() { return 0x0300; } // MANID.ZALRIRIO
        public static int zz() { return 0x0400; } // MANID.MELLALOR
        public static int zy() { return 0x0500; } // MANID.NORBERIA
        public static int zx() { return 0x0600; } // MANID.TELRETOR
        public static int zw() { return 0x0700; } // MANID.DRAROVIO
        public static int zv() { return 0x0800; } // MANID.ANTELOPE
        public static int zu() { return 0x0900; } // MANID.LANRATEC
        public static int zt() { return 0x0A00; } // MANID.RENMEZO
        public static int zs() { return 0x0B00; } // MANID.EVRANOR
        public static int zr() { return 0x0C00; } // MANID.TORRENIA
        public static int zq() { return 0x0D00; } // MANID.PRILATIA
        public static int zp() { return 0x0E00; } // MANID.GARSALIN
        public static int zo() { return 0x0F00; } // MANID.MAG
        public static int zn() { return 0x1000; } // MANID.NORLEFEN
        public static int zm() { return 0x1100; } // MANID.TALROTOR
        /// <summary>
        /// This value sits amid the 0x0100 steps but has a zero high byte. Its low byte, 0x02,
        /// equals the value zg() returns.
        /// </summary>
        public static int zl() { return 0x0002; } // MANID.AUTOINIT
        public static int zk() { return 0x1200; } // MANID.RALVONOR
        public static int zj() { return 0x1300; } // MANID.DALDAREL
        public static int zi() { return 0x1400; } // MANID.DEMO
        /// <summary>
        /// zh(), zg() and zf() return 0x01, 0x02 and 0x03. The last two equal zl()'s 0x0002 and
        /// zd()'s 0x0003, but no ID in this class has the value 0x0001.
        /// </summary>
        public static int zh() { return 0x01; } // MANID.isADMIN
        public static int zg() { return 0x02; } // MANID.isAUTOINIT
        public static int zf() { return 0x03; } // MANID.isWIZARDPERCEPT
        /// <summary>
        /// ze() is the only ID here that returns zero, so it differs from every other ID in this
        /// class.
        /// </summary>
        public static int ze() { return 0x0000; } // MANID.UNDEFINED
        public static int zd() { return 0x0003; } // MANID.WIZARDPERCEPT
        /// <summary>
        /// This parameterless co() and co(int) above are overloads told apart by argument count:
        /// co() yields the int 0x1500, while co(n) yields the char pointer and ignores n.
        /// </summary>
        public static int co() { return 0x1500; } // MANID.GetManufacturerPswd
        /// <summary>
        /// ack() returns 0xFF and zc() returns 0xFE. Both are above every opcode in this class,
        /// whose highest is 0xBA from op_broadcast_ack_ethinfo(), so neither value at index 0 can
        /// be read as one of the opcodes listed here.
        /// </summary>
        public static byte ack() { return 0xFF; } // DevOpcode.SECONDARY_MSG_SET
        public static byte zc() { return 0xFE; } // DevOpcode.SECONDARY_MSG_ACK
        /// <summary>
        /// Most opcode values climb by one in declaration order, from zb() at 0x01 to
        /// op_broadcast_ack_ethinfo() at 0xBA. A second run, interleaved with the first, starts
        /// again at 0x01 with yw() and climbs to 0x55 at pd(). A number found in both runs, such as
        /// 0x01 here and at yw(), is told apart only by the byte it is written to.
        /// </summary>
        public static byte zb() { return 0x01; } // DevOpcode.PININ_SET_DATA
        public static byte za() { return 0x02; } // DevOpcode.PININ_GET_DATA
        public static byte yz() { return 0x03; } // DevOpcode.PININ_ACK_DATA
        public static byte yy() { return 0x04; } // DevOpcode.PININ_SET_CODECDATA
        public static byte yx() { return 0x05; } // DevOpcode.PININ_SET_LABEL
        public static byte yw() { return 0x01; } // DevOpcode.PININ_SET_MUTE
        public static byte yv() { return 0x06; } // DevOpcode.INMOD_SET_CONFIG
        public static byte yu() { return 0x07; } // DevOpcode.INMOD_SET_ENABLEANDCONFIG
        public static byte yt() { return 0x08; } // DevOpcode.INMOD_SET_MIXERXOMAP
        public static byte ys() { return 0x09; } // DevOpcode.INMOD_GET_MIXERXOMAP
        public static byte yr() { return 0x0A; } // DevOpcode.INMOD_ACK_MIXERXOMAP
        public static byte yq() { return 0x0B; } // DevOpcode.INMOD_SET_GAINDELAY
        public static byte yp() { return 0x0C; } // DevOpcode.INMOD_SET_EQ
        public static byte yo() { return 0x0D; } // DevOpcode.INMOD_SET_EQMULTI
        public static byte yn() { return 0x0E; } // DevOpcode.INMOD_GET_DATA
        public static byte ym() { return 0x0F; } // DevOpcode.INMOD_ACK_DATA
        public static byte yl() { return 0x10; } // DevOpcode.INMOD_GET_CONF
        public static byte yk() { return 0x11; } // DevOpcode.INMOD_ACK_CONF
        public static byte yj() { return 0x12; } // DevOpcode.INMOD_SET_NMASKING
        public static byte yi() { return 0x13; } // DevOpcode.INMOD_SET_VBASS
        public static byte yh() { return 0x14; } // DevOpcode.INMOD_GET_NMRTCURVE
        public static byte yg() { return 0x15; } // DevOpcode.INMOD_ACK_NMRTCURVE
        public static byte yf() { return 0x16; } // DevOpcode.INMOD_SET_IIRFILTER
        public static byte ye() { return 0x17; } // DevOpcode.INMOD_SET_ANC
        public static byte yd() { return 0x18; } // DevOpcode.INMOD_SET_ANCWFILTER
        public static byte yc() { return 0x19; } // DevOpcode.INMOD_GET_ANCWFILTER
        public static byte yb() { return 0x1A; } // DevOpcode.INMOD_ACK_ANCWFILTER
        /// <summary>
        /// ya() through xx() take the second run on at 0x02 to 0x05, between first-run entries 0x1A
        /// and 0x1B. Declaration order therefore does not group opcodes by the byte they occupy.
        /// </summary>
        public static byte ya() { return 0x02; } // DevOpcode.INMOD_SET_SPATIALIZER
        public static byte xz() { return 0x03; } // DevOpcode.INMOD_SET_RACE
        public static byte xy() { return 0x04; } // DevOpcode.INMOD_SET_UPMIXER
        public static byte xx() { return 0x05; } // DevOpcode.IOMOD_SET_BYPASSALL
        public static byte xw() { return 0x1B; } // DevOpcode.IOMOD_SET_FIRFILTER
        public static byte xv() { return 0x1C; } // DevOpcode.IOMOD_SET_FIRCUSTOM
        public static byte xu() { return 0x1D; } // DevOpcode.IOMOD_GET_FIRCUSTOM
        public static byte xt() { return 0x1E; } // DevOpcode.IOMOD_ACK_FIRCUSTOM
        public static byte xs() { return 0x1F; } // DevOpcode.IOMOD_GET_FIRFILTER
        public static byte xr() { return 0x20; } // DevOpcode.IOMOD_ACK_FIRFILTER
        public static byte xq() { return 0x21; } // DevOpcode.IOMOD_SET_EQ
        public static byte xp() { return 0x22; } // DevOpcode.IOMOD_SET_EQMULTI
        public static byte xo() { return 0x23; } // DevOpcode.IOMOD_SET_EQCUSTOM
        public static byte xn() { return 0x24; } // DevOpcode.IOMOD_GET_EQ
        public static byte xm() { return 0x25; } // DevOpcode.IOMOD_ACK_EQ
        public static byte xl() { return 0x26; } // DevOpcode.IOMOD_ACK_EQCUSTOM
        public static byte xk() { return 0x27; } // DevOpcode.OUTMOD_SET_CONFIG
        public static byte xj() { return 0x28; } // DevOpcode.OUTMOD_SET_ENABLE
        public static byte xi() { return 0x29; } // DevOpcode.OUTMOD_SET_XOVER
        public static byte xh() { return 0x2A; } // DevOpcode.OUTMOD_SET_GAINDELAY
        public static byte xg() { return 0x2B; } // DevOpcode.OUTMOD_SET_LIMITER
        public static byte xf() { return 0x2C; } // DevOpcode.OUTMOD_SET_LIMITERMULTI
        /// <summary>
        /// xe() at 0x06 continues the second run. The limiter SET and LIMITERMULTI entries just
        /// above are 0x2B and 0x2C in the first run, so related limiter messages do not share one
        /// sequence.
        /// </summary>
        public static byte xe() { return 0x06; } // DevOpcode.OUTMOD_SET_LIMITER_BYPASS
        public static byte xd() { return 0x2D; } // DevOpcode.OUTMOD_SET_COMPRESSOR
        public static byte xc() { return 0x2E; } // DevOpcode.OUTMOD_SET_EQDYNAMIC
        public static byte xb() { return 0x2F; } // DevOpcode.OUTMOD_SET_PHASEINV
        public static byte xa() { return 0x30; } // DevOpcode.OUTMOD_GET_DATA
        public static byte wz() { return 0x31; } // DevOpcode.OUTMOD_ACK_DATA
        public static byte wy() { return 0x32; } // DevOpcode.OUTMOD_GET_CONF
        public static byte wx() { return 0x33; } // DevOpcode.OUTMOD_ACK_CONF
        /// <summary>
        /// The speaker block SET, GET and ACK take second-run values 0x07, 0x08 and 0x09, while the
        /// perceptual block entries below stay in the first run at 0x34 to 0x36.
        /// </summary>
        public static byte ww() { return 0x07; } // DevOpcode.OUTMOD_SET_SPKBLOCK
        public static byte wv() { return 0x08; } // DevOpcode.OUTMOD_GET_SPKBLOCK
        public static byte wu() { return 0x09; } // DevOpcode.OUTMOD_ACK_SPKBLOCK
        public static byte wt() { return 0x34; } // DevOpcode.OUTMOD_SET_PERCEPTBLK
        public static byte ws() { return 0x35; } // DevOpcode.OUTMOD_GET_PERCEPTBLK
        public static byte wr() { return 0x36; } // DevOpcode.OUTMOD_ACK_PERCEPTBLK
        public static byte wq() { return 0x37; } // DevOpcode.PINOUT_SET_DATA
        public static byte wp() { return 0x38; } // DevOpcode.PINOUT_GET_DATA
        public static byte wo() { return 0x39; } // DevOpcode.PINOUT_ACK_DATA
        public static byte wn() { return 0x3A; } // DevOpcode.PINOUT_SET_CODECDATA
        public static byte wm() { return 0x3B; } // DevOpcode.PINOUT_SET_LABEL
        public static byte wl() { return 0x3C; } // DevOpcode.PINOUT_SET_LIMITERHW
        public static byte wk() { return 0x3D; } // DevOpcode.PINOUT_SET_AMPLICONFIG
        public static byte wj() { return 0x3E; } // DevOpcode.PINOUT_GET_AMPLICONFIG
        public static byte wi() { return 0x3F; } // DevOpcode.PINOUT_ACK_AMPLICONFIG
        /// <summary>
        /// From here to vu() the second run climbs without gap from 0x0A to 0x17, covering the
        /// PINOUT mute, SOURCE and ZONE entries. The first run pauses at wi()'s 0x3F and resumes at
        /// vt() with 0x40.
        /// </summary>
        public static byte wh() { return 0x0A; } // DevOpcode.PINOUT_SET_MUTE
        public static byte wg() { return 0x0B; } // DevOpcode.SOURCE_SET_PARAMS
        public static byte wf() { return 0x0C; } // DevOpcode.SOURCE_GET_PARAMS
        public static byte we() { return 0x0D; } // DevOpcode.SOURCE_ACK_PARAMS
        public static byte wd() { return 0x0E; } // DevOpcode.SOURCE_GET_SELSOURCE
        public static byte wc() { return 0x0F; } // DevOpcode.SOURCE_ACK_SELSOURCE
        public static byte wb() { return 0x10; } // DevOpcode.SOURCE_SET_LIVEPARAMS
        public static byte wa() { return 0x11; } // DevOpcode.ZONE_SET_PARAMS
        public static byte vz() { return 0x12; } // DevOpcode.ZONE_ACK_CREATE
        public static byte vy() { return 0x13; } // DevOpcode.ZONE_GET_PARAMS
        public static byte vx() { return 0x14; } // DevOpcode.ZONE_ACK_PARAMS
        public static byte vw() { return 0x15; } // DevOpcode.ZONE_GET_IDLIST
        public static byte vv() { return 0x16; } // DevOpcode.ZONE_ACK_IDLIST
        public static byte vu() { return 0x17; } // DevOpcode.ZONE_SEND_REMOVEALL
        public static byte vt() { return 0x40; } // DevOpcode.AMPLI_GET_AVAILABLE
        public static byte vs() { return 0x41; } // DevOpcode.AMPLI_ACK_AVAILABLE
        public static byte vr() { return 0x42; } // DevOpcode.GROUP_SET_DEVLIST
        public static byte vq() { return 0x43; } // DevOpcode.GROUP_GET_DEVLIST
        public static byte vp() { return 0x44; } // DevOpcode.GROUP_ACK_DEVLIST
        public static byte vo() { return 0x45; } // DevOpcode.GROUP_SET_ENABLE
        public static byte vn() { return 0x46; } // DevOpcode.GROUP_SET_GAINDELAY
        public static byte vm() { return 0x47; } // DevOpcode.GROUP_SET_PEQ
        public static byte vl() { return 0x48; } // DevOpcode.GROUP_SET_LABEL
        public static byte vk() { return 0x49; } // DevOpcode.GROUP_GET_DATA
        public static byte vj() { return 0x4A; } // DevOpcode.GROUP_ACK_DATA
        public static byte vi() { return 0x4B; } // DevOpcode.PRESET_SEND_LOAD
        public static byte vh() { return 0x4C; } // DevOpcode.PRESET_SEND_SAVE
        public static byte vg() { return 0x4D; } // DevOpcode.PRESET_GET_DATA
        public static byte vf() { return 0x4E; } // DevOpcode.PRESET_ACK_DATA
        public static byte ve() { return 0x4F; } // DevOpcode.PRESET_SET_DATA
        public static byte vd() { return 0x50; } // DevOpcode.PRESET_SEND_CLEAR
        public static byte vc() { return 0x51; } // DevOpcode.PRESET_SEND_SWAP
        /// <summary>
        /// vb() continues the second run at 0x18 after vu()'s 0x17. The PRESETHW entries that
        /// follow carry it on from 0x19 to 0x1E, while the other PRESET entries around them stay in
        /// the first run.
        /// </summary>
        public static byte vb() { return 0x18; } // DevOpcode.PRESET_SEND_COPY
        public static byte va() { return 0x52; } // DevOpcode.PRESET_ACK_COMPWARNING
        public static byte uz() { return 0x19; } // DevOpcode.PRESETHW_SET_CURRSEL
        public static byte uy() { return 0x1A; } // DevOpcode.PRESETHW_GET_CURRSEL
        public static byte ux() { return 0x1B; } // DevOpcode.PRESETHW_ACK_CURRSEL
        public static byte uw() { return 0x1C; } // DevOpcode.PRESETHW_SAVE_CURRDATA
        public static byte uv() { return 0x1D; } // DevOpcode.PRESETHW_GET_BLOCKINFO
        public static byte uu() { return 0x1E; } // DevOpcode.PRESETHW_ACK_BLOCKINFO
        public static byte ut() { return 0x53; } // DevOpcode.LIVEMEM_SET_CURRENT
        public static byte us() { return 0x54; } // DevOpcode.LIVEMEM_SEND_COPY
        public static byte ur() { return 0x55; } // DevOpcode.LIVEMEM_SET_DATA
        public static byte uq() { return 0x56; } // DevOpcode.LIVEMEM_GET_DATA
        public static byte up() { return 0x57; } // DevOpcode.LIVEMEM_ACK_DATA
        public static byte uo() { return 0x58; } // DevOpcode.LIVEMEM_SEND_CLEAR
        /// <summary>
        /// The password, LCD password, lock block and lock function entries occupy consecutive
        /// first-run values from 0x59 to 0x64, in SEND, GET, ACK order for each item.
        /// </summary>
        public static byte un() { return 0x59; } // DevOpcode.SECURITY_SEND_PASSWORD
        public static byte um() { return 0x5A; } // DevOpcode.SECURITY_GET_PASSWORD
        public static byte ul() { return 0x5B; } // DevOpcode.SECURITY_ACK_PASSWORD
        public static byte uk() { return 0x5C; } // DevOpcode.SECURITY_SEND_LCDPASSWORD
        public static byte uj() { return 0x5D; } // DevOpcode.SECURITY_GET_LCDPASSWORD
        public static byte ui() { return 0x5E; } // DevOpcode.SECURITY_ACK_LCDPASSWORD
        public static byte uh() { return 0x5F; } // DevOpcode.SECURITY_SEND_LOCKBLOCK
        public static byte ug() { return 0x60; } // DevOpcode.SECURITY_GET_LOCKBLOCK
        public static byte uf() { return 0x61; } // DevOpcode.SECURITY_ACK_LOCKBLOCK
        public static byte ue() { return 0x62; } // DevOpcode.SECURITY_SEND_LOCKFUNCT
        public static byte ud() { return 0x63; } // DevOpcode.SECURITY_GET_LOCKFUNCT
        public static byte uc() { return 0x64; } // DevOpcode.SECURITY_ACK_LOCKFUNCT
        public static byte ub() { return 0x5D; } // DevOpcode.SECURITY_SEND_BLUETOOTH
        public static byte ua() { return 0x1F; } // DevOpcode.SECURITY_GET_BLUETOOTH
        public static byte tz() { return 0x20; } // DevOpcode.SECURITY_ACK_BLUETOOTH
        public static byte ty() { return 0x65; } // DevOpcode.GENERATE_PININ_SETDATA
        public static byte tx() { return 0x66; } // DevOpcode.GENERATE_PINOUT_SETDATA
        /// <summary>
        /// The change table GET and ACK stay in the first run at 0x67 and 0x68. The IN and OUT
        /// module data entries that follow drop into the second run at 0x21 to 0x24.
        /// </summary>
        public static byte tw() { return 0x67; } // DevOpcode.EXTSERVER_GET_CHANGETAB
        public static byte tv() { return 0x68; } // DevOpcode.EXTSERVER_ACK_CHANGETAB
        public static byte tu() { return 0x21; } // DevOpcode.EXTSERVER_GET_INMODDATA
        public static byte tt() { return 0x22; } // DevOpcode.EXTSERVER_ACK_INMODDATA
        public static byte ts() { return 0x23; } // DevOpcode.EXTSERVER_GET_OUTMODDATA
        public static byte tr() { return 0x24; } // DevOpcode.EXTSERVER_ACK_OUTMODDATA
        public static byte tq() { return 0x69; } // DevOpcode.IDENT_SEND_AEQSTART
        public static byte tp() { return 0x6A; } // DevOpcode.IDENT_GET_IR
        public static byte to() { return 0x6B; } // DevOpcode.IDENT_ACK_IR
        public static byte tn() { return 0x6C; } // DevOpcode.IDENT_ACK_IRWARNING
        public static byte tm() { return 0x6D; } // DevOpcode.IDENT_SEND_NMSTART
        public static byte tl() { return 0x6E; } // DevOpcode.IDENT_SEND_NMPATH_DLY
        public static byte tk() { return 0x6F; } // DevOpcode.IDENT_GET_NMPATH_DLY
        public static byte tj() { return 0x70; } // DevOpcode.IDENT_ACK_NMPATH_DLY
        public static byte ti() { return 0x71; } // DevOpcode.DEPRECATED_SET_IDENTINFO
        public static byte th() { return 0x72; } // DevOpcode.DEPRECATED_GET_IDENTINFO
        public static byte tg() { return 0x73; } // DevOpcode.DEPRECATED_ACK_IDENTINFO
        public static byte tf() { return 0x74; } // DevOpcode.IDENT_SET_ANCPATH
        public static byte te() { return 0x75; } // DevOpcode.IDENT_ACK_SETANCPATH
        public static byte td() { return 0x76; } // DevOpcode.IDENT_GET_ANCPATH
        public static byte tc() { return 0x77; } // DevOpcode.IDENT_ACK_ANCPATH
        /// <summary>
        /// tb() at 0x25 belongs to the second run, although the other IDENT entries around it fill
        /// the first run from 0x69 to 0x77.
        /// </summary>
        public static byte tb() { return 0x25; } // DevOpcode.IDENT_SEND_PHASECHECKSTART
        public static byte ta() { return 0x78; } // DevOpcode.LICENCE_SEND_ARRAY
        public static byte sz() { return 0x79; } // DevOpcode.LICENCE_GET_ARRAY
        public static byte sy() { return 0x7A; } // DevOpcode.LICENCE_ACK_ARRAY
        public static byte sx() { return 0x7B; } // DevOpcode.DEVINFO_GET_FWINFO
        public static byte sw() { return 0x7C; } // DevOpcode.DEVINFO_ACK_FWINFO
        public static byte sv() { return 0x7D; } // DevOpcode.DEVINFO_SET_BOARDINFO
        public static byte su() { return 0x7E; } // DevOpcode.DEVINFO_GET_BOARDINFO
        public static byte st() { return 0x7F; } // DevOpcode.DEVINFO_ACK_BOARDINFO
        public static byte ss() { return 0x80; } // DevOpcode.DEVINFO_GET_IDNAME
        public static byte sr() { return 0x81; } // DevOpcode.DEVINFO_ACK_IDNAME
        public static byte sq() { return 0x82; } // DevOpcode.DEVINFO_SET_IOINFO
        public static byte sp() { return 0x83; } // DevOpcode.DEVINFO_GET_IOINFO
        public static byte so() { return 0x84; } // DevOpcode.DEVINFO_ACK_IOINFO
        public static byte sn() { return 0x85; } // DevOpcode.DEVINFO_SET_ADVBOARDINFO
        public static byte sm() { return 0x86; } // DevOpcode.DEVINFO_GET_ADVBOARDINFO
        public static byte sl() { return 0x87; } // DevOpcode.DEVINFO_ACK_ADVBOARDINFO
        public static byte sk() { return 0x88; } // DevOpcode.DEVINFO_SET_AUDIODATA
        public static byte sj() { return 0x89; } // DevOpcode.DEVINFO_GET_AUDIODATA
        public static byte si() { return 0x8A; } // DevOpcode.DEVINFO_ACK_AUDIODATA
        public static byte sh() { return 0x8B; } // DevOpcode.DEVICE_GET_LOGENTRY
        public static byte sg() { return 0x8C; } // DevOpcode.DEVICE_ACK_LOGENTRY
        /// <summary>
        /// From sf() at 0x26 onward, most DEVICE entries take second-run values up to 0x4F. The
        /// exceptions, rn() at 0x8D and qt() at 0x8E, sit in the first run instead.
        /// </summary>
        public static byte sf() { return 0x26; } // DevOpcode.DEVICE_SET_BOARDGAIN
        public static byte se() { return 0x27; } // DevOpcode.DEVICE_GET_BOARDGAIN
        public static byte sd() { return 0x28; } // DevOpcode.DEVICE_ACK_BOARDGAIN
        public static byte sc() { return 0x29; } // DevOpcode.DEVICE_GET_DSPREADY
        public static byte sb() { return 0x2A; } // DevOpcode.DEVICE_ACK_DSPREADY
        public static byte sa() { return 0x2B; } // DevOpcode.DEVICE_GET_BOARDCURRSTATUS
        public static byte rz() { return 0x2C; } // DevOpcode.DEVICE_ACK_BOARDCURRSTATUS
        /// <summary>
        /// Here both GET requests (0x2D and 0x2E) come before both ACKs (0x2F and 0x30). An ACK is
        /// not always its GET plus one: INREFLVL's GET is 0x2D but its ACK is 0x2F.
        /// </summary>
        public static byte ry() { return 0x2D; } // DevOpcode.DEVINFO_GET_INREFLVL
        public static byte rx() { return 0x2E; } // DevOpcode.DEVINFO_GET_OUTREFLVL
        public static byte rw() { return 0x2F; } // DevOpcode.DEVINFO_ACK_INREFLVL
        public static byte rv() { return 0x30; } // DevOpcode.DEVINFO_ACK_OUTREFLVL
        public static byte ru() { return 0x31; } // DevOpcode.DEVICE_SET_FANSPEED
        public static byte rt() { return 0x32; } // DevOpcode.DEVICE_SET_GPIOPARAMS
        public static byte rs() { return 0x33; } // DevOpcode.DEVICE_GET_GPIOPARAMS
        public static byte rr() { return 0x34; } // DevOpcode.DEVICE_ACK_GPIOPARAMS
        public static byte rq() { return 0x35; } // DevOpcode.DEVICE_SET_CUSTOMDEFCONF
        public static byte rp() { return 0x36; } // DevOpcode.DEVICE_STARTTEST
        public static byte ro() { return 0x37; } // DevOpcode.DEVICE_GET_REPORTTEST
        /// <summary>
        /// The report-test ACK sits in the first run at 0x8D, while its GET just above is 0x37 in
        /// the second. A request and its reply can therefore use different bytes of the message.
        /// </summary>
        public static byte rn() { return 0x8D; } // DevOpcode.DEVICE_ACK_REPORTTEST
        public static byte rm() { return 0x38; } // DevOpcode.DEVICE_GET_AVAILABLEGPIO
        public static byte rl() { return 0x39; } // DevOpcode.DEVICE_ACK_AVAILABLEGPIO
        public static byte rk() { return 0x3A; } // DevOpcode.DEVICE_SET_GPIOTEST
        public static byte rj() { return 0x3B; } // DevOpcode.DEVICE_ACK_GPIOTEST
        public static byte ri() { return 0x3C; } // DevOpcode.DEVICE_SET_AMPLIMODETEST
        public static byte rh() { return 0x3D; } // DevOpcode.DEVICE_ACK_AMPLIMODETEST
        public static byte rg() { return 0x3E; } // DevOpcode.DEVICE_SET_AUTOPOWERONTEST
        public static byte rf() { return 0x3F; } // DevOpcode.DEVICE_ACK_AUTOPOWERONTEST
        public static byte re() { return 0x40; } // DevOpcode.DEVICE_SET_POTENTIOMETERTEST
        public static byte rd() { return 0x41; } // DevOpcode.DEVICE_ACK_POTENTIOMETERTEST
        public static byte rc() { return 0x42; } // DevOpcode.DEVICE_SET_SWLOG
        public static byte rb() { return 0x43; } // DevOpcode.DEVICE_SET_STARTDIAGNOSTICS
        public static byte ra() { return 0x44; } // DevOpcode.DEVICE_GET_DIAGNOSTICSREC
        public static byte qz() { return 0x45; } // DevOpcode.DEVICE_ACK_DIAGNOSTICSREC
        public static byte qy() { return 0x46; } // DevOpcode.DEVICE_SET_PEAKEVALTEST
        public static byte qx() { return 0x47; } // DevOpcode.DEVICE_ACK_PEAKEVALTEST
        public static byte qw() { return 0x48; } // DevOpcode.DEVICE_SET_GPOFIXED
        public static byte qv() { return 0x49; } // DevOpcode.DEVICE_GET_STATISTICS
        public static byte qu() { return 0x4A; } // DevOpcode.DEVICE_ACK_STATISTICS
        /// <summary>
        /// The reset-statistics SET is 0x8E in the first run, while the statistics GET and ACK just
        /// above are 0x49 and 0x4A in the second.
        /// </summary>
        public static byte qt() { return 0x8E; } // DevOpcode.DEVICE_SET_RESETSTATISTICS
        public static byte qs() { return 0x4B; } // DevOpcode.DEVICE_SET_DEBUGDATA
        public static byte qr() { return 0x4C; } // DevOpcode.DEVICE_GET_DEBUGDATA
        public static byte qq() { return 0x4D; } // DevOpcode.DEVICE_ACK_DEBUGDATA
        public static byte qp() { return 0x4E; } // DevOpcode.DEVICE_GET_ANALOGVALTEST
        public static byte qo() { return 0x4F; } // DevOpcode.DEVICE_ACK_ANALOGVALTEST
        public static byte qn() { return 0x8F; } // DevOpcode.MISC_SEND_ACKOK
        /// <summary>
        /// This is the only opcode in the class that returns zero. It sits between qn()'s 0x8F and
        /// ql()'s 0x90 and follows neither run's sequence.
        /// </summary>
        public static byte qm() { return 0x00; } // DevOpcode.MISC_RCVD_ACKOK
        /// <summary>
        /// The seven non-OK ack results from ACKERR to ERR_ASYNC fill 0x90 to 0x96 without gap. A
        /// range test over 0x90–0x96 covers all seven and excludes qm()'s OK value of 0x00.
        /// </summary>
        public static byte ql() { return 0x90; } // DevOpcode.MISC_RCVD_ACKERR
        public static byte qk() { return 0x91; } // DevOpcode.MISC_RCVD_ACKWARNSTREAM
        public static byte qj() { return 0x92; } // DevOpcode.MISC_RCVD_ACKBUSY
        public static byte qi() { return 0x93; } // DevOpcode.MISC_RCVD_ACKTIMEOUT
        public static byte qh() { return 0x94; } // DevOpcode.MISC_RCVD_ACKOVERLOAD
        public static byte qg() { return 0x95; } // DevOpcode.MISC_RCVD_ACKDATAINVALID
        public static byte qf() { return 0x96; } // DevOpcode.MISC_RCVD_ACKERR_ASYNC
        /// <summary>
        /// The streaming-state and real-time entries fill 0x97 to 0x9C. All four of their ACKs
        /// (streaming state, VU, CPU and amplifier) have a LenRcvd length of 12.
        /// </summary>
        public static byte qe() { return 0x97; } // DevOpcode.MISC_GET_STREAMINGST
        public static byte qd() { return 0x98; } // DevOpcode.MISC_GET_REALTIMEINFO
        public static byte qc() { return 0x99; } // DevOpcode.MISC_ACK_STREAMINGST
        public static byte qb() { return 0x9A; } // DevOpcode.MISC_ACK_REALTIMEVU
        public static byte qa() { return 0x9B; } // DevOpcode.MISC_ACK_REALTIMECPU
        public static byte pz() { return 0x9C; } // DevOpcode.MISC_ACK_REALTIMEAMPLI
        public static byte py() { return 0x9D; } // DevOpcode.MISC_SET_ASYNCMSG
        public static byte px() { return 0x9E; } // DevOpcode.MISC_SEND_CURRPAGE
        public static byte pw() { return 0x9F; } // DevOpcode.MISC_GET_ETHINFO
        public static byte pv() { return 0xA0; } // DevOpcode.MISC_ACK_ETHINFO
        public static byte pu() { return 0xA1; } // DevOpcode.MISC_SEND_FINALIZE
        public static byte pt() { return 0xA2; } // DevOpcode.MISC_SEND_RECORDFW
        public static byte ps() { return 0xA3; } // DevOpcode.MISC_SET_BOARDID
        public static byte pr() { return 0xA4; } // DevOpcode.MISC_SEND_FACTORYRESET
        public static byte pq() { return 0xA5; } // DevOpcode.MISC_QUEST_FACTORYRESET
        public static byte pp() { return 0xA6; } // DevOpcode.MISC_SEND_STARTSTREAMING
        public static byte po() { return 0xA7; } // DevOpcode.MISC_SEND_STOPSTREAMING
        public static byte pn() { return 0xA8; } // DevOpcode.MISC_SEND_STARTIDENTIFY
        public static byte pm() { return 0xA9; } // DevOpcode.MISC_SEND_STOPIDENTIFY
        public static byte pl() { return 0xAA; } // DevOpcode.MISC_SET_FWMODE
        public static byte pk() { return 0xAB; } // DevOpcode.MISC_SEND_INITSYNC
        public static byte pj() { return 0xAC; } // DevOpcode.MISC_SET_LIVEMASTERGAIN
        /// <summary>
        /// pi() to pd() end the second run at 0x50 to 0x55. MISC_SET_LIVEMASTERGAIN is first-run
        /// 0xAC, while its GET and ACK here are second-run 0x50 and 0x51, so the set and the get of
        /// one setting use different runs.
        /// </summary>
        public static byte pi() { return 0x50; } // DevOpcode.MISC_GET_LIVEMASTERGAIN
        public static byte ph() { return 0x51; } // DevOpcode.MISC_ACK_LIVEMASTERGAIN
        public static byte pg() { return 0x52; } // DevOpcode.MISC_SEND_POWERMANAGER
        public static byte pf() { return 0x53; } // DevOpcode.MISC_SEND_CLEARPRESETS
        public static byte pe() { return 0x54; } // DevOpcode.MISC_SEND_BTRECORDFW
        public static byte pd() { return 0x55; } // DevOpcode.MISC_SEND_CONNFLAG
        /// <summary>
        /// The display and broadcast entries continue the first run from 0xAD to 0xB0.
        /// BROADCAST_SEND_WHOISTHERE has an incoming length of 12 in NativeDefs.
        /// </summary>
        public static byte pc() { return 0xAD; } // DevOpcode.DISPLAY_SEND_FREEZE
        public static byte pb() { return 0xAE; } // DevOpcode.BROADCAST_SEND_WHOISTHERE
        public static byte pa() { return 0xAF; } // DevOpcode.BROADCAST_ACK_WHOISTHERE
        public static byte oz() { return 0xB0; } // DevOpcode.BROADCAST_SET_ETHINFO
        /// <summary>
        /// The op_ methods carry the first run on, with no gap, from 0xB1 to 0xBA. The values 0xBB
        /// to 0xFD remain unused by this table below zc()'s 0xFE.
        /// </summary>
        public static byte op_anc_set_enable() { return 0xB1; } // DevOpcode.ANC_SET_ENABLE
        public static byte op_audio3d_set_enable() { return 0xB2; } // DevOpcode.AUDIO3D_SET_ENABLE
        public static byte op_iir_set_enable() { return 0xB3; } // DevOpcode.IIR_SET_ENABLE
        public static byte op_module_set_enable() { return 0xB4; } // DevOpcode.MODULE_SET_ENABLE
        public static byte op_noisemasking_set_enable() { return 0xB5; } // DevOpcode.NOISEMASKING_SET_ENABLE
        public static byte op_virtualbass_set_enable() { return 0xB6; } // DevOpcode.VIRTUALBASS_SET_ENABLE
        public static byte op_live_set_chconf_revert() { return 0xB7; } // DevOpcode.LIVE_SET_CHCONF_REVERT
        public static byte op_outmod_set_mixer_map() { return 0xB8; } // DevOpcode.OUTMOD_SET_MIXER_MAP
        public static byte op_outmod_set_mixer_map_valid() { return 0xB9; } // DevOpcode.OUTMOD_SET_MIXER_MAP_VALID
        /// <summary>
        /// 0xBA is the highest opcode in the class. Its reply length is
        /// LenRcvd_BROADCAST_ACK_ETHINFO, 22, the same as the MISC Ethernet info ack.
        /// </summary>
        public static byte op_broadcast_ack_ethinfo() { return 0xBA; } // DevOpcode.BROADCAST_ACK_ETHINFO
    }
}
