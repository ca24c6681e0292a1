/*
 * Declares enumerations for message kinds, how a response is delivered, notification channels,
 * device status lookups, and message box icons and buttons.
 */
using DateTimeSelector;
using PrileTro;
using Newtonsoft.Json;
using PersianDateTime;
using System;
using System.Data.SqlClient;
using System.IO.Ports;
using System.Net.Http;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace PrileTro
{
    public enum MessageType
    {
        /// <summary>
        /// IsNull is 0 and the rest count up from it in declaration order.
        /// </summary>
        IsNull = 0, SuccessMessage, WarningMessage, ErrornMessage, Invoke_TotalCount, Invoke_Count, Invoke_List_DataRead, Invoke_Start, Invoke_Stop
    }

    public enum ResponseType
    {
        IsNull = 0, ShowMesageBox, Message, Invoke
    }

    /// <summary>
    /// Channels have fixed codes, with None as 0.
    /// </summary>
    public enum Notification_SMS
    {
        None = 0, SMS = 1, Notification = 2, Email = 3
    }

    public enum Action_StatusDevice
    {
        Type = 0, Att_ID = 1, Att_DeviceID = 2, TypeAndModel = 3
    }

    public enum SP_MessageBoxIcon
    {
        None, Error, Warning, Question, CheckMark
    }

    public enum SP_MessageBoxButtons
    {
        OK, OKCancel, YesNo, YesNoCancel
    }
}
