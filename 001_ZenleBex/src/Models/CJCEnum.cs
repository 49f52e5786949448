namespace ZenleBex
{
    /// <summary>
    /// Cold-junction compensation mode of a thermocouple, sent as (short) to the CJC-mode
    /// registers: INTERNAL 0, MANUAL 1 (the entered CJC temperature), PROBE 2.
    /// </summary>
    public enum CJCEnum
    {
        INTERNAL,
        MANUAL,
        PROBE
    }
}
