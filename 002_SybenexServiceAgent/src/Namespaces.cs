// Namespaces of the agent that its files import but whose types this project does not need.
// Each holds only this documentation class, so that the imports resolve.

namespace Sybenex.ServiceAgent.NotificationService
{
    /// <summary>The agent's notification service.</summary>
    internal static class NamespaceDoc { }
}

namespace Sybenex.ServiceAgent.ServiceInterface
{
    /// <summary>The agent's service interfaces.</summary>
    internal static class NamespaceDoc { }
}
