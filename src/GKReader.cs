/*
 * Wraps a native card-reader library in instance methods that turn managed strings into ANSI
 * buffers and turn returned pointers back into strings or byte arrays. Callers list readers with
 * GKGetReaders or GKGetDTReaders and ask for a reader's ATR. They start a read by reader name,
 * then fetch results through counter functions paired with index-based data functions for
 * messages, errors and card data. Info strings come back '|'-separated and are split into ref
 * parameters. The instance holds no state the wrappers depend on. Each wrapper frees its own ANSI
 * input and releases native output pointers with Marshal.FreeHGlobal once they are copied.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QUAVENOR
{
    public class GKReader
    {
        /// <summary>
        /// Every import uses StdCall and ANSI marshalling, and outputs come back as out IntPtr. The
        /// wrappers below release those pointers with Marshal.FreeHGlobal, so the two sides must
        /// use the same allocator.
        /// </summary>
        [DllImport("TachoStationMini.dll", EntryPoint = "GetReaders", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFGetReaders([MarshalAs(UnmanagedType.SysUInt)] out IntPtr hMessages, [MarshalAs(UnmanagedType.SysUInt)] out IntPtr hReaders, [MarshalAs(UnmanagedType.SysUInt)] out IntPtr hTypeReaders);
        [DllImport("TachoStationMini.dll", EntryPoint = "GetATR", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFGetATR([MarshalAs(UnmanagedType.SysUInt)] IntPtr hReader, [MarshalAs(UnmanagedType.SysUInt)] out IntPtr hATR);
        [DllImport("TachoStationMini.dll", EntryPoint = "ClearAllInfos", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFClearAllInfos();
        [DllImport("TachoStationMini.dll", EntryPoint = "GetMessageCounter", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFGetMessageCounter();
        [DllImport("TachoStationMini.dll", EntryPoint = "GetMessageData", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFGetMessageData(int nIndex, [MarshalAs(UnmanagedType.SysUInt)] out IntPtr hMessage, out int nSize);
        [DllImport("TachoStationMini.dll", EntryPoint = "GetErrorCounter", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFGetErrorCounter();
        [DllImport("TachoStationMini.dll", EntryPoint = "GetErrorData", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFGetErrorData(int nIndex, [MarshalAs(UnmanagedType.SysUInt)] out IntPtr hMessage, out int nSize);
        [DllImport("TachoStationMini.dll", EntryPoint = "GetCardCounter", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFGetCardCounter();
        [DllImport("TachoStationMini.dll", EntryPoint = "GetCardData", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFGetCardData(int nIndex, [MarshalAs(UnmanagedType.SysUInt)] out IntPtr hMessage, out int nSize);
        [DllImport("TachoStationMini.dll", EntryPoint = "ReadCard", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFReadCard([MarshalAs(UnmanagedType.SysUInt)] IntPtr hReader);
        [DllImport("TachoStationMini.dll", EntryPoint = "ReadMaster", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFReadMaster([MarshalAs(UnmanagedType.SysUInt)] IntPtr hReader);
        [DllImport("TachoStationMini.dll", EntryPoint = "ReadCard_G1", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFReadCard_G1([MarshalAs(UnmanagedType.SysUInt)] IntPtr hReader);
        [DllImport("TachoStationMini.dll", EntryPoint = "ReadCard_G2", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFReadCard_G2([MarshalAs(UnmanagedType.SysUInt)] IntPtr hReader);
        [DllImport("TachoStationMini.dll", EntryPoint = "GetCardInfo", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFGetCardInfo([MarshalAs(UnmanagedType.SysUInt)] out IntPtr hOutput);
        [DllImport("TachoStationMini.dll", EntryPoint = "MakeDDD", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFMakeDDD(int iType, [MarshalAs(UnmanagedType.SysUInt)] IntPtr hPath, [MarshalAs(UnmanagedType.SysUInt)] out IntPtr hMessage);
        /// <summary>
        /// The managed name IFGetFileInfo binds to the export GetFiledInfo; renaming the EntryPoint
        /// string would break the binding.
        /// </summary>
        [DllImport("TachoStationMini.dll", EntryPoint = "GetFiledInfo", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFGetFileInfo([MarshalAs(UnmanagedType.SysUInt)] out IntPtr hOutput);
        [DllImport("TachoStationMini.dll", EntryPoint = "SetQUAVENOR", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFSetQUAVENOR([MarshalAs(UnmanagedType.SysUInt)] IntPtr hINFO);

        public string sAppPath = "";
        public GKReader()
        {
        }
        ~GKReader()
        {
        }

        /// <summary>
        /// Returns the native code unchanged. The three strings are filled whatever that code is,
        /// so callers must check the return value before trusting them.
        /// </summary>
        public int GKGetReaders(ref string sR_AllReaders, ref string sR_AllTypes, ref string sR_Message)
        {
            int iRetCode = 0;

            sR_AllReaders = "";
            sR_AllTypes = "";
            sR_Message = "";
            string sAllReadersOut = "";
            string sAllTypesOut = "";
            string sMessageOut = "";

            IntPtr zR_AllReaders = IntPtr.Zero;
            IntPtr zR_AllTypes = IntPtr.Zero;
            IntPtr zR_Message = IntPtr.Zero;
            // The native signature takes messages first, then readers, then types. The out
            // arguments follow that order, not the order of this method's parameters.
            iRetCode = IFGetReaders(out zR_Message, out zR_AllReaders, out zR_AllTypes);

            // Each pointer must be copied into a managed string before it is freed below. A zero
            // pointer yields null from PtrToStringAnsi rather than an empty string.
            sAllReadersOut = Marshal.PtrToStringAnsi(zR_AllReaders);
            sAllTypesOut = Marshal.PtrToStringAnsi(zR_AllTypes);
            sMessageOut = Marshal.PtrToStringAnsi(zR_Message);

            // Speicher wieder freigeben

            Marshal.FreeHGlobal(zR_AllReaders);
            Marshal.FreeHGlobal(zR_AllTypes);
            Marshal.FreeHGlobal(zR_Message);

            sR_AllReaders = sAllReadersOut;
            sR_AllTypes = sAllTypesOut;
            sR_Message = sMessageOut;

            return iRetCode;
        }


        /// <summary>
        /// Appends one row per reader to a caller-supplied table. The table must already have the
        /// columns Name, ATR, LastATR, Work and Mini.
        /// </summary>
        public int GKGetDTReaders(ref System.Data.DataTable DT_CardReaders)
        {
            int iRetCode = 0;
            string sReadersOut = "";
            string sTypesOut = "";
            string sMessageOut = "";
            string sErrorMessage = "";

            System.Data.DataRow oNewRow = null;
            iRetCode = GKGetReaders(ref sReadersOut, ref sTypesOut, ref sMessageOut);

            while (true)
            {
                // Rows are added only when the reader query returns a positive code and a
                // non-empty list. Otherwise the table is left untouched, but the code is still
                // returned.
                if (iRetCode <= 0) { break; }
                if (sReadersOut.Length <= 0) { break; }

                // Reader names are ';'-separated, and empty pieces are skipped. For example,
                // "R1;R2;" gives two rows, not three.
                string[] sTemp = sReadersOut.Split(';');
                for (int i = 0; i < sTemp.Length; i++)
                {
                    if (sTemp[i].Length <= 0) { continue; }
                    oNewRow = DT_CardReaders.NewRow();

                    // A row that fails, such as one with a missing column, is dropped on its own.
                    // The loop then goes on with the next name, and the method's return value does
                    // not change.
                    try
                    {
                        oNewRow["Name"] = sTemp[i];
                        oNewRow["ATR"] = "";
                        oNewRow["LastATR"] = "";
                        oNewRow["Work"] = 0;
                        oNewRow["Mini"] = 0;
                        DT_CardReaders.Rows.Add(oNewRow);
                    }
                    catch (Exception ex)
                    {
                        // Something went wrong
                        sErrorMessage = ex.Message;
                    }
                }
                break;
            }
            if (sErrorMessage.Length > 0) sErrorMessage = "";
            return iRetCode;
        }


        /// <summary>
        /// Puts the reader's ATR string into sAtr. The result is -1 when the native call fails or
        /// returns no ATR pointer; otherwise it is the native non-negative code.
        /// </summary>
        public int GKGetATRbyName(string sReaderName, ref string sAtr)
        {
            int iRetCode = 0;
            sAtr = "";

            IntPtr zeiger = IntPtr.Zero;
            IntPtr zeigerAtr = IntPtr.Zero;
            // The reader name is copied into unmanaged ANSI memory, which must stay alive for the
            // native call and is freed afterwards.
            zeiger = Marshal.StringToHGlobalAnsi(sReaderName);
            iRetCode = IFGetATR(zeiger, out zeigerAtr);
            if (iRetCode >= 0 && zeigerAtr != IntPtr.Zero)
            {
                sAtr = Marshal.PtrToStringAnsi(zeigerAtr);
            }
            else iRetCode = -1;

            Marshal.FreeHGlobal(zeiger);
            Marshal.FreeHGlobal(zeigerAtr);
            return iRetCode;
        }


        /// <summary>
        /// The single-pass loops in this and the counter wrappers only pass the native result
        /// through unchanged.
        /// </summary>
        public int GKClearAllInfos()
        {
            int iRetCode = 0;

            while (true)
            {
                iRetCode = IFClearAllInfos();
                break;
            }

            return iRetCode;
        }


        public int GKGetMessageCounter()
        {
            int iRetCode = 0;

            while (true)
            {
                iRetCode = IFGetMessageCounter();
                break;
            }

            return iRetCode;
        }


        /// <summary>
        /// Copies the indexed message into sMessage. On an exception from the native call, a
        /// negative code or a zero size, sMessage stays empty.
        /// </summary>
        public int GKGetMessageData(int nIndex, ref string sMessage)
        {
            int iRetCode = 0;
            IntPtr zMessage = IntPtr.Zero;
            string sLiveMessage = "";
            int iSize = 0;
            sMessage = "";

            while (true)
            {
                try
                {
                    iRetCode = IFGetMessageData(nIndex, out zMessage, out iSize);
                }
                catch { break; }
                if (iRetCode < 0) { break; }
                if (iSize == 0) { break; }
                sLiveMessage = Marshal.PtrToStringAnsi(zMessage);
                // The reported size caps the text. For example, a native string "ABCDEF" with
                // iSize 4 gives "ABCD", while a shorter string is taken whole.
                if (sLiveMessage.Length > iSize) sMessage = sLiveMessage.Substring(0, iSize);
                else sMessage = sLiveMessage;
                break;
            }

            // The returned buffer is released on every path where the native side set a pointer,
            // including error paths.
            if (zMessage != IntPtr.Zero) Marshal.FreeHGlobal(zMessage);

            return iRetCode;
        }


        public int GKGetErrorCounter()
        {
            int iRetCode = 0;

            while (true)
            {
                iRetCode = IFGetErrorCounter();
                break;
            }

            return iRetCode;
        }


        /// <summary>
        /// Same flow as GKGetMessageData, applied to the error list: an exception or a negative
        /// code returns early, and the text is trimmed to the reported size.
        /// </summary>
        public int GKGetErrorData(int nIndex, ref string sMessage)
        {
            int iRetCode = 0;
            IntPtr zMessage = IntPtr.Zero;
            int iSize = 0;
            string sLiveMessage = "";
            sMessage = "";

            while (true)
            {
                try
                {
                    iRetCode = IFGetErrorData(nIndex, out zMessage, out iSize);
                }
                catch { break; }
                if (iRetCode < 0) { break; }
                if (iSize == 0) { break; }
                sLiveMessage = Marshal.PtrToStringAnsi(zMessage);
                if (sLiveMessage.Length > iSize) sMessage = sLiveMessage.Substring(0, iSize);
                else sMessage = sLiveMessage;
                break;
            }
            if (zMessage != IntPtr.Zero) Marshal.FreeHGlobal(zMessage);

            return iRetCode;
        }


        public int GKGetCardCounter()
        {
            int iRetCode = 0;

            while (true)
            {
                iRetCode = IFGetCardCounter();
                break;
            }

            return iRetCode;
        }


        /// <summary>
        /// Copies raw card bytes rather than text. bCardData is replaced only when the native code
        /// is exactly 0. nSize is an out parameter of the native call, so it is overwritten even
        /// when the call fails.
        /// </summary>
        public int GKGetCardData(int nIndex, ref byte[] bCardData, ref int nSize)
        {
            int iRetCode = 0;
            IntPtr zCardData = IntPtr.Zero;
            while (true)
            {
                iRetCode = IFGetCardData(nIndex, out zCardData, out nSize);
                if (iRetCode != 0) { break; }
                // A new array of the reported size is allocated and exactly nSize bytes are copied
                // into it. This keeps binary data whole even if it contains zero bytes.
                bCardData = new byte[nSize];
                Marshal.Copy(zCardData, bCardData, 0, nSize);
                break;
            }

            if (zCardData != IntPtr.Zero) Marshal.FreeHGlobal(zCardData);

            return iRetCode;
        }


        /// <summary>
        /// This wrapper and the three read wrappers after it share one pattern. They marshal the
        /// reader name to ANSI, call the matching native read, free the name and return the native
        /// code unchanged.
        /// </summary>
        public int GKReadCard(string sReaderName)
        {
            int iRetCode = 0;
            IntPtr zReaderName = IntPtr.Zero;
            zReaderName = Marshal.StringToHGlobalAnsi(sReaderName);
            iRetCode = IFReadCard(zReaderName);

            if (zReaderName != IntPtr.Zero) Marshal.FreeHGlobal(zReaderName);

            return iRetCode;
        }


        public int GKReadMaster(string sReaderName)
        {
            int iRetCode = 0;
            IntPtr zReaderName = IntPtr.Zero;
            zReaderName = Marshal.StringToHGlobalAnsi(sReaderName);
            iRetCode = IFReadMaster(zReaderName);

            if (zReaderName != IntPtr.Zero) Marshal.FreeHGlobal(zReaderName);

            return iRetCode;
        }


        public int GKReadCard_G1(string sReaderName)
        {
            int iRetCode = 0;
            IntPtr zReaderName = IntPtr.Zero;
            zReaderName = Marshal.StringToHGlobalAnsi(sReaderName);
            iRetCode = IFReadCard_G1(zReaderName);

            if (zReaderName != IntPtr.Zero) Marshal.FreeHGlobal(zReaderName);

            return iRetCode;
        }


        public int GKReadCard_G2(string sReaderName)
        {
            int iRetCode = 0;
            IntPtr zReaderName = IntPtr.Zero;
            zReaderName = Marshal.StringToHGlobalAnsi(sReaderName);
            iRetCode = IFReadCard_G2(zReaderName);

            if (zReaderName != IntPtr.Zero) Marshal.FreeHGlobal(zReaderName);

            return iRetCode;
        }


        /// <summary>
        /// Splits the '|'-separated card info by position: the first field goes to NName, the
        /// second to FName and the third to sVer. For example, "A|B|1" gives NName "A", FName "B"
        /// and sVer "1". Missing trailing fields leave those outputs empty, and extra fields are
        /// ignored.
        /// </summary>
        public int GKGetCardInfo(ref string FName, ref string NName, ref string sVer)
        {
            int iRetCode = 0;
            FName = "";
            NName = "";
            sVer = "";

            string sCardInfo = "";
            IntPtr zCardInfo;

            iRetCode = IFGetCardInfo(out zCardInfo);
            // The string is copied out before the native buffer is freed, and everything after
            // this works on the managed copy.
            sCardInfo = Marshal.PtrToStringAnsi(zCardInfo);

            // Speicher wieder freigeben

            Marshal.FreeHGlobal(zCardInfo);

            string[] sTemp = sCardInfo.Split('|');
            if (sTemp.Length >= 1) NName = sTemp[0];
            if (sTemp.Length >= 2) FName = sTemp[1];
            if (sTemp.Length >= 3) sVer = sTemp[2];

            return iRetCode;
        }


        /// <summary>
        /// Passes iSaveType and the path through to the native side unchanged. Any message it
        /// returns is copied into sMeld before both buffers are freed.
        /// </summary>
        public int GKMakeDDD(int iSaveType, string sDLCPath, ref string sMeld)
        {
            int iRetCode = 0;
            IntPtr zDLCPath = IntPtr.Zero;
            IntPtr zMessage = IntPtr.Zero;
            sMeld = "";


            zDLCPath = Marshal.StringToHGlobalAnsi(sDLCPath);
            iRetCode = IFMakeDDD(iSaveType, zDLCPath, out zMessage);
            sMeld = Marshal.PtrToStringAnsi(zMessage);
            if (zDLCPath != IntPtr.Zero) Marshal.FreeHGlobal(zDLCPath);
            if (zMessage != IntPtr.Zero) Marshal.FreeHGlobal(zMessage);

            return iRetCode;
        }


        /// <summary>
        /// Splits the '|'-separated file info by position. Field 0 is the DLC path, 1 the DDD path,
        /// 2 the DLC file and 3 the DDD file. For example, "p0|p1|f2|f3" sets sDLCPath to p0 and
        /// sDDDFile to f3.
        /// </summary>
        public int GKGetFileInfo(ref string sDDDPath, ref string sDLCPath, ref string sDDDFile, ref string sDLCFile)
        {
            int iRetCode = 0;

            sDDDPath = "";
            sDLCPath = "";
            sDDDFile = "";
            sDLCFile = "";

            string sFileInfo = "";
            IntPtr zFileInfo;

            iRetCode = IFGetFileInfo(out zFileInfo);
            sFileInfo = Marshal.PtrToStringAnsi(zFileInfo);

            // Speicher wieder freigeben

            Marshal.FreeHGlobal(zFileInfo);

            string[] sTemp = sFileInfo.Split('|');
            // With fewer than four fields, all outputs stay empty and -1 replaces the native code.
            // Fields beyond the fourth are ignored.
            if (sTemp.Length < 4) return -1;
            sDDDPath = sTemp[1];
            sDLCPath = sTemp[0];
            sDDDFile = sTemp[3];
            sDLCFile = sTemp[2];

            return iRetCode;
        }


        /// <summary>
        /// Hands the info string to the native side as ANSI and returns its code. The initial -1 is
        /// always overwritten by the call.
        /// </summary>
        public int GKSetQUAVENOR(string sInfo)
        {
            int iRetCode = -1;
            IntPtr zInfo = IntPtr.Zero;
            zInfo = Marshal.StringToHGlobalAnsi(sInfo);
            iRetCode = IFSetQUAVENOR(zInfo);
            Marshal.FreeHGlobal(zInfo);
            return iRetCode;
        }

    }
}
