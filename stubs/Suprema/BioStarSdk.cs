/*
 * Stand-in for the Suprema BioStar 2 device SDK (a native library with its C# wrapper), which
 * can't be had here. It carries only the members that PrileTro's SDK_Suprema calls and answers as
 * an SDK with no device on the network: a context can be made and set up, but a connection fails
 * and every device call reports that no device is connected.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Suprema
{
    public enum BS2ErrorCode
    {
        BS_SDK_SUCCESS = 0,
        BS_SDK_ERROR_NULL_POINTER = -1,
        BS_SDK_ERROR_CANNOT_CONNECT_SOCKET = -2,
        BS_SDK_ERROR_NOT_CONNECTED = -3,
    }

    public enum BS2EventCodeEnum : ushort
    {
        VERIFY_SUCCESS = 0x1000,
        VERIFY_SUCCESS_ID_PIN,
        VERIFY_SUCCESS_ID_FINGER,
        VERIFY_SUCCESS_ID_FINGER_PIN,
        VERIFY_SUCCESS_ID_FACE,
        VERIFY_SUCCESS_ID_FACE_PIN,
        VERIFY_SUCCESS_CARD,
        VERIFY_SUCCESS_CARD_PIN,
        VERIFY_SUCCESS_CARD_FINGER,
        VERIFY_SUCCESS_CARD_FINGER_PIN,
        VERIFY_SUCCESS_CARD_FACE,
        VERIFY_SUCCESS_CARD_FACE_PIN,
        IDENTIFY_SUCCESS = 0x1300,
        IDENTIFY_SUCCESS_FINGER,
        IDENTIFY_SUCCESS_FINGER_PIN,
        IDENTIFY_SUCCESS_FACE,
        IDENTIFY_SUCCESS_FACE_PIN,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BS2Event
    {
        public UInt32 id;
        public UInt32 dateTime;
        public UInt32 deviceID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] userID;
        public UInt16 code;
    }

    public static class Util
    {
        public static DateTime ConvertFromUnixTimestamp(uint timestamp)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timestamp);
        }
    }

    /// <summary>
    /// Holds the devices waiting to be connected again.
    /// </summary>
    public class ReconnectionTask
    {
        private readonly Queue<uint> devices = new Queue<uint>();

        public void enqueue(uint deviceID)
        {
            lock (devices)
                devices.Enqueue(deviceID);
        }
    }

    public static class API
    {
        public const uint BS2_SSL_METHOD_SSLV23 = 0;

        public delegate void OnDeviceFound(uint deviceId);
        public delegate void OnDeviceAccepted(uint deviceId);
        public delegate void OnDeviceConnected(uint deviceId);
        public delegate void OnDeviceDisconnected(uint deviceId);
        public delegate uint PreferMethod(uint deviceId);
        public delegate IntPtr GetRootCaFilePath(uint deviceId);
        public delegate IntPtr GetServerCaFilePath(uint deviceId);
        public delegate IntPtr GetServerPrivateKeyFilePath(uint deviceId);
        public delegate IntPtr GetPassword(uint deviceId);
        public delegate void OnErrorOccured(uint deviceId, int errCode);
        public delegate void OnSendRootCA(uint deviceId);
        public delegate void CBDebugExPrint(uint level, string message);

        private static readonly IntPtr version = Marshal.StringToHGlobalAnsi("stand-in (no device SDK)");

        public static IntPtr BS2_Version() => version;

        /// <summary>
        /// Gives a pointer-sized block of unmanaged memory that only makes the context non-zero.
        /// The SDK gives a context of its own.
        /// </summary>
        public static IntPtr BS2_AllocateContext() => Marshal.AllocHGlobal(IntPtr.Size);

        public static void BS2_ReleaseContext(IntPtr context)
        {
            if (context != IntPtr.Zero)
                Marshal.FreeHGlobal(context);
        }

        public static int BS2_SetSSLHandler(IntPtr context, PreferMethod preferMethod, GetRootCaFilePath rootCa, GetServerCaFilePath serverCa,
            GetServerPrivateKeyFilePath privateKey, GetPassword password, OnErrorOccured onError)
            => Check(context);

        public static int BS2_Initialize(IntPtr context) => Check(context);

        public static int BS2_SetDeviceEventListener(IntPtr context, OnDeviceFound found, OnDeviceAccepted accepted,
            OnDeviceConnected connected, OnDeviceDisconnected disconnected)
            => Check(context);

        public static int BS2_ConnectDeviceViaIP(IntPtr context, IntPtr ipAddress, UInt16 port, out uint deviceId)
        {
            deviceId = 0;
            // A zero context gives the null-pointer error and any other context the socket error,
            // and deviceId stays 0. The SDK would connect to a reachable device.
            return context == IntPtr.Zero ? Check(context) : (int)BS2ErrorCode.BS_SDK_ERROR_CANNOT_CONNECT_SOCKET;
        }

        public static int BS2_GetFilteredLog(IntPtr context, uint deviceId, IntPtr userId, UInt16 options, uint start, uint end,
            byte descending, out IntPtr logObjs, out uint numLog)
        {
            logObjs = IntPtr.Zero;
            numLog = 0;
            return NotConnected(context);
        }

        /// <summary>
        /// Frees nothing and reports success, where the SDK releases the object it handed out.
        /// </summary>
        public static int BS2_ReleaseObject(IntPtr obj) => (int)BS2ErrorCode.BS_SDK_SUCCESS;

        public static int BS2_DisconnectDevice(IntPtr context, uint deviceId) => NotConnected(context);

        public static int BS2_GetDeviceTime(IntPtr context, uint deviceId, out uint gmtTime)
        {
            gmtTime = 0;
            return NotConnected(context);
        }

        public static int BS2_ClearLog(IntPtr context, uint deviceId) => NotConnected(context);

        private static int Check(IntPtr context)
            => (int)(context == IntPtr.Zero ? BS2ErrorCode.BS_SDK_ERROR_NULL_POINTER : BS2ErrorCode.BS_SDK_SUCCESS);

        private static int NotConnected(IntPtr context)
            => context == IntPtr.Zero ? Check(context) : (int)BS2ErrorCode.BS_SDK_ERROR_NOT_CONNECTED;
    }
}
