/*
 * Translates a license feature enum value into the key under which certificate feature lists store
 * that feature's count.
 */
using System;
using Sybenex.Runtime.Types;

namespace Sybenex.Licensing.BraneRix
{
    class FeatureMapping
    {
        public static string GetFeatureKey(Enum_LicenseFeatures value)
        {
            switch (value)
            {
                case Enum_LicenseFeatures.Cameras:
                    return "NoOfCameras";
                case Enum_LicenseFeatures.Clients:
                    return "NoOfClients";
                default:
                    // Only Cameras and Clients have keys; any other value throws.
                    throw new ApplicationException("No mapping defined for license feature '" + value.ToString() + "'");
            }
        }
    }
}
