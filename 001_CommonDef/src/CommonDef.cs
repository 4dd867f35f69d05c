/*
 * Passes values and calls from Module1 through to managed callers by way of three sealed classes,
 * and each member hands back Module1's result unchanged. NativeUtility forwards two timing values.
 * MANID publishes int values and a string lookup by int id. DevOpcode publishes a long run of Byte
 * opcodes, plus a constructor and Dispose pair that touch none of them. No member caches anything:
 * each property read calls its Module1 routine again, and nothing here fixes an order in which
 * members must be used.
 */
using System;
using System.Runtime.InteropServices;

namespace CommonDefLibrary 
{
    /// <summary>
    /// Holds two static pass-throughs and no fields. Any unit, epoch or rounding in their results
    /// is whatever Module1 produces, because nothing here converts, scales or validates the value.
    /// </summary>
    public sealed class NativeUtility
    {
        /// <summary>
        /// Returns the 64-bit unsigned value as is. Casting it to long without a check turns values
        /// at or above 2^63 negative: 0x8000000000000000 becomes -9223372036854775808. Keep it as
        /// UInt64, or use a checked cast, when handing it to APIs that take signed numbers.
        /// </summary>
        public static UInt64 GetNTPTimeStamp_Wrapper()
        {
            return Module1.GetNTPTimeStamp();
        }

        /// <summary>
        /// Hands back Module1's Double with no rounding. A double holds integers exactly only up to
        /// 2^53 (9007199254740992); past that, neighbouring representable values differ by 2 or
        /// more. The difference between two very large readings therefore loses its lowest digits.
        /// </summary>
        public static Double GetMicroSec_Wrapper()
        {
            return Module1.GetMicroSec();
        }
    }

    /// <summary>
    /// Publishes int values from Module1 through static getters, plus one string lookup. These are
    /// properties, not const fields, so none can serve as a switch case label, an attribute
    /// argument or a default parameter value. Dispatch on them with if/else, with switch and when
    /// guards, or with a table filled at run time. Nothing here makes the values distinct, so a
    /// reverse table built with Dictionary.Add throws ArgumentException at the first repeated
    /// value; use the indexer if later entries may overwrite earlier ones.
    /// </summary>
    public sealed class MANID
    {
        /// <summary>
        /// Calls Module1 on every read and keeps no copy. Code that sizes a buffer from this value
        /// and later checks lengths against it should read it once into a local. Allocation and
        /// checks then use the same number even if a second read returned something else.
        /// </summary>
        public static int DEVCOM_LENDATAPACKET
        {
            get
            {
                return Module1.abj();
            }
        }
        /// <summary>
        /// The backing calls count down in declaration order: abj, aac, aab, aaa, then zz, zy, zx
        /// and on to zd. A property inserted into the list should keep its call in that sequence,
        /// so each getter can still be matched to its routine by position.
        /// </summary>
        public static int DRASAVIK
        {
            get
            {
                return Module1.aac();
            }
        }
        public static int SOLNEREX
        {
            get
            {
                return Module1.aab();
            }
        }
        public static int ZALRIRIO
        {
            get
            {
                return Module1.aaa();
            }
        }
        /// <summary>
        /// No lock and no shared managed state are involved in these getters, so several threads
        /// reading them at once meet nothing in this class. Any ordering or locking concern lies in
        /// the Module1 routine being called.
        /// </summary>
        public static int MELLALOR
        {
            get
            {
                return Module1.zz();
            } 
        }

        /// <summary>
        /// An exception thrown by the Module1 routine passes straight out of the getter. Nothing
        /// here catches it or substitutes a default, so callers that read these values at start-up
        /// see such a failure there.
        /// </summary>
        public static int NORBERIA
        {
            get
            {
                return Module1.zy();
            }
        }
        public static int TELRETOR
        {
            get
            {
                return Module1.zx();
            }
        }
        public static int DRAROVIO
        {
            get
            {
                return Module1.zw();
            }
        }
        public static int ANTELOPE
        {
            get
            {
                return Module1.zv();
            }
        }
        public static int LANRATEC
        {
            get
            {
                return Module1.zu();
            }
        }
        public static int RENMEZO
        {
            get
            {
                return Module1.zt();
            }
        }
        public static int EVRANOR
        {
            get
            {
                return Module1.zs();
            }
        }
        public static int TORRENIA
        {
            get
            {
                return Module1.zr();
            }
        }
        public static int PRILATIA
        {
            get
            {
                return Module1.zq();
            }
        }
        public static int GARSALIN
        {
            get
            {
                return Module1.zp();
            }
        }
        /// <summary>
        /// Each name is kept exactly as declared. Code that finds a getter by name through
        /// reflection, for example GetProperty("MAG", BindingFlags.Public | BindingFlags.Static),
        /// breaks silently if the property is renamed, because no compile error points to the
        /// string.
        /// </summary>
        public static int MAG
        {
            get
            {
                return Module1.zo();
            }
        }
        public static int NORLEFEN
        {
            get
            {
                return Module1.zn();
            }
        }
        public static int TALROTOR
        {
            get
            {
                return Module1.zm();
            }
        }
        /// <summary>
        /// AUTOINIT reads zl, while isAUTOINIT further down reads zg. Nothing in this class relates
        /// the two values, so treat them as separate numbers, not as a flag form of one another.
        /// </summary>
        public static int AUTOINIT
        {
            get
            {
                return Module1.zl();
            }
        }
        public static int RALVONOR
        {
            get
            {
                return Module1.zk();
            }
        }
        public static int DALDAREL
        {
            get
            {
                return Module1.zj();
            }
        }
        /// <summary>
        /// DEMO and the is-prefixed getters below are plain ints like the rest. Combining several
        /// with | gives a usable mask only if Module1's values use separate bits, and nothing here
        /// checks that.
        /// </summary>
        public static int DEMO
        {
            get
            {
                return Module1.zi();
            }
        }
        /// <summary>
        /// Typed int despite the is prefix, and C# won't convert int to bool implicitly. It can't
        /// stand alone as an if condition, so callers must compare it with another value.
        /// </summary>
        public static int isADMIN
        {
            get
            {
                return Module1.zh();
            }
        }
        public static int isAUTOINIT
        {
            get
            {
                return Module1.zg();
            }
        }
        /// <summary>
        /// Reads zf, a routine separate from zd behind WIZARDPERCEPT below. As with the AUTOINIT
        /// pair, the code gives the two values no link beyond their names.
        /// </summary>
        public static int isWIZARDPERCEPT
        {
            get
            {
                return Module1.zf();
            }
        }
        /// <summary>
        /// Comes from Module1 like every other member, not from a fixed fallback. A caller that
        /// uses it as a sentinel must compare against the property, or against a copy read once at
        /// start-up, because no literal here pins the number.
        /// </summary>
        public static int UNDEFINED
        {
            get
            {
                return Module1.ze();
            }
        }
        public static int WIZARDPERCEPT
        {
            get
            {
                return Module1.zd();
            }
        }
        
