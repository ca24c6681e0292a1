/*
 * Stand-in for the FK terminal SDK wrapper FKClass.FingerPrint, which can't be had here. It
 * carries only the members that ConnectToFKFrm calls and answers as a device that does not
 * respond: connecting returns a code other than 1 (connected), and reading writes no file.
 */
namespace FKClass
{
    public class FingerPrint
    {
        /// <summary>Result this stand-in gives for every call: the device gave no answer.</summary>
        public const int NoAnswer = -1;

        /// <summary>Returns 1 when connected; here always <see cref="NoAnswer"/>.</summary>
        public int ConnectToDevice(string ipAddress, int port, string password, int machineNumber)
        {
            return NoAnswer;
        }

        /// <summary>Turns a result code into its text; there is no device to describe here.</summary>
        public string ReturnResultPrint(long resultCode)
        {
            return "";
        }

        /// <summary>Reads every log record into the given file; with no device nothing is read or written.</summary>
        public bool ReadAllData(string fileName)
        {
            return false;
        }
    }
}
