/*
 * Extends ISybenexMessage with a read-only client identifier string.
 */
namespace Sybenex.ServiceAgent
{
    public interface ISybenexMessage2 : ISybenexMessage
    {
         string ClientID { get; }
    }
}
