/*
 * Holds the outcome of an operation. The generic Response carries a success flag, a message and a
 * payload as a sequence, an array or a single item, while cls_ResponseData carries a reply with a
 * numeric code and a string or object body. cls_TestDll checks whether the process can load a
 * native library.
 */
using System;
using System.Collections.Generic;

namespace PrileTro
{
    /// <summary>
    /// Carries a success flag and message, with the payload as a sequence, an array or a single
    /// value, depending on the constructor used.
    /// </summary>
    public class Response<T>
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public IEnumerable<T> LstData { get; set; }
        public T[] ArryData { get; set; }
        public T Data { get; set; }

        public Response() { }

        public Response(bool _Status, string _Message, IEnumerable<T> _LstData, T[] _ArryData)
        {
            IsSuccess = _Status;
            Message = _Message;
            LstData = _LstData;
            ArryData = _ArryData;
        }
        /// <summary>
        /// Same as the four-argument form but also fills Data, which that form leaves at
        /// default(T).
        /// </summary>
        public Response(bool _Status, string _Message, IEnumerable<T> _LstData, T[] _ArryData, T _Data)
        {
            IsSuccess = _Status;
            Message = _Message;
            LstData = _LstData;
            ArryData = _ArryData;
            Data = _Data;
        }
    }

    public class cls_ResponseData
    {
        /// <summary>
        /// A fresh instance reads as a failure with empty text and code 0 until the caller fills
        /// it.
        /// </summary>
        public cls_ResponseData()
        {
            IsSuccess = false;
            MessageResult = "";
            CoderResult = 0;
            BodyStr = "";
            BodyObj = null;
            // Stamped with the local clock at construction, not taken from any reply.
            ServerDate = DateTime.Now;
        }
        public bool IsSuccess { get; set; }
        public string MessageResult { get; set; }
        public int CoderResult { get; set; }
        public string BodyStr { get; set; }
        public object BodyObj { get; set; }
        public DateTime ServerDate { get; set; }
    }

    public class ResponseData_MAW
    {
        /// <summary>
        /// Starts as a failed, empty response, stamped with the local time at construction.
        /// </summary>
        public ResponseData_MAW()
        {
            IsSuccess = false;
            ErrorMessage = "";
            ServerDate = DateTime.Now;
            TotalRecords = 0;
        }

        public DateTime ServerDate { get; set; }
        public string Body { get; set; }
        public int TotalRecords { get; set; }

        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class cls_TestDll
    {
        [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "LoadLibrary")]
        public static extern IntPtr LoadLibrary(string lpLibFileName);

        [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "FreeLibrary")]
        public static extern bool FreeLibrary(IntPtr hLibModule);

        /// <summary>
        /// Loads the library through the normal Windows search and frees it at once, so the result
        /// shows only whether loading worked.
        /// </summary>
        public bool IsDllRegistered(string DllName)
        {
            IntPtr vLibModule = LoadLibrary(DllName);

            if (vLibModule != IntPtr.Zero)
                FreeLibrary(vLibModule);

            return vLibModule != IntPtr.Zero;
        }
    }
}
