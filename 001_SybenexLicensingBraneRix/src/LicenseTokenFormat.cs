/*
 * Declares the single token layout value, numbered zero.
 */
namespace Sybenex.Licensing.BraneRix
{
    public enum LicenseTokenFormat
    {
        PathExpiryValidityFeature = 0
    }
}
