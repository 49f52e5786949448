/*
 * An output range that adds a type name and a type code.
 */
using ZenleBex.Models;
using System;

namespace ZenleBex.Models
{
    public class RTDOutput : OutputRange
    {
        public string Type { get; set; }

        public int TypeCode { get; set; }
    }
}
