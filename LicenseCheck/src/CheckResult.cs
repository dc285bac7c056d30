/*
 * Exit codes that Main returns, plus the two license validation modes.
 */
namespace LicenseCheck
{
    internal enum CheckResult
    {
        Ok = 0,
        ParametersError,
        LicenseError,
        UnknownFeature,
        UnknownError
    }

    internal enum LicenseValidationMode
    {
        Complete = 0,
        ExistsOnly 
    }
}
