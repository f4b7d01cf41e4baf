/*
 * Exercises the IR library's exported calls through xUnit facts, each checking a return code and
 * then the state the call left behind. Helpers at the top cover the common steps: opening a serial
 * port at fixed settings, learning a signal from ir-in.bin into an API slot, and setting and
 * reading back device and command names. Emitted signals are read back from ir-out.txt, one line
 * per send. Both files sit in the working directory and every test shares them, so each test
 * writes or deletes them before relying on them. The network tests reach the module at ModuleIP.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Xunit;
using static IR_LRN_CHARP_LIB.IrApiCharpLib;

// The tests share the state of the one loaded irlrnapi.dll: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IR_LRN_CHARP_LIB
{
    /// <summary>
    /// One test a job of ../shared/JOBS.md, through the library's declarations, against
    /// stubs/irlrnapi.c. Each serial test uses a COM port of its own, with the module at net ID 1.
    /// </summary>
    public class IrApiCharpLibTests
    {
        /// <summary>
        /// The Ethernet module's address is a setting, IR_MODULE_IP: unless it is set, the
        /// stand-in's module on this machine.
        /// </summary>
        static readonly IPAddress ModuleIP = IPAddress.Parse(Environment.GetEnvironmentVariable("IR_MODULE_IP") ?? "127.0.0.1");
        /// <summary>
        /// Packed once so that it can be compared directly with the addresses IR_GetNICInfo and
        /// IR_EthGetSearchModuleInfo return.
        /// </summary>
        static readonly UInt32 ulModuleIPAddr = Addr(ModuleIP);
        // No card of any machine has the broadcast address
        static readonly UInt32 ulNotLocalAddr = Addr(IPAddress.Broadcast);
        /// <summary>
        /// The remote's key that the learn tests use; at six bytes it fits a command slot, unlike
        /// the 513-byte signal in Job4.
        /// </summary>
        static readonly byte[] Signal = { 0x5a, 0x01, 0x00, 0xff, 0x23, 0x8c };

        static UInt32 Addr(IPAddress ip) => BitConverter.ToUInt32(ip.GetAddressBytes(), 0);
        /// <summary>
        /// Lowercase hex with no separators, so {0x5a, 0x01} gives "5a01". This is the form the
        /// tests look for in ir-out.txt and in the saved command file.
        /// </summary>
        static string Hex(byte[] bytes) => Convert.ToHexString(bytes).ToLowerInvariant();

        /// <summary>
        /// Asserting against IR_E_OK reports the library's actual code when a call fails.
        /// </summary>
        static void Ok(int rc) => Assert.Equal(IR_E_OK, rc);
        /// <summary>
        /// Uses baud index 5, 8 data bits, no parity and 1 stop bit. Job2 shows which values
        /// outside these the library rejects.
        /// </summary>
        static void OpenPort(byte ucPort) => Ok(IR_OpenCom(ucPort, 5, 8, (byte)'N', 1));

        /// <summary>
        /// A remote's key is pressed at the module on ucPort (ir-in.bin) and the learned signal is
        /// fetched into API slot usIrCmdNumber.
        /// </summary>
        static void Learn(byte ucPort, UInt16 usIrCmdNumber, byte[] signal)
        {
            // Written before learn mode starts so that the key is waiting; Job4 shows that with no
            // file, usIsOK stays 0.
            File.WriteAllBytes("ir-in.bin", signal);
            // Net ID 1 is fixed here; the last argument 1 turns learn mode on.
            Ok(IR_LrnModeSet(ucPort, 1, 1));
            UInt16 usIsOK = 0;
            // Waits up to 1000 ms for the module to report a learned key.
            Ok(IR_IsIRLearnOK(ucPort, ref usIsOK, 1000));
            Assert.Equal(1, usIsOK);
            // Copies the learned signal into the API slot; without a prior learn this returns
            // IR_E_FUNC_ERR (Job4).
            Ok(IR_GetIRCmdAfterLearn(ucPort, 1, usIrCmdNumber));
        }

        /// <summary>
        /// Returns the code instead of asserting it, so that Job5 can check the oversize errors.
        /// The lengths passed are the ASCII byte counts, with no terminator.
        /// </summary>
        static int SetNames(UInt16 usIrCmdNumber, string devName, string cmdName)
        {
            byte[] dev = Encoding.ASCII.GetBytes(devName), cmd = Encoding.ASCII.GetBytes(cmdName);
            return IR_SetIrDevCmdNameInBuffer(usIrCmdNumber, dev, (UInt16)dev.Length, cmd, (UInt16)cmd.Length);
        }

        static (string, string) Names(UInt16 usIrCmdNumber)
        {
            // Job5 shows that 15- and 7-byte buffers are too small for 15- and 7-character names,
            // so a buffer needs one byte more than its name.
            byte[] dev = new byte[32], cmd = new byte[32];
            UInt16 usDevLen = 0, usCmdLen = 0;
            Ok(IR_GetIrDevCmdNameInBuffer(usIrCmdNumber, dev, 32, ref usDevLen, cmd, 32, ref usCmdLen));
            // Proves the library puts a zero after the name and that usDevLen counts the name's
            // bytes only.
            Assert.Equal(0, dev[usDevLen]);
            return (Encoding.ASCII.GetString(dev, 0, usDevLen), Encoding.ASCII.GetString(cmd, 0, usCmdLen));
        }

        /// <summary>
        /// Each line is a channel, a space and the hex signal, in send order. Tests delete the file
        /// first so that it holds only their own sends.
        /// </summary>
        static string[] Sent() => File.ReadAllLines("ir-out.txt");

        [Fact]
        public void Job1_DllVersionMatchesLibrary()
        {
            // The version constant in the declarations must equal what the loaded DLL reports.
            Assert.Equal((uint)version, IR_GetAPIVersion());
            // The date's eight hex digits must read as a valid year, month and day.
            Assert.True(DateTime.TryParseExact(IR_GetAPIDate().ToString("X8"), "yyyyMMdd",
                                               CultureInfo.InvariantCulture, DateTimeStyles.None, out _));
        }

        [Fact]
        public void Job2_ComPortOpensChecksAndCloses()
        {
            // Port 2 starts out free, so no other test may open it.
            Assert.Equal(IR_E_COM_STATUS_AVAIL, IR_GetComPortStatus(2));
            // Each bad parameter gets its own code and leaves the port closed, which the later
            // successful open on port 2 depends on.
            Assert.Equal(IR_E_ILL_BAUD_IDX, IR_OpenCom(2, 10, 8, (byte)'N', 1));
            Assert.Equal(IR_E_ILL_DATA_BIT, IR_OpenCom(2, 5, 6, (byte)'N', 1));
            Assert.Equal(IR_E_ILL_PARITY, IR_OpenCom(2, 5, 8, (byte)'X', 1));
            Assert.Equal(IR_E_ILL_STOP_BIT, IR_OpenCom(2, 5, 8, (byte)'N', 0));
            // Port 9 cannot be opened even with valid settings.
            Assert.Equal(IR_E_OPEN_COM_ERR, IR_OpenCom(9, 5, 8, (byte)'N', 1));
            Ok(IR_OpenCom(2, 9, 7, (byte)'E', 2));
            // An open port reports COM_STATUS_ERR, and opening it a second time fails.
            Assert.Equal(IR_E_COM_STATUS_ERR, IR_GetComPortStatus(2));
            Assert.Equal(IR_E_OPEN_COM_ERR, IR_OpenCom(2, 5, 8, (byte)'N', 1));
            Ok(IR_CloseCom(2));
            // Closing a port that is already closed is rejected with the status error.
            Assert.Equal(IR_E_COM_STATUS_ERR, IR_CloseCom(2));
            Assert.Equal(IR_E_COM_STATUS_AVAIL, IR_GetComPortStatus(2));
        }

        [Fact]
        public void Job3_ModuleSettingsNameResetAndTimeouts()
        {
            OpenPort(3);
            BasicSetParams sSet = new BasicSetParams(), sGot = new BasicSetParams();
            Ok(IR_GetBasicSetting(3, 1, ref sSet));
            // The module starts with 8 data bits, no parity, 1 stop bit and net ID 1.
            Assert.Equal((8, (byte)'N', 1, 1), (sSet.ucData, sSet.ucParity, sSet.ucStop, sSet.ucNetID));

            sSet.ucBaudrateIndex = 7; sSet.ucParity = (byte)'O'; sSet.ucNetID = 9;
            sSet.usMBRespDlyT = 250; sSet.usGapTime = 1500; sSet.ucData = 6;
            // The whole set is refused when one field is bad: the next call at net ID 1 still
            // succeeds, so the net ID did not change.
            Assert.Equal(IR_E_ILL_DATA_BIT, IR_SetBasicSetting(3, 1, sSet));
            sSet.ucData = 7;
            Ok(IR_SetBasicSetting(3, 1, sSet));
            // From now on the module answers at net ID 9 only
            Assert.Equal(IR_E_SEND_MBCMD_ERR, IR_GetBasicSetting(3, 1, ref sGot));
            Ok(IR_GetBasicSetting(3, 9, ref sGot));
            // The whole struct round-trips, including baud index, parity and both delay times.
            Assert.Equal(sSet, sGot);
            UInt16 usModuleIndex = 0;
            Ok(IR_ChkModuleName(3, 9, ref usModuleIndex));
            Assert.Equal(1, usModuleIndex);

            // A reset leaves learn mode: the key pressed after it is not learned
            Ok(IR_LrnModeSet(3, 9, 1));
            // A successful reset answers IR_E_RESET_OK, not IR_E_OK.
            Assert.Equal(IR_E_RESET_OK, IR_ResetIRModule(3));
            File.WriteAllBytes("ir-in.bin", Signal);
            // Preset to 1 so that the assertion proves the call wrote 0.
            UInt16 usIsOK = 1;
            Ok(IR_IsIRLearnOK(3, ref usIsOK, 100));
            Assert.Equal(0, usIsOK);
            Ok(IR_CloseCom(3));
            // A reset needs the port to be open.
            Assert.Equal(IR_E_RESET_COM_ERR, IR_ResetIRModule(3));

            // Each transport keeps its own timeout; three different values prove that none
            // overwrites another. Only the UDP setter returns a code.
            IR_SetModbusRecvTimeout(300);
            IR_MTCP_SetModbusRecvTimeout(400);
            Ok(IR_MUDP_SetModbusRecvTimeout(500));
            Assert.Equal((300, 400, 500), (IR_GetModbusRecvTimeout(), IR_MTCP_GetModbusRecvTimeout(), IR_MUDP_GetModbusRecvTimeout()));
        }

        [Fact]
        public void Job4_LearnsRemoteSignal()
        {
            OpenPort(4);
            // Nothing has been learned on this port yet.
            Assert.Equal(IR_E_FUNC_ERR, IR_GetIRCmdAfterLearn(4, 1, 4));
            // With no ir-in.bin no key arrives, so learning reports 0.
            File.Delete("ir-in.bin");
            Ok(IR_LrnModeSet(4, 1, 1));
            UInt16 usIsOK = 1;
            Ok(IR_IsIRLearnOK(4, ref usIsOK, 100));
            Assert.Equal(0, usIsOK);

            Learn(4, 4, Signal);
            Assert.Equal(IR_E_IRCMD_DATA_EXIST, IR_ChkIrDataExistInBuffer(4));
            // Slot 65 is rejected here and slot 0 in Job5, so valid slot numbers lie between them.
            Assert.Equal(IR_E_ILL_IRCMD_NO, IR_GetIRCmdAfterLearn(4, 1, 65));

            // A signal longer than a command slot holds
            File.WriteAllBytes("ir-in.bin", new byte[513]);
            Ok(IR_LrnModeSet(4, 1, 1));
            Ok(IR_IsIRLearnOK(4, ref usIsOK, 100));
            // Learning itself succeeds; only fetching the oversized signal into a slot is refused.
            Assert.Equal(IR_E_LRNCMD_LEN_EXCEED_MAX, IR_GetIRCmdAfterLearn(4, 1, 4));
        }

        [Fact]
        public void Job5_ApiBufferChecksNamesAndClears()
        {
            OpenPort(5);
            Learn(5, 5, Signal);
            Assert.Equal(IR_E_ILL_IRCMD_NO, IR_ChkIrDataExistInBuffer(0));
            Ok(SetNames(5, "Air conditioner", "Cool 24"));
            Assert.Equal(("Air conditioner", "Cool 24"), Names(5));

            // A 40-character device name and a 32-character command name are each too long.
            Assert.Equal(IR_E_DEVICE_NAME_ARR_OVERSIZE, SetNames(5, new string('d', 40), "x"));
            Assert.Equal(IR_E_IRCMD_NAME_ARR_OVERSIZE, SetNames(5, "x", new string('c', 32)));
            byte[] small = new byte[15], big = new byte[32];
            UInt16 usDevLen = 0, usCmdLen = 0;
            // 15 bytes for the 15-character device name leaves no room for the terminator.
            Assert.Equal(IR_E_DEVICE_NAME_ARR_UNDERSIZE, IR_GetIrDevCmdNameInBuffer(5, small, 15, ref usDevLen, big, 32, ref usCmdLen));
            Assert.Equal(IR_E_IRCMD_NAME_ARR_UNDERSIZE, IR_GetIrDevCmdNameInBuffer(5, big, 32, ref usDevLen, small, 7, ref usCmdLen));

            // The second argument is a module index, and only module 1 is present.
            Assert.Equal(IR_E_ILL_MODULE_INDEX, IR_ClearOneIRDeiveCmdNameInAPI(5, 2));
            Ok(IR_ClearOneIRDeiveCmdNameInAPI(5, 1));
            Assert.Equal(("", ""), Names(5));
            // Clearing the names leaves the signal; only IR_ClearOneIRLrnDataInAPI empties the
            // slot.
            Assert.Equal(IR_E_IRCMD_DATA_EXIST, IR_ChkIrDataExistInBuffer(5));
            Ok(IR_ClearOneIRLrnDataInAPI(5, 1));
            Assert.Equal(IR_E_IRCMD_DATA_EMPTY, IR_ChkIrDataExistInBuffer(5));
        }

        [Fact]
        public void Job6_MovesCommandBetweenApiAndModule()
        {
            OpenPort(6);
            Learn(6, 6, Signal);
            Ok(SetNames(6, "Fan", "Speed 2"));
            // The download carries the names as well, because loading back into the cleared API
            // slot brings "Fan" and "Speed 2" with it.
            Ok(IR_DLOneIRDataToModule(6, 1, 6));
            Ok(IR_ClearOneIRLrnDataInAPI(6, 1));
            Ok(IR_ClearOneIRDeiveCmdNameInAPI(6, 1));

            // No module answers at net ID 2.
            Assert.Equal(IR_E_SEND_MBCMD_ERR, IR_LDOneIRDataToAPI(6, 2, 6));
            Ok(IR_LDOneIRDataToAPI(6, 1, 6));
            Assert.Equal(IR_E_IRCMD_DATA_EXIST, IR_ChkIrDataExistInBuffer(6));
            Assert.Equal(("Fan", "Speed 2"), Names(6));
        }

        [Fact]
        public void Job7_SendsIrFromModule()
        {
            OpenPort(7);
            Learn(7, 7, Signal);
            File.Delete("ir-out.txt");
            // Sends from the API slot through the module on channel 2; this does not need the
            // module's own slot.
            Ok(IR_EmitIrSignal(7, 1, 7, 2));
            // The module's own slot 7 is empty until the command is downloaded to it
            Assert.Equal(IR_E_FUNC_ERR, IR_RunCommand(7, 1, 7, 3));
            Ok(IR_DLOneIRDataToModule(7, 1, 7));
            Ok(IR_RunCommand(7, 1, 7, 3));
            // Both sends appear, in order, each tagged with its channel.
            Assert.Equal(new[] { "2 " + Hex(Signal), "3 " + Hex(Signal) }, Sent());
        }

        [Fact]
        public void Job8_KeepsCommandSummary()
        {
            OpenPort(8);
            UInt16[] usSummary = new UInt16[50], usRead = new UInt16[50];
            // Entry 0 is the device count, entry 1 the total number of commands, and the entries
            // after it give per-device counts that must add up to the total: here 1 + 2 = 3.
            usSummary[0] = 2; usSummary[1] = 3; usSummary[2] = 1; usSummary[3] = 2;
            // The first argument is a module index; index 2 is rejected in
            // SummaryRulesAnswerTheirCodes.
            Ok(IR_SetIRCmdSummaryBuffer(1, usSummary, 50));
            // Copies the API summary buffer into the module.
            Ok(IR_SetIRCmdSummary(8, 1, 1));
            Ok(IR_GetIRCmdSummary(8, 1, 1, usRead, 50));
            Assert.Equal(usSummary, usRead);

            UInt16[] usOther = (UInt16[])usSummary.Clone();
            usOther[1] = 5; usOther[3] = 4;
            // Writes the given array straight to the module; the later buffer read shows that the
            // API buffer still holds usSummary.
            Ok(IR_SetIRCmdSummary1(8, 1, 1, usOther, 50));
            Ok(IR_GetIRCmdSummary(8, 1, 1, usRead, 50));
            Assert.Equal(usOther, usRead);
            Ok(IR_GetIRCmdSummaryBuffer(1, usRead, 50));
            Assert.Equal(usSummary, usRead);
            // A length of 10 is refused, while 50 works.
            Assert.Equal(IR_E_ILL_SUMMARY_LEN, IR_GetIRCmdSummary(8, 1, 1, new UInt16[10], 10));
        }

        [Fact]
        public void SummaryRulesAnswerTheirCodes()
        {
            // Fills only the first three entries and leaves the rest zero, so one device's count
            // must equal the total.
            UInt16[] Summary(UInt16 usDevices, UInt16 usTotal, UInt16 usFirst)
            {
                UInt16[] usArr = new UInt16[50];
                usArr[0] = usDevices; usArr[1] = usTotal; usArr[2] = usFirst;
                return usArr;
            }
            // 48 devices and 64 commands are accepted; 49 devices, 65 commands, or a count of 2
            // against a total of 3 each give their own error.
            Ok(IR_SetIRCmdSummaryBuffer(1, Summary(48, 64, 64), 50));
            Assert.Equal(IR_E_DEVICE_QTY_ERR, IR_SetIRCmdSummaryBuffer(1, Summary(49, 64, 64), 50));
            Assert.Equal(IR_E_IRCMD_TOTAL_QTY_ERR, IR_SetIRCmdSummaryBuffer(1, Summary(1, 65, 65), 50));
            Assert.Equal(IR_E_IRCMD_SUM_QTY_ERR, IR_SetIRCmdSummaryBuffer(1, Summary(1, 3, 2), 50));
            Assert.Equal(IR_E_ILL_MODULE_INDEX, IR_SetIRCmdSummaryBuffer(2, Summary(1, 3, 3), 50));
        }

        [Fact]
        public void Job9_SavesAndLoadsCommandFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "ir-cmds-test.txt"), bad = path + ".bad";
            OpenPort(1);
            Learn(1, 9, Signal);
            Ok(SetNames(9, "Living room TV", "Volume up"));
            Ok(IR_SaveIRCmdsToFile(path));
            // On Linux, /dev/full opens but fails when the data is flushed, so the error comes
            // from closing the file.
            Assert.Equal(IR_E_CLOSE_FILE_ERROR, IR_SaveIRCmdsToFile("/dev/full"));
            Ok(IR_ClearOneIRLrnDataInAPI(9, 1));
            Ok(IR_ClearOneIRDeiveCmdNameInAPI(9, 1));

            // The buffer stays as it is when a load fails
            Assert.Equal(IR_E_OPEN_FILE_ERROR, IR_LoadIRCmdsFromFile(path + ".missing"));
            // Swaps the signal's hex for text with non-hex characters, keeping the rest of the
            // file valid.
            File.WriteAllText(bad, File.ReadAllText(path).Replace(Hex(Signal), "5a01zz"));
            Assert.Equal(IR_E_IR_FILE_FORMAT_ERR, IR_LoadIRCmdsFromFile(bad));
            // After both failed loads, slot 9 is still empty, so a failed load puts nothing into
            // the buffer.
            Assert.Equal(IR_E_IRCMD_DATA_EMPTY, IR_ChkIrDataExistInBuffer(9));

            Ok(IR_LoadIRCmdsFromFile(path));
            Assert.Equal(("Living room TV", "Volume up"), Names(9));
            File.Delete("ir-out.txt");
            // The loaded slot 9 sends its signal through the module on channel 1.
            Ok(IR_EmitIrSignal(1, 1, 9, 1));
            Assert.Equal(new[] { "1 " + Hex(Signal) }, Sent());
        }

        [Fact]
        public void Job10_ListsNetworkCards()
        {
            int iNiCnt = 0;
            IR_ChkNIC(ref iNiCnt);
            byte[] szDesc = new byte[32];
            int iLen = 0;
            UInt32 ulIPAddr = 0;
            byte ucIndex = 0;
            // Stops at the first card whose address is the module's; ucIndex is then one past that
            // card. If no card matches, the next assertion fails.
            while (ucIndex < iNiCnt && ulIPAddr != ulModuleIPAddr)
                IR_GetNICInfo(ucIndex++, szDesc, szDesc.Length, ref iLen, ref ulIPAddr);
            Assert.Equal(ulModuleIPAddr, ulIPAddr);
            // The card's name, as .NET sees it
            Assert.Equal(NetworkInterface.GetAllNetworkInterfaces()
                         .Single(n => n.GetIPProperties().UnicastAddresses.Any(a => a.Address.Equals(ModuleIP))).Name,
                         Encoding.ASCII.GetString(szDesc, 0, iLen));

            // The name is cut to the caller's capacity
            IR_GetNICInfo((byte)(ucIndex - 1), szDesc, 1, ref iLen, ref ulIPAddr);
            // iLen reports the bytes written, here 1, not the full name length.
            Assert.Equal(1, iLen);
        }

        [Fact]
        public void Job11_SearchFindsModuleOnCard()
        {
            byte ucCnt = 9;
            // Binding a search to the broadcast address fails, whatever value ucCnt held.
            Assert.Equal(IR_E_SOCKET_BIND_ERR, IR_EthSearchModules(ulNotLocalAddr, ref ucCnt, 500));
            Ok(IR_EthSearchModules(ulModuleIPAddr, ref ucCnt, 500));
            Assert.Equal(1, ucCnt);
            SearchRespEth info = new SearchRespEth();
            IR_EthGetSearchModuleInfo(0, ref info);
            // The found module reports its own address, net ID 1 and module index 1.
            Assert.Equal((ulModuleIPAddr, (byte)1, (byte)1), (info.ulIPAddr, info.ucNetID, info.ucModIndex));
            Assert.NotEqual(0UL, info.dwlMacAddr);
            // The MAC fills 48 bits of the 64-bit field: it is nonzero and its top 16 bits are
            // clear.
            Assert.Equal(0UL, info.dwlMacAddr >> 48);
        }

        [Fact]
        public void Job12_WorksModuleOverModbusTcp()
        {
            // The local address is the one given to TCPNew1; an address that no card has yields
            // IR_E_SOCKET_INVALID.
            Assert.Equal(IR_E_SOCKET_INVALID, IR_MTCP_TCPNew1(ulNotLocalAddr));
            int hSocket = IR_MTCP_TCPNew1(ulModuleIPAddr);
            Assert.True(hSocket >= 0);
            // Module calls on a new handle fail until a connect succeeds.
            Assert.Equal(IR_E_SOCKET_INVALID, IR_MTCP_LrnModeSet(hSocket, 1));
            // Connect checks the net ID, so an ID that no module has times out, and the same
            // handle is then reused.
            Assert.Equal(IR_E_SOCKET_CONN_TOUT, IR_MTCP_Connect(hSocket, ulModuleIPAddr, 99, 500));
            Ok(IR_MTCP_Connect(hSocket, ulModuleIPAddr, 1, 500));

            File.WriteAllBytes("ir-in.bin", Signal);
            File.Delete("ir-out.txt");
            UInt16 usIsOK = 0;
            Ok(IR_MTCP_LrnModeSet(hSocket, 1));
            Ok(IR_MTCP_IsIRLearnOK(hSocket, ref usIsOK, 1000));
            Assert.Equal(1, usIsOK);
            Ok(IR_MTCP_GetIRCmdAfterLearn(hSocket, 12));
            Ok(IR_MTCP_DLOneIRDataToModule(hSocket, 12));
            Ok(IR_ClearOneIRLrnDataInAPI(12, 1));
            // Slot 12 was cleared in the API, so this send proves the module runs its own
            // downloaded copy.
            Ok(IR_MTCP_RunCommand(hSocket, 12, 1));
            Assert.Equal(new[] { "1 " + Hex(Signal) }, Sent());

            // New settings with ucReset: the module restarts, then answers at its new net ID only
            BasicSetParamsMTCP sSetting = new BasicSetParamsMTCP();
            Ok(IR_MTCP_GetBasicSetting(hSocket, ref sSetting));
            Assert.Equal((ulModuleIPAddr, (byte)1), (sSetting.ulIPAddr, sSetting.ucNetID));
            sSetting.ucNetID = 2;
            // The last argument 1 restarts the module with the new net ID.
            Ok(IR_MTCP_SetBasicSetting(hSocket, sSetting, 1));
            UInt16 usModuleIndex = 0;
            // The old connection no longer gets answers after the restart.
            Assert.Equal(IR_E_SOCKET_RECV_TOUT, IR_MTCP_ChkModuleName(hSocket, ref usModuleIndex));
            Assert.Equal(IR_E_SOCKET_CONN_TOUT, IR_MTCP_Connect(hSocket, ulModuleIPAddr, 1, 500));
            Ok(IR_MTCP_Connect(hSocket, ulModuleIPAddr, 2, 500));
            Ok(IR_MTCP_ChkModuleName(hSocket, ref usModuleIndex));
            // The restarted module has nothing learned.
            Assert.Equal(IR_E_FUNC_ERR, IR_MTCP_GetIRCmdAfterLearn(hSocket, 12));
            sSetting.ucNetID = 1;
            // Puts net ID 1 back for the tests that expect it, this time with the reset flag 0.
            Ok(IR_MTCP_SetBasicSetting(hSocket, sSetting, 0));

            Ok(IR_MTCP_TCPClose(hSocket));
            // A handle that is already closed is invalid.
            Assert.Equal(IR_E_SOCKET_INVALID, IR_MTCP_TCPClose(hSocket));
        }

        [Fact]
        public void Job13_WorksModuleOverModbusUdp()
        {
            Assert.Equal(IR_E_SOCKET_INVALID, IR_MUDP_UDPNew1(ulNotLocalAddr, ulModuleIPAddr, 1));
            // The socket is created, but no module answers net ID 99, so the check times out.
            int hNoModule = IR_MUDP_UDPNew(ulModuleIPAddr, 99);
            UInt16 usModuleIndex = 0;
            Assert.Equal(IR_E_SOCKET_RECV_TOUT, IR_MUDP_ChkModuleName(hNoModule, ref usModuleIndex));
            Ok(IR_MUDP_UDPClose(hNoModule));

            int hSocket = IR_MUDP_UDPNew1(ulModuleIPAddr, ulModuleIPAddr, 1);
            Assert.True(hSocket >= 0);
            byte[] ucRecv = new byte[16];
            UInt16 usRecvLen = 0;
            // The module answers the raw bytes with the same bytes, six of them into a 16-byte
            // buffer.
            Ok(IR_MUDP_BinarySendRecv(hSocket, Signal, (UInt16)Signal.Length, ucRecv, 16, ref usRecvLen, 500));
            Assert.Equal(Signal, ucRecv.Take(usRecvLen));
            // With room for only 4 bytes the answer is cut to 4, and the call still succeeds.
            Ok(IR_MUDP_BinarySendRecv(hSocket, Signal, (UInt16)Signal.Length, ucRecv, 4, ref usRecvLen, 500));
            Assert.Equal(4, usRecvLen);

            Ok(IR_MUDP_UDPClose(hSocket));
            // After the close, the handle is invalid for every call.
            Assert.Equal(IR_E_SOCKET_INVALID, IR_MUDP_ChkModuleName(hSocket, ref usModuleIndex));
        }
    }
}
