/*
 * Declares the managed bindings for the native irlrnapi.dll: every method is a static extern
 * stdcall import, alongside integer result codes and three byte-packed structs that the DLL reads
 * or fills by position. Three transports are covered. Serial calls address a module by port number
 * and ucNetID. Modbus TCP calls take an int hSocketTCP, the same type that IR_MTCP_TCPNew and
 * IR_MTCP_TCPNew1 return, and the target is given through IR_MTCP_Connect. Modbus UDP calls take
 * an int hSocketUDP, whose address and NetID are fixed when IR_MUDP_UDPNew or IR_MUDP_UDPNew1 is
 * called. Calls that take no port or handle, such as the InBuffer, InAPI, Buffer and file
 * functions, act on data the DLL keeps between calls.
 */
using System;
using System.Runtime.InteropServices;

namespace IR_LRN_CHARP_LIB
{
    /// <summary>
    /// Has no instance state: apart from the version field, every member is a constant, a nested
    /// struct or an extern, so it is used only through its static members.
    /// </summary>
    public class IrApiCharpLib
    {
        // version = 0xSSRRRBBB (SHOULD MATCH WITH C DLL RELEASE VERSION)
        public static int version = 0x02000000;     // 2.0.0.0

        // Functions Return Error Code
        public const int IR_E_OK = 0;
        /// <summary>
        /// Codes 0 to 2 overlap. IR_E_IRCMD_DATA_EMPTY equals IR_E_OK, and IR_E_IRCMD_DATA_EXIST
        /// equals IR_E_COM_STATUS_AVAIL, so a returned 0 or 1 has to be read against the function
        /// that produced it, not by value alone.
        /// </summary>
        public const int IR_E_COM_STATUS_AVAIL = 1;
        public const int IR_E_IRCMD_DATA_EMPTY = 0;
        public const int IR_E_IRCMD_DATA_EXIST = 1;
        public const int IR_E_RESET_OK = 2;

        /// <summary>
        /// Failure codes run without gaps from 17 through 45 and start well above IR_E_RESET_OK.
        /// The one value outside that range is IR_E_SOCKET_INVALID at -1.
        /// </summary>
        public const int IR_E_FUNC_ERR = 17;
        public const int IR_E_COM_STATUS_ERR = 18;
        public const int IR_E_OPEN_COM_ERR = 19;
        public const int IR_E_ILL_BAUD_IDX = 20;
        public const int IR_E_ILL_DATA_BIT = 21;
        public const int IR_E_ILL_STOP_BIT = 22;
        public const int IR_E_ILL_PARITY = 23;
        public const int IR_E_MODNAME_INVALID = 24;
        public const int IR_E_SEND_MBCMD_ERR = 25;
        public const int IR_E_SEND_MBCMD_FLASH_ERR = 26;
        public const int IR_E_ILL_SUMMARY_LEN = 27;
        public const int IR_E_DEVICE_QTY_ERR = 28;
        public const int IR_E_IRCMD_TOTAL_QTY_ERR = 29;
        public const int IR_E_IRCMD_SUM_QTY_ERR = 30;
        public const int IR_E_ILL_MODULE_INDEX = 31;
        public const int IR_E_ILL_IRCMD_NO = 32;
        public const int IR_E_DEVICE_NAME_ARR_UNDERSIZE = 33;
        public const int IR_E_IRCMD_NAME_ARR_UNDERSIZE = 34;
        public const int IR_E_DEVICE_NAME_ARR_OVERSIZE = 35;
        public const int IR_E_IRCMD_NAME_ARR_OVERSIZE = 36;
        public const int IR_E_LRNCMD_LEN_EXCEED_MAX = 37;
        public const int IR_E_RESET_COM_ERR = 38;
        public const int IR_E_RESET_MODULE_FAIL = 39;
        public const int IR_E_IRCMD_TOTALQTY_NOMATCH = 40;
        public const int IR_E_OPEN_FILE_ERROR = 41;
        public const int IR_E_CLOSE_FILE_ERROR = 42;
        public const int IR_E_IR_FILE_FORMAT_ERR = 43;
        /// <summary>
        /// This is the only negative code, so it cannot collide with the 0 to 2 statuses or the 17
        /// to 45 failures.
        /// </summary>
        public const int IR_E_SOCKET_INVALID = -1;
        public const int IR_E_SOCKET_BIND_ERR = 44;
        public const int IR_E_SOCKET_CONN_TOUT = 45;
        public const int IR_E_SOCKET_RECV_TOUT = 46;

