/*
 * Stand-in for the Timax terminal library (TimaxDev.CCommands and TimaxDev.CUDP), which can't be
 * had here. It carries only the members that ConnectToVTimaxFrm calls and answers as a device that
 * does not respond: no UDP link is set up, no device ever reports itself, and a log request gives
 * no answer and no record.
 */
using System;
using System.Collections.Generic;

namespace TimaxDev
{
    public class CUDP
    {
        public enum ProtocolType
        {
            TCP,
            UDP
        }

        public enum ResultCode
        {
            SUCCESS,
            NO_ANSWER
        }
    }

    public class CCommands
    {
        /// <summary>Receives one text notice from the library, such as "Device Connected: " and the device's address.</summary>
        public delegate void MessageHandler(string msg);

        public static CUDP.ProtocolType Protocol { get; set; } = CUDP.ProtocolType.TCP;

        public bool udp_is_initialized;

        public CCommands(int port, MessageHandler udpMessage, MessageHandler tcpMessage, MessageHandler tcpServerDeviceConnection)
        {
            udp_is_initialized = false;
        }

        public CUDP.ResultCode GetLogData(bool newLogsOnly, DateTime beginDate, DateTime endDate, string ipAddress, int port,
            bool allDevices, int timeout, int retries, out List<string> logs, int deviceNumber, out int recordCount)
        {
            logs = new List<string>();
            recordCount = 0;
            return CUDP.ResultCode.NO_ANSWER;
        }
    }
}
