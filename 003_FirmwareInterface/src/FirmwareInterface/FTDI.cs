/*
 * Wraps the native FTD2XX.dll driver calls behind instance methods that share one device handle,
 * m_hPort, in which zero means no device is open. OpenByDescription fills the handle and Close
 * clears it only when the native close succeeds. Each per-device method checks the handle first
 * and, when it is zero, returns FT_OTHER_ERROR without calling the driver. GetNumberOfDevices and
 * FindTTFDevice need no handle, since they enumerate attached devices by count and index. Managed
 * arrays are pinned with fixed so the driver gets a stable pointer for the length of each call.
 */
using System;
using System.Runtime.InteropServices;

namespace FirmwareInterface
{
    
    
    
    /// <summary>
    /// Each instance holds at most one open device through m_hPort. A second OpenByDescription
    /// while a handle is held does nothing and returns FT_OTHER_ERROR, so Close must succeed before
    /// another device can be opened on the same instance.
    /// </summary>
    public class FTDI
    {
		//**************************
		// handle to the device
		//**************************
		protected uint m_hPort = 0;

		//****************************
		//****************************
		//	Class Methods
		//	below are constats and support methds used by C# program
		//	to make calls into the FTDI DLL
		//****************************
		//****************************
        #region Defines For C# calls
        #region DLL Structures
        public enum FT_STATUS
        {
            /// <summary>
            /// Members are numbered implicitly from 0 in declaration order, and each native call's
            /// return value is marshalled straight into this enum. Their order therefore has to
            /// match the codes the driver returns.
            /// </summary>
            FT_OK = 0,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_DEVICE_NOT_OPENED_FOR_ERASE,
            FT_DEVICE_NOT_OPENED_FOR_WRITE,
            FT_FAILED_TO_WRITE_DEVICE,
            FT_EEPROM_READ_FAILED,
            FT_EEPROM_WRITE_FAILED,
            FT_EEPROM_ERASE_FAILED,
            FT_EEPROM_NOT_PRESENT,
            FT_EEPROM_NOT_PROGRAMMED,
            FT_INVALID_ARGS,
            /// <summary>
            /// The wrapper methods also start from this value. It is what callers get when the
            /// handle is zero and no native call was made.
            /// </summary>
            FT_OTHER_ERROR
        };
        #endregion
        #region BAUD_Rate
        /// <summary>
        /// Plain bits-per-second values for SetBaudRate; each constant equals the rate in its name.
        /// </summary>
        public const uint FT_BAUD_300 = 300;
        public const uint FT_BAUD_600 = 600;
        public const uint FT_BAUD_1200 = 1200;
        public const uint FT_BAUD_2400 = 2400;
        public const uint FT_BAUD_4800 = 4800;
        public const uint FT_BAUD_9600 = 9600;
        public const uint FT_BAUD_14400 = 14400;
        public const uint FT_BAUD_19200 = 19200;
        public const uint FT_BAUD_38400 = 38400;
        public const uint FT_BAUD_57600 = 57600;
        public const uint FT_BAUD_115200 = 115200;
        public const uint FT_BAUD_230400 = 230400;
        public const uint FT_BAUD_460800 = 460800;
        public const uint FT_BAUD_921600 = 921600;
        #endregion
        #region Open By Mode
        /// <summary>
        /// These high-bit modes are ORed with an open-by flag, as FindTTFDevice does with
        /// FT_LIST_BY_INDEX | FT_OPEN_BY_DESCRIPTION. In number-only mode the driver writes the
        /// device count through the first pointer argument.
        /// </summary>
        public const uint FT_LIST_NUMBER_ONLY = 0x80000000;
        public const uint FT_LIST_BY_INDEX = 0x40000000;
        public const uint FT_LIST_ALL = 0x20000000;
        /// <summary>
        /// Selects which string identifies a device. It serves as the flag to FT_OpenEx and also
        /// chooses which string FT_ListDevices copies out.
        /// </summary>
        public const uint FT_OPEN_BY_SERIAL_NUMBER = 1;
        public const uint FT_OPEN_BY_DESCRIPTION = 2;
        #endregion
        #region Data Characteristics
        /// <summary>
        /// Word-length arguments for SetDataCharacteristics; here the value is the actual bit
        /// count.
        /// </summary>
        public const byte FT_BITS_8 = 8;
        public const byte FT_BITS_7 = 7;
        public const byte FT_BITS_6 = 6;
        public const byte FT_BITS_5 = 5;
        /// <summary>
        /// Stop-bit values are codes, not counts: 0 means one stop bit, 1 means one and a half, 2
        /// means two.
        /// </summary>
        public const byte FT_STOP_BITS_1 = 0;
        public const byte FT_STOP_BITS_1_5 = 1;
        public const byte FT_STOP_BITS_2 = 2;
        /// <summary>
        /// Parity codes for the last argument of SetDataCharacteristics.
        /// </summary>
        public const byte FT_PARITY_NONE = 0;
        public const byte FT_PARITY_ODD = 1;
        public const byte FT_PARITY_EVEN = 2;
        public const byte FT_PARITY_MARK = 3;
        public const byte FT_PARITY_SPACE = 4;
        #endregion
        #region Flow Control
        /// <summary>
        /// Bits in the upper byte, passed as the FlowControl argument of SetFlowControl.
        /// </summary>
        public const ushort FT_FLOW_NONE = 0;
        public const ushort FT_FLOW_RTS_CTS = 0x0100;
        public const ushort FT_FLOW_DTR_DSR = 0x0200;
        public const ushort FT_FLOW_XON_XOFF = 0x0400;
        #endregion
        #region FT_Purge
        /// <summary>
        /// Bit flags for Purge. ORing them gives 3, which clears both receive and transmit in one
        /// call.
        /// </summary>
        public const byte FT_PURGE_RX = 1;
        public const byte FT_PURGE_TX = 2;
        #endregion
        #region FT_SetEventNotification
        /// <summary>
        /// Bit flags for the eventmask of SetEventNotification; 3 asks for both kinds of event.
        /// </summary>
        public const uint FT_EVENT_RXCHAR = 1;
        public const uint FT_EVENT_MODEM_STATUS = 2;
        #endregion
        #endregion

