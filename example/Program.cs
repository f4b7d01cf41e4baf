using System;
using System.Net;
using System.Text;
using static IR_LRN_CHARP_LIB.IrApiCharpLib;

namespace IR_LRN_CHARP_LIB
{
    /// <summary>
    /// One user's flow: learn a remote's key over COM1, name it, keep it in the module and in a
    /// file, send it, then reach the Ethernet module whose address is the first argument over
    /// Modbus TCP and send it from there. Each call's result is printed.
    /// </summary>
    public static class Program
    {
        static int Show(string call, int rc)
        {
            Console.WriteLine($"{call,-40} {rc}");
            return rc;
        }

        public static int Main(string[] args)
        {
            if (args.Length != 1 || !IPAddress.TryParse(args[0], out IPAddress moduleIP))
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <module IP address>");
                return 2;
            }
            UInt32 ulModuleIPAddr = BitConverter.ToUInt32(moduleIP.GetAddressBytes(), 0);
            const byte ucPort = 1, ucNetID = 1;
            const UInt16 usIrCmdNumber = 1;

            Console.WriteLine($"IR_GetAPIVersion {IR_GetAPIVersion():X8}, library {version:X8}, date {IR_GetAPIDate():X8}");

            // COM1 and its module
            Show("IR_OpenCom(COM1)", IR_OpenCom(ucPort, 5, 8, (byte)'N', 1));
            UInt16 usModuleIndex = 0;
            Show("IR_ChkModuleName", IR_ChkModuleName(ucPort, ucNetID, ref usModuleIndex));

            // Learn the remote's key (ir-in.bin) into slot 1, name it, keep it in the module and run it
            Show("IR_LrnModeSet(1)", IR_LrnModeSet(ucPort, ucNetID, 1));
            UInt16 usIsOK = 0;
            Show("IR_IsIRLearnOK", IR_IsIRLearnOK(ucPort, ref usIsOK, 5000));
            Console.WriteLine($"  learned: {usIsOK}");
            Show("IR_GetIRCmdAfterLearn(1)", IR_GetIRCmdAfterLearn(ucPort, ucNetID, usIrCmdNumber));
            Show("IR_LrnModeSet(0)", IR_LrnModeSet(ucPort, ucNetID, 0));
            byte[] devName = Encoding.ASCII.GetBytes("TV"), cmdName = Encoding.ASCII.GetBytes("Power");
            Show("IR_SetIrDevCmdNameInBuffer", IR_SetIrDevCmdNameInBuffer(usIrCmdNumber, devName, (UInt16)devName.Length,
                                                                          cmdName, (UInt16)cmdName.Length));
            Show("IR_DLOneIRDataToModule(1)", IR_DLOneIRDataToModule(ucPort, ucNetID, usIrCmdNumber));
            Show("IR_RunCommand(1, channel 1)", IR_RunCommand(ucPort, ucNetID, usIrCmdNumber, 1));
            Show("IR_SaveIRCmdsToFile(ir-cmds.txt)", IR_SaveIRCmdsToFile("ir-cmds.txt"));
            Show("IR_CloseCom(COM1)", IR_CloseCom(ucPort));

            // This machine's network cards, and the modules on each
            int iNiCnt = 0;
            IR_ChkNIC(ref iNiCnt);
            for (byte ucIndex = 0; ucIndex < iNiCnt; ucIndex++)
            {
                byte[] szDesc = new byte[64];
                int iLen = 0;
                UInt32 ulIPAddr = 0;
                IR_GetNICInfo(ucIndex, szDesc, szDesc.Length, ref iLen, ref ulIPAddr);
                Console.WriteLine($"card {Encoding.ASCII.GetString(szDesc, 0, iLen)} {new IPAddress(ulIPAddr)}");
                byte ucModuleCnt = 0;
                Show("  IR_EthSearchModules", IR_EthSearchModules(ulIPAddr, ref ucModuleCnt, 1000));
                for (UInt16 usCntIndex = 0; usCntIndex < ucModuleCnt; usCntIndex++)
                {
                    SearchRespEth info = new SearchRespEth();
                    IR_EthGetSearchModuleInfo(usCntIndex, ref info);
                    Console.WriteLine($"  module {new IPAddress(info.ulIPAddr)} net ID {info.ucNetID} MAC {info.dwlMacAddr:X12}");
                }
            }

            // The Ethernet module over Modbus TCP
            int hSocketTCP = IR_MTCP_TCPNew();
            Console.WriteLine($"IR_MTCP_TCPNew handle {hSocketTCP}");
            Show("IR_MTCP_Connect(" + moduleIP + ")", IR_MTCP_Connect(hSocketTCP, ulModuleIPAddr, ucNetID, 1000));
            Show("IR_MTCP_EmitIrSignal(1, channel 2)", IR_MTCP_EmitIrSignal(hSocketTCP, usIrCmdNumber, 2));
            Show("IR_MTCP_TCPClose", IR_MTCP_TCPClose(hSocketTCP));
            return 0;
        }
    }
}
