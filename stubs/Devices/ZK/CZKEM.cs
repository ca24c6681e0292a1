/*
 * Stand-in for the ZK device SDK's COM object zkemkeeper.CZKEM, which can't be had here. It
 * carries only the members that the program calls (App.axCZKEM1 and ConnectToZKFrm) and answers
 * as a device that does not respond: connecting fails, the log read fails and yields no record,
 * and the last error is "no answer".
 */
namespace zkemkeeper
{
    public class CZKEM
    {
        /// <summary>Error code this stand-in reports for every call: the device gave no answer.</summary>
        public const int NoAnswer = -1;

        public bool SetCommPassword(int commKey)
        {
            return true;
        }

        public bool Connect_Net(string ipAdd, int portNumber)
        {
            return false;
        }

        public void Disconnect()
        {
        }

        public bool EnableDevice(int machineNumber, bool enabled)
        {
            return false;
        }

        public bool ReadGeneralLogData(int machineNumber)
        {
            return false;
        }

        public bool SSR_GetGeneralLogData(int machineNumber, out string enrollNumber, out int verifyMode, out int inOutMode,
            out int year, out int month, out int day, out int hour, out int minute, out int second, ref int workCode)
        {
            enrollNumber = "";
            verifyMode = inOutMode = year = month = day = hour = minute = second = 0;
            return false;
        }

        public void GetLastError(ref int errorCode)
        {
            errorCode = NoAnswer;
        }
    }
}
