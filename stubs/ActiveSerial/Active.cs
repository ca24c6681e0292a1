/*
 * Stand-in for the licence (activation) service client that the program calls as ActiveSerial,
 * which can't be had here. It carries only the members that App, Login, RegistrationFrm and
 * MainWindow call and ALWAYS refuses: the program is reported as not activated, no activation
 * code is sent or accepted, and no activation or licence update succeeds. No key, setting or date
 * changes that.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ActiveSerial.Classes;
using ActiveSerial.Client;

namespace ActiveSerial
{
    /// <summary>
    /// Every member ignores its arguments and gives a fixed answer: empty customer fields, an
    /// active code of -1, results with code 100 or result code 1 that carry the same message, and
    /// an exception from SetSerials.
    /// </summary>
    public class Active
    {
        private const string NotActivated = "برنامه فعال سازی نشده است";

        /// <summary>Never a four-digit code, so no entered code matches it.</summary>
        public int ActiveCode { get { return -1; } }
        public string CustomerName { get { return ""; } }
        public string CustomerTell { get { return ""; } }
        public string CustomerMobile { get { return ""; } }
        public string CustomerAddress { get { return ""; } }

        public Cls_ReturnCheckActive ChkActiveProgram(int softCode)
        {
            return new Cls_ReturnCheckActive { ResultCode = 1, Message_FA = NotActivated, @return = new ReturnTheResult { CodeResult = 100, MessageResult = NotActivated } };
        }

        /// <summary>A non-empty answer is a refusal of the install location.</summary>
        public string GetSoftLocation(string key)
        {
            return NotActivated;
        }

        public Task<ActivationCodeResponse> GetActivationCodeSmSAsync(string serial, string mobile)
        {
            return Task.FromResult(new ActivationCodeResponse { IsSuccess = false, Message = NotActivated });
        }

        public string SetSerials(string serial)
        {
            throw new InvalidOperationException(NotActivated);
        }

        public Task<ReturnTheResult> ActiveSerialAsync(ActiveParam param)
        {
            return Task.FromResult(new ReturnTheResult { CodeResult = 100, MessageResult = NotActivated });
        }

        public Task<ReturnTheResult> ActiveSerialUpdateAsync(ViewModelActiveSerialUpdate model)
        {
            return Task.FromResult(new ReturnTheResult { CodeResult = 100, MessageResult = NotActivated });
        }
    }

    public class Cls_ReturnCheckActive
    {
        public int ResultCode { get; set; }
        public string Message_FA { get; set; }
        public ReturnTheResult @return { get; set; }
    }

    public class ReturnTheResult
    {
        public int CodeResult { get; set; }
        public string MessageResult { get; set; }
        public CustomerResult customerResult { get; set; }
        public HeaderSerialResult headerSerialResult { get; set; }
        public BodySerialResult bodySerialResult { get; set; }
    }

    public class CustomerResult
    {
        public int CustomerID { get; set; }
        public string CustomerName { get; set; }
        public string Mobile { get; set; }
        public string Tell { get; set; }
        public string Address { get; set; }
    }

    public class HeaderSerialResult
    {
        public string Serial { get; set; }
        public string ExpireDate { get; set; }
        public string VersionName { get; set; }
        public string description { get; set; }
        public bool IsSupport { get; set; }
        public bool IsUpdate { get; set; }
        public int PersonalCount { get; set; }
        public int WorkingGroupCount { get; set; }
        public int DeviceCount { get; set; }
        public int UserCount { get; set; }
        public int AndroidCount { get; set; }
        public int AndroidCountRegister { get; set; }
        public int ClientCount { get; set; }
        public int ClientCountRegister { get; set; }
        public List<string> MenuList { get; set; }
    }

    public class BodySerialResult
    {
        public string SiteSerial { get; set; }
    }

    public class ViewModelActiveSerialUpdate
    {
        public string Serial { get; set; }
        public string SiteSerial { get; set; }
        public int SoftCode { get; set; }
        public bool IsUpdate { get; set; }
    }
}

namespace ActiveSerial.Classes
{
    public class ActiveParam
    {
        public string CustomerTell { get; set; }
        public string CustomerAddress { get; set; }
        public int SoftCode { get; set; }
        public string ServerLocall { get; set; }
    }
}

namespace ActiveSerial.Client
{
    public class ActivationCodeResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }
}
