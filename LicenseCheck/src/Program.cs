/*
 * Checks a semicolon-separated list of features against a license and returns a CheckResult as the
 * process exit code. The first feature that passes returns Ok at once. Otherwise the result comes
 * from the last feature checked.
 */
using System;
using System.Linq;
using Common.Licensing;
using Common.Licensing.Objects;
using Feature = Common.Licensing.Objects.Feature;

namespace LicenseCheck
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                // An exception from the helper's constructor is printed and also reported as
                // ParametersError.
                return (int)CheckResult.ParametersError;
            }

            CommandLineHelper helper;
            try
            {
                helper = new CommandLineHelper(args);
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
                return (int)CheckResult.ParametersError;
            }
            
            var features = helper.Features;
            var featureVersions = helper.FeatureVersions;
            var licenseLocation = helper.LicenseLocation;

            var featuresArray = features.Split(';');
            var featureVersionsArray = featureVersions.Split(';');
            var existsOnly = helper.ValidationMode == LicenseValidationMode.ExistsOnly;
            // If every name is blank, for example an empty features value, no check runs and
            // UnknownFeature is returned.
            var result = CheckResult.UnknownFeature;

            for (var i = 0; i < featuresArray.Length; i++)
            {
                var feature = featuresArray[i].Trim();
                if (!String.IsNullOrWhiteSpace(feature))
                {
                    Feature licenseFeature;
                    if (!Enum.TryParse(feature, out licenseFeature))
                    {
                        // Any name outside the Feature enum ends the whole run, even if a later
                        // feature would pass.
                        return (int)CheckResult.UnknownFeature;
                    }

                    // Versions pair with features by position, and the last version is reused when
                    // the lists differ in length. With features "A;B;C" and versions "1.0", all
                    // three are checked against 1.0.
                    var versionLine = (i < featureVersionsArray.Length) ? featureVersionsArray[i] : featureVersionsArray.Last();
                    Version version;
                    if (!Version.TryParse(versionLine.Trim(), out version))
                    {
                        // A blank or unparseable version is checked as 0.0.0.0.
                        version = new Version(0, 0, 0, 0);
                    }

                    try
                    {
                        result = Licensing.CheckLicense(licenseFeature, version, licenseLocation, existsOnly)
                            ? CheckResult.Ok
                            : CheckResult.LicenseError;
                        
                        if (result == CheckResult.Ok)
                        {
                            return (int)result;
                        }
                    }
                    catch (Exception)
                    {
                        // A failing check does not stop the loop. A later feature can still return
                        // Ok or overwrite this with LicenseError.
                        result = CheckResult.UnknownError;
                    }
                }
            }

            return (int)result;
        }
    }
}
