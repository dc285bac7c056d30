/*
 * Values are strings addressed by section and key; Clear empties all sections or one, and
 * RequestCommit is read-only.
 */
namespace Common
{
    /// <summary>
    /// Can be used to update and save a Settings set.
    /// </summary>
    public interface ISaveSettingsSet
    {
        bool RequestCommit { get; }

        void Clear();
        void Clear(string section);
        void Commit();
        void SaveSetting(string section, string key, string value);
    }
}
