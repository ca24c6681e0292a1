/*
 * Declares the event that carries read data with its response and message kinds, and enumerations
 * for notification channels, device status lookups, and message box icons and buttons.
 */
using PrileTro;
using Newtonsoft.Json;
using System;
using System.Data.SqlClient;
using System.IO.Ports;
using System.Net.Http;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace PrileTro
{
    /// <summary>
    /// What the Suprema reader raises with each piece of data it reads.
    /// </summary>
    public delegate void ResponseEvent(string Data, ResponseType responseType, MessageType messageType);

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
