/*
 * The shared shape of every range: an ID, a name, a unit symbol, float Min and Max bounds, a code
 * and a count of decimal places.
 */
using System;

namespace ZenleBex.Models
{
    public class Range
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Symbol { get; set; }

        public float Min { get; set; }

        public float Max { get; set; }

        public int Code { get; set; }

        public int DecimalPlaces { get; set; }
    }
}
