/*
 * Describes the COM interface of a networked door-lock controller: connect by IP, test or drop the
 * link, change and save network settings, open or close locks, read versions and errors, and
 * register event callbacks.
 */
using System;
using System.Runtime.InteropServices;

namespace PrileTro
{
/// <summary>
/// As an IUnknown-based interface its methods bind by position, so their order here must match the
/// native object, and moving one calls the wrong method.
/// </summary>
[ComImport]
[Guid("33C17010-1FD5-480A-A810-3808E6F7DBB3")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface cls_IZigDevice
{
	ushort ConnectToNetwork(string IP, ushort Port, ushort TimeOut);

	ushort DisConnect();

	/// <summary>
	/// U1 marshals each bool result as a single byte.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	bool ConnectionTest();

	[return: MarshalAs(UnmanagedType.U1)]
	bool SetDeviceIp(string IP);

	[return: MarshalAs(UnmanagedType.U1)]
	bool SetDeviceServerIP(string ServerIP);

	[return: MarshalAs(UnmanagedType.U1)]
	bool SetDeviceSubMask(string Submask);

	[return: MarshalAs(UnmanagedType.U1)]
	bool SetDeviceGetWay(string Getway);

	[return: MarshalAs(UnmanagedType.U1)]
	bool SaveDeviceConfig();

	[return: MarshalAs(UnmanagedType.U1)]
	bool Openlock(byte LockNumber);

	[return: MarshalAs(UnmanagedType.U1)]
	bool Closelock(byte LockNumber);

	[return: MarshalAs(UnmanagedType.U1)]
	bool OpenlockWithDelay(byte LockNumber, byte Delay);

	[return: MarshalAs(UnmanagedType.U1)]
	bool SetDeviceRelayTime(byte OpenTime);

	ushort GetLastError();

	[return: MarshalAs(UnmanagedType.BStr)]
	string GetDLLVersion();

	[return: MarshalAs(UnmanagedType.BStr)]
	string GetHardwareVersion();

	[return: MarshalAs(UnmanagedType.BStr)]
	string GetFirmwareVersion();

	ushort GetDeviceType();

	void OnConnected(object AProc);

	void OnDisConnected(object AProc);

	void OnRecivedProc(object AProc);

	void OnReadCardProc(object AProc);

	ushort GetConnectionStatus();
}
}
