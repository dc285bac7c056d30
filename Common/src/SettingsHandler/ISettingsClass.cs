namespace Common.SettingsHandler
{
    /// <summary>
    /// Marks a class whose attributed properties SettingsHandler reads and writes.
    /// </summary>
    public interface ISettingsClass<T>
    {
    }
}
