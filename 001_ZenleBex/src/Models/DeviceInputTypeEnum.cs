namespace ZenleBex.Models
{
    /// <summary>
    /// PC507 input-select codes, cast to int as the range's Code.
    /// </summary>
    public enum DeviceInputTypeEnum
    {
        DIR_VOLTAGE,
        DIR_CURRENT,
        DIR_PROBE,
        DIR_PRESSURE_ONLY
    }
}
