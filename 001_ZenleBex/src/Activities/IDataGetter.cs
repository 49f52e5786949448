namespace ZenleBex.Activities
{
    /// <summary>
    /// Last readings of an instrument view, as SuperVActivity samples them.
    /// </summary>
    public interface IDataGetter
    {
        float GetInputValue();

        float GetOutputValue();
    }
}
