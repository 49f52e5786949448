/*
 * Supplies the output counterpart of the TC input table, with ten ranges whose values match it
 * entry for entry. Each entry has Code 6, one decimal place, bounds -1000 to 1000 and the symbol
 * ºC.
 */
using ZenleBex.Models;
using System;
using System.Collections.Generic;

namespace ZenleBex.Repos
{
    public static class MCSXIITcOutputRepo
    {
        /// <summary>
        /// Builds a new list on each call, so a caller that changes it does not affect the list
        /// other callers get.
        /// </summary>
        public static List<TCOutput> GetTCOutputRanges()
        {
            List<TCOutput> Tcranges = new List<TCOutput>();
            // The IDs 501 to 510 are the same as those in the input table, so an ID alone does not
            // show whether an entry is an input or an output. ID equals 501 plus TypeCode; for
            // example TypeCode 9 gives 510, TC-C.
            Tcranges.Add(new TCOutput() { ID = 501, Code = 6, TypeCode = 0, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-J", Symbol = "ºC" });
            Tcranges.Add(new TCOutput() { ID = 502, Code = 6, TypeCode = 1, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-K", Symbol = "ºC" });
            Tcranges.Add(new TCOutput() { ID = 503, Code = 6, TypeCode = 2, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-T", Symbol = "ºC" });
            Tcranges.Add(new TCOutput() { ID = 504, Code = 6, TypeCode = 3, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-E", Symbol = "ºC" });
            Tcranges.Add(new TCOutput() { ID = 505, Code = 6, TypeCode = 4, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-R", Symbol = "ºC" });
            Tcranges.Add(new TCOutput() { ID = 506, Code = 6, TypeCode = 5, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-S", Symbol = "ºC" });
            Tcranges.Add(new TCOutput() { ID = 507, Code = 6, TypeCode = 6, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-B", Symbol = "ºC" });
            Tcranges.Add(new TCOutput() { ID = 508, Code = 6, TypeCode = 7, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-N", Symbol = "ºC" });
            Tcranges.Add(new TCOutput() { ID = 509, Code = 6, TypeCode = 8, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-L", Symbol = "ºC" });
            Tcranges.Add(new TCOutput() { ID = 510, Code = 6, TypeCode = 9, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-C", Symbol = "ºC" });
            return Tcranges;
        }
    }
}
