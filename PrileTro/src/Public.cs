/*
 * Declares shared enumerations for sync actions, access-control data types, device commands, device
 * lookups, activation results and user roles.
 */
using System;
using System.Data.SqlClient;
using System.IO.Ports;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace PrileTro
{
    public enum ActionSync
    {
        SyncListUser, SyncUser, SyncDeleteListUser
    }

    public enum DataTypeACVirdi
    {
        TimeZone, Holiday, AccessTime, AccessGroup
    }

    public enum ActionPushZK
    {
        /// <summary>
        /// Values follow declaration order from 0, so inserting or reordering a member shifts the
        /// numbers of every member after it.
        /// </summary>
        ReadAttLog, DeleteUser, GetUsers, TransferUser, GetAllActionUser, ChangeSettingDevice, GetManageDevice, ClearAdmin, ClearAttLog, ClearData, Check, InsertUser, Restart, ACUnlock
    }

    public enum GetDevice
    {
        For_AttID = 1, For_AttDeviceID = 2
    }

    /// <summary>
    /// Failures use fixed codes 1 to 9, with 100 for an exception and 200 for success, so the
    /// numbers stay put if members move.
    /// </summary>
    public enum ResultCodeActive 
    {
        NotActiveProgram = 1, InvalidFile = 2, CorruptedFile = 3, NotRelatedSystemFile = 4, NotActiveSerial = 5, ExpireDate = 6, PleaseUpdateTime = 7, NotSerialRelatedSoftware = 8, EmptyCnnStr = 9,
        Exception = 100, Success = 200
    }

    public enum UserTypes { Admin = 0, Support = 1, User = 2, Visitor = 3 }
}
