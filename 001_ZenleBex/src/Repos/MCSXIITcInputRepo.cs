/*
 * Supplies a fixed table of ten TC input ranges. Every entry has Code 6, one decimal place, bounds
 * -1000 to 1000 and the symbol ºC. Only the ID, TypeCode and Name differ between entries.
 */
using ZenleBex.Models;
using System;
using System.Collections.Generic;

namespace ZenleBex.Repos
{
    public static class MCSXIITcInputRepo
    {
        /// <summary>
        /// Builds a new list on each call, so a caller that edits or reorders it does not affect
        /// the list other callers get.
        /// </summary>
        public static List<TCInput> GetTCInputRanges()
        {
            List<TCInput> Tcranges = new List<TCInput>();
            // ID is always 501 plus TypeCode; for example TypeCode 4 gives ID 505, the TC-R entry.
            // The list is in TypeCode order, so TypeCode also equals the entry's index in the
            // list.
            Tcranges.Add(new TCInput() { ID = 501, Code = 6, TypeCode = 0,  DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-J", Symbol = "ºC" });
            Tcranges.Add(new TCInput() { ID = 502, Code = 6, TypeCode = 1, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-K", Symbol = "ºC" });
            Tcranges.Add(new TCInput() { ID = 503, Code = 6, TypeCode = 2, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-T", Symbol = "ºC" });
            Tcranges.Add(new TCInput() { ID = 504, Code = 6, TypeCode = 3, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-E", Symbol = "ºC" });
            Tcranges.Add(new TCInput() { ID = 505, Code = 6, TypeCode = 4, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-R", Symbol = "ºC" });
            Tcranges.Add(new TCInput() { ID = 506, Code = 6, TypeCode = 5, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-S", Symbol = "ºC" });
            Tcranges.Add(new TCInput() { ID = 507, Code = 6, TypeCode = 6, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-B", Symbol = "ºC" });
            Tcranges.Add(new TCInput() { ID = 508, Code = 6, TypeCode = 7, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-N", Symbol = "ºC" });
            Tcranges.Add(new TCInput() { ID = 509, Code = 6, TypeCode = 8, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-L", Symbol = "ºC" });
            Tcranges.Add(new TCInput() { ID = 510, Code = 6, TypeCode = 9, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "TC-C", Symbol = "ºC" });
            // Returns the ten entries in the order they were added, TypeCode 0 through 9.
            return Tcranges;
        }

    }
}
