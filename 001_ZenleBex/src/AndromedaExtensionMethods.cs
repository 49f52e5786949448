using ZenleBex.Models;
using System.Collections.Generic;
using System.Linq;

namespace ZenleBex
{
    public static class AndromedaExtensionMethods
    {
        public static InputRange GetByID(this List<InputRange> rg, int id)
        {
            var result = rg.Where(i => i.ID == id).ToList()[0];


            return result;
        }

        public static TCInput GetByID(this List<TCInput> rg, int id)
        {
            var result = rg.Where(i => i.ID == id).ToList()[0];


            return result;
        }

        public static TCOutput GetTcOutByID(this List<TCOutput> rg, int id)
        {
            var result = rg.Where(i => i.ID == id).ToList()[0];


            return result;
        }

        public static RTDInput GetRtdInputByID(this List<RTDInput> rg, int id)
        {
            var result = rg.Where(i => i.ID == id).ToList()[0];


            return result;
        }

        public static RTDOutput GetRtdOutputByID(this List<RTDOutput> rg, int id)
        {
            var result = rg.Where(i => i.ID == id).ToList()[0];


            return result;
        }
        public static OutputRange GetOutputByID(this List<OutputRange> rg, int id)
        {
            var result = rg.Where(i => i.ID == id).ToList()[0];


            return result;
        }
    }
}
