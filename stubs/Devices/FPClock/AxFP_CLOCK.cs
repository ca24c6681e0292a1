/*
 * Stand-in for the FP_CLOCK ActiveX control's WinForms wrapper AxFP_CLOCKLib.AxFP_CLOCK, which
 * can't be had here. It is a plain WinForms control (so it can sit in a WindowsFormsHost) with only
 * the members that ConnectToVFPFrm calls, and it answers as a device that does not respond: the
 * port does not open, every device call fails and reads yield no record.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace AxFP_CLOCKLib
{
    public class AxFP_CLOCK : Control, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public bool OpenCommPort(int machineNumber)
        {
            return false;
        }

        public bool SetIPAddress(ref string ipAddress, int port, int password)
        {
            return false;
        }

        public bool CloseCommPort()
        {
            return true;
        }

        public bool EnableDevice(int machineNumber, int enable)
        {
            return false;
        }

        public bool SetDeviceTime(int machineNumber)
        {
            return false;
        }

        public bool ReadAllGLogData(int machineNumber)
        {
            return false;
        }

        public bool GetAllGLogData(int machineNumber, ref int tMachineNumber, ref int enrollNumber, ref int eMachineNumber,
            ref int verifyMode, ref int year, ref int month, ref int day, ref int hour, ref int minute)
        {
            return false;
        }
    }
}