        #region (DLL)FT_Functions...
        // DLL FUNCTION PROTOTYPES
        //FT_STATUS FT_ListDevices(PVOID pvArg1,PVOID pvArg2,DWORD dwFlags);
        [DllImport("FTD2XX.dll")]
        static private unsafe extern FT_STATUS FT_ListDevices(void* pvArg1, void* pvArg2, uint dwFlags);
        //FT_STATUS FT_ListDevices(uint pvArg1, PVOID pvArg2, uint dwFlags);
        [DllImport("FTD2XX.dll")]
        static private unsafe extern FT_STATUS FT_ListDevices(uint pvArg1, void* pvArg2, uint dwFlags);
        //FT_STATUS FT_Open(uint uiPort, out FT_HANDLE ftHandle)
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_Open(uint uiPort, ref uint ftHandle);
        //FT_STATUS FT_OpenEx(PVOID pvArg1, DWORD dwFlags, FT_HANDLE* pHandle);
        [DllImport("FTD2XX.dll")]
        static private unsafe extern FT_STATUS FT_OpenEx(void* pvArg1, uint dwFlags, ref uint ftHandle);
        // FT_STATUS FT_Close(FT_HANDLE ftHandle);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_Close(uint ftHandle);
        // FT_STATUS FT_Read(FT_HANDLE ftHandle, LPVOID lpBuffer, DWORD dwBytesToRead, LPDWORD lpdwBytesReturned);
        [DllImport("FTD2XX.dll")]
        static private unsafe extern FT_STATUS FT_Read(uint ftHandle, void* lpBuffer, uint dwBytesToRead, ref uint lpdwBytesReturned);
        // FT_STATUS FT_Write(FT_HANDLE ftHandle, LPVOID lpBuffer, DWORD dwBytesToRead, LPDWORD lpdwBytesWritten);
        [DllImport("FTD2XX.dll")]
        static private unsafe extern FT_STATUS FT_Write(uint ftHandle, void* lpBuffer, uint dwBytesToRead, ref uint lpdwBytesWritten);
        //FT_STATUS FT_SetBaudRate(FT_HANDLE ftHandle, DWORD dwBaudRate);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_SetBaudRate(uint ftHandle, uint dwBaudRate);
        //FT_STATUS FT_SetDataCharacteristics(FT_HANDLE ftHandle, UCHAR uWordLength, UCHAR uStopBits, UCHAR uParity);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_SetDataCharacteristics(uint ftHandle, byte uWordLength, byte uStopBits, byte uParity);
        //FT_STATUS FT_SetFlowControl(FT_HANDLE ftHandle, USHORT usFlowControl, UCHAR uXon, UCHAR uXoff);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_SetFlowControl(uint ftHandle, char usFlowControl, byte uXon, byte uXoff);
        // FT_STATUS FT_SetDtr(FT_HANDLE ftHandle);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_SetDtr(uint ftHandle);
        // FT_STATUS FT_ClrDtr(FT_HANDLE ftHandle);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_ClrDtr(uint ftHandle);
        // FT_STATUS FT_SetRts(FT_HANDLE ftHandle);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_SetRts(uint ftHandle);
        // FT_STATUS FT_ClrRts(FT_HANDLE ftHandle);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_ClrRts(uint ftHandle);
        // FT_STATUS FT_GetModemStatus(FT_HANDLE ftHandle, LPDWORD lpdwModemStatus);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_GetModemStatus(uint ftHandle, ref uint lpdwModemStatus);
        //FT_STATUS FT_SetChars(FT_HANDLE ftHandle, UCHAR uEventCh, UCHAR uEventChEn, UCHAR uErrorCh, UCHAR uErrorChEn);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_SetChars(uint ftHandle, byte uEventCh, byte uEventChEn, byte uErrorCh, byte uErrorChEn);
        //FT_STATUS FT_Purge(FT_HANDLE ftHandle, DWORD dwMask);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_Purge(uint ftHandle, uint dwMask);
        // FT_STATUS FT_SetTimeouts(FT_HANDLE ftHandle, DWORD dwReadTimeout, DWORD dwWriteTimeout);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_SetTimeouts(uint ftHandle, uint dwReadTimeout, uint dwWriteTimeout);
        //FT_STATUS FT_GetQueueStatus(FT_HANDLE ftHandle, DWORD *lpdwAmountInRxQueue);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_GetQueueStatus(uint ftHandle, ref uint lpdwAmountInRxQueue);
        //FT_STATUS FT_SetBreakOn(FT_HANDLE ftHandle);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_SetBreakOn(uint ftHandle);
        //FT_STATUS FT_SetBreakOff(FT_HANDLE ftHandle);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_SetBreakOff(uint ftHandle);
        //FT_STATUS FT_GetStatus(FT_HANDLE ftHandle, DWORD *lpdwAmountInRxQueue, DWORD *lpdwAmountInTxQueue, DWORD *lpdwEventStatus);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_GetStatus(uint ftHandle, ref uint lpdwAmountInRxQueue, ref uint lpdwAmountInTxQueue, ref uint lpdwEventStatus);
        //FT_STATUS FT_SetEventNotification(FT_HANDLE ftHandle, uint dwEventMask, PVOID pvArg);
        [DllImport("FTD2XX.dll")]
        static private unsafe extern FT_STATUS FT_SetEventNotification(uint ftHandle, uint dwEventMask, void* pvArg);
        //FT_STATUS FT_ResetDevice(FT_HANDLE ftHandle);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_ResetDevice(uint ftHandle);
        //FT_STATUS FT_SetDivisor(FT_HANDLE ftHandle, USHORT usDivisor);      
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_SetDivisor(uint ftHandle, char usDivisor);
        //FT_STATUS FT_GetLatencyTimer(FT_HANDLE ftHandle, PCHAR pucTimer);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_GetLatencyTimer(uint ftHandle, ref byte pucTimer);
        //FT_STATUS FT_SetLatencyTimer(FT_HANDLE ftHandle, UCHAR ucLatency);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_SetLatencyTimer(uint ftHandle, byte ucTimer);
        //FT_STATUS FT_GetBitMode(FT_HANDLE ftHandle, PUCHAR pucMode);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_GetBitMode(uint ftHandle, ref byte pucMode);
        //FT_STATUS FT_SetBitMode(FT_HANDLE ftHandle, UCHAR ucMask, UCHAR ucEnable);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_SetBitMode(uint ftHandle, byte ucMask, byte ucEnable);
        //FT_STATUS FT_SetUSBParameters(FT_HANDLE ftHandle, DWORD dwInTransferSize, DWORD dwOutTransferSize);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_SetUSBParameters(uint ftHandle, uint dwInTransferSize, uint dwOutTransferSize);
        #endregion

