/*
 * Uses reflection to call every public static Create_ method of MsgFactory with large arguments
 * built by Arg. It then calls each MsgParser method that has the matching Parse_ name, using
 * replies exactly len_rcvd bytes long. Any throw is collected, and all of them are reported
 * together at the end. VocabularyTests checks single bytes of the firmware-switch requests and the
 * layout of a log page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommonDefLibrary;
using Shared;
using veltaVik;
using Xunit;

namespace NorneNex.Tests
{
    // each request of MsgFactory fits the length it declares, and each MsgParser reads its reply within the length its request declares
    public class PayloadTests
    {
        // the largest counts: 32 channels (NUMCHDSP_MAX_HL), full names, 1024 taps, whole data pages, the newest firmware
        static object Arg(Type t, int depth = 0)
        {
            // ref and out parameters arrive as ByRef types. Unwrapping them lets a value of the
            // element type go into the argument array, and Invoke passes that value by reference.
            if (t.IsByRef) t = t.GetElementType();
            if (t == typeof(ProtocolTypeMan)) return ProtocolTypeMan.HL;
            if (t == typeof(uint)) return (uint)int.MaxValue;
            if (t == typeof(bool)) return true;
            if (t == typeof(string)) return new string('x', CommonDef.DSPNAME_MAXLEN);
            // Enums, other primitives such as int, and nullables get their default value: zero for
            // enums and primitives, null for a nullable.
            if (t.IsEnum || t.IsPrimitive || Nullable.GetUnderlyingType(t) != null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsArray)
            {
                Type e = t.GetElementType() == typeof(object) ? typeof(GroupParams) : t.GetElementType();
                // Byte arrays get 256 elements, float and double arrays get 1024, and any other
                // array gets NUMCHDSP_MAX_HL.
                Array a = Array.CreateInstance(e, e == typeof(byte) ? 256 : e == typeof(double) || e == typeof(float) ? 1024 : CommonDef.NUMCHDSP_MAX_HL);
                // Elements are filled only while depth is below 3, which bounds the recursion.
                // Deeper arrays keep default elements.
                for (int i = 0; i < a.Length && depth < 3; i++) a.SetValue(Arg(e, depth + 1), i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Activator.CreateInstance(t);
                for (int i = 0; i < CommonDef.NUMCHDSP_MAX_HL; i++) l.Add(Arg(t.GetGenericArguments()[0], depth + 1));
                return l;
            }
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (depth > 3) return null;
            // Constructors are tried from the fewest parameters up, with int parameters set to
            // NUMCHDSP_MAX_HL. A constructor that throws leads on to the next one, and if none
            // succeeds the result is null.
            foreach (ConstructorInfo c in t.GetConstructors().OrderBy(c => c.GetParameters().Length))
            {
                try
                {
                    object o = c.Invoke(c.GetParameters().Select(p => p.ParameterType == typeof(int) ? CommonDef.NUMCHDSP_MAX_HL : Arg(p.ParameterType, depth + 1)).ToArray());
                    // Public, writable, reference-typed fields that the constructor left null are
                    // filled next.
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => !f.IsInitOnly && !f.FieldType.IsValueType && f.GetValue(o) == null))
                        f.SetValue(o, Arg(f.FieldType, depth + 1));
                    return o;
                }
                catch (TargetInvocationException) { }
            }
            return null;
        }

        static object[] Args(MethodInfo m, Func<ParameterInfo, object> given)
        {
            // A non-null value from given wins. Otherwise, int parameters named len…, n… or count
            // get NUMCHDSP_MAX_HL, and any other int gets 0 from Arg.
            return m.GetParameters().Select(p => given(p) ?? (p.ParameterType == typeof(int) && (p.Name.StartsWith("len") || p.Name.StartsWith("n") || p.Name == "count") ? CommonDef.NUMCHDSP_MAX_HL : Arg(p.ParameterType))).ToArray();
        }

        [Fact]
        public void EveryRequestFitsItsLengthAndEveryReplyIsReadWithinIt()
        {
            LogManager.IsConsoleApplication = true;
            List<string> overflow = new List<string>();
            // the debug data requests carry whatever their caller hands them; nothing in the program sends one
            foreach (MethodInfo m in typeof(MsgFactory).GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.Name.StartsWith("Create_") && !m.Name.EndsWith("DebugData")))
            {
                object[] a = Args(m, p => null);
                // Invoke writes ref and out results back into a, which is where send_data and
                // len_rcvd are read from after the call.
                try { m.Invoke(null, a); }
                catch (TargetInvocationException e) { overflow.Add(m.Name + ": " + e.InnerException.GetType().Name); continue; }
                List<string> names = m.GetParameters().Select(p => p.Name).ToList();
                byte[] request = (byte[])a[names.IndexOf("send_data")];
                int len_rcvd = (int)a[names.IndexOf("len_rcvd")];
                // Every overload that carries the matching Parse_ name is tried.
                foreach (MethodInfo parse in typeof(MsgParser).GetMethods(BindingFlags.Public | BindingFlags.Static).Where(p => p.Name == m.Name.Replace("Create_", "Parse_")))
                {
                    string fault = null;
                    // every first byte (and every second byte after the request's own first), so that each parser passes its opcode check
                    for (int b0 = 0; b0 < 256 && fault == null; b0++)
                        for (int b1 = 0; b1 < (b0 == request[0] ? 256 : 1) && fault == null; b1++)
                            foreach (byte fill in new byte[] { 1, 255 })
                            {
                                byte[] reply = Enumerable.Repeat(fill, len_rcvd).ToArray();
                                reply[0] = (byte)b0;
                                if (b0 == request[0] && len_rcvd > 1) reply[1] = (byte)b1;
                                try { parse.Invoke(null, Args(parse, p => p.Name == "ret_data" ? reply : p.Name == "len" ? (object)len_rcvd : null)); }
                                catch (TargetInvocationException e)
                                {
                                    // Only IndexOutOfRangeException and ArgumentException count as
                                    // reads past the buffer. The `is` check also matches
                                    // ArgumentOutOfRangeException, which derives from
                                    // ArgumentException.
                                    if (e.InnerException is IndexOutOfRangeException || e.InnerException is ArgumentException)
                                        fault = parse.Name + " reading " + len_rcvd + " bytes: " + e.InnerException.GetType().Name;
                                }
                            }
                    if (fault != null) overflow.Add(fault);
                }
            }
            Assert.True(overflow.Count == 0, string.Join("\n", overflow));
        }
    }

    // names the first commit gives one value under, as the messages carry it
    public class VocabularyTests
    {
        [Fact]
        public void FirmwareSwitchRequestsCarryTheModeTheirNameMeans()
        {
            byte[] d = null; int len = 0, len_rcvd = 0;
            foreach (var (mode, expected) in new[] { (FWSwitch.TO_BOOTLOADER, 1), (FWSwitch.BOOTLOADER, 1), (FWSwitch.ReqSwitchFirmwareForce, 1),
                (FWSwitch.TO_TARGET, 2), (FWSwitch.TARGET, 2), (FWSwitch.ReqSwitchFirmware, 2) })
            {
                MsgFactory.Create_SendSwitchFWMode(ProtocolTypeMan.IN_DSP, 0, mode, 0, false, ref d, ref len, ref len_rcvd);
                // The low three bits of byte 1 must be 1 for all three bootloader names and 2 for
                // all three target names.
                Assert.Equal(expected, d[1] & 7);
            }
        }

        [Fact]
        public void LogPageKeepsAllTwelveEntries()
        {
            byte[] d = null; int len = 0, len_rcvd = 0;
            MsgFactory.Create_GetLogEntry(0, ref d, ref len, ref len_rcvd);
            byte[] r = new byte[len_rcvd];
            r[193] = 0xFF; r[194] = 0x0F;                    // the valid bits of entries 0-7 and 8-11
            // Byte 230 holds the page of entry 11, with entries placed three bytes apart from byte
            // 197.
            r[197 + 3 * 11] = 5;                             // the page of entry 11
            DevLogEntryInfo[] log = Enumerable.Range(0, 12).Select(i => new DevLogEntryInfo()).ToArray();
            MsgParser.Parse_GetLogEntry(r, len_rcvd, log);
            Assert.All(log, e => Assert.True(e.bValid));
            Assert.Equal(5u, log[11].idPage);
        }
    }
}
