/*
 * Marks a range as an input by subclassing Range, adding nothing.
 */
using System;

namespace ZenleBex.Models
{
    public class InputRange : Range
    {
    }
}