        // Constructor
        public FTDI()
        {
        }

        /// <summary>
        /// The finalizer does nothing, so a handle still held when the object is collected is not
        /// closed here. Call Close to release the device.
        /// </summary>
        ~FTDI()
        {
        }
        //****************************
        //****************************
        //	Public Methods
        //	these are the public methods of the FTDI Class
        //****************************
        //****************************

        #region (FTDI C#)FT_Functions... Open
        public unsafe FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            FT_STATUS ftstatus = FT_STATUS.FT_OTHER_ERROR;
            UInt32 uiDevCount;
            void* pUiDevCount = &uiDevCount;
            // With FT_LIST_NUMBER_ONLY the driver writes the count through the first pointer, so
            // null is passed for the second. The local is copied to devcount whatever the status,
            // so check the returned status before using the count.
            ftstatus = FT_ListDevices(pUiDevCount, null, FT_LIST_NUMBER_ONLY);
            devcount = uiDevCount;
            return ftstatus;
        }
        
        /// <summary>
        /// Searches attached devices for one whose description, with NUL bytes removed and
        /// surrounding spaces trimmed, equals deviceDescription exactly and case-sensitively. It
        /// returns FT_OK on a match, and FT_DEVICE_NOT_FOUND when nothing matches or no device is
        /// attached. If the driver fails, it returns the first failing status. It does not open the
        /// device; pass the same text to OpenByDescription for that.
        /// </summary>
        public unsafe FT_STATUS FindTTFDevice( string deviceDescription)
        {
            FT_STATUS ftstatus = FT_STATUS.FT_OTHER_ERROR;
            UInt32 uiDevCount;
            // Receives the description for one index at a time. The same array is reused on every
            // pass of the loop, cleared first so a shorter description keeps no bytes of a longer.
            byte[] pcBuffer = new byte[64];
            void* pUiDevCount = &uiDevCount;
            // The count bounds the loop below, which asks for one description per index.
            ftstatus = FT_ListDevices(pUiDevCount, null, FT_LIST_NUMBER_ONLY);
            if (ftstatus == FT_STATUS.FT_OK)
            {
                // With no device connected there is nothing to find.
                if (uiDevCount == 0)
                    ftstatus = FT_STATUS.FT_DEVICE_NOT_FOUND;
                // Example: with 3 devices and a match at index 1, index 0 sets
                // FT_DEVICE_NOT_FOUND. At index 1 the driver call sets FT_OK again and the loop
                // breaks, so FT_OK is returned and index 2 is never queried.
                for (int i = 0; i < uiDevCount; i++)
                {
                    Array.Clear(pcBuffer, 0, pcBuffer.Length);
                    fixed (void* pcBufferLocation = pcBuffer)
                    {
                        // With FT_LIST_BY_INDEX the first argument is an index rather than a
                        // pointer, hence the uint overload of FT_ListDevices.
                        // FT_OPEN_BY_DESCRIPTION makes the driver copy that device's description
                        // into the pinned 64-byte buffer.
                        ftstatus = FT_ListDevices((UInt32)i, pcBufferLocation, FT_LIST_BY_INDEX | FT_OPEN_BY_DESCRIPTION);
                        if (ftstatus == FT_STATUS.FT_OK)
                        {
                            string sBuf;
                            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                            // All 64 bytes are decoded, so NULs trail the text and are stripped
                            // before comparing. For example, the bytes A B C followed by 61 zeros
                            // become "ABC".
                            sBuf = encoding.GetString(pcBuffer, 0, pcBuffer.Length);
                            sBuf = sBuf.Replace("\0","");
                            if (sBuf.Trim() == deviceDescription)
                            {
                                break;//our device is found exit enum
                            }
                            else
                            {
                                // Leaves not-found as the result, so that status is what is
                                // returned if the loop runs out without a match.
                                ftstatus = FT_STATUS.FT_DEVICE_NOT_FOUND;
                                //just continue looping to see if find device.
                            }
                        }
                        else
                        {
                            // A failing index ends the search with the driver's status, and later
                            // indexes are never examined.
                            break;//for not OK return, no sense in continuing
                        }
                    }
                }  // end for loop
            } //  end if for list OK

            return ftstatus;
        }
        // open exclusive access
        public unsafe FT_STATUS OpenByDescription(string description)
        {
            FT_STATUS ftstatus = FT_STATUS.FT_OTHER_ERROR;
            // Opens only when no handle is held. If a device is already open, the handle is kept
            // and FT_OTHER_ERROR is returned.
            if (m_hPort == 0)
            {
                System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                // The driver reads a NUL-terminated string, so a terminator is appended. ASCII
                // encoding replaces any non-ASCII character with '?' before the text is sent.
                byte[] pcArg = encoding.GetBytes(description + "\0");
                fixed (void* pArg = pcArg)
                {
                    // The driver writes the new handle straight into m_hPort.
                    ftstatus = FT_OpenEx(pArg, FT_OPEN_BY_DESCRIPTION, ref m_hPort);
                    if (ftstatus != FT_STATUS.FT_OK)
                    {
                        // Resetting to zero on failure keeps IsOpen and the handle checks in every
                        // other method treating the device as closed.
                        m_hPort = 0;    // if not open then set handle to 0
                    }
                }
            }
            return ftstatus;
        }

