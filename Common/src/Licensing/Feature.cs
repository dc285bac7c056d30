namespace Common.Licensing.Objects
{
    /// <summary>
    /// The licensed features.
    /// </summary>
    public enum Feature
    {
        Core
    }
}
