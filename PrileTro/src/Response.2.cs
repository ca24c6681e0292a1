/*
 * Two result wrappers for reporting an operation's outcome. Response<T> carries a success flag, a
 * message, and data as a sequence, an array or a single value, set through either constructor.
 * ResponseData_MAW carries a text body with a record count and a server time.
 */
using System;
using System.Collections.Generic;

namespace PrileTro
{
    public class Response<T>
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public IEnumerable<T> ResponseData { get; set; }
        public T[] ResponseData1 { get; set; }
        public T ResponseStrData { get; set; }

        public Response(bool status, string message, IEnumerable<T> data, T[] data1)
        {
            this.IsSuccess = status;
            this.Message = message;
            this.ResponseData = data;
            this.ResponseData1 = data1;
        }
        public Response(bool status, string message, IEnumerable<T> data, T[] data1, T StrData)
        {
            this.IsSuccess = status;
            this.Message = message;
            this.ResponseData = data;
            this.ResponseStrData = StrData;
        }

    }



    public class ResponseData_MAW
    {
        /// <summary>
        /// A new instance reads as failed, with an empty error message and zero records. ServerDate
        /// takes the local time at construction.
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
}
