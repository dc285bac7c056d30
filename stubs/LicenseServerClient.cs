/*
 * Stand-in for the client of the licence server that Common.Licensing asks. No licence server can
 * be had here, so this client refuses whatever it is asked: no feature is held, none is checked out.
 */
using System;

namespace LicenseServer
{
    public class LicenseServerClient
    {
        public LicenseServerClient(string location)
        {
        }

        /// <summary>Whether the licence at this location holds the feature at the version.</summary>
        public bool HasFeature(string feature, Version version)
        {
            return false;
        }

        /// <summary>Checks a licence of the feature out of the server; false when it is not granted.</summary>
        public bool CheckOut(string feature, Version version)
        {
            return false;
        }

        /// <summary>Releases a licence that CheckOut took.</summary>
        public void CheckIn(string feature)
        {
        }
    }
}
