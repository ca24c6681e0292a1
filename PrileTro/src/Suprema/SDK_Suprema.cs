/*
 * Drives a native device SDK through the API class. BeforRun allocates a context, registers the
 * SSL and device-event callbacks and initializes the SDK. ConnectToDevice then opens an IP
 * connection and stores the device ID, which the log, time, clear and disconnect calls all reuse.
 * GetFilteredLog copies the device's event array out of native memory and passes each record to
 * GetLogMsg, which keeps only successful verify or identify events as Cls_Log entries. The SSL
 * callbacks hand out lazily allocated ANSI strings that the finalizer frees, and sdkContext is
 * reset to zero whenever setup fails.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Net;
using PrileTro;
using Suprema;

namespace PrileTro.Suprema
{
    public class SDK_Suprema
    {
        #region callbackfunctions



        // Event listener variables
        API.OnDeviceFound cbOnDeviceFound;
        /// <summary>
        /// Delegates given to native code are kept in fields so they stay reachable for the garbage
        /// collector while this object lives. A delegate held only by native code could be
        /// collected while the SDK still calls it.
        /// </summary>
        API.OnDeviceAccepted cbOnDeviceAccepted;
        API.OnDeviceConnected cbOnDeviceConnected;
        API.OnDeviceDisconnected cbOnDeviceDisconnected;
        /// <summary>
        /// Checked for null in DeviceDisconnected. When it is set, it receives the ID of each
        /// disconnected device.
        /// </summary>
        ReconnectionTask reconnectionTask;

        /// <summary>
        /// Written by DeviceAccepted just before the wait handle is signalled, so a thread woken by
        /// the handle can read the accepted device's ID.
        /// </summary>
        uint deviceIDForServerMode;

        //-----------------------------------------------------------------------------------
        // SSL callback function variable
        API.PreferMethod cbPreferMethod;
        API.GetRootCaFilePath cbGetRootCaFilePath;
        API.GetServerCaFilePath cbGetServerCaFilePath;
        API.GetServerPrivateKeyFilePath cbGetServerPrivateKeyFilePath;
        API.GetPassword cbGetPassword;
        API.OnErrorOccured cbOnErrorOccured;


        API.OnSendRootCA cbOnSendRootCA;

        // SDK Debug Print callback function variable
        API.CBDebugExPrint cbDebugExPrint;
        //-----------------------------------------------------------------------------------

        #endregion

        #region Variable
        protected IntPtr sdkContext = IntPtr.Zero;
    
        /// <summary>
        /// An AutoResetEvent: each Set releases a single waiting thread and then resets itself.
        /// </summary>
        private System.Threading.EventWaitHandle eventWaitHandle = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// Raised by GetFilteredLog with the total count and the running count, unless it is called
        /// in service mode.
        /// </summary>
        public event ResponseEvent OnReceiveDataEvent;
        #endregion

        #region SSL certificates variable
        /// <summary>
        /// Paths handed to the SDK by the SSL callbacks. They are public and can be changed, but
        /// only before the first callback copies them to native memory.
        /// </summary>
        public string ssl_server_root_crt = "resource/server/ssl_server_root.crt";
        public string ssl_server_crt = "resource/server/ssl_server.crt";
        public string ssl_server_pem = "resource/server/ssl_server.pem";
        /// <summary>
        /// Private-key password, returned to the SDK by GetPasswordHandle.
        /// </summary>
        string ssl_server_passwd = "<ssl-key-password>";

        /// <summary>
        /// Native ANSI copies of the four strings above. Each is allocated on first request by its
        /// callback and freed by the finalizer; zero means not yet allocated.
        /// </summary>
        IntPtr ptr_server_root_crt = IntPtr.Zero;
        IntPtr ptr_server_crt = IntPtr.Zero;
        IntPtr ptr_server_pem = IntPtr.Zero;
        IntPtr ptr_server_passwd = IntPtr.Zero;
        //-----------------------------------------------------------------------------------
        #endregion
        #region " Constructor and Destrictor"


        ~SDK_Suprema()
        {
            // Runs at garbage collection and releases only the buffers that a callback actually
            // allocated.
            if (ptr_server_root_crt != IntPtr.Zero)
                Marshal.FreeHGlobal(ptr_server_root_crt);
            if (ptr_server_crt != IntPtr.Zero)
                Marshal.FreeHGlobal(ptr_server_crt);
            if (ptr_server_pem != IntPtr.Zero)
                Marshal.FreeHGlobal(ptr_server_pem);
            if (ptr_server_passwd != IntPtr.Zero)
                Marshal.FreeHGlobal(ptr_server_passwd);

        }

        #endregion



        #region " SSL Callback functions"
        private uint PreferMethodHandle(uint deviceID)
        {
            // Every device is offered the same SSL method, whatever its deviceID.
            return API.BS2_SSL_METHOD_SSLV23;
        }

        private IntPtr GetRootCaFilePathHandle(uint deviceID)
        {

            // The string is copied once, and later calls return the same pointer, so native code
            // can keep using it until the finalizer frees it.
            if (ptr_server_root_crt == IntPtr.Zero)
            {
                ptr_server_root_crt = Marshal.StringToHGlobalAnsi(ssl_server_root_crt);
            }
            return ptr_server_root_crt;
        }

        private IntPtr GetServerCaFilePathHandle(uint deviceID)
        {
            // Same one-time lazy allocation as GetRootCaFilePathHandle.
            if (ptr_server_crt == IntPtr.Zero)
            {
                ptr_server_crt = Marshal.StringToHGlobalAnsi(ssl_server_crt);
            }
            return ptr_server_crt;
        }

        private IntPtr GetServerPrivateKeyFilePathHandle(uint deviceID)
        {
            // Same one-time lazy allocation as GetRootCaFilePathHandle.
            if (ptr_server_pem == IntPtr.Zero)
            {
                ptr_server_pem = Marshal.StringToHGlobalAnsi(ssl_server_pem);
            }
            return ptr_server_pem;
        }
        private IntPtr GetPasswordHandle(uint deviceID)
        {
            // Same one-time lazy allocation as GetRootCaFilePathHandle.
            if (ptr_server_passwd == IntPtr.Zero)
            {
                ptr_server_passwd = Marshal.StringToHGlobalAnsi(ssl_server_passwd);
            }
            return ptr_server_passwd;
        }

        private void OnErrorOccuredHandle(uint deviceID, int errCode)
        {
            // errCode is cast to BS2ErrorCode so the log shows the code's name when the enum
            // defines it, and the number otherwise.
            cls_WriteToFile.WriteToFileError(string.Format("Got ssl error{0} Device[{1}].", (BS2ErrorCode)errCode, deviceID), cls_PublicClass.LogPath_Error);
        }


        #endregion
        #region "Events called by dll"
        /// <summary>
        /// Called if you discover new devices to use.
        /// This event will occur multiple times, depending on the number of discovered devices.
        /// </summary>
        /// <param name="deviceID">The ID of the discovered device.</param>
        void DeviceFound(uint deviceID)
        {
            cls_WriteToFile.WriteToFile(string.Format("[CB] Device[{0,10}] has been found.", deviceID));
        }

        /// <summary>
        /// Called when a device interface is accepted on the device list with an inbound connection.
        /// </summary>
        /// <param name="deviceID">The ID of the accepted device.</param>
        void DeviceAccepted(uint deviceID)
        {
            cls_WriteToFile.WriteToFile(string.Format("[CB] Device[{0,10}] has been accepted.", deviceID));
            // The ID is stored before Set so that it is visible to the thread the handle releases.
            deviceIDForServerMode = deviceID;
            eventWaitHandle.Set();
        }

        /// <summary>
        /// Called when a device is connected.
        /// </summary>
        /// <param name="deviceID">The device ID.</param>
        void DeviceConnected(uint deviceID)
        {
            cls_WriteToFile.WriteToFile(string.Format("[CB] Device[{0,10}] has been connected.", deviceID));
        }

        /// <summary>
        /// Called when a device is disconnected.
        /// </summary>
        /// <param name="deviceID">The device ID.</param>
        void DeviceDisconnected(uint deviceID)
        {
            cls_WriteToFile.WriteToFile(string.Format("[CB] Device[{0,10}] has been disconnected.", deviceID));

            // With no reconnection task, a disconnect is only logged.
            if (reconnectionTask != null)
            {
                cls_WriteToFile.WriteToFile("enqueue");
                reconnectionTask.enqueue(deviceID);
            }
        }

        #endregion

        #region Device

        public void  BeforRun()
        {
            // Clears the device ID left by any earlier connection.
            deviceID = 0;


            // The native version string is read as ANSI text for the log.
            IntPtr versionName = API.BS2_Version();
            cls_WriteToFile.WriteToFile("SDK version : " + Marshal.PtrToStringAnsi(versionName));

            sdkContext = API.BS2_AllocateContext();
            // On failure nothing else is set up, and sdkContext stays zero, which later SDK calls
            // receive as their context.
            if (sdkContext == IntPtr.Zero)
            {
                cls_WriteToFile.WriteToFile("Can't allocate sdk context.");
                return;
            }



            // Assign a callback methods or functions for SSL here.
            cbPreferMethod = PreferMethodHandle;
            cbGetRootCaFilePath = GetRootCaFilePathHandle;
            cbGetServerCaFilePath = GetServerCaFilePathHandle;
            cbGetServerPrivateKeyFilePath = GetServerPrivateKeyFilePathHandle;
            cbGetPassword = GetPasswordHandle;
            cbOnErrorOccured = OnErrorOccuredHandle;

            // The SSL handler is registered on the allocated context before BS2_Initialize runs.
            // On error the context is released and zeroed so that no later call uses a released
            // handle.
            BS2ErrorCode result = (BS2ErrorCode)API.BS2_SetSSLHandler(sdkContext, cbPreferMethod, cbGetRootCaFilePath, cbGetServerCaFilePath, cbGetServerPrivateKeyFilePath, cbGetPassword, null);
            if (result != BS2ErrorCode.BS_SDK_SUCCESS)
            {
                Console.WriteLine("BS2_SetSSLHandler failed with : {0}", result);
                API.BS2_ReleaseContext(sdkContext);
                sdkContext = IntPtr.Zero;
                return;
            }

            // Each failure from here on follows the same release-and-zero pattern.
            result = (BS2ErrorCode)API.BS2_Initialize(sdkContext);
            if (result != BS2ErrorCode.BS_SDK_SUCCESS)
            {
                cls_WriteToFile.WriteToFile(string.Format("SDK initialization failed with : {0}", result));
                API.BS2_ReleaseContext(sdkContext);
                sdkContext = IntPtr.Zero;
                return;
            }
            // Assign a callback methods or functions.
            cbOnDeviceFound = DeviceFound;
            cbOnDeviceAccepted = DeviceAccepted;
            cbOnDeviceConnected = DeviceConnected;
            cbOnDeviceDisconnected = DeviceDisconnected;

            // Device callbacks are registered only after a successful initialization. From then on
            // the SDK may call DeviceFound, DeviceAccepted, DeviceConnected and
            // DeviceDisconnected.
            result = (BS2ErrorCode)API.BS2_SetDeviceEventListener(sdkContext, cbOnDeviceFound, cbOnDeviceAccepted, cbOnDeviceConnected, cbOnDeviceDisconnected);
            if (result != BS2ErrorCode.BS_SDK_SUCCESS)
            {
                cls_WriteToFile.WriteToFile(string.Format("Can't register a callback function/method to a sdk.({0}) {1}", deviceID, result));
                API.BS2_ReleaseContext(sdkContext);
                sdkContext = IntPtr.Zero;
                return;
            }
 

        }
        /// <summary>
        /// Current device, set by ConnectToDevice and used by GetFilteredLog, DisConnect, GetTime
        /// and DeleteLogData. It stays zero until a connection succeeds.
        /// </summary>
        public uint deviceID = 0;

        /// <summary>
        /// Returns true only when the address parses and the SDK connects, and Msg describes the
        /// last step reached. The device ID is both returned through the ref parameter and stored
        /// in the field.
        /// </summary>
        public bool ConnectToDevice(ref uint deviceID, string deviceIpAddress, string devicePort, ref string Msg)
        {
            IPAddress ipAddress;
            if (!IPAddress.TryParse(deviceIpAddress, out ipAddress))
            {
                Msg ="Invalid ip : " + deviceIpAddress;
                return false;
            }

            // Convert.ToUInt16 throws for non-numeric text or for values above 65535 instead of
            // returning false; null gives 0.
            UInt16 port = Convert.ToUInt16(devicePort);
            Msg = string.Format("Trying to connect to device [ip :{0}, port : {1}]", deviceIpAddress, port);

            // The address is copied to unmanaged ANSI memory for the call and freed on both the
            // failure path and the success path.
            IntPtr ptrIpAddress = Marshal.StringToHGlobalAnsi(deviceIpAddress);
            BS2ErrorCode result = (BS2ErrorCode)API.BS2_ConnectDeviceViaIP(sdkContext, ptrIpAddress, port, out deviceID);
            if (result != BS2ErrorCode.BS_SDK_SUCCESS)
            {
                Msg = string.Format("Can't connect to device(errorCode : {0}).", result);
                Marshal.FreeHGlobal(ptrIpAddress);
                return false;
            }
            
            Marshal.FreeHGlobal(ptrIpAddress);
            this.deviceID = deviceID;


            Msg = string.Format(">>>> Successfully connected to the device[{0}].",deviceID);
            return true ;
        }

        /// <summary>
        /// Reads events between start and end from the connected device and appends accepted ones
        /// to LstLog. Count_Success is only ever incremented, so callers can accumulate it across
        /// calls. TotalCount_Success is overwritten with the device's event count, even when the
        /// call fails.
        /// </summary>
        public bool GetFilteredLog(uint start, uint end, ref string Msg, ref List<Cls_Log> LstLog, ref uint Count_Success,ref uint TotalCount_Success,bool ISService=false)
        {
            Type t_event = typeof(BS2Event);

            // Byte size of one native BS2Event record, used as the stride when walking the
            // returned array.
            int size_be = Marshal.SizeOf(t_event);

            // No option flags, and events come back in ascending order.
            UInt16 options = 0;
            byte descending = 0;
            IntPtr eventBuf;
            uint numEvent;
            IntPtr userIDPtr = IntPtr.Zero;

            string userID="";

            // userID is empty here, so this block is skipped and a zero pointer is passed as the
            // user filter. When it runs, it builds a 32-byte, zero-padded ASCII buffer.
            if (userID.Length > 0)
            {
                byte[] bytesArray = Encoding.ASCII.GetBytes(userID);
                byte[] userIDArray = new byte[32];
       
                userIDPtr = Marshal.AllocHGlobal(32);
                for (int i = 0; i < 32; i++)
                    userIDArray[i] = 0;
                Array.Copy(bytesArray, userIDArray, bytesArray.Length);
                Marshal.Copy(userIDArray, 0, userIDPtr, 32);
            }


            BS2ErrorCode result = (BS2ErrorCode)API.BS2_GetFilteredLog(sdkContext, deviceID, userIDPtr, options, start, end, descending, out eventBuf, out numEvent);
            TotalCount_Success = numEvent;
            // In service mode no progress events are raised.
            if(!ISService)
                OnReceiveDataEvent(TotalCount_Success.ToString(), ResponseType.Invoke, MessageType.Invoke_TotalCount);

            if (result != BS2ErrorCode.BS_SDK_SUCCESS)
            {
                Msg = string.Format("Got error({0}).", result);

                return false;
            }

            // Zero events returns false with a no-matching-logs message, even though the SDK call
            // succeeded.
            if (numEvent > 0)
            {
                IntPtr pLogTmp = eventBuf;
                uint i = 0;
                // Example: with numEvent 3 and a 40-byte record, records are read at eventBuf,
                // eventBuf+40 and eventBuf+80, and progress reports i as 1, 2 and 3.
                for (Int64 element_item = 0; element_item < numEvent; element_item++)
                {
                    i++;
                    if(!ISService)
                        OnReceiveDataEvent(i.ToString(), ResponseType.Invoke, MessageType.Invoke_Count);

                    BS2Event eventLog;
                    // Copies the record into a managed struct, so the native buffer can be
                    // released after the loop.
                    eventLog = (BS2Event)Marshal.PtrToStructure(pLogTmp, t_event);

                    string strResult="";
                    if (GetLogMsg(eventLog,ref strResult,ref LstLog))
                    {
                        Count_Success++;
                    }
                    pLogTmp = pLogTmp + size_be;
                }
                // The native array is released only after every record has been copied out.
                API.BS2_ReleaseObject(eventBuf);
            }
            else
            {
                Msg = "There are no matching logs.";
                return false;
            }

            if (userIDPtr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(userIDPtr);
            }

            Msg = string.Format("Log Count Success ({0}) From Total Count ({1})", Count_Success, TotalCount_Success);
            return true;
      

        }

        /// <summary>
        /// Turns one event into a Cls_Log when its code is a verify or identify success and returns
        /// whether a record was added. Other codes, and any exception during conversion, leave
        /// LstLog unchanged and return false. Msg is never written.
        /// </summary>
        private bool GetLogMsg(BS2Event eventLog, ref string Msg, ref List<Cls_Log> LstLog)
        {
            bool added = false;
            try
            {
                switch ((BS2EventCodeEnum)eventLog.code)
                {
                    case BS2EventCodeEnum.VERIFY_SUCCESS:
                    case BS2EventCodeEnum.VERIFY_SUCCESS_CARD:
                    case BS2EventCodeEnum.VERIFY_SUCCESS_CARD_FACE:
                    case BS2EventCodeEnum.VERIFY_SUCCESS_CARD_FACE_PIN:
                    case BS2EventCodeEnum.VERIFY_SUCCESS_CARD_FINGER:
                    case BS2EventCodeEnum.VERIFY_SUCCESS_CARD_FINGER_PIN:
                    case BS2EventCodeEnum.VERIFY_SUCCESS_CARD_PIN:
                    case BS2EventCodeEnum.VERIFY_SUCCESS_ID_FACE:
                    case BS2EventCodeEnum.VERIFY_SUCCESS_ID_FACE_PIN:
                    case BS2EventCodeEnum.VERIFY_SUCCESS_ID_FINGER:
                    case BS2EventCodeEnum.VERIFY_SUCCESS_ID_FINGER_PIN:
                    case BS2EventCodeEnum.VERIFY_SUCCESS_ID_PIN:
                    case BS2EventCodeEnum.IDENTIFY_SUCCESS:
                    case BS2EventCodeEnum.IDENTIFY_SUCCESS_FACE_PIN:
                    case BS2EventCodeEnum.IDENTIFY_SUCCESS_FACE:
                    case BS2EventCodeEnum.IDENTIFY_SUCCESS_FINGER:
                    case BS2EventCodeEnum.IDENTIFY_SUCCESS_FINGER_PIN:
                        {

                            // dateTime is treated as a Unix timestamp and formatted as
                            // year-month-day and 24-hour time.
                            DateTime time = Util.ConvertFromUnixTimestamp(eventLog.dateTime);
                            string timeStr = time.ToString("yyyy-MM-dd HH:mm:ss");
                            // userID is a fixed-size byte field, so trailing NUL padding is
                            // trimmed and an empty ID becomes 0. A non-numeric ID makes int.Parse
                            // throw, and the catch below drops the record.
                            string userID = System.Text.Encoding.ASCII.GetString(eventLog.userID).TrimEnd('\0');
                            if (userID.Length == 0) userID = "0";

                            Cls_Log clslog = new Cls_Log();
                            clslog.Att_UserID = int.Parse(userID);
                            clslog.dateTime = timeStr;
                            // Records made here always get in/out mode 0.
                            clslog.Att_InOutMode = 0;

                            LstLog.Add(clslog);
                            added = true;
                        }
                        break;
           
                    default:
                        break;
                }


              
            }
            catch (Exception)
            {

            }
            return added;



        }

        /// <summary>
        /// Disconnects the device held in the deviceID field, and leaves the field unchanged. An
        /// SDK error or an exception gives false.
        /// </summary>
        public bool DisConnect()
        {
            bool result = false;
            try
            {
                BS2ErrorCode sdkResult;
                sdkResult = (BS2ErrorCode)API.BS2_DisconnectDevice(sdkContext, deviceID);
                if (sdkResult != BS2ErrorCode.BS_SDK_SUCCESS)
                {
                   cls_WriteToFile.WriteToFile(string.Format("Function DisConnect Suprema NewDevice Got error({0}).", sdkResult));
                    result = false;
                }
                else
                    result = true;
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// gmt receives the device time from the SDK. The result is true only when the call reports
        /// success; errors and exceptions are logged.
        /// </summary>
        public bool GetTime(ref uint gmt)
        {
             bool result = false;
             try
             {
                 BS2ErrorCode sdkResult;
                 sdkResult = (BS2ErrorCode)API.BS2_GetDeviceTime(sdkContext, deviceID, out gmt);
                 if (sdkResult != BS2ErrorCode.BS_SDK_SUCCESS)
                 {
                     cls_WriteToFile.WriteToFile(string.Format("Function GetTime Got error({0}).", sdkResult));
                     result = false;
                 }
                 else
                     result = true;
             }
             catch(Exception ex)
             {
                 cls_WriteToFile.WriteToFile("Function GetTime Got error(" + ex.ToString() + ").");
             }

            return result;

        }



        /// <summary>
        /// Clears the device's log and returns the SDK code unchanged and without logging, so the
        /// caller must check it.
        /// </summary>
        public BS2ErrorCode DeleteLogData()
        {
            return (BS2ErrorCode)API.BS2_ClearLog(sdkContext, deviceID);

        }




        #endregion
    }
}
