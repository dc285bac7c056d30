using System;
using Common.Licensing.Objects;
using LicenseServer;

namespace Common.Licensing
{
    public class Licensing
    {
        /// <summary>
        /// Asks the licence server at licenseLocation for the feature at the version: with
        /// existsOnly whether the licence holds it, else a check-out of it, released again.
        /// True only when the server grants it.
        /// </summary>
        public static bool CheckLicense(Feature feature, Version version, string licenseLocation, bool existsOnly)
        {
            var client = new LicenseServerClient(licenseLocation);
            if (existsOnly)
            {
                return client.HasFeature(feature.ToString(), version);
            }
            if (!client.CheckOut(feature.ToString(), version))
            {
                return false;
            }
            client.CheckIn(feature.ToString());
            return true;
        }
    }
}
