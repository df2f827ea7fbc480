using System;
using Sybenex.DataContracts.SybenexStorage;
using Sybenex.Runtime.Types;

namespace Sybenex.Runtime.Storage
{
    /// <summary>
    /// The storage agent as a COM client sees it.
    /// </summary>
    public interface ISybenexStorage
    {
        TRESULT Initialize(string serverAddress, string serverPort);
        TRESULT CleanUp();
    }

    /// <summary>
    /// The storage agent's callbacks.
    /// </summary>
    public interface IStorageCallBack
    {
        event CallBackClipIDArrayHandler CallBackClipIDArray;
        event CallBackClipObjectArrayHandler CallBackClipObjectArray;
        event CallBackStatusOfCallHandler CallBackStatusOfCall;
        event CallBackDiskStorageHandler CallBackReturnDiskStorage;
        event CallBackDiskStorageHandler CallBackGetDiskStorage;
        event CallBackStatusOfCallHandler CallBackDeleteStatus;
    }

    /// <summary>
    /// The COM source interface of the storage agent's callbacks.
    /// </summary>
    public interface _IStorageCallBack
    {
    }
}

namespace Sybenex.Runtime
{
    /// <summary>Clip ids answering a storage query of the client ClientGUID.</summary>
    public delegate void CallBackClipIDArrayHandler(ref uint[] ClipIDArray, string ClientGUID);

    /// <summary>Clips answering a storage query of the client ClientGUID.</summary>
    public delegate void CallBackClipObjectArrayHandler(ref ISybenexEntity[] ClipObjectArray, string ClientGUID);

    /// <summary>The result of a storage call of the client ClientGUID.</summary>
    public delegate void CallBackStatusOfCallHandler(TRESULT tresult, string ClientGUID);

    /// <summary>A disk storage query or its result.</summary>
    public delegate void CallBackDiskStorageHandler(string xmlQuery, string ClientGUID);
}
