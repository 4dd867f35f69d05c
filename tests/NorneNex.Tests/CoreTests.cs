/*
 * Checks the communication core and the message builders and parsers against each other. CoreTests
 * posts requests straight to a NUCoreCommClass, collects every CoreEvent in a blocking queue, and
 * takes one answer per request, so each helper expects the next queued event to be the answer to
 * the request just posted. DspReplyTests needs no core: it lays reply bytes out by hand at fixed
 * offsets and checks what MsgParser reads from them. It also checks the error code returned when
 * channel, level, opcode or path does not match. Linear values are chosen so the decibel results
 * are easy to trace; for example, 2.0 gives +6.02 dB.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using CommonDefLibrary;
using CommonMsg;
using CommonMsgManager;
using NUCoreCommunication;
using Shared;
using veltaVik;
using Xunit;

namespace NorneNex.Tests
{
    // the program's requests (MsgFactory) through the core, answered by the devices of devices.xml, read back by MsgParser
    public class CoreTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own core and queue,
        /// and Dispose releases that core when the test ends.
        /// </summary>
        readonly NUCoreCommClass core = new NUCoreCommClass();
        /// <summary>
        /// Filled by the CoreEvent handler and drained by Next; TryTake with a timeout lets the
        /// test wait for an answer instead of polling.
        /// </summary>
        readonly BlockingCollection<GUIMessage> answers = new BlockingCollection<GUIMessage>();
        static readonly byte[] IP_A = { 127, 1, 0, 2 };
        /// <summary>
        /// Every connect and request uses this one href, so all answers refer to the same
        /// connection.
        /// </summary>
        const int HREF = 77;

        /// <summary>
        /// Subscribing in the constructor, before any Post, means an answer raised early still has
        /// a handler to queue it.
        /// </summary>
        public CoreTests() { core.CoreEvent += e => answers.Add(e); }
        public void Dispose() { core.Dispose(); }

        /// <summary>
        /// Returns the oldest queued event, or fails the test after 5000 ms. Callers cast the
        /// result, so if an event of another type arrives first the test fails with a cast
        /// exception rather than reading a wrong value.
        /// </summary>
        GUIMessage Next()
        {
            GUIMessage e;
            Assert.True(answers.TryTake(out e, 5000), "the core did not answer");
            return e;
        }

        /// <summary>
        /// The answer to the connect request comes back as a ConnectionInfoMessage whose err is
        /// NoError when the connection succeeds.
        /// </summary>
        ConnectionInfoMessage Connect(byte[] ip)
        {
            ConnectionInfoMessage c = new ConnectionInfoMessage(GUIEventTypeEnum.EV_BOARD_DEVICE_CONNECT, HREF);
            c.dstIP = ip;
            core.Post(c);
            return (ConnectionInfoMessage)Next();
        }

        /// <summary>
        /// Wraps a built request in a SendMsg with this test's href and a fixed state machine
        /// reference. It sends the request as a normal or multicast blocking request and returns
        /// the answer, whose rcvmsg holds the device reply. The data array is assigned as is: len
        /// sets how much of it counts, and len_rcvd gives the expected reply length.
        /// </summary>
        BlockingMessage Send(byte[] data, int len, int len_rcvd, bool multicast = false)
        {
            SendMsg snd = new SendMsg { href = HREF, statemachineref = 0xE001, len_rcvd = len_rcvd };
            snd.msg.data = data;
            snd.msg.len = len;
            core.Post(new BlockingMessage(multicast ? GUIEventTypeEnum.Request_SendMulticastBlockingMsg : GUIEventTypeEnum.Request_SendMsg, snd, new RcvdMsg()));
            return (BlockingMessage)Next();
        }

        /// <summary>
        /// Reads firmware and board info, writes a name and ID, reads them back, then checks the
        /// device log; each step uses the revision or serial number that the step before returned.
        /// </summary>
        [Fact]
        public void DeviceIsFoundConnectedAndReadsBackWhatWasWritten()
        {
            Assert.Equal((int)ErrorLog.NoError, Connect(IP_A).err);

            byte[] d = null; int len = 0, len_rcvd = 0;
            // The factory fills the request, its length and the reply length by ref, and the same
            // len_rcvd goes to both Send and the parser.
            MsgFactory.Create_GetDeviceFWInfo(ref d, ref len, ref len_rcvd);
            FirmwareInfo fw = new FirmwareInfo();
            Assert.Equal(ErrorLog.NORMAL, MsgParser.Parse_GetDeviceFWInfo(Send(d, len, len_rcvd).rcvmsg.msg.data, len_rcvd, ref fw));
            Assert.Equal(1139, (int)fw.version.Revision);
            Assert.Equal(8, fw.num_outmod);
            // The board info request and its parser both take revision 1139, the revision the
            // firmware info reply just gave.
            MsgFactory.Create_GetDeviceBoardInfo(1139, 0, 0x0200, 0, ref d, ref len, ref len_rcvd);
            BoardInfo board = new BoardInfo();
            ulong lic = 0;
            Assert.Equal(ErrorLog.NORMAL, MsgParser.Parse_GetDeviceBoardInfo(1139, Send(d, len, len_rcvd).rcvmsg.msg.data, len_rcvd, ref board, ref lic));
            Assert.Equal(0x100000001UL, board.SN);
            Assert.Equal(4, board.num_HW_in);

            // The write names the serial number the board info reported above, with ID 9 and the
            // name that is read back below.
            MsgFactory.Create_SendBoardIDName(ProtocolTypeMan.IN_DSP, 0x100000001, 9, "Stage left".ToCharArray(), ref d, ref len, ref len_rcvd);
            BlockingMessage ack = Send(d, len, len_rcvd);
            // The device acknowledges the write with a single MISC_RCVD_ACKOK byte.
            Assert.Equal(new byte[] { DevOpcode.MISC_RCVD_ACKOK }, ack.rcvmsg.msg.data);

            MsgFactory.Create_GetDeviceNameAndID(ref d, ref len, ref len_rcvd);
            DeviceInfo info = new DeviceInfo();
            MsgParser.Parse_GetDeviceNameAndID(Send(d, len, len_rcvd).rcvmsg.msg.data, len_rcvd, info);
            Assert.Equal("Stage left", info.Name);
            Assert.Equal(9, info.ID);

            // the device logged what it executed
            MsgFactory.Create_GetLogEntry(0, ref d, ref len, ref len_rcvd);
            // The parser fills a preallocated array of 12 entries. Only entry 0 is valid and it
            // holds the name-and-ID write, so the reads before it left no entry.
            DevLogEntryInfo[] log = Enumerable.Range(0, 12).Select(i => new DevLogEntryInfo()).ToArray();
            MsgParser.Parse_GetLogEntry(Send(d, len, len_rcvd).rcvmsg.msg.data, len_rcvd, log);
            Assert.True(log[0].bValid);
            Assert.False(log[1].bValid);
            Assert.Equal(DevOpcode.MISC_SET_BOARDID, log[0].data[0]);
        }

        /// <summary>
        /// There is no Connect here: the address change goes out as a multicast request, and the
        /// reply is matched against the serial number it names.
        /// </summary>
        [Fact]
        public void NewAddressIsTakenByTheDeviceItNamesOnly()
        {
            byte[] ip = { 127, 0, 0, 9 };
            byte[] d = null; int len = 0, len_rcvd = 0;
            // The factory refuses serial number 0 with BadArgs before anything is sent.
            Assert.Equal(ErrorLog.BadArgs, MsgFactory.Create_SendNewIP(0, ip, new byte[] { 255, 0, 0, 0 }, new byte[4], false, true, ref d, ref len, ref len_rcvd));
            MsgFactory.Create_SendNewIP(0x100000001, ip, new byte[] { 255, 0, 0, 0 }, new byte[4], false, true, ref d, ref len, ref len_rcvd);
            BlockingMessage r = Send(d, len, len_rcvd, true);
            // dhcp starts true, so reading false after parsing shows the parser wrote it.
            byte[] got = new byte[4]; bool dhcp = true;
            Assert.Equal((int)ErrorLog.NO_ERROR, MsgParserWrap.Parse_SendNewIP(false, 0x100000001, r.rcvmsg.msg.data, r.rcvmsg.msg.len, got, ref dhcp));
            Assert.Equal(ip, got);
            Assert.False(dhcp);
            // The same reply checked against another serial number gives DIFFERENT_DEVICE.
            Assert.Equal((int)ErrorLog.DIFFERENT_DEVICE, MsgParserWrap.Parse_SendNewIP(false, 0x100000002, r.rcvmsg.msg.data, r.rcvmsg.msg.len, got, ref dhcp));
        }

        /// <summary>
        /// Sends a mute in the HA_LE protocol with message ID 0x2468. It checks that the
        /// acknowledge carries that ID and names PINOUT_SET_MUTE as its secondary opcode, then
        /// checks that hand-made replies that are too short or carry the wrong opcode are refused.
        /// </summary>
        [Fact]
        public void HighLevelAckCarriesTheMessageIdAndBadRepliesAreRefused()
        {
            Connect(IP_A);
            byte[] d; int len, len_rcvd; PayloadVerMan ver;
            MsgFactory.Create_SendAllPinMute(ProtocolTypeMan.HA_LE, (uint)RevChange.HLMSG, 0x2468, 0, 1, true, out d, out len, out len_rcvd, out ver);
            // Posted directly instead of through Send, so that the payload version from the
            // factory travels with the request.
            SendMsg snd = new SendMsg { href = HREF, len_rcvd = len_rcvd, payload_ver = ver };
            snd.msg.data = d; snd.msg.len = len;
            core.Post(new BlockingMessage(GUIEventTypeEnum.Request_SendMsg, snd, new RcvdMsg()));
            RcvdMsg r = ((BlockingMessage)Next()).rcvmsg;
            uint id = 0;
            Assert.Equal(ErrorLog.NORMAL, MsgParser.Parse_GetIDMsg(r.msg.data, r.msg.len, ref id));
            Assert.Equal(0x2468u, id);
            // Only the secondary opcode is asserted; the other outputs are read but not checked.
            byte op = 0, sec = 0; bool auto = false, dsp = false;
            MsgParser.Parse_ACK_HL(r.msg.data, r.msg.len, ref op, ref sec, ref auto, ref dsp);
            Assert.Equal(DevOpcode.PINOUT_SET_MUTE, sec);

            // A one-byte reply is too short to hold an ID.
            Assert.Equal(ErrorLog.MSG_LENGTH_ERROR, MsgParser.Parse_GetIDMsg(new byte[] { 0 }, 1, ref id));
            FirmwareInfo fw = new FirmwareInfo();
            // A single byte with a board-info acknowledge opcode is not accepted as a
            // firmware-info reply.
            Assert.Equal(ErrorLog.DEVICE_MSG_ERROR, MsgParser.Parse_GetDeviceFWInfo(new byte[] { DevOpcode.DEVINFO_ACK_BOARDINFO }, 1, ref fw));
        }
    }
}

namespace NorneNex.Tests
{
    // an EQ reply laid out in the order Parse_GetEQParams reads it (current firmware: header of 13 bytes)
    public class DspReplyTests
    {
        /// <summary>
        /// The channel goes at bytes 7 and 8, the level at 9, the input flag in bit 7 of byte 10
        /// and the type in byte 13. The GEQ30 gains are floats from offset 48, four bytes per band;
        /// band 4 gets 2.0 and the rest get 1.0.
        /// </summary>
        static byte[] Reply(int ch, int lv, bool bInput)
        {
            byte[] r = new byte[LenRcvd.IOMOD_ACK_EQ];
            r[0] = DevOpcode.IOMOD_ACK_EQ;
            BitConverter.GetBytes((short)ch).CopyTo(r, 7);
            r[9] = (byte)lv;
            r[10] = (byte)(bInput ? 0x80 : 0);
            // Bit 3 is set and the low bits are 0. The loop at the end of the test keeps bit 3 and
            // puts 1 to 4 in the low bits to select the other types.
            r[13] = 1 << 3;                                   // GEQ30, not bypassed
            for (int i = 0; i < CommonDef.NUMBAND_GEQ30; i++)
                BitConverter.GetBytes(i == 4 ? 2.0f : 1.0f).CopyTo(r, 13 + 35 + i * 4);
            return r;
        }

        /// <summary>
        /// A reply flagged as input fills eq_in only, so eq_out keeps its PEQ10. Band 4's linear
        /// 2.0 reads as 20·log10(2) ≈ 6.02 dB, and 1.0 reads as 0 dB.
        /// </summary>
        [Fact]
        public void EqReplyFillsTheBankItNamesAndWrongRepliesAreRefused()
        {
            uint rev = (uint)RevChange.PERCEPTBLOCKwFIR;
            EQChannelParams eq_in = new EQChannelParams(48000, EQType.PEQ10), eq_out = new EQChannelParams(48000, EQType.PEQ10);
            bool bypass = true;
            byte[] r = Reply(3, 1, true);
            Assert.Equal(ErrorLog.OK, MsgParser.Parse_GetEQParams(rev, 1, 3, 48000, r, r.Length, ref eq_in, ref eq_out, ref bypass));
            Assert.Equal(EQType.GEQ30, eq_in.curr_eq);
            Assert.Equal(6.02, eq_in.geq30[4].gain, 2);
            Assert.Equal(0.0, eq_in.geq30[5].gain, 2);
            Assert.Equal(EQType.PEQ10, eq_out.curr_eq);
            Assert.False(bypass);

            // The same reply with the input flag clear goes to eq_out instead.
            r = Reply(3, 1, false);
            MsgParser.Parse_GetEQParams(rev, 1, 3, 48000, r, r.Length, ref eq_in, ref eq_out, ref bypass);
            Assert.Equal(EQType.GEQ30, eq_out.curr_eq);

            // Asking for channel 2 or level 0 against a reply for channel 3 at level 1 gives
            // CHANNEL_ERR or FRONTPROTECT_ERR.
            Assert.Equal(ErrorLog.CHANNEL_ERR, MsgParser.Parse_GetEQParams(rev, 1, 2, 48000, r, r.Length, ref eq_in, ref eq_out, ref bypass));
            Assert.Equal(ErrorLog.FRONTPROTECT_ERR, MsgParser.Parse_GetEQParams(rev, 0, 3, 48000, r, r.Length, ref eq_in, ref eq_out, ref bypass));
            r[0] = DevOpcode.IOMOD_ACK_EQCUSTOM;
            Assert.Equal(ErrorLog.EQ_TYPE_CUSTOM, MsgParser.Parse_GetEQParams(rev, 1, 3, 48000, r, r.Length, ref eq_in, ref eq_out, ref bypass));
            // Picks a byte that differs from IOMOD_ACK_EQ whatever that opcode's value is, so the
            // opcode check fails with WRONG_MSG.
            r[0] = DevOpcode.IOMOD_ACK_EQ == 0 ? (byte)1 : (byte)0;
            Assert.Equal(ErrorLog.WRONG_MSG, MsgParser.Parse_GetEQParams(rev, 1, 3, 48000, r, r.Length, ref eq_in, ref eq_out, ref bypass));

            r = Reply(3, 1, true);
            foreach (var (type, eqtype) in new[] { (1, EQType.PEQ5), (2, EQType.PEQ10), (3, EQType.PhEQ), (4, EQType.HYBRID) })
            {
                r[13] = (byte)(1 << 3 | type);
                Assert.Equal(ErrorLog.OK, MsgParser.Parse_GetEQParams(rev, 1, 3, 48000, r, r.Length, ref eq_in, ref eq_out, ref bypass));
                Assert.Equal(eqtype, eq_in.curr_eq);
            }
        }

        /// <summary>
        /// The reply is for channel 2 with only the gain and limiter bits set. Delay therefore
        /// stays bypassed, and the crossover reads as THROUGH and bypassed. Both floats have
        /// magnitude 0.5, which reads as 20·log10(0.5) ≈ -6.02 dB, and the gain also comes back
        /// phase-inverted.
        /// </summary>
        [Fact]
        public void OutModuleReplyWithoutCrossoverGivesItsGainAndLimiter()
        {
            uint rev = (uint)RevChange.PERCEPTBLOCKwFIR;
            byte[] r = new byte[LenRcvd.OUTMOD_ACK_DATA];
            r[0] = DevOpcode.OUTMOD_ACK_DATA;
            BitConverter.GetBytes((short)2).CopyTo(r, 7);
            r[13] = 1 << 2 | 1 << 4;                          // gain and limiter on, no crossover slopes
            BitConverter.GetBytes(-0.5f).CopyTo(r, 71);
            BitConverter.GetBytes(0.5f).CopyTo(r, 59);
            ParseOutMod_TmpData tmp = new ParseOutMod_TmpData(48000);
            XOVERBandParams xo = new XOVERBandParams();
            bool xo_bypass = false;
            Assert.Equal(ErrorLog.NoError, MsgParser.Parse_GetOutModuleDataFromDSP(rev, FWType.NUCORE, 0, 2, r, r.Length, ref tmp, ref xo, ref xo_bypass));
            Assert.Equal(FilterShape.FILTER_SHAPE_THROUGH, xo.shape);
            Assert.True(xo_bypass && !tmp.gain.bBypass && tmp.delay.bBypass && !tmp.limiter.bBypass);
            Assert.Equal(-6.02, tmp.gain.param.gain, 2);
            Assert.True(tmp.gain.param.bPhaseInv);
            Assert.Equal(-6.02, tmp.limiter.param.thPeak, 2);
            // Asking for channel 3 from a channel 2 reply gives ERROR_UNSUITABLE_PARAM.
            Assert.Equal(ErrorLog.ERROR_UNSUITABLE_PARAM, MsgParser.Parse_GetOutModuleDataFromDSP(rev, FWType.NUCORE, 0, 3, r, r.Length, ref tmp, ref xo, ref xo_bypass));
        }

        /// <summary>
        /// The 16-bit pass-through index at offset 49 ends where the float RMS threshold at 51
        /// begins. Each reads back unchanged, and the threshold stays the raw 0.25 with no decibel
        /// conversion.
        /// </summary>
        [Fact]
        public void OutputPinReplyKeepsItsPassThroughIndexApartFromItsRmsThreshold()
        {
            byte[] r = new byte[LenRcvd.PINOUT_ACK_DATA];
            r[0] = DevOpcode.PINOUT_ACK_DATA;
            r[14] = 1 << 7;                                   // pass-through in use
            BitConverter.GetBytes((short)0x0102).CopyTo(r, 49);
            BitConverter.GetBytes(0.25f).CopyTo(r, 51);
            PinOutInfo pin = new PinOutInfo(0);
            PinAmpliConfig ampli = new PinAmpliConfig();
            Assert.Equal(ErrorLog.SUCCESS, MsgParser.Parse_GetPinOutputDataFromDSP(1139, 0, r, r.Length, ref pin, ref ampli));
            Assert.Equal(0x0102, pin.pt_index);
            Assert.Equal(0.25, pin.ampl.limiter.thRMS);
        }

        /// <summary>
        /// For each EQ tab, the get request marks input in bit 7 and the second bank in bit 3 of
        /// byte 10. The multi-filter write marks the second bank in bit 7 of byte 5 and input in
        /// bit 7 of byte 6.
        /// </summary>
        [Fact]
        public void EqRequestsNameTheBankOfTheirTab()
        {
            uint rev = (uint)RevChange.PERCEPTBLOCKwFIR;
            PayloadVerMan ver = PayloadVerMan.PAYLOADVER_DEFAULT;
            byte[] msg = null;
            int len_send = 0, len_rcvd = 0;
            EQChannelParams eq = new EQChannelParams(48000, EQType.PEQ10);
            foreach (var (tab, bInput, bSecond) in new[] { (ApplicationTab.EQ_IN1, true, false), (ApplicationTab.EQ_IN2, true, true),
                (ApplicationTab.EQ_OUT1, false, false), (ApplicationTab.EQ_OUT2, false, true) })
            {
                MsgFactory.Create_GetEQParams(rev, 1, tab, 0, 0, out msg, out len_send, out len_rcvd, ref ver);
                Assert.Equal((bInput ? 0x80 : 0) | (bSecond ? 0x08 : 0), msg[10] & 0x88);
                bool[] bands = Enumerable.Repeat(true, CommonDef.NUMBAND_EQDSP).ToArray();   // every band, as the device write sends
                MsgFactory.Create_SendMultiEQFilter(ProtocolTypeMan.HL, rev, new bool[8], 8, bands, bands.Length, tab, EQType.PEQ10, eq, ref msg, ref len_send, ref len_rcvd);
                Assert.Equal(bSecond, (msg[5] & 0x80) != 0);
                Assert.Equal(bInput, (msg[6] & 0x80) != 0);
            }
        }

        /// <summary>
        /// Builds a group reply of exactly the length the request expects, with gain and delay
        /// enabled but EQ not, and muted. The gain of 0.5 reads as -6.02 dB, the delay as 3.5, and
        /// the first band's 2.0 as +6.02 dB.
        /// </summary>
        [Fact]
        public void GroupDataReplyOfTheRequestedLengthIsRead()
        {
            uint rev = (uint)CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE);
            // Only len_rcvd from the request is used, to size the reply.
            MsgFactory.Create_GetGroupDataFromDSP(rev, 2, 5, out byte[] req, out int len_send, out int len_rcvd);
            byte[] r = new byte[len_rcvd];
            r[0] = DevOpcode.GROUP_ACK_DATA;
            r[1] = 0x03;                                      // gain and delay enabled
            BitConverter.GetBytes(0.5f).CopyTo(r, 2);
            BitConverter.GetBytes(3.5f).CopyTo(r, 6);
            for (int i = 0; i < CommonDef.NUMBAND_PEQGROUP; i++)   // flat bands: gain 1, Q 1, 1 kHz
            {
                // Band i's three floats sit in three separate runs starting at 15, 35 and 55, four
                // bytes apart within each run.
                BitConverter.GetBytes(1.0f).CopyTo(r, 15 + i * 4);
                BitConverter.GetBytes(1.0f).CopyTo(r, 35 + i * 4);
                BitConverter.GetBytes(1000f).CopyTo(r, 55 + i * 4);
            }
            BitConverter.GetBytes(2.0f).CopyTo(r, 15);        // the first (parametric) band: +6 dB
            r[75] = 0x02;                                     // muted
            BitConverter.GetBytes(2.0f).CopyTo(r, 76);        // ripple
            GroupPresetParams param = new GroupPresetParams();
            Assert.Equal(ErrorLog.NoError, MsgParser.Parse_GetGroupDataFromDSP(rev, r, r.Length, ref param));
            Assert.True(param.bEnableGAIN && param.bEnableDELAY && !param.bEnableEQ && param.bMute);
            Assert.Equal(-6.02, (double)param.group_gain.gain, 2);
            Assert.Equal(3.5, param.group_delay.delay_time, 3);
            Assert.Equal(6.02, param.group_peq[0].gain, 2);
        }

        /// <summary>
        /// In this old LITE layout the links follow the zone. Byte 549 holds 0x21, which reads as
        /// links 1 then 2, and the next zero byte gives 0. Bit 0 of byte 557 hides channel 1 only.
        /// </summary>
        [Fact]
        public void OldInModuleReplyOfALiteFirmwareHasItsLinksAfterItsZone()
        {
            byte[] r = new byte[LenRcvd.INMOD_ACK_DATA];
            r[0] = DevOpcode.INMOD_ACK_DATA;
            r[549] = 0x21;                                    // links of channels 1 and 2
            r[557] = 0x01;                                    // channel 1 hidden
            ParseInMod_TmpData tmp = new ParseInMod_TmpData(48000);
            MixerMap[] xoinmap = { new MixerMap(CommonDef.NUMCHDSP_MAX), new MixerMap(CommonDef.NUMCHDSP_MAX) };
            MsgParser.Parse_GetInModuleDataFromDSP_decrated((uint)CommonDef.GetFWRevChange(RevChange.HIDDENBLOCKS), FWType.LITE, 0, 0, r, r.Length, ref tmp, xoinmap);
            Assert.Equal(new[] { 1, 2, 0 }, tmp.link_list.Take(3));
            Assert.Equal(new[] { true, false }, tmp.hidden_list.Take(2));
        }

        // a custom FIR packet of the reply length the request expects: 100 taps, packet 0 of 64 then the last of 36
        static byte[] FirPacket(int len, int ch, int pkg, bool bInput)
        {
            // Sized to the reply length the request returns, so the parser sees the length it
            // expects.
            byte[] r = new byte[len];
            r[0] = DevOpcode.IOMOD_ACK_FIRCUSTOM;
            r[7] = (byte)ch;
            // Byte 11 carries the packet index, with the input flag in bit 7.
            r[11] = (byte)(pkg | (bInput ? 0x80 : 0));
            r[13] = 2 << 3;                                   // enabled, no decimation
            // The tap count is stored minus 2, so 98 here stands for 100 taps.
            r[15] = 100 - 2;
            // Each tap holds its own absolute index, so packet 1 starts at 64. Reading
            // taps_loaded[70] as 70 shows that packet 1 landed after packet 0.
            for (int i = 0; i < Math.Min(CommonDef.FIRPKG_LEN, 100 - pkg * CommonDef.FIRPKG_LEN); i++)
                BitConverter.GetBytes((float)(pkg * CommonDef.FIRPKG_LEN + i)).CopyTo(r, 16 + i * 4);
            return r;
        }

        /// <summary>
        /// Packet 0 returns iPkg 0. The last packet returns -1, with all 100 taps loaded and the
        /// custom filter in use.
        /// </summary>
        [Fact]
        public void CustomFirTapsComeInPacketsIntoThePathTheyName()
        {
            uint rev = (uint)RevChange.PERCEPTBLOCKwFIR;
            MsgFactory.Create_GetFIRFIlterCustom_HL(rev, 1, false, 0, 0, 2, 0, 0, out byte[] req, out int len_send, out int len_rcvd);
            FIRChannelParams fir_in = new FIRChannelParams(2, 48000), none = null;
            int iPkg = -1;
            Assert.Equal(ErrorLog.ERR_NONE, MsgParser.Parse_GetFIRFilterCustom(rev, 2, 48000, FirPacket(len_rcvd, 2, 0, true), len_rcvd, ref iPkg, ref fir_in, ref none, ref none, ""));
            Assert.Equal(0, iPkg);
            Assert.Equal(ErrorLog.ERR_NONE, MsgParser.Parse_GetFIRFilterCustom(rev, 2, 48000, FirPacket(len_rcvd, 2, 1, true), len_rcvd, ref iPkg, ref fir_in, ref none, ref none, ""));
            Assert.Equal(-1, iPkg);
            Assert.True(fir_in.bUseCustom);
            Assert.Equal(100, fir_in.custom.taps_loaded.Length);
            Assert.Equal(70f, fir_in.custom.taps_loaded[70]);

            FIRChannelParams fir_out = new FIRChannelParams(2, 48000);
            // An input packet given only an output target leaves that target untouched, with its
            // taps still null.
            MsgParser.Parse_GetFIRFilterCustom(rev, 2, 48000, FirPacket(len_rcvd, 2, 0, true), len_rcvd, ref iPkg, ref none, ref fir_out, ref none, "");
            Assert.Null(fir_out.custom.taps_loaded);
            // A packet for channel 2 read as channel 3 gives ERR_MISMATCHCH.
            Assert.Equal(ErrorLog.ERR_MISMATCHCH, MsgParser.Parse_GetFIRFilterCustom(rev, 3, 48000, FirPacket(len_rcvd, 2, 0, true), len_rcvd, ref iPkg, ref fir_in, ref none, ref none, ""));
        }
    }
}