        /// <summary>
        /// Passes id through with no range check and wraps the pointer returned by Module1.co in a
        /// new managed string. It takes an int, the same type the getters above return, but nothing
        /// checks that the id is one of them. The String constructor that takes a pointer copies
        /// characters up to the first null terminator, so the result shares no memory with the
        /// unmanaged buffer. The pointer makes the method unsafe, so the assembly has to build with
        /// unsafe code allowed. Each call reads Module1 again.
        /// </summary>
        public unsafe static string GetManufacturerPswd(int id)
        {
            return new String(Module1.co(id));
        }
    }

    /// <summary>
    /// Publishes Byte opcodes as static getters, each forwarding to its own Module1 routine.
    /// Reading DevOpcode.X needs no instance, and disposing an instance leaves every static getter
    /// usable. The getters aren't constants, so a switch over a received byte needs guards such as
    /// case var op when op == DevOpcode.MISC_RCVD_ACKOK:. Those guards are tested in order, and
    /// each one reads Module1 again.
    /// </summary>
    public sealed class DevOpcode : IDisposable
    {
        /// <summary>
        /// Takes no arguments and sets nothing, since the class has no instance fields. An instance
        /// gives callers something to put in a using block but no access that the static getters
        /// lack.
        /// </summary>
        public DevOpcode()
        { }

        private void ReleaseNative()
        {
            return;
        }
        /// <summary>
        /// Each getter is typed Byte, so the routine behind it must return byte or a type with an
        /// implicit conversion to byte, and values lie in 0 to 255. For logging, ToString("X2")
        /// gives two hex digits: 10 becomes 0A and 255 becomes FF. This getter is backed by ack,
        /// outside the run that starts on the next property.
        /// </summary>
        public static Byte SECONDARY_MSG_SET
        {
            get
            {
                return Module1.ack();
            } 
        }