        // ========================= API VERSION & API DATE =====================
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint IR_GetAPIVersion();
        /// <summary>
        /// Like IR_GetAPIVersion above, this takes no arguments and returns a uint. Comparing
        /// IR_GetAPIVersion's result with the version field is how a caller can tell whether this
        /// file and the loaded DLL are out of step.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint IR_GetAPIDate();

        // ========================= Com Port Setting ===========================
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_GetComPortStatus(byte ucPort);
        /// <summary>
        /// All five settings are bytes, so the parity letters noted on BasicSetParams must be cast,
        /// for example (byte)'N'. IR_GetComPortStatus and IR_CloseCom take the same port byte that
        /// is passed here as comPortNo.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_OpenCom(byte comPortNo, byte ucBaudIndex, byte ucData, byte ucParity, byte ucStop);
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_CloseCom(byte ucPort);

        // ========================= Basic Setting ==============================
        /// <summary>
        /// Field order and types must stay exactly as they are, because the DLL reads these
        /// bytes by position. Reordering or widening any field changes the offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BasicSetParams
        {
            /// <summary>
            /// This is a single byte, so it holds an index rather than a rate in bits per second,
            /// since no common rate fits below 256. IR_E_ILL_BAUD_IDX is the code named for a bad
            /// index.
            /// </summary>
            public byte ucBaudrateIndex;
            public byte ucData;           // 7, 8
            public byte ucParity;         // 'N', 'O', 'E'
            public byte ucStop;           // 1, 2
            public byte ucNetID;          // 1 ~ 255 for RTU only, or 0 as don't care
            /// <summary>
            /// With Pack = 1 this field starts at byte offset 5, right after the five single-byte
            /// fields, and usGapTime starts at offset 7, for 9 bytes in total. Default packing
            /// would move this field to offset 6, and the DLL would then read every later byte from
            /// the wrong place.
            /// </summary>
            public UInt16 usMBRespDlyT;   // RS-485: 5ms ~ 10000ms, RS-232: 0 ~ 1000ms 
            public UInt16 usGapTime;      // 100ms ~ 2000ms
        }

        /// <summary>
        /// The struct is passed by value and copied to the native side. ucNetID is passed as its
        /// own argument and also sits as a field inside the struct, and the caller sets the two
        /// independently.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_SetBasicSetting(byte ucPort, byte ucNetID,
                                [In] BasicSetParams SBasicSetting);
        /// <summary>
        /// Passed by ref, so the DLL writes into the caller's struct. C# requires the variable to
        /// be definitely assigned before it can be passed by ref.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]        
        public static extern int IR_GetBasicSetting(byte ucPort, byte ucNetID, 
                                ref BasicSetParams SBasicSetting);
        /// <summary>
        /// The module index is written back through the ref argument. It has the same UInt16 type
        /// as the usIrModuleIndex argument taken by the summary and clear functions.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_ChkModuleName(byte ucPort, byte ucNetID, ref UInt16 pwModuleIndex);

        // ========================= Learning =================================
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_LrnModeSet(byte ucPort, byte ucNetID, byte ucMode);
        /// <summary>
        /// Unlike IR_LrnModeSet, this takes no ucNetID. pusIsOK is written back through ref, and
        /// usTimeout, being a UInt16, cannot exceed 65535.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_IsIRLearnOK(byte ucPort, ref UInt16 pusIsOK, UInt16 usTimeout);

        // ========================= IR learned data processing ===============
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_SetIRCmdSummary(byte ucPort, byte ucNetID, UInt16 usIrModuleIndex);

        // Note: user need to allocate enough UInt16 array [50] for using this function
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_SetIRCmdSummary1(byte ucPort, byte ucNetID, UInt16 usIrModuleIndex,
                                                 [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] UInt16[] dataArr,
                                                 UInt16 usInElementCnt);

