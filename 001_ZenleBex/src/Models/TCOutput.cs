/*
 * An output range that adds a type name and code, a CJCTemp float and a CJCEnum mode.
 */
using ZenleBex.Models;
using System;

namespace ZenleBex.Models
{
    public class TCOutput : OutputRange
    {

        public string Type { get; set; }

        public int TypeCode { get; set; }

        public float CJCTemp { get; set; }

        public CJCEnum CjcCompensationMode { get; set; }
    }
}