        #endregion
        #region (FTDI C#)FT_Functions... Open/Close/Read/Write
        // close 
        public FT_STATUS Close()
        {
            FT_STATUS ftstatus = FT_STATUS.FT_OTHER_ERROR;
            // With no handle held, nothing is called and FT_OTHER_ERROR is returned.
            if (m_hPort != 0)
            {
                ftstatus = FT_Close(m_hPort);
                if (ftstatus == FT_STATUS.FT_OK)
                {
                    // The handle is cleared only on success. If FT_Close fails, the instance still
                    // reports open and Close can be called again.
                    m_hPort = 0;
                }
            }
            return ftstatus;
        }
        public unsafe FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)                  // read 
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;
            // The request is clamped to the array length, so the driver is never asked for more
            // bytes than the array holds. For example, a request for 100 bytes into a 64-byte
            // array reads at most 64.
            if (dataBuffer.Length < numBytesToRead)
            {
                numBytesToRead = (uint)dataBuffer.Length;
            }
            if (m_hPort != 0)
            {
                fixed (void* pDataBuffer = dataBuffer)
                {
                    // numBytesRead receives the count actually delivered, which can be fewer than
                    // requested. Callers should use it rather than numBytesToRead.
                    ftStatus = FT_Read(m_hPort, pDataBuffer, numBytesToRead, ref numBytesRead);
                }
            }
            return ftStatus;
        }

        /// <summary>
        /// Reads into a new array of numBytesToRead bytes and returns only the bytes actually read,
        /// as ASCII text. When no handle is held, dataBuffer stays the empty string and
        /// numBytesRead is untouched.
        /// </summary>
        public unsafe FT_STATUS Read(out string dataBuffer, uint numBytesToRead, ref uint numBytesRead)                  // read 
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;
            dataBuffer = string.Empty;
            byte[] pcDataBuffer = new byte[numBytesToRead];

            if (m_hPort != 0)
            {
                fixed (void* pDataBuffer = pcDataBuffer)
                {
                    ftStatus = FT_Read(m_hPort, pDataBuffer, numBytesToRead, ref numBytesRead);
                }
                // The whole array is decoded, then cut to the received count. Requesting 10 bytes
                // and receiving 4 yields a 4-character string.
                dataBuffer = System.Text.ASCIIEncoding.ASCII.GetString(pcDataBuffer, 0, (int)numBytesToRead);
                dataBuffer = dataBuffer.Substring(0, (int)numBytesRead);

            }
            return ftStatus;
        }


        /// <summary>
        /// The Write overloads differ only in whether the data comes as bytes or as a string, and
        /// whether the count is int or uint. The int count is cast to uint before the call.
        /// </summary>
        public unsafe FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)              // write 
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;
            if (m_hPort != 0)
            {
                fixed (void* pDataBuffer = dataBuffer)
                {
                    // numBytesWritten receives how many bytes the driver accepted; compare it with
                    // the requested count to detect a short write.
                    ftStatus = FT_Write(m_hPort, pDataBuffer, (UInt32)numBytesToWrite, ref numBytesWritten);
                }
            }
            return ftStatus;
        }

        public unsafe FT_STATUS Write(byte[] dataBuffer, uint numBytesToWrite, ref uint numBytesWritten)              // write 
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;
            if (m_hPort != 0)
            {
                fixed (void* pDataBuffer = dataBuffer)
                {
                    ftStatus = FT_Write(m_hPort, pDataBuffer, numBytesToWrite, ref numBytesWritten);
                }
            }
            return ftStatus;
        }

        public unsafe FT_STATUS Write(string dataBuffer, int numBytesToWrite, ref uint numBytesWritten)              // write 
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;
            // The string is encoded before the handle check, one byte per character, so
            // numBytesToWrite counts characters. Non-ASCII characters go out as '?'.
            byte[] buffer = System.Text.ASCIIEncoding.ASCII.GetBytes(dataBuffer);
            if (m_hPort != 0)
            {
                fixed (void* pDataBuffer = buffer)
                {
                    ftStatus = FT_Write(m_hPort, pDataBuffer, (UInt32)numBytesToWrite, ref numBytesWritten);
                }
            }
            return ftStatus;
        }

        /// <summary>
        /// Same as the int-count string overload, except the count is passed to the driver without
        /// a cast.
        /// </summary>
        public unsafe FT_STATUS Write(string dataBuffer, uint numBytesToWrite, ref uint numBytesWritten)              // write 
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;
            byte[] buffer = System.Text.ASCIIEncoding.ASCII.GetBytes(dataBuffer);
            if (m_hPort != 0)
            {
                fixed (void* pDataBuffer = buffer)
                {
                    ftStatus = FT_Write(m_hPort, pDataBuffer, numBytesToWrite, ref numBytesWritten);
                }
            }
            return ftStatus;
        }


        #endregion
        #region (FTDI C#)FT_Functions... Miscellaneous...
        // FT_STATUS FT_ResetDevice(FT_HANDLE ftHandle);

        public FT_STATUS ResetDevice()  // reset
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;

            if (m_hPort != 0)
            {
                // The reset leaves m_hPort unchanged, so the instance still counts as open
                // afterwards and needs no reopen.
                ftStatus = FT_ResetDevice(m_hPort);
            }
            return ftStatus;
        }

        // FT_STATUS FT_Purge(FT_HANDLE ftHandle, DWORD dwMask);
        public FT_STATUS Purge(UInt32 purgemask)
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;

            if (m_hPort != 0)
            {
                // purgemask takes FT_PURGE_RX, FT_PURGE_TX or both ORed together as 3, clearing
                // the driver's receive and/or transmit buffers.
                ftStatus = FT_Purge(m_hPort, purgemask);
            }
            return ftStatus;
        }

        // FT_STATUS FT_SetEventNotification(FT_HANDLE ftHandle, DWORD dwEventMask,PVOID pvArg);
        public unsafe FT_STATUS SetEventNotification(UInt32 eventmask, OpenNETCF.Threading.EventWaitHandle eventhandle)
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;

            if (m_hPort != 0)
            {
                // Only the raw native handle of the event is passed, and the driver signals it
                // when an event in eventmask occurs. The event object has to stay alive for as
                // long as notification is in use.
                ftStatus = FT_SetEventNotification(m_hPort, eventmask, (void*)eventhandle.Handle);
            }
            return ftStatus;
        }
        #endregion
        #region (FTDI C#)FT_Functions... 
        // Device set routines...
        // FT_STATUS FT_SetBaudRate(FT_HANDLE ftHandle, DWORD dwBaudRate);
        public FT_STATUS SetBaudRate(uint BaudRate)
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;

            if (m_hPort != 0)
            {
                // BaudRate is bits per second, for example FT_BAUD_115200; any other value is
                // passed to the driver unchanged.
                ftStatus = FT_SetBaudRate(m_hPort, BaudRate);
            }
            return ftStatus;
        }
        // FT_STATUS FT_SetDataCharacteristics(FT_HANDLE ftHandle, UCHAR uWordLength,UCHAR uStopBits, UCHAR uParity);
        public FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity)
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;

            if (m_hPort != 0)
            {
                // Pass the FT_BITS_, FT_STOP_BITS_ and FT_PARITY_ constants. For example, 8 data
                // bits, no parity and one stop bit is (8, 0, 0).
                ftStatus = FT_SetDataCharacteristics(m_hPort, DataBits, StopBits, Parity);
            }
            return ftStatus;
        }

        //   FT_STATUS FT_SetFlowControl(FT_HANDLE ftHandle, USHORT usFlowControl,UCHAR uXon, UCHAR uXoff);
        public FT_STATUS SetFlowControl(UInt16 FlowControl, byte Xon, byte Xoff)
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;

            if (m_hPort != 0)
            {
                // The 16-bit value is cast to char to match the import's signature. Both types are
                // two bytes wide, so FT_FLOW_RTS_CTS (0x0100) reaches the driver unchanged. Xon
                // and Xoff are always passed along, whichever mode is chosen.
                ftStatus = FT_SetFlowControl(m_hPort, (char)FlowControl, Xon, Xoff);
            }
            return ftStatus;
        }
        // FT_STATUS FT_SetTimeouts(FT_HANDLE ftHandle,DWORD dwReadTimeout,DWORD dwWriteTimeout);
        public FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout)
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;

            if (m_hPort != 0)
            {
                // Both timeouts go to the driver as given and bound how long Read and Write wait
                // on the device.
                ftStatus = FT_SetTimeouts(m_hPort, ReadTimeout, WriteTimeout);
            }
            return ftStatus;
        }

        //FT_STATUS FT_SetLatencyTimer(FT_HANDLE ftHandle, UCHAR ucLatency);
        public FT_STATUS SetLatency(byte Latency)
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;

            if (m_hPort != 0)
            {
                // Latency is a byte, so the value passed to the driver's latency timer ranges from
                // 0 to 255.
                ftStatus = FT_SetLatencyTimer(m_hPort, Latency);
            }
            return ftStatus;
        }


        // FT_STATUS FT_SetUSBParameters(FT_HANDLE ftHandle,DWORD dwInTransferSize,DWORD dwOutTransferSize);
        public FT_STATUS InTransferSize(uint InTransferSize)
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;

            if (m_hPort != 0)
            {
                // The single argument is passed for both the in and out parameters, so it sets
                // both USB transfer sizes to the same value.
                ftStatus = FT_SetUSBParameters(m_hPort, InTransferSize, InTransferSize);
            }
            return ftStatus;
        }
        // Device get routines....
        #region Device getter routines

        // FT_STATUS FT_GetQueueStatus(FT_HANDLE ftHandle,DWORD *lpdwAmountInRxQueue);
        public FT_STATUS GetRxBytesAvailable(ref uint RxQueue)
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;

            if (m_hPort != 0)
            {
                // RxQueue receives the number of bytes waiting to be read. When the handle is
                // zero, it keeps whatever the caller passed in. Passing this count to Read asks
                // for no more than has already arrived.
                ftStatus = FT_GetQueueStatus(m_hPort, ref RxQueue);
            }
            return ftStatus;
        }

        #endregion
        #endregion
        /// <summary>
        /// Reports only whether a handle is held: true from a successful OpenByDescription until a
        /// successful Close. It never queries the device, so a device removed while open still
        /// reports open until Close is called.
        /// </summary>
        public bool IsOpen
        {
            get { if (m_hPort == 0)
                return false;
            else return true;
            }
        
        }

		//------------------------------------End Of Class------------
	}
}
