/*
 * Lookups that return the element with a given ID from a list, for Range-derived types and for
 * TCInput and TCOutput lists. Each one filters by ID and takes the first match. A missing ID
 * therefore throws ArgumentOutOfRangeException from the indexer, and duplicate IDs yield the
 * earliest one in list order.
 */
using ZenleBex.Models;
using System.Collections.Generic;
using System.Linq;

namespace ZenleBex
{
    public static class AndromedaExtensionMethods
    {
        public static T GetByID<T>(this List<T> ranges, int id) where T : Range
        {
            return ranges.Where(i => i.ID == id).ToList()[0];
        }

        public static TCInput GetByID(this List<TCInput> ranges, int id)
        {
            return ranges.Where(i => i.ID == id).ToList()[0];
        }

        public static TCOutput GetTcOutByID(this List<TCOutput> ranges, int id)
        {
            return ranges.Where(i => i.ID == id).ToList()[0];
        }

        public static T GetRtdInputByID<T>(this List<T> ranges, int id) where T : Range
        {
            return ranges.Where(i => i.ID == id).ToList()[0];
        }

        public static T GetRtdOutputByID<T>(this List<T> ranges, int id) where T : Range
        {
            return ranges.Where(i => i.ID == id).ToList()[0];
        }
        public static T GetOutputByID<T>(this List<T> ranges, int id) where T : Range
        {
            return ranges.Where(i => i.ID == id).ToList()[0];
        }
    }
}
