/*
 * Stand-in for the sbxpc fingerprint/face terminal SDK (sbxpc.SBXPCDLL, static calls into a native
 * library), which can't be had here. It carries only the members that ConnectToVFDFrm and
 * ConnectToZenlazaFR602Frm call and answers as a device that does not respond: every call fails,
 * reads yield no record, and the last error is "no answer".
 */
namespace sbxpc
{
    public static class SBXPCDLL
    {
        /// <summary>Error code this stand-in reports for every call: the device gave no answer.</summary>
        public const int NoAnswer = -1;

        public static bool ConnectTcpip(int machineNumber, string ipAddress, int netPort, int password)
        {
            return false;
        }

        public static void Disconnect(int machineNumber)
        {
        }

        public static bool EnableDevice(int machineNumber, int enable)
        {
            return false;
        }

        public static bool SetDeviceTime(int machineNumber)
        {
            return false;
        }

        public static bool GetLastError(int machineNumber, out int errorCode)
        {
            errorCode = NoAnswer;
            return true;
        }

        public static bool ReadAllGLogData(int machineNumber)
        {
            return false;
        }

        public static bool GetAllGLogData(int machineNumber, out int tMachineNumber, out int enrollNumber, out int eMachineNumber,
            out int verifyMode, out int year, out int month, out int day, out int hour, out int minute, out int second)
        {
            tMachineNumber = enrollNumber = eMachineNumber = verifyMode = year = month = day = hour = minute = second = 0;
            return false;
        }

        public static bool ReadAllUserID(int machineNumber)
        {
            return false;
        }

        public static bool GetAllUserID(int machineNumber, out int enrollNumber, out int eMachineNumber, out int passwordMode,
            out int machinePrivilege, out int enable)
        {
            enrollNumber = eMachineNumber = passwordMode = machinePrivilege = enable = 0;
            return false;
        }

        public static bool ModifyPrivilege(int machineNumber, int enrollNumber, int eMachineNumber, int passwordMode, int machinePrivilege)
        {
            return false;
        }
    }
}