        // Note: user need to allocate enough UInt16 array [50] for using this function
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_GetIRCmdSummary(byte ucPort, byte ucNetID, UInt16 usIrModuleIndex,
                                                [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] UInt16[] dataArr,
                                                UInt16 usInElementCnt);

        /// <summary>
        /// Selects one learned command by number on a given port and station. The TCP and UDP
        /// variants take the same number with a handle in place of port and NetID.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_GetIRCmdAfterLearn(byte ucPort, byte ucNetID, UInt16 usIrCmdNumber);

        /// <summary>
        /// Takes only a command number, so it looks at the DLL's own buffer without addressing any
        /// module. IR_E_IRCMD_DATA_EMPTY and IR_E_IRCMD_DATA_EXIST are named for its two outcomes,
        /// so a 0 from this call reads as empty rather than as IR_E_OK.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_ChkIrDataExistInBuffer(UInt16 usIrCmdNumber);

        // allocate array length at least of (31+1) x (usDevNameUcLen)
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_GetIrDevCmdNameInBuffer(UInt16 usIrCmdNumber, 
                                                            [MarshalAs(UnmanagedType.LPArray, 
                                                            SizeParamIndex = 2)] byte[] ucIrDevNameStr, 
                                                            UInt16 usDevNameUcLen, 
                                                            ref UInt16 usDevNameByteArrOutLen,
                                                            [MarshalAs(UnmanagedType.LPArray,
                                                            SizeParamIndex = 5)] byte[] ucIrCmdNameStr, 
                                                            UInt16 usIrCmdNameUcLen, 
                                                            ref UInt16 usIrCmdNameByteArrOutLen);


        // allocate array length at least of (31+1) x (usDevNameUcLen)
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_SetIrDevCmdNameInBuffer(UInt16 usIrCmdNumber,
                                                            [MarshalAs(UnmanagedType.LPArray,
                                                            SizeParamIndex = 2)] byte[] ucIrDevNameArr, 
                                                            UInt16 usDevNameUcLen,
                                                            [MarshalAs(UnmanagedType.LPArray,
                                                            SizeParamIndex = 4)] byte[] ucIrCmdNameArr, 
                                                            UInt16 usIrCmdNameUcLen);

        // ========================= IR Remote Control ========================
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_EmitIrSignal(byte ucPort, byte ucNetID, UInt16 usIrCmdNumber, byte ucIrOutputCh);
        /// <summary>
        /// Has exactly the same signature as IR_EmitIrSignal, so the compiler cannot catch one
        /// being called in place of the other. The same pairing recurs in the TCP and UDP sections.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_RunCommand(byte ucPort, byte ucNetID, UInt16 usIrCmdNumber, byte ucIrOutputCh);

