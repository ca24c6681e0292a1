/*
 * Declares the managed binding for a native COM object whose methods cover network connection,
 * device address settings, lock and relay control, version queries and callback registration.
 * Callers reach these members through an instance cast to this interface. Return values are
 * marshaled explicitly, so their widths stay fixed.
 */
using System;
using System.Runtime.InteropServices;

/*
* DLL COM
*/
namespace PrileTro
{
    /// <summary>
    /// With InterfaceIsIUnknown, calls go through the vtable in declaration order. Reordering,
    /// inserting or removing members would make calls land on the wrong native function. The Guid
    /// must match the native interface ID.
    /// </summary>
    [ComImport, Guid("33C17010-1FD5-480A-A810-3808E6F7DBB3"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IZigDevice
    {
        /// <summary>
        /// U2 marshals the result as an unsigned 16-bit value.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U2)]
        UInt16 ConnectToNetwork(String IP, UInt16 Port, UInt16 TimeOut);
        [return: MarshalAsAttribute(UnmanagedType.U2)]
        UInt16 DisConnect();
        /// <summary>
        /// U1 marshals bool as one byte, zero false and nonzero true, instead of the default
        /// four-byte BOOL.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        bool ConnectionTest();

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        bool SetDeviceIp(String IP);
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        bool SetDeviceServerIP(String ServerIP);
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        bool SetDeviceSubMask(String Submask);
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        bool SetDeviceGetWay(String Getway);
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        bool SaveDeviceConfig();

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        bool Openlock(Byte LockNumber);
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        bool Closelock(Byte LockNumber);
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        bool OpenlockWithDelay(Byte LockNumber, Byte Delay);
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        bool SetDeviceRelayTime(Byte OpenTime);

        [return: MarshalAsAttribute(UnmanagedType.U2)]
        UInt16 GetLastError();
        /// <summary>
        /// A BStr return is copied into a managed string, and the native buffer is then freed by
        /// the marshaler.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.BStr)]
        String GetDLLVersion();
        [return: MarshalAsAttribute(UnmanagedType.BStr)]
        String GetHardwareVersion();
        [return: MarshalAsAttribute(UnmanagedType.BStr)]
        String GetFirmwareVersion();
        [return: MarshalAsAttribute(UnmanagedType.U2)]
        UInt16 GetDeviceType();
        /// <summary>
        /// The callback argument is typed object, so by default it is passed to COM as a VARIANT.
        /// </summary>
        void OnConnected(object AProc);
        void OnDisConnected(object AProc);
        void OnRecivedProc(object AProc);
        void OnReadCardProc(object AProc);
        [return: MarshalAsAttribute(UnmanagedType.U2)]
        UInt16 GetConnectionStatus();

    }
}
