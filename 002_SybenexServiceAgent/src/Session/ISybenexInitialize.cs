/*
 * Two-step lifecycle contract, Initialize and CleanUp, each returning TRESULT.
 */
using Sybenex.Runtime.Types;

namespace Sybenex.ServiceAgent.Session
{
    public interface ISybenexInitialize
    {
         TRESULT Initialize();
         TRESULT CleanUp();
    }
}