        /// <summary>
        /// Acts on one command, selected by usIrCmdNumber, on the module reached through this port
        /// and NetID. IR_LDOneIRDataToAPI below takes identical arguments and differs only in its
        /// name's direction, module versus API.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_DLOneIRDataToModule(byte ucPort, byte ucNetID,
                                     UInt16 usIrCmdNumber);

        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_LDOneIRDataToAPI(byte ucPort, byte ucNetID, 
                                         UInt16 usIrCmdNumber);

        // ========================= New Added Function =============================
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_ResetIRModule(byte ucPort);

        /// <summary>
        /// Reads the serial Modbus receive timeout held in the DLL. It takes no port, so a single
        /// value serves every serial call rather than one per port.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_GetModbusRecvTimeout();

        /// <summary>
        /// Returns void, so there is no result code to check after the timeout is set. The UInt16
        /// argument caps the value at 65535.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void IR_SetModbusRecvTimeout(UInt16 recvTout);

        /// <summary>
        /// Both clear functions take a command number and a module index but no port or handle, so
        /// they touch only data held in the DLL.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_ClearOneIRLrnDataInAPI(UInt16 usIrCmdNumber, UInt16 usIrModuleIndex);

        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_ClearOneIRDeiveCmdNameInAPI(UInt16 usIrCmdNumber, UInt16 usIrModuleIndex);

        /// <summary>
        /// UInt16 is blittable, so the marshaller pins dataArr and the DLL writes straight into the
        /// caller's array. SizeParamIndex is zero-based and names usInElementCnt, parameter 2. That
        /// count should not exceed dataArr.Length, and the summary notes above ask for at least 50
        /// elements.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_GetIRCmdSummaryBuffer(UInt16 usIrModuleIndex, [MarshalAs(UnmanagedType.LPArray,
                                                SizeParamIndex = 2)] UInt16[] dataArr, UInt16 usInElementCnt);

        /// <summary>
        /// This is the write-side twin of the buffer read above, with the same argument order and
        /// SizeParamIndex. Neither takes a port, so both act on the DLL's copy for the given module
        /// index.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_SetIRCmdSummaryBuffer(UInt16 usIrModuleIndex,
                                                          [MarshalAs(UnmanagedType.LPArray,
                                                          SizeParamIndex = 2)] UInt16[] dataArr, UInt16 usInElementCnt);

        /// <summary>
        /// With no CharSet on the DllImport, the String is marshalled as a null-terminated ANSI
        /// string on Windows. IR_E_OPEN_FILE_ERROR, IR_E_CLOSE_FILE_ERROR and
        /// IR_E_IR_FILE_FORMAT_ERR are the codes named for file failures.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_LoadIRCmdsFromFile(String filepath);

        /// <summary>
        /// Takes the same path form as the loader. Like it, this takes no port or handle, so it
        /// works on the DLL's command store rather than on a module.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_SaveIRCmdsToFile(String filepath);

        // ========================= Ethernet communication application =============
        // --------------------------------- Search NIC for Binding ----------------
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void IR_ChkNIC(ref int iNiCnt);

        /// <summary>
        /// szDescStr is the caller's buffer, and iDescStrLen gives its capacity. iRtnDescLen
        /// receives the length written and ulIPAddr receives the address of the NIC at ucIndex.
        /// Valid indexes follow the count from IR_ChkNIC.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void IR_GetNICInfo(byte ucIndex,
                                               [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] szDescStr,
                                                int iDescStrLen,
                                               ref int iRtnDescLen,
                                               ref UInt32 ulIPAddr);
        
        // --------------------------------- Search IR Ethernet Module for Communication ----------------
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SearchRespEth   
        {
            /// <summary>
            /// Pack = 1 keeps this struct at exactly 32 bytes. The MAC occupies offsets 0 to 7, the
            /// five UInt32 fields sit at 8, 12, 16, 20 and 24, and the four bytes fill 28 to 31.
            /// </summary>
            public UInt64 dwlMacAddr;
            public UInt32 ulIPAddr;
            public UInt32 ulMaskAddr;
            public UInt32 ulGWAddr;
            public UInt32 ulFwVer;
            public UInt32 ulIdleTOut;
            /// <summary>
            /// ucNetID, ucAddrType, the three addresses and ulIdleTOut have the same types as
            /// fields of BasicSetParamsMTCP, so search results can be copied into that struct field
            /// by field.
            /// </summary>
            public byte ucNetID;
            public byte ucAddrType;
            public byte ucHwMode;
            public byte ucModIndex;
        }
       
        /// <summary>
        /// ulIPAddrNIC is a UInt32 of the same form that IR_GetNICInfo returns in ulIPAddr. The
        /// found count comes back through a byte, so at most 255 modules can be reported, and
        /// usTimeout cannot exceed 65535.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_EthSearchModules(UInt32 ulIPAddrNIC, ref byte pucModuleCnt, UInt16 usTimeout);

        /// <summary>
        /// Returns void, so a bad usCntIndex produces no error code. Choose the index against the
        /// count that IR_EthSearchModules reported.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void IR_EthGetSearchModuleInfo(UInt16 usCntIndex, ref SearchRespEth ModuleInfo);

        
        // -------------------------- Modbus TCP API ---------------------
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_TCPNew();
        /// <summary>
        /// Differs from IR_MTCP_TCPNew only by taking a NIC address in the UInt32 form that
        /// IR_GetNICInfo gives. Both return an int of the same type that IR_MTCP_TCPClose and the
        /// other TCP calls take as hSocketTCP.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_TCPNew1(UInt32 ulNicIPAddr);
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_TCPClose(int hSocketTCP);

        /// <summary>
        /// Takes the target address and NetID here, so the later TCP calls pass only the handle.
        /// timeoutMs is a UInt16, so 65535 ms, about 65.5 seconds, is the longest wait it can
        /// express. IR_E_SOCKET_CONN_TOUT is the code named for a connect timeout.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_Connect(int hSocketTCP, UInt32 ulIPAddr, byte ucNetID, UInt16 timeoutMs);

        /// <summary>
        /// Shared by the TCP and UDP get and set calls. With Pack = 1 the four UInt32 fields sit at
        /// offsets 0, 4, 8 and 12, the two bytes at 16 and 17, and usGapTime at 18, for 20 bytes in
        /// total.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BasicSetParamsMTCP
        {
            public UInt32 ulIPAddr;      // IP address
            public UInt32 ulMaskAddr;    // Subnet mask
            public UInt32 ulGWAddr;      // Gateway
            public UInt32 ulIdleTOut;    // Idle timeout (0, 6min ~ 14min, 0 is never timeout)
            public byte ucNetID;         // 1 ~ 255 for RTU only, or 0 as don't care
            public byte ucAddrType;      // 0, 1, 2 for static DHCP + static, DHCP only, static only
            public UInt16 usGapTime;        // 100ms ~ 2000ms
        }

        /// <summary>
        /// The TCP receive timeout is separate from the serial one. It takes no handle, so it
        /// applies to every TCP connection at once.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_GetModbusRecvTimeout();

        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void IR_MTCP_SetModbusRecvTimeout(UInt16 recvTout);

        /// <summary>
        /// Filled in through ref, so the struct variable must be assigned before the call, as C#
        /// requires for ref arguments.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_GetBasicSetting(int hSocketTCP, ref BasicSetParamsMTCP pEBasicSettingMTCP);

        /// <summary>
        /// [In] on a by-value struct matches the default direction, so IR_MUDP_SetBasicSetting,
        /// which omits it, marshals the same way. ucReset is passed through as a plain byte.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_SetBasicSetting(int hSocketTCP, [In] BasicSetParamsMTCP EBasicSettingMTCP, byte ucReset);

        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_RebootIRModule(int hSocketTCP);

        /// <summary>
        /// Takes no NetID, because the NetID was given to IR_MTCP_Connect and is not repeated here.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_LrnModeSet(int hSocketTCP, byte ucMode);
        
        /// <summary>
        /// sTimeout is an int here, while the serial IR_IsIRLearnOK takes a UInt16, so only the TCP
        /// and UDP variants accept values above 65535.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_IsIRLearnOK(int hSocketTCP, ref UInt16 pusIsOK, int sTimeout);
        
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_GetIRCmdAfterLearn(int hSocketTCP, UInt16 usIrCmdNumber);

        /// <summary>
        /// Mirrors the serial IR_EmitIrSignal, with the handle replacing port and NetID. The same
        /// substitution holds for IR_MTCP_RunCommand, the load and download pair, and
        /// IR_MTCP_ChkModuleName below.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_EmitIrSignal(int hSocketTCP, UInt16 usIrCmdNumber, byte ucIrOutputCh);

        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_RunCommand(int hSocketTCP, UInt16 usIrCmdNumber, byte ucIrOutputCh);

        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_DLOneIRDataToModule(int hSocketTCP, UInt16 usIrCmdNumber);

        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_LDOneIRDataToAPI(int hSocketTCP, UInt16 usIrCmdNumber);

        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_ChkModuleName(int hSocketTCP, ref UInt16 pwModuleIndex);

        /// <summary>
        /// usInElementCnt is parameter 3, as SizeParamIndex states. The serial form's notes ask for
        /// at least 50 elements, and the count passed should not exceed usDataArr.Length, since the
        /// pinned array is written in place.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_GetIRCmdSummary(int hSocketTCP, UInt16 usIrModuleIndex,
                                                [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] UInt16[] usDataArr, 
                                                UInt16 usInElementCnt);

        /// <summary>
        /// Takes no array, unlike IR_MTCP_SetIRCmdSummary1 below, which supplies the summary data
        /// from the caller.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_SetIRCmdSummary(int hSocketTCP, UInt16 usIrModuleIndex);
        
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MTCP_SetIRCmdSummary1(int hSocketTCP, UInt16 usIrModuleIndex,
                                                [MarshalAs(UnmanagedType.LPArray, 
                                                SizeParamIndex = 3)] UInt16[] usDataArr, UInt16 usInElementCnt);
                                                
        // ============== Modbus UDP API ================
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_UDPNew(UInt32 ulIPAddr, byte ucNetID);
        /// <summary>
        /// Unlike TCP, UDP fixes the target address and NetID when the handle is made, and this
        /// class has no separate UDP connect call. This form also takes the local NIC address as
        /// its first argument.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_UDPNew1(UInt32 ulNicIPAddr, UInt32 ulIPAddr, byte ucNetID);
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_UDPClose(int hSocketUDP);

        /// <summary>
        /// Sends pucSendMsgArr, whose length is given by usSendMsgArrLen, and receives into
        /// pucRecvMsgArr, whose capacity is usRecvMsgArrLen. The length actually received comes
        /// back through usRecvMsgLen. ulTimeout is a UInt32, unlike the UInt16 timeouts elsewhere.
        /// IR_E_SOCKET_RECV_TOUT is the code named for a receive timeout.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_BinarySendRecv(int hSocketUDP,
                                            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] pucSendMsgArr,
                                            UInt16 usSendMsgArrLen,
                                            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] byte[] pucRecvMsgArr,
                                            UInt16 usRecvMsgArrLen, ref UInt16 usRecvMsgLen, UInt32 ulTimeout);

        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_GetBasicSetting(int hSocketUDP,  ref BasicSetParamsMTCP pEBasicSettingMTCP);
        
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_SetBasicSetting(int hSocketUDP, BasicSetParamsMTCP EBasicSettingMTCP, byte ucReset);
        
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_RebootIRModule(int hSocketUDP);
        
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_GetModbusRecvTimeout();
        
        /// <summary>
        /// Unlike the serial and TCP setters, this one returns an int code. It takes no handle, so
        /// it covers every UDP handle.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_SetModbusRecvTimeout(UInt16 recvTout);
        
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_LrnModeSet(int hSocketUDP, byte ucMode);
        
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_IsIRLearnOK(int hSocketUDP, ref UInt16 pusIsOK, int sTimeout);
        
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_EmitIrSignal(int hSocketUDP, UInt16 usIrCmdNumber, byte ucIrOutputCh);
        
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_RunCommand(int hSocketUDP, UInt16 usIrCmdNumber, byte ucIrOutputCh);
        
        /// <summary>
        /// Like the other UDP calls, this takes only the handle, because the address and NetID were
        /// fixed by IR_MUDP_UDPNew or IR_MUDP_UDPNew1.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_GetIRCmdAfterLearn(int hSocketUDP, UInt16 usIrCmdNumber);
        
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_DLOneIRDataToModule(int hSocketUDP, UInt16 usIrCmdNumber);
        
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_LDOneIRDataToAPI(int hSocketUDP, UInt16 usIrCmdNumber);
        
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_ChkModuleName(int hSocketUDP, ref UInt16 pwModuleIndex);
        
        /// <summary>
        /// Has the same parameter order and SizeParamIndex 3 as the TCP summary read, so code
        /// written for one transport carries over by swapping the handle.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_GetIRCmdSummary(int hSocketUDP, UInt16 usIrModuleIndex,
                                                [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] UInt16[] usDataArr,
                                                UInt16 usInElementCnt);
        
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_SetIRCmdSummary(int hSocketUDP, UInt16 usIrModuleIndex);
        
        /// <summary>
        /// Supplies the summary from usDataArr, with usInElementCnt giving the count, whereas
        /// IR_MUDP_SetIRCmdSummary above takes no array.
        /// </summary>
        [DllImport("irlrnapi.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int IR_MUDP_SetIRCmdSummary1(int hSocketUDP, UInt16 usIrModuleIndex,
                                                [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] UInt16[] usDataArr,
                                                UInt16 usInElementCnt);
    }
}
