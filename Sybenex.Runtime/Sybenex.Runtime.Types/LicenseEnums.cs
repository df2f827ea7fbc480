using System;

namespace Sybenex.Runtime.Types
{
    /// <summary>
    /// State of the installed licence. The adapter and the convertor name one state two ways, so
    /// Ok and Valid, DateTampered and TimeTampered share a value.
    /// </summary>
    public enum SybenexLicenseStatus
    {
        LicenseNotAvailable = 0,
        Ok = 1,
        Valid = Ok,
        DateTampered = 2,
        TimeTampered = DateTampered,
        Expired = 3,
        Corrupted = 4,
        InternalApplicationFailure = 5
    }

    /// <summary>
    /// How a licence expires.
    /// </summary>
    public enum LicenseType
    {
        None = 0,
        ByDate = 1,
        ByUse = 2,
        ByUsage = ByUse,
        Permanent = 3
    }

    /// <summary>
    /// How a licence was issued.
    /// </summary>
    public enum LicenseMethod
    {
        None = 0,
        Demo = 1,
        New = 2,
        Upgrade = 3,
        Supercede = 4
    }

    /// <summary>
    /// The limit a trial licence is asked for.
    /// </summary>
    public enum LimitedLicenseType
    {
        ByDate = 0,
        ByUse = 1
    }

    /// <summary>
    /// Features a licence counts.
    /// </summary>
    public enum Enum_LicenseFeatures
    {
        Cameras = 0,
        Clients = 1
    }
}
