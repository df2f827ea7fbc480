// Namespaces that the product's files import but whose types this project does not need.
// Each holds only this documentation class, so that the imports resolve.

namespace Sybenex.Runtime.Utilities
{
    /// <summary>Runtime helpers of the product.</summary>
    internal static class NamespaceDoc { }
}

namespace Sybenex.Runtime.Constants
{
    /// <summary>Runtime constants of the product.</summary>
    internal static class NamespaceDoc { }
}

namespace Sybenex.Runtime.Types.Contracts
{
    /// <summary>Service contracts of the product's runtime types.</summary>
    internal static class NamespaceDoc { }
}

namespace Sybenex.Common.Enums
{
    /// <summary>Enumerations shared by the product.</summary>
    internal static class NamespaceDoc { }
}

namespace Sybenex.Common.Constants
{
    /// <summary>Constants shared by the product.</summary>
    internal static class NamespaceDoc { }
}

namespace Sybenex.Controller.Configuration
{
    /// <summary>Configuration of the video matrix controller.</summary>
    internal static class NamespaceDoc { }
}

namespace Sybenex.Utilities.Profile
{
    /// <summary>Profiling helpers.</summary>
    internal static class NamespaceDoc { }
}

namespace Sybenex.NotificationService
{
    /// <summary>The product's notification service.</summary>
    internal static class NamespaceDoc { }
}

namespace Sybenex.DataContracts.SybenexStorage.Logging
{
    /// <summary>Data contracts of the storage service's logging.</summary>
    internal static class NamespaceDoc { }
}