        /// <summary>
        /// From here the backing routines count down in declaration order: zc, zb, za, yz, yy and
        /// on to oz at BROADCAST_SET_ETHINFO. A property's position therefore tells which Module1
        /// routine it reads. The op_ routines used after Dispose stand outside that run.
        /// </summary>
        public static Byte SECONDARY_MSG_ACK
        {
            get
            {
                return Module1.zc();
            }
        }
        /// <summary>
        /// Byte arithmetic widens to int in C#, so PININ_SET_DATA + 1 is an int and needs a cast
        /// back. With op holding 250, (byte)(op + 10) gives 4 in an unchecked context, so offsets
        /// wrap without failing. Nothing here promises consecutive values, so look each opcode up
        /// by its own property.
        /// </summary>
        public static Byte PININ_SET_DATA
        {
            get
            {
                return Module1.zb();
            }
        }
        public static Byte PININ_GET_DATA
        {
            get
            {
                return Module1.za();
            }
        }
        public static Byte PININ_ACK_DATA
        {
            get
            {
                return Module1.yz();
            }
        }
        public static Byte PININ_SET_CODECDATA
        {
            get
            {
                return Module1.yy();
            }
        }
        public static Byte PININ_SET_LABEL
        {
            get
            {
                return Module1.yx();
            }
        }
        public static Byte PININ_SET_MUTE
        {
            get
            {
                return Module1.yw();
            }
        }
        /// <summary>
        /// Comparing a received byte against many of these getters in a loop calls Module1 once per
        /// comparison on every pass. Reading the needed opcodes into locals or a table before the
        /// loop cuts that to one call each, but the copies won't follow any later change in what
        /// Module1 returns.
        /// </summary>
        public static Byte INMOD_SET_CONFIG
        {
            get
            {
                return Module1.yv();
            }
        }
        public static Byte INMOD_SET_ENABLEANDCONFIG
        {
            get
            {
                return Module1.yu();
            }
        }
        public static Byte INMOD_SET_MIXERXOMAP
        {
            get
            {
                return Module1.yt();
            }
        }
        public static Byte INMOD_GET_MIXERXOMAP
        {
            get
            {
                return Module1.ys();
            }
        }
        public static Byte INMOD_ACK_MIXERXOMAP
        {
            get
            {
                return Module1.yr();
            }
        }
        public static Byte INMOD_SET_GAINDELAY
        {
            get
            {
                return Module1.yq();
            }
        }
        public static Byte INMOD_SET_EQ
        {
            get
            {
                return Module1.yp();
            }
        }
        public static Byte INMOD_SET_EQMULTI
        {
            get
            {
                return Module1.yo();
            }
        }
        public static Byte INMOD_GET_DATA
        {
            get
            {
                return Module1.yn();
            }
        }
        public static Byte INMOD_ACK_DATA
        {
            get
            {
                return Module1.ym();
            }
        }
        public static Byte INMOD_GET_CONF
        {
            get
            {
                return Module1.yl();
            }
        }
        public static Byte INMOD_ACK_CONF
        {
            get
            {
                return Module1.yk();
            }
        }
        public static Byte INMOD_SET_NMASKING
        {
            get
            {
                return Module1.yj();
            }
        }
        public static Byte INMOD_SET_VBASS
        {
            get
            {
                return Module1.yi();
            }
        }
        public static Byte INMOD_GET_NMRTCURVE
        {
            get
            {
                return Module1.yh();
            }
        }
        public static Byte INMOD_ACK_NMRTCURVE
        {
            get
            {
                return Module1.yg();
            }
        }
        public static Byte INMOD_SET_IIRFILTER
        {
            get
            {
                return Module1.yf();
            }
        }
        public static Byte INMOD_SET_ANC
        {
            get
            {
                return Module1.ye();
            }
        }
        public static Byte INMOD_SET_ANCWFILTER
        {
            get
            {
                return Module1.yd();
            }
        }
        public static Byte INMOD_GET_ANCWFILTER
        {
            get
            {
                return Module1.yc();
            }
        }
        public static Byte INMOD_ACK_ANCWFILTER
        {
            get
            {
                return Module1.yb();
            }
        }
        public static Byte INMOD_SET_SPATIALIZER
        {
            get
            {
                return Module1.ya();
            }
        }
        public static Byte INMOD_SET_RACE
        {
            get
            {
                return Module1.xz();
            }
        }
        public static Byte INMOD_SET_UPMIXER
        {
            get
            {
                return Module1.xy();
            }
        }
        /// <summary>
        /// BinaryWriter.Write given a Byte writes exactly one byte. Given an int, it writes four.
        /// Keep the opcode typed Byte up to the point of writing, because a widened value silently
        /// changes the length of what goes out.
        /// </summary>
        public static Byte IOMOD_SET_BYPASSALL
        {
            get
            {
                return Module1.xx();
            }
        }
        public static Byte IOMOD_SET_FIRFILTER
        {
            get
            {
                return Module1.xw();
            }
        }
        public static Byte IOMOD_SET_FIRCUSTOM
        {
            get
            {
                return Module1.xv();
            }
        }
        public static Byte IOMOD_GET_FIRCUSTOM
        {
            get
            {
                return Module1.xu();
            }
        }
        public static Byte IOMOD_ACK_FIRCUSTOM
        {
            get
            {
                return Module1.xt();
            }
        }
        public static Byte IOMOD_GET_FIRFILTER
        {
            get
            {
                return Module1.xs();
            }
        }
        public static Byte IOMOD_ACK_FIRFILTER
        {
            get
            {
                return Module1.xr();
            }
        }
        /// <summary>
        /// Reads xq, while INMOD_SET_EQ above reads yp. Similar names in different groups don't
        /// imply shared values in this code, so choose each opcode by its full name.
        /// </summary>
        public static Byte IOMOD_SET_EQ
        {
            get
            {
                return Module1.xq();
            }
        }
        public static Byte IOMOD_SET_EQMULTI
        {
            get
            {
                return Module1.xp();
            }
        }
        public static Byte IOMOD_SET_EQCUSTOM
        {
            get
            {
                return Module1.xo();
            }
        }
        public static Byte IOMOD_GET_EQ
        {
            get
            {
                return Module1.xn();
            }
        }
        public static Byte IOMOD_ACK_EQ
        {
            get
            {
                return Module1.xm();
            }
        }
        public static Byte IOMOD_ACK_EQCUSTOM
        {
            get
            {
                return Module1.xl();
            }
        }
        /// <summary>
        /// Reflection with GetProperties(BindingFlags.Public | BindingFlags.Static) finds all of
        /// these getters, but the runtime doesn't promise declaration order in the result. A table
        /// built that way should be keyed by property name, not by index.
        /// </summary>
        public static Byte OUTMOD_SET_CONFIG
        {
            get
            {
                return Module1.xk();
            }
        }
        public static Byte OUTMOD_SET_ENABLE
        {
            get
            {
                return Module1.xj();
            }
        }
        public static Byte OUTMOD_SET_XOVER
        {
            get
            {
                return Module1.xi();
            }
        }
        public static Byte OUTMOD_SET_GAINDELAY
        {
            get
            {
                return Module1.xh();
            }
        }
        public static Byte OUTMOD_SET_LIMITER
        {
            get
            {
                return Module1.xg();
            }
        }
        public static Byte OUTMOD_SET_LIMITERMULTI
        {
            get
            {
                return Module1.xf();
            }
        }
        public static Byte OUTMOD_SET_LIMITER_BYPASS
        {
            get
            {
                return Module1.xe();
            }
        }
        public static Byte OUTMOD_SET_COMPRESSOR
        {
            get
            {
                return Module1.xd();
            }
        }
        public static Byte OUTMOD_SET_EQDYNAMIC
        {
            get
            {
                return Module1.xc();
            }
        }
        public static Byte OUTMOD_SET_PHASEINV
        {
            get
            {
                return Module1.xb();
            }
        }
        public static Byte OUTMOD_GET_DATA
        {
            get
            {
                return Module1.xa();
            }
        }
        public static Byte OUTMOD_ACK_DATA
        {
            get
            {
                return Module1.wz();
            }
        }
        public static Byte OUTMOD_GET_CONF
        {
            get
            {
                return Module1.wy();
            }
        }
        public static Byte OUTMOD_ACK_CONF
        {
            get
            {
                return Module1.wx();
            }
        }
        public static Byte OUTMOD_SET_SPKBLOCK
        {
            get
            {
                return Module1.ww();
            }
        }
        public static Byte OUTMOD_GET_SPKBLOCK
        {
            get
            {
                return Module1.wv();    
            }
        }
        public static Byte OUTMOD_ACK_SPKBLOCK
        {
            get
            {
                return Module1.wu();
            }
        }
        public static Byte OUTMOD_SET_PERCEPTBLK
        {
            get
            {
                return Module1.wt();
            }
        }
        public static Byte OUTMOD_GET_PERCEPTBLK
        {
            get
            {
                return Module1.ws();
            }
        }
        public static Byte OUTMOD_ACK_PERCEPTBLK
        {
            get
            {
                return Module1.wr();
            }
        }
        /// <summary>
        /// GENERATE_PINOUT_SETDATA further down reads tx, while this getter reads wq. The same
        /// holds for PININ_SET_DATA (zb) and GENERATE_PININ_SETDATA (ty). The shared SET_DATA
        /// wording doesn't make either pair interchangeable.
        /// </summary>
        public static Byte PINOUT_SET_DATA
        {
            get
            {
                return Module1.wq();
            }
        }
        public static Byte PINOUT_GET_DATA
        {
            get
            {
                return Module1.wp();
            }
        }
        public static Byte PINOUT_ACK_DATA
        {
            get
            {
                return Module1.wo();
            }
        }
        public static Byte PINOUT_SET_CODECDATA
        {
            get
            {
                return Module1.wn();
            }
        }
        public static Byte PINOUT_SET_LABEL
        {
            get
            {
                return Module1.wm();
            }
        }
        public static Byte PINOUT_SET_LIMITERHW
        {
            get
            {
                return Module1.wl();
            }
        }
        public static Byte PINOUT_SET_AMPLICONFIG
        {
            get
            {
                return Module1.wk();
            }
        }
        public static Byte PINOUT_GET_AMPLICONFIG
        {
            get
            {
                return Module1.wj();
            }
        }
        public static Byte PINOUT_ACK_AMPLICONFIG
        {
            get
            {
                return Module1.wi();
            }
        }
        public static Byte PINOUT_SET_MUTE
        {
            get
            {
                return Module1.wh();
            }
        }
        /// <summary>
        /// Every opcode is a byte, so a set of known opcodes fits a 256-entry bool array indexed by
        /// the byte itself. Filling it from these getters once makes each later membership check a
        /// single index, and a byte can never fall outside such an array.
        /// </summary>
        public static Byte SOURCE_SET_PARAMS
        {
            get
            {
                return Module1.wg();
            }
        }
        public static Byte SOURCE_GET_PARAMS
        {
            get
            {
                return Module1.wf();
            }
        }
        public static Byte SOURCE_ACK_PARAMS
        {
            get
            {
                return Module1.we();
            }
        }
        public static Byte SOURCE_GET_SELSOURCE
        {
            get
            {
                return Module1.wd();
            }
        }
        public static Byte SOURCE_ACK_SELSOURCE
        {
            get
            {
                return Module1.wc();
            }
        }
        public static Byte SOURCE_SET_LIVEPARAMS
        {
            get
            {
                return Module1.wb();
            }
        }
        public static Byte ZONE_SET_PARAMS
        {
            get
            {
                return Module1.wa();
            }
        }
        public static Byte ZONE_ACK_CREATE
        {
            get
            {
                return Module1.vz();
            }
        }
        public static Byte ZONE_GET_PARAMS
        {
            get
            {
                return Module1.vy();
            }
        }
        public static Byte ZONE_ACK_PARAMS
        {
            get
            {
                return Module1.vx();
            }
        }
        public static Byte ZONE_GET_IDLIST
        {
            get
            {
                return Module1.vw();
            }
        }
        public static Byte ZONE_ACK_IDLIST
        {
            get
            {
                return Module1.vv();
            }
        }
        public static Byte ZONE_SEND_REMOVEALL
        {
            get
            {
                return Module1.vu();
            }
        }        
        public static Byte AMPLI_GET_AVAILABLE
        {
            get
            {
                return Module1.vt();
            }
        }
        public static Byte AMPLI_ACK_AVAILABLE
        {
            get
            {
                return Module1.vs();
            }
        }
        public static Byte GROUP_SET_DEVLIST
        {
            get
            {
                return Module1.vr();
            }
        }
        public static Byte GROUP_GET_DEVLIST
        {
            get
            {
                return Module1.vq();
            }
        }
        public static Byte GROUP_ACK_DEVLIST
        {
            get
            {
                return Module1.vp();
            }
        }
        public static Byte GROUP_SET_ENABLE
        {
            get
            {
                return Module1.vo();
            }
        }
        public static Byte GROUP_SET_GAINDELAY
        {
            get
            {
                return Module1.vn();
            }
        }
        public static Byte GROUP_SET_PEQ
        {
            get
            {
                return Module1.vm();
            }
        }
        public static Byte GROUP_SET_LABEL
        {
            get
            {
                return Module1.vl();
            }
        }
        public static Byte GROUP_GET_DATA
        {
            get
            {
                return Module1.vk();
            }
        }
        public static Byte GROUP_ACK_DATA
        {
            get
            {
                return Module1.vj();
            }
        }
        /// <summary>
        /// A byte compared with an int literal is widened first. DevOpcode.PRESET_SEND_LOAD == 300
        /// therefore compiles but is always false, since no Byte reaches 300. Compare only against
        /// values in 0 to 255.
        /// </summary>
        public static Byte PRESET_SEND_LOAD
        {
            get
            {
                return Module1.vi();
            }
        }
        public static Byte PRESET_SEND_SAVE
        {
            get
            {
                return Module1.vh();
            }
        }
        public static Byte PRESET_GET_DATA
        {
            get
            {
                return Module1.vg();
            }
        }
        public static Byte PRESET_ACK_DATA
        {
            get
            {
                return Module1.vf();
            }
        }
        public static Byte PRESET_SET_DATA
        {
            get
            {
                return Module1.ve();
            }
        }
        /// <summary>
        /// Boxed comparisons also depend on type: if object o holds this Byte, o.Equals(5) returns
        /// false even when the value is 5, because the 5 boxes as an int. Cast both sides to the
        /// same type before comparing through object.
        /// </summary>
        public static Byte PRESET_SEND_CLEAR
        {
            get
            {
                return Module1.vd();
            }
        }
        public static Byte PRESET_SEND_SWAP
        {
            get
            {
                return Module1.vc();
            }
        }
        public static Byte PRESET_SEND_COPY
        {
            get
            {
                return Module1.vb();
            }
        }
        public static Byte PRESET_ACK_COMPWARNING
        {
            get
            {
                return Module1.va();
            }
        }
        public static Byte PRESETHW_SET_CURRSEL
        {
            get
            {
                return Module1.uz();
            }
        }
        public static Byte PRESETHW_GET_CURRSEL
        {
            get
            {
                return Module1.uy();
            }
        }
        public static Byte PRESETHW_ACK_CURRSEL
        {
            get
            {
                return Module1.ux();
            }
        }
        public static Byte PRESETHW_SAVE_CURRDATA
        {
            get
            {
                return Module1.uw();   
            }
        }
        public static Byte PRESETHW_GET_BLOCKINFO
        {
            get
            {
                return Module1.uv();
            }
        }
        public static Byte PRESETHW_ACK_BLOCKINFO
        {
            get
            {
                return Module1.uu();
            }
        }
        /// <summary>
        /// A property can't be passed by ref or out, so code that needs a ref to an opcode must
        /// copy it into a local first. Changes through that ref affect only the local, never
        /// Module1.
        /// </summary>
        public static Byte LIVEMEM_SET_CURRENT
        {
            get
            {
                return Module1.ut();
            }
        }
        public static Byte LIVEMEM_SEND_COPY
        {
            get
            {
                return Module1.us();
            }
        }
        public static Byte LIVEMEM_SET_DATA
        {
            get
            {
                return Module1.ur();
            }
        }
        public static Byte LIVEMEM_GET_DATA
        {
            get
            {
                return Module1.uq();
            }
        }
        public static Byte LIVEMEM_ACK_DATA
        {
            get
            {
                return Module1.up();
            }
        }
        public static Byte LIVEMEM_SEND_CLEAR
        {
            get
            {
                return Module1.uo();
            }
        }
        public static Byte SECURITY_SEND_PASSWORD
        {
            get
            {
                return Module1.un();
            }
        }
        public static Byte SECURITY_GET_PASSWORD
        {
            get
            {
                return Module1.um();
            }
        }
        public static Byte SECURITY_ACK_PASSWORD
        {
            get
            {
                return Module1.ul();
            }
        }
        public static Byte SECURITY_SEND_LCDPASSWORD
        {
            get
            {
                return Module1.uk();
            }
        }
        public static Byte SECURITY_GET_LCDPASSWORD
        {
            get
            {
                return Module1.uj();
            }
        }
        public static Byte SECURITY_ACK_LCDPASSWORD
        {
            get
            {
                return Module1.ui();
            }
        }
        /// <summary>
        /// These values can't initialise a const, because const requires a compile-time value. Use
        /// static readonly fields, which read each getter once when their type is initialised and
        /// keep that copy afterwards.
        /// </summary>
        public static Byte SECURITY_SEND_LOCKBLOCK
        {
            get
            {
                return Module1.uh();
            }
        }
        public static Byte SECURITY_GET_LOCKBLOCK
        {
            get
            {
                return Module1.ug();
            }
        }
        public static Byte SECURITY_ACK_LOCKBLOCK
        {
            get
            {
                return Module1.uf();
            }
        }
        public static Byte SECURITY_SEND_LOCKFUNCT
        {
            get
            {
                return Module1.ue();
            }
        }
        public static Byte SECURITY_GET_LOCKFUNCT
        {
            get
            {
                return Module1.ud();
            }
        }
        public static Byte SECURITY_ACK_LOCKFUNCT
        {
            get
            {
                return Module1.uc();
            }
        }
        public static Byte SECURITY_SEND_BLUETOOTH
        {
            get
            {
                return Module1.ub();
            }
        }
        public static Byte SECURITY_GET_BLUETOOTH
        {
            get
            {
                return Module1.ua();
            }
        }
        public static Byte SECURITY_ACK_BLUETOOTH
        {
            get
            {
                return Module1.tz();
            }
        }
        public static Byte GENERATE_PININ_SETDATA
        {
            get
            {
                return Module1.ty();
            }
        }
        public static Byte GENERATE_PINOUT_SETDATA
        {
            get
            {
                return Module1.tx();
            }
        }
        public static Byte EXTSERVER_GET_CHANGETAB
        {
            get
            {
                return Module1.tw();
            }
        }
        public static Byte EXTSERVER_ACK_CHANGETAB
        {
            get
            {
                return Module1.tv();
            }
        }
        public static Byte EXTSERVER_GET_INMODDATA
        {
            get
            {
                return Module1.tu();
            }
        }
        public static Byte EXTSERVER_ACK_INMODDATA
        {
            get
            {
                return Module1.tt();
            }
        }
        public static Byte EXTSERVER_GET_OUTMODDATA
        {
            get
            {
                return Module1.ts();
            }
        }
        public static Byte EXTSERVER_ACK_OUTMODDATA
        {
            get
            {
                return Module1.tr();
            }
        }
        /// <summary>
        /// Range tests such as op &gt;= IDENT_SEND_AEQSTART &amp;&amp; op &lt;=
        /// IDENT_ACK_NMPATH_DLY rely on a numeric order that nothing in this class fixes. Test each
        /// opcode on its own, or test membership in a set filled from the getters.
        /// </summary>
        public static Byte IDENT_SEND_AEQSTART
        {
            get
            {
                return Module1.tq();
            }
        }
        public static Byte IDENT_GET_IR
        {
            get
            {
                return Module1.tp();
            }
        }
        public static Byte IDENT_ACK_IR
        {
            get
            {
                return Module1.to();
            }
        }
        public static Byte IDENT_ACK_IRWARNING
        {
            get
            {
                return Module1.tn();
            }
        }
        public static Byte IDENT_SEND_NMSTART
        {
            get
            {
                return Module1.tm();
            }
        }
        public static Byte IDENT_SEND_NMPATH_DLY
        {
            get
            {
                return Module1.tl();
            }
        }
        public static Byte IDENT_GET_NMPATH_DLY
        {
            get
            {
                return Module1.tk();
            }
        }
        public static Byte IDENT_ACK_NMPATH_DLY
        {
            get
            {
                return Module1.tj();
            }   
        }
        /// <summary>
        /// Carries no Obsolete attribute, so callers get no compiler warning despite the
        /// DEPRECATED_ prefix. The compiler treats these three getters like any other.
        /// </summary>
        public static Byte DEPRECATED_SET_IDENTINFO
        {
            get
            {
                return Module1.ti();
            }
        }
        public static Byte DEPRECATED_GET_IDENTINFO
        {
            get
            {
                return Module1.th();
            }
        }
        public static Byte DEPRECATED_ACK_IDENTINFO
        {
            get
            {
                return Module1.tg();
            }
        }
        public static Byte IDENT_SET_ANCPATH
        {
            get
            {
                return Module1.tf();
            }
        }
        public static Byte IDENT_ACK_SETANCPATH
        {
            get
            {
                return Module1.te();
            }
        }
        public static Byte IDENT_GET_ANCPATH
        {
            get
            {
                return Module1.td();
            }
        }
        public static Byte IDENT_ACK_ANCPATH
        {
            get
            {
                return Module1.tc();
            }
        }
        public static Byte IDENT_SEND_PHASECHECKSTART
        {
            get
            {
                return Module1.tb();
            }
        }
        /// <summary>
        /// The LICENCE_ spelling is part of each member name. Reflection lookups, or names built
        /// from strings, must use it exactly as declared.
        /// </summary>
        public static Byte LICENCE_SEND_ARRAY
        {
            get
            {
                return Module1.ta();
            }
        }
        public static Byte LICENCE_GET_ARRAY
        {
            get
            {
                return Module1.sz();
            }
        }
        public static Byte LICENCE_ACK_ARRAY
        {
            get
            {
                return Module1.sy();
            }
        }
        public static Byte DEVINFO_GET_FWINFO
        {
            get
            {
                return Module1.sx();
            }
        }
        public static Byte DEVINFO_ACK_FWINFO
        {
            get
            {
                return Module1.sw();
            }
        }
        public static Byte DEVINFO_SET_BOARDINFO
        {
            get
            {
                return Module1.sv();
            }
        }
        public static Byte DEVINFO_GET_BOARDINFO
        {
            get
            {
                return Module1.su();
            }
        }
        public static Byte DEVINFO_ACK_BOARDINFO
        {
            get
            {
                return Module1.st();
            }
        }
        public static Byte DEVINFO_GET_IDNAME
        {
            get
            {
                return Module1.ss();
            }
        }
        public static Byte DEVINFO_ACK_IDNAME
        {
            get
            {
                return Module1.sr();
            }
        }
        public static Byte DEVINFO_SET_IOINFO
        {
            get
            {
                return Module1.sq();
            }
        }
        public static Byte DEVINFO_GET_IOINFO
        {
            get
            {
                return Module1.sp();
            }
        }
        public static Byte DEVINFO_ACK_IOINFO
        {
            get
            {
                return Module1.so();
            }
        }
        public static Byte DEVINFO_SET_ADVBOARDINFO
        {
            get
            {
                return Module1.sn();
            }
        }
        public static Byte DEVINFO_GET_ADVBOARDINFO
        {
            get
            {
                return Module1.sm();
            }
        }
        public static Byte DEVINFO_ACK_ADVBOARDINFO
        {
            get
            {
                return Module1.sl();
            }
        }
        public static Byte DEVINFO_SET_AUDIODATA
        {
            get
            {
                return Module1.sk();
            }
        }
        public static Byte DEVINFO_GET_AUDIODATA
        {
            get
            {
                return Module1.sj();
            }
        }
        public static Byte DEVINFO_ACK_AUDIODATA
        {
            get
            {
                return Module1.si();
            }
        }
        public static Byte DEVICE_GET_LOGENTRY
        {
            get
            {
                return Module1.sh();
            }
        }
        public static Byte DEVICE_ACK_LOGENTRY
        {
            get
            {
                return Module1.sg();
            }
        }
        public static Byte DEVICE_SET_BOARDGAIN
        {
            get
            {
                return Module1.sf();
            }
        }
        public static Byte DEVICE_GET_BOARDGAIN
        {
            get
            {
                return Module1.se();
            }
        }
        public static Byte DEVICE_ACK_BOARDGAIN
        {
            get
            {
                return Module1.sd();
            }
        }
        public static Byte DEVICE_GET_DSPREADY
        {
            get
            {
                return Module1.sc();
            }
        }
        public static Byte DEVICE_ACK_DSPREADY
        {
            get
            {
                return Module1.sb();
            }
        }
        public static Byte DEVICE_GET_BOARDCURRSTATUS
        {
            get
            {
                return Module1.sa();
            }
        }
        public static Byte DEVICE_ACK_BOARDCURRSTATUS
        {
            get
            {
                return Module1.rz();
            }
        }
        /// <summary>
        /// Declared among the DEVICE_ getters but named DEVINFO_. Grouping opcodes by prefix, for a
        /// table or a display, must go by the name, not by where the property sits in the file.
        /// </summary>
        public static Byte DEVINFO_GET_INREFLVL
        {
            get
            {
                return Module1.ry();
            }
        }
        public static Byte DEVINFO_GET_OUTREFLVL
        {
            get
            {
                return Module1.rx();
            }
        }
        public static Byte DEVINFO_ACK_INREFLVL
        {
            get
            {
                return Module1.rw();
            }
        }
        public static Byte DEVINFO_ACK_OUTREFLVL
        {
            get
            {
                return Module1.rv();
            }
        }
        public static Byte DEVICE_SET_FANSPEED
        {
            get
            {
                return Module1.ru();
            }
        }
        public static Byte DEVICE_SET_GPIOPARAMS
        {
            get
            {
                return Module1.rt();
            }
        }
        public static Byte DEVICE_GET_GPIOPARAMS
        {
            get
            {
                return Module1.rs();
            }
        }
        public static Byte DEVICE_ACK_GPIOPARAMS
        {
            get
            {
                return Module1.rr();
            }
        }
        public static Byte DEVICE_SET_CUSTOMDEFCONF
        {
            get
            {
                return Module1.rq();
            }
        }
        public static Byte DEVICE_STARTTEST
        {
            get
            {
                return Module1.rp();
            }
        }
        public static Byte DEVICE_GET_REPORTTEST
        {
            get
            {
                return Module1.ro();
            }
        }
        public static Byte DEVICE_ACK_REPORTTEST
        {
            get
            {
                return Module1.rn();
            }
        }
        public static Byte DEVICE_GET_AVAILABLEGPIO
        {
            get
            {
                return Module1.rm();
            }
        }
        public static Byte DEVICE_ACK_AVAILABLEGPIO
        {
            get
            {
                return Module1.rl();
            }
        }
        public static Byte DEVICE_SET_GPIOTEST
        {
            get
            {
                return Module1.rk();
            }
        }
        public static Byte DEVICE_ACK_GPIOTEST
        {
            get
            {
                return Module1.rj();
            }
        }
        public static Byte DEVICE_SET_AMPLIMODETEST
        {
            get
            {
                return Module1.ri();
            }
        }
        public static Byte DEVICE_ACK_AMPLIMODETEST
        {
            get
            {
                return Module1.rh();
            }
        }
        public static Byte DEVICE_SET_AUTOPOWERONTEST
        {
            get
            {
                return Module1.rg();
            }
        }
        public static Byte DEVICE_ACK_AUTOPOWERONTEST
        {
            get
            {
                return Module1.rf();
            }
        }
        public static Byte DEVICE_SET_POTENTIOMETERTEST
        {
            get
            {
                return Module1.re();
            }
        }
        public static Byte DEVICE_ACK_POTENTIOMETERTEST
        {
            get
            {
                return Module1.rd();
            }
        }
        public static Byte DEVICE_SET_SWLOG
        {
            get
            {
                return Module1.rc();
            }
        }
        public static Byte DEVICE_SET_STARTDIAGNOSTICS
        {
            get
            {
                return Module1.rb();
            }
        }
        public static Byte DEVICE_GET_DIAGNOSTICSREC
        {
            get
            {
                return Module1.ra();
            }
        }
        public static Byte DEVICE_ACK_DIAGNOSTICSREC
        {
            get
            {
                return Module1.qz();
            }
        }
        public static Byte DEVICE_SET_PEAKEVALTEST
        {
            get
            {
                return Module1.qy();
            }
        }
        public static Byte DEVICE_ACK_PEAKEVALTEST
        {
            get
            {
                return Module1.qx();
            }
        }
        public static Byte DEVICE_SET_GPOFIXED
        {
            get
            {
                return Module1.qw();
            }
        }
        /// <summary>
        /// A debugger watch or hover that shows one of these properties runs its getter, which
        /// calls Module1. Inspecting the class while paused can therefore run many Module1 routines
        /// in a row.
        /// </summary>
        public static Byte DEVICE_GET_STATISTICS
        {
            get
            {
                return Module1.qv();
            }
        }
        public static Byte DEVICE_ACK_STATISTICS
        {
            get
            {
                return Module1.qu();
            }
        }
        public static Byte DEVICE_SET_RESETSTATISTICS
        {
            get
            {
                return Module1.qt();
            }
        }
        public static Byte DEVICE_SET_DEBUGDATA
        {
            get
            {
                return Module1.qs();
            }
        }
        public static Byte DEVICE_GET_DEBUGDATA
        {
            get
            {
                return Module1.qr();
            }
        }
        public static Byte DEVICE_ACK_DEBUGDATA
        {
            get
            {
                return Module1.qq();
            }
        }
        public static Byte DEVICE_GET_ANALOGVALTEST
        {
            get
            {
                return Module1.qp();
            }
        }
        public static Byte DEVICE_ACK_ANALOGVALTEST
        {
            get
            {
                return Module1.qo();
            }
        }
        /// <summary>
        /// The MISC_RCVD_ACK getters below are separate Module1 reads. An if/else chain testing a
        /// reply against them stops at the first match, so if two returned the same value the
        /// earlier test would always win. With MISC_RCVD_ACKOK and MISC_RCVD_ACKERR both equal to
        /// 3, for example, a reply of 3 would never reach the second branch.
        /// </summary>
        public static Byte MISC_SEND_ACKOK
        {
            get
            {
                return Module1.qn();
            }
        }
        public static Byte MISC_RCVD_ACKOK
        {
            get
            {
                return Module1.qm();
            }
        }
        public static Byte MISC_RCVD_ACKERR
        {
            get
            {
                return Module1.ql();
            }
        }
        public static Byte MISC_RCVD_ACKWARNSTREAM
        {
            get
            {
                return Module1.qk();
            }
        }
        public static Byte MISC_RCVD_ACKBUSY
        {
            get
            {
                return Module1.qj();
            }
        }
        public static Byte MISC_RCVD_ACKTIMEOUT
        {
            get
            {
                return Module1.qi();
            }
        }
        public static Byte MISC_RCVD_ACKOVERLOAD
        {
            get
            {
                return Module1.qh();
            }
        }
        public static Byte MISC_RCVD_ACKDATAINVALID
        {
            get
            {
                return Module1.qg();
            }
        }
        public static Byte MISC_RCVD_ACKERR_ASYNC
        {
            get
            {
                return Module1.qf();
            }
        }
        /// <summary>
        /// nameof(DevOpcode.MISC_GET_STREAMINGST) yields the text MISC_GET_STREAMINGST at compile
        /// time without running the getter. Logging an opcode's name that way costs no Module1
        /// call, while logging its value does.
        /// </summary>
        public static Byte MISC_GET_STREAMINGST
        {
            get
            {
                return Module1.qe();
            }
        }
        public static Byte MISC_GET_REALTIMEINFO
        {
            get
            {
                return Module1.qd();
            }
        }
        public static Byte MISC_ACK_STREAMINGST
        {
            get
            {
                return Module1.qc();
            }
        }
        public static Byte MISC_ACK_REALTIMEVU
        {
            get
            {
                return Module1.qb();
            }
        }
        public static Byte MISC_ACK_REALTIMECPU
        {
            get
            {
                return Module1.qa();
            }
        }
        public static Byte MISC_ACK_REALTIMEAMPLI
        {
            get
            {
                return Module1.pz();
            }
        }
        public static Byte MISC_SET_ASYNCMSG
        {
            get
            {
                return Module1.py();
            }
        }
        public static Byte MISC_SEND_CURRPAGE
        {
            get
            {
                return Module1.px();
            }
        }
        public static Byte MISC_GET_ETHINFO
        {
            get
            {
                return Module1.pw();
            }
        }
        public static Byte MISC_ACK_ETHINFO
        {
            get
            {
                return Module1.pv();
            }
        }
        public static Byte MISC_SEND_FINALIZE
        {
            get
            {
                return Module1.pu();
            }
        }
        public static Byte MISC_SEND_RECORDFW
        {
            get
            {
                return Module1.pt();
            }
        }
        public static Byte MISC_SET_BOARDID
        {
            get
            {
                return Module1.ps();
            }
        }
        public static Byte MISC_SEND_FACTORYRESET
        {
            get
            {
                return Module1.pr();
            }
        }
        public static Byte MISC_QUEST_FACTORYRESET
        {
            get
            {
                return Module1.pq();
            }
        }
        public static Byte MISC_SEND_STARTSTREAMING
        {
            get
            {
                return Module1.pp();
            }
        }
        public static Byte MISC_SEND_STOPSTREAMING
        {
            get
            {
                return Module1.po();
            }
        }
        public static Byte MISC_SEND_STARTIDENTIFY
        {
            get
            {
                return Module1.pn();
            }
        }
        public static Byte MISC_SEND_STOPIDENTIFY
        {
            get
            {
                return Module1.pm();
            }
        }
        public static Byte MISC_SET_FWMODE
        {
            get
            {
                return Module1.pl();
            }
        }
        public static Byte MISC_SEND_INITSYNC
        {
            get
            {
                return Module1.pk();
            }
        }
        public static Byte MISC_SET_LIVEMASTERGAIN
        {
            get
            {
                return Module1.pj();
            }
        }
        public static Byte MISC_GET_LIVEMASTERGAIN
        {
            get
            {
                return Module1.pi();
            }
        }
        public static Byte MISC_ACK_LIVEMASTERGAIN
        {
            get
            {
                return Module1.ph();
            }
        }
        public static Byte MISC_SEND_POWERMANAGER
        {
            get
            {
                return Module1.pg();
            }
        }
        public static Byte MISC_SEND_CLEARPRESETS
        {
            get
            {
                return Module1.pf();
            }
        }
        public static Byte MISC_SEND_BTRECORDFW
        {
            get
            {
                return Module1.pe();
            }
        }
        public static Byte MISC_SEND_CONNFLAG
        {
            get
            {
                return Module1.pd();
            }
        }
        public static Byte DISPLAY_SEND_FREEZE
        {
            get
            {
                return Module1.pc();
            }
        }
        /// <summary>
        /// BROADCAST_ACK_ETHINFO isn't in this run: it sits at the end of the class, after Dispose,
        /// and reads op_broadcast_ack_ethinfo. A search for every BROADCAST_ opcode must cover both
        /// places.
        /// </summary>
        public static Byte BROADCAST_SEND_WHOISTHERE
        {
            get
            {
                return Module1.pb();
            }
        }
        public static Byte BROADCAST_ACK_WHOISTHERE
        {
            get
            {
                return Module1.pa();
            }
        }
        public static Byte BROADCAST_SET_ETHINFO
        {
            get
            {
                return Module1.oz();
            }
        }

