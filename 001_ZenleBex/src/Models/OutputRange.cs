/*
 * Marks a range as an output by subclassing Range, adding nothing.
 */
using ZenleBex.Models;
using System;

namespace ZenleBex.Models
{
    public class OutputRange : Range
    {
    }
}
