using System;
using System.Xml.XPath;

using Sybenex.NotificationService;
using Sybenex.Runtime.Types;
using Sybenex.Runtime;
using Sybenex.Utilities;

namespace Sybenex.ServiceAgent
{
    /// <summary>
    /// The handler sets the flag through the reference to report that the component is alive.
    /// </summary>
    public delegate void HealthCheckResponse(ref Boolean bHeartbit);
    public delegate void ClipExportEvent(string eventMessage);

    public interface IClipManager
    {
        #region Event

        event RenderingEvent OnClipManagerEvent;

        #endregion

        #region Methods

        // Gets the last error information
        bool GetLastErrorInfo(ref string LastErrorInfo);
        // Gets ClientID for the client using ClipManager
        uint GetClientID();
        // Gets ClipManagerID allocated for the ClipManager
        uint GetClipManagerID();
        /// <summary>
        /// Hands back a renderer through the reference; isCustom selects whether the adapter
        /// assembly, ProgID and class name are used.
        /// </summary>
        TRESULT GetClipRenderer(ref IClipRenderer clipRendererRef, bool isCustom, string adapterAssemblyInfo, string progID, string className);
        // Releases the ClipRenderer acquired
        TRESULT ReleaseClipRenderer(ref IClipRenderer clipRendererRef); 
        /// <summary>
        /// Status text is returned through the reference rather than as a return value.
        /// </summary>
        void GetStatus(ref string ClipMgrStatus);

        #endregion
    }
}
