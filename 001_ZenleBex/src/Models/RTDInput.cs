/*
 * An input range that adds a type name, type code and wire count.
 */
using System;

namespace ZenleBex.Models
{
    public class RTDInput : InputRange
    {
        public string Type { get; set; }

        public int TypeCode { get; set; }

        public int Wires { get; set; }
    }
}