        /// <summary>
        /// Public Class Dispose
        /// </summary>
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        /// <summary>
        /// Public Class Dispose 
        /// </summary>
        public void Dispose()
        {
            // No disposed flag is kept, so a second call to Dispose repeats both steps, and the
            // static getters keep working after any call. Passing true selects the
            // explicit-dispose branch of the bool overload; the next line then tells the GC not to
            // run a finalizer for this object.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    
        /// <summary>
        /// These getters follow Dispose and read descriptively named op_ routines instead of the
        /// two-letter run. They work the same way: one Module1 call per read, with the result
        /// returned as a Byte.
        /// </summary>
        public static Byte ANC_SET_ENABLE
        {
            get
            {
                return Module1.op_anc_set_enable();
            }
        }

        public static Byte AUDIO3D_SET_ENABLE
        {
            get
            {
                return Module1.op_audio3d_set_enable();
            }
        }

        public static Byte IIR_SET_ENABLE
        {
            get
            {
                return Module1.op_iir_set_enable();
            }
        }

        /// <summary>
        /// Has its own backing routine, separate from those of the feature-specific enable getters
        /// around it. Nothing here derives one of these values from another.
        /// </summary>
        public static Byte MODULE_SET_ENABLE
        {
            get
            {
                return Module1.op_module_set_enable();
            }
        }

        public static Byte NOISEMASKING_SET_ENABLE
        {
            get
            {
                return Module1.op_noisemasking_set_enable();
            }
        }

        public static Byte VIRTUALBASS_SET_ENABLE
        {
            get
            {
                return Module1.op_virtualbass_set_enable();
            }
        }

        public static Byte LIVE_SET_CHCONF_REVERT
        {
            get
            {
                return Module1.op_live_set_chconf_revert();
            }
        }

        /// <summary>
        /// OUTMOD_SET_MIXER_MAP and OUTMOD_SET_MIXER_MAP_VALID below read separate routines. Read
        /// each by its property instead of assuming the second is the first plus one, because
        /// nothing here ties them numerically.
        /// </summary>
        public static Byte OUTMOD_SET_MIXER_MAP
        {
            get
            {
                return Module1.op_outmod_set_mixer_map();
            }
        }

        public static Byte OUTMOD_SET_MIXER_MAP_VALID
        {
            get
            {
                return Module1.op_outmod_set_mixer_map_valid();
            }
        }

        /// <summary>
        /// Reads op_broadcast_ack_ethinfo, while BROADCAST_SET_ETHINFO earlier reads oz. The two
        /// are linked only by their names, so a change to one routine leaves the other getter's
        /// value as it was.
        /// </summary>
        public static Byte BROADCAST_ACK_ETHINFO
        {
            get
            {
                return Module1.op_broadcast_ack_ethinfo();
            }
        }
    }
}
