/*
 * Tells whether a parameter must be given or falls back to its default.
 */
namespace Common.CommandLine
{
    public enum ParameterOccurance
    {
        Required,
        Optional
    }
}
