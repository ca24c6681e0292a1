/*
 * Pairs a settable serial string with a settable type string.
 */
using System;

namespace PrileTro
{
    public class cls_serial
    {
        public string Serial { get; set; }
        public string Type { get; set; }


    }
}
