using ZenleBex.Models;
using System.Collections.Generic;
using System.Linq;

namespace ZenleBex
{
    public static class AndromedaExtensionMethods
    {
        public static T GetByID<T>(this List<T> rg, int id) where T : Range
        {
            return rg.Where(i => i.ID == id).ToList()[0];
        }

        public static TCInput GetByID(this List<TCInput> rg, int id)
        {
            return rg.Where(i => i.ID == id).ToList()[0];
        }

        public static TCOutput GetTcOutByID(this List<TCOutput> rg, int id)
        {
            return rg.Where(i => i.ID == id).ToList()[0];
        }

        public static T GetRtdInputByID<T>(this List<T> rg, int id) where T : Range
        {
            return rg.Where(i => i.ID == id).ToList()[0];
        }

        public static T GetRtdOutputByID<T>(this List<T> rg, int id) where T : Range
        {
            return rg.Where(i => i.ID == id).ToList()[0];
        }
        public static T GetOutputByID<T>(this List<T> rg, int id) where T : Range
        {
            return rg.Where(i => i.ID == id).ToList()[0];
        }
    }
}
