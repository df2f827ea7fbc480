using System;
using System.Xml;
using System.Diagnostics;
using System.ComponentModel;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Services;

using Sybenex.Runtime.Common;
using Sybenex.Rendering;

namespace Sybenex.ServiceAgent.Types.XML
{
    /// <remarks/>
    [SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.Honeywell.com/Sybenex/RenderingXSD.xsd", IsNullable = false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class Root
    {

        private object itemField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ClipRendererCapabilities", typeof(ClipRendererCapabilities))]
        [System.Xml.Serialization.XmlElementAttribute("ClipRendererInitParameters", typeof(ClipRendererInitParameters))]
        [System.Xml.Serialization.XmlElementAttribute("ColorCorrectionParameters", typeof(ColorCorrectionParameters))]
        [System.Xml.Serialization.XmlElementAttribute("DeviceRendererInitParameters", typeof(DeviceRendererInitParameters))]
        [System.Xml.Serialization.XmlElementAttribute("openRetrievalStreamParameters", typeof(openRetrievalStreamParameters))]
        [System.Xml.Serialization.XmlElementAttribute("retrievalStreamParameters", typeof(retrievalStreamParameters))]
        [System.Xml.Serialization.XmlElementAttribute("RenderingEventMsg", typeof(RenderingEventMsg))]
        [System.Xml.Serialization.XmlElementAttribute("clientInfo", typeof(clientInfo))]
        [System.Xml.Serialization.XmlElementAttribute("serverConfig", typeof(serverConfig))]
        [System.Xml.Serialization.XmlElementAttribute("serverInfo", typeof(serverInfo))]
        [System.Xml.Serialization.XmlElementAttribute("streamDeviceConnectionParameters", typeof(streamDeviceConnectionParameters))]
        [System.Xml.Serialization.XmlElementAttribute("liveStreamParameters", typeof(liveStreamParameters))]
        public object Item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "RenderingXSD.xsd")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class localArchieveSupport
    {

        private bool supportsArchivingField;

        private string archieveCompressionTypeField;

        /// <remarks/>
        public bool supportsArchiving
        {
            get
            {
                return this.supportsArchivingField;
            }
            set
            {
                this.supportsArchivingField = value;
            }
        }

        /// <remarks/>
        public string archieveCompressionType
        {
            get
            {
                return this.archieveCompressionTypeField;
            }
            set
            {
                this.archieveCompressionTypeField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "RenderingXSD.xsd")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class normalizedRect
    {

        private float fLeftField;

        private float fTopField;

        private float fBottomField;

        private float fRightField;

        /// <remarks/>
        public float fLeft
        {
            get
            {
                return this.fLeftField;
            }
            set
            {
                this.fLeftField = value;
            }
        }

        /// <remarks/>
        public float fTop
        {
            get
            {
                return this.fTopField;
            }
            set
            {
                this.fTopField = value;
            }
        }

        /// <remarks/>
        public float fBottom
        {
            get
            {
                return this.fBottomField;
            }
            set
            {
                this.fBottomField = value;
            }
        }

        /// <remarks/>
        public float fRight
        {
            get
            {
                return this.fRightField;
            }
            set
            {
                this.fRightField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "RenderingXSD.xsd", IsNullable = false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class serverConfig
    {

        private int logLevelField;

        private int logTypeField;

        private string logFileInfoField;

        /// <remarks/>
        public int logLevel
        {
            get
            {
                return this.logLevelField;
            }
            set
            {
                this.logLevelField = value;
            }
        }

        /// <remarks/>
        public int logType
        {
            get
            {
                return this.logTypeField;
            }
            set
            {
                this.logTypeField = value;
            }
        }

        /// <remarks/>
        public string logFileInfo
        {
            get
            {
                return this.logFileInfoField;
            }
            set
            {
                this.logFileInfoField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "RenderingXSD.xsd", IsNullable = false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class serverInfo
    {

        private string nameField;

        private string versionField;

        private serverStatus serverStatusField;

        /// <remarks/>
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        public string version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        /// <remarks/>
        public serverStatus serverStatus
        {
            get
            {
                return this.serverStatusField;
            }
            set
            {
                this.serverStatusField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "RenderingXSD.xsd", IsNullable = false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class serverStatus
    {

        private int noOfClientsConnectedField;

        private clientInfo[] clientInfoField;

        /// <remarks/>
        public int NoOfClientsConnected
        {
            get
            {
                return this.noOfClientsConnectedField;
            }
            set
            {
                this.noOfClientsConnectedField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("clientInfo")]
        public clientInfo[] clientInfo
        {
            get
            {
                return this.clientInfoField;
            }
            set
            {
                this.clientInfoField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "RenderingXSD.xsd", IsNullable = false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class clientInfo
    {

        private string addressField;

        private string nameField;

        private uint clientIDField;

        /// <remarks/>
        public string address
        {
            get
            {
                return this.addressField;
            }
            set
            {
                this.addressField = value;
            }
        }

        /// <remarks/>
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        public uint clientID
        {
            get
            {
                return this.clientIDField;
            }
            set
            {
                this.clientIDField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    public class ClipRendererInitParameters
    {
        string clipFileLocationField;
        long displayWindowHandleField;
        RenderingOption renderingOptionField;
        bool colorCorrectionOptionField;
        bool loopField;

        public string clipFileLocation
        {
            get
            {
                return clipFileLocationField;
            }
            set
            {
                clipFileLocationField = value;
            }
        }

        public long displayWindowHandle
        {
            get
            {
                return displayWindowHandleField;
            }
            set
            {
                displayWindowHandleField = value;
            }
        }

        public RenderingOption renderingOption
        {
            get
            {
                return renderingOptionField;
            }
            set
            {
                renderingOptionField = value;
            }
        }

        public bool colorCorrectionOption
        {
            get
            {
                return colorCorrectionOptionField;
            }
            set
            {
                colorCorrectionOptionField = value;
            }
        }

        public bool loop
        {
            get
            {
                return loopField;
            }
            set
            {
                loopField = value;
            }
        }
    }


    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "RenderingXSD.xsd", IsNullable = false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ClipRendererCapabilities
    {

        private bool supportSmoothReverseField;

        private bool supportStepForwardField;

        private bool supportStepBackField;

        private bool supportPauseField;

        private bool supportResumeField;

        private bool supportFastForwardField;

        private bool supportFastReverseField;

        private bool supportAudioField;

        private bool supportBrightnessField;

        private bool supportContrastField;

        private bool supportSharpnessField;

        private bool supportHueField;

        private bool supportSaturationField;

        private bool supportBlurField;

        private bool supportDeinterlacingField;

        private bool supportAspectRatioField;

        private bool supportOriginalsizeField;

        private bool supportFlipField;

        private bool supportMirrorField;

        private bool supportImageCaptureField;

        private bool supportDigitalPTZField;

        private bool supportTextoverlayField;

        /// <remarks/>
        public bool supportSmoothReverse
        {
            get
            {
                return this.supportSmoothReverseField;
            }
            set
            {
                this.supportSmoothReverseField = value;
            }
        }

        /// <remarks/>
        public bool supportStepForward
        {
            get
            {
                return this.supportStepForwardField;
            }
            set
            {
                this.supportStepForwardField = value;
            }
        }

        /// <remarks/>
        public bool supportStepBack
        {
            get
            {
                return this.supportStepBackField;
            }
            set
            {
                this.supportStepBackField = value;
            }
        }

        /// <remarks/>
        public bool supportPause
        {
            get
            {
                return this.supportPauseField;
            }
            set
            {
                this.supportPauseField = value;
            }
        }

        /// <remarks/>
        public bool supportResume
        {
            get
            {
                return this.supportResumeField;
            }
            set
            {
                this.supportResumeField = value;
            }
        }

        /// <remarks/>
        public bool supportFastForward
        {
            get
            {
                return this.supportFastForwardField;
            }
            set
            {
                this.supportFastForwardField = value;
            }
        }

        /// <remarks/>
        public bool supportFastReverse
        {
            get
            {
                return this.supportFastReverseField;
            }
            set
            {
                this.supportFastReverseField = value;
            }
        }

        /// <remarks/>
        public bool supportAudio
        {
            get
            {
                return this.supportAudioField;
            }
            set
            {
                this.supportAudioField = value;
            }
        }

        /// <remarks/>
        public bool supportBrightness
        {
            get
            {
                return this.supportBrightnessField;
            }
            set
            {
                this.supportBrightnessField = value;
            }
        }

        /// <remarks/>
        public bool supportContrast
        {
            get
            {
                return this.supportContrastField;
            }
            set
            {
                this.supportContrastField = value;
            }
        }

        /// <remarks/>
        public bool supportSharpness
        {
            get
            {
                return this.supportSharpnessField;
            }
            set
            {
                this.supportSharpnessField = value;
            }
        }

        /// <remarks/>
        public bool supportHue
        {
            get
            {
                return this.supportHueField;
            }
            set
            {
                this.supportHueField = value;
            }
        }

        /// <remarks/>
        public bool supportSaturation
        {
            get
            {
                return this.supportSaturationField;
            }
            set
            {
                this.supportSaturationField = value;
            }
        }

        /// <remarks/>
        public bool supportBlur
        {
            get
            {
                return this.supportBlurField;
            }
            set
            {
                this.supportBlurField = value;
            }
        }

        /// <remarks/>
        public bool supportDeinterlacing
        {
            get
            {
                return this.supportDeinterlacingField;
            }
            set
            {
                this.supportDeinterlacingField = value;
            }
        }

        /// <remarks/>
        public bool supportAspectRatio
        {
            get
            {
                return this.supportAspectRatioField;
            }
            set
            {
                this.supportAspectRatioField = value;
            }
        }

        /// <remarks/>
        public bool supportOriginalsize
        {
            get
            {
                return this.supportOriginalsizeField;
            }
            set
            {
                this.supportOriginalsizeField = value;
            }
        }

        /// <remarks/>
        public bool supportFlip
        {
            get
            {
                return this.supportFlipField;
            }
            set
            {
                this.supportFlipField = value;
            }
        }

        /// <remarks/>
        public bool supportMirror
        {
            get
            {
                return this.supportMirrorField;
            }
            set
            {
                this.supportMirrorField = value;
            }
        }

        /// <remarks/>
        public bool supportImageCapture
        {
            get
            {
                return this.supportImageCaptureField;
            }
            set
            {
                this.supportImageCaptureField = value;
            }
        }

        /// <remarks/>
        public bool supportDigitalPTZ
        {
            get
            {
                return this.supportDigitalPTZField;
            }
            set
            {
                this.supportDigitalPTZField = value;
            }
        }

        /// <remarks/>
        public bool supportTextoverlay
        {
            get
            {
                return this.supportTextoverlayField;
            }
            set
            {
                this.supportTextoverlayField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class DeviceRenderingCapabilities
    {

        private bool supportAudioRenderingField;

        private bool supportAspectRatioField;

        private bool supportBlurField;

        private bool supportBrightnessField;

        private bool supportContrastField;

        private bool supportDeinterlacingField;

        private bool supportfieldmode;

        private bool supportFlipField;

        private bool supportHueField;

        private bool supportMirrorField;

        private bool supportOriginalsizeField;

        private bool supportSaturationField;

        private bool supportSharpnessField;

        private bool supportImageCaptureField;

        private bool supportDigitalPTZField;

        private bool supportTextoverlayField;

        private streamCapabilities videoStreamCapabilitiesField;
        private DeviceRenderingCapabilities playbackRenderingCapabilities;

        /// <remarks/>
        public bool supportAudioRendering
        {
            get
            {
                return this.supportAudioRenderingField;
            }
            set
            {
                this.supportAudioRenderingField = value;
            }
        }

        /// <remarks/>
        public bool supportAspectRatio
        {
            get
            {
                return this.supportAspectRatioField;
            }
            set
            {
                this.supportAspectRatioField = value;
            }
        }

        /// <remarks/>
        public bool supportBlur
        {
            get
            {
                return this.supportBlurField;
            }
            set
            {
                this.supportBlurField = value;
            }
        }

        /// <remarks/>
        public bool supportBrightness
        {
            get
            {
                return this.supportBrightnessField;
            }
            set
            {
                this.supportBrightnessField = value;
            }
        }

        /// <remarks/>
        public bool supportContrast
        {
            get
            {
                return this.supportContrastField;
            }
            set
            {
                this.supportContrastField = value;
            }
        }

        /// <remarks/>
        public bool supportDeinterlacing
        {
            get
            {
                return this.supportDeinterlacingField;
            }
            set
            {
                this.supportDeinterlacingField = value;
            }
        }

        /// <remarks/>
        public bool supportFieldMode
        {
            get
            {
                return this.supportfieldmode;
            }
            set
            {
                this.supportfieldmode = value;
            }
        }

        /// <remarks/>
        public bool supportFlip
        {
            get
            {
                return this.supportFlipField;
            }
            set
            {
                this.supportFlipField = value;
            }
        }

        /// <remarks/>
        public bool supportHue
        {
            get
            {
                return this.supportHueField;
            }
            set
            {
                this.supportHueField = value;
            }
        }

        /// <remarks/>
        public bool supportMirror
        {
            get
            {
                return this.supportMirrorField;
            }
            set
            {
                this.supportMirrorField = value;
            }
        }

        /// <remarks/>
        public bool supportOriginalsize
        {
            get
            {
                return this.supportOriginalsizeField;
            }
            set
            {
                this.supportOriginalsizeField = value;
            }
        }

        /// <remarks/>
        public bool supportSaturation
        {
            get
            {
                return this.supportSaturationField;
            }
            set
            {
                this.supportSaturationField = value;
            }
        }

        /// <remarks/>
        public bool supportSharpness
        {
            get
            {
                return this.supportSharpnessField;
            }
            set
            {
                this.supportSharpnessField = value;
            }
        }

        /// <remarks/>
        public bool supportImageCapture
        {
            get
            {
                return this.supportImageCaptureField;
            }
            set
            {
                this.supportImageCaptureField = value;
            }
        }

        /// <remarks/>
        public bool supportDigitalPTZ
        {
            get
            {
                return this.supportDigitalPTZField;
            }
            set
            {
                this.supportDigitalPTZField = value;
            }
        }

        /// <remarks/>
        public bool supportTextoverlay
        {
            get
            {
                return this.supportTextoverlayField;
            }
            set
            {
                this.supportTextoverlayField = value;
            }
        }

        /// <remarks/>
        public streamCapabilities videoStreamCapabilities
        {
            get
            {
                return this.videoStreamCapabilitiesField;
            }
            set
            {
                this.videoStreamCapabilitiesField = value;
            }
        }

        public DeviceRenderingCapabilities PlaybackStreamCapabilities
        {
            get
            {
                return this.playbackRenderingCapabilities;
            }
            set
            {
                this.playbackRenderingCapabilities = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "RenderingXSD.xsd", IsNullable = false)]
    [System.SerializableAttribute()]
    public class ColorCorrectionParameters
    {

        private bool enableField;

        private bool resetField;

        private int brightnessField;

        private int contrastField;

        private int hueField;

        private int saturationField;

        private bool blurField;

        private bool sharpenField;

        private normalizedRect rOIField;

        private bool deinterlaceFiled;

        private int deinterlaceTypeFiled;

        private int iFieldMode;

        public int BrightnessMax
        {
            get
            {
                return 255;
            }
        }

        public int BrightnessMin
        {
            get
            {
                return -255;
            }
        }

        public int BrightnessDefault
        {
            get
            {
                return 0;
            }
        }

        /// <remarks/>
        public int ContrastMax
        {
            get
            {
                return 127;
            }
        }

        /// <remarks/>
        public int ContrastMin
        {
            get
            {
                return -127;
            }
        }

        /// <remarks/>
        public int ContrastDefault
        {
            get
            {
                return 0;
            }
        }

        public int HueMax
        {
            get
            {
                return 180;
            }
        }

        public int HueMin
        {
            get
            {
                return -180;
            }
        }

        public int HueDefault
        {
            get
            {
                return 0;
            }
        }

        public int SaturationMax
        {
            get
            {
                return 255;
            }
        }

        public int SaturationMin
        {
            get
            {
                return -255;
            }
        }

        public int SaturationDefault
        {
            get
            {
                return 0;
            }
        }

        /// <remarks/>
        public bool enable
        {
            get
            {
                return this.enableField;
            }
            set
            {
                this.enableField = value;
            }
        }

        /// <remarks/>
        public bool reset
        {
            get
            {
                return this.resetField;
            }
            set
            {
                this.resetField = value;
            }
        }

        /// <remarks/>
        public int brightness
        {
            get
            {
                return this.brightnessField;
            }
            set
            {
                this.brightnessField = value;
            }
        }

        /// <remarks/>
        public int contrast
        {
            get
            {
                return this.contrastField;
            }
            set
            {
                this.contrastField = value;
            }
        }

        /// <remarks/>
        public int hue
        {
            get
            {
                return this.hueField;
            }
            set
            {
                this.hueField = value;
            }
        }

        /// <remarks/>
        public int saturation
        {
            get
            {
                return this.saturationField;
            }
            set
            {
                this.saturationField = value;
            }
        }

        /// <remarks/>
        public bool blur
        {
            get
            {
                return this.blurField;
            }
            set
            {
                this.blurField = value;
            }
        }

        /// <remarks/>
        public bool sharpen
        {
            get
            {
                return this.sharpenField;
            }
            set
            {
                this.sharpenField = value;
            }
        }

        /// <remarks/>
        public normalizedRect ROI
        {
            get
            {
                return this.rOIField;
            }
            set
            {
                this.rOIField = value;
            }
        }

        public bool deinterlace
        {
            get
            {
                return this.deinterlaceFiled;
            }
            set
            {
                this.deinterlaceFiled = value;
            }
        }

        public int DeinterlaceHighQuality
        {
            get
            {
                return 1;
            }
        }

        public int DeinterlaceMedumQuality
        {
            get
            {
                return 2;
            }
        }

        public int DeinterlaceLowQuality
        {
            get
            {
                return 3;
            }
        }

        public int deinterlaceType
        {
            get
            {
                return this.deinterlaceTypeFiled;
            }
            set
            {
                this.deinterlaceTypeFiled = value;
            }
        }

        public int FieldMode
        {
            get
            {
                return this.iFieldMode;
            }
            set
            {
                this.iFieldMode = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class OutputPort
    {

        private string portIDField;

        /// <remarks/>
        public string PortID
        {
            get
            {
                return this.portIDField;
            }
            set
            {
                this.portIDField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class InputPort
    {

        private string portIDField;

        /// <remarks/>
        public string PortID
        {
            get
            {
                return this.portIDField;
            }
            set
            {
                this.portIDField = value;
            }
        }
    }


    /// <remarks/>
    [System.SerializableAttribute()]
    public class streamDeviceCapabilities
    {
        private InputPort[] inputListField;

        private OutputPort[] outputListField;

        private string[] customClipExportExtensionsField;

        private string[] sybenexClipExportExtensionsField;

        private KeyValue[] customDeviceCapabilitiesField;

        public bool supportTimelineData
        {
            get
            {
                return this.supportTimelineDataField;
            }
            set
            {
                this.supportTimelineDataField = value;
            }
        }

        public bool supportForClipExportDuringPlayback
        {
            get
            {
                return this.supportForClipExportDuringPlaybackField;
            }
            set
            {
                this.supportForClipExportDuringPlaybackField = value;
            }
        }

        public bool supportClipExportPreviewPane
        {
            get
            {
                return this.supportClipExportPreviewPaneField;
            }
            set
            {
                this.supportClipExportPreviewPaneField = value;
            }
        }

        public bool supportSnapshot
        {
            get
            {
                return this.supportSnapshotField;
            }
            set
            {
                this.supportSnapshotField = value;
            }
        }

        public bool supportPriodicSnapshot
        {
            get
            {
                return this.supportPriodicSnapshotField;
            }
            set
            {
                this.supportPriodicSnapshotField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("customDeviceCapabilities", IsNullable = true)]
        public KeyValue[] customDeviceCapabilities
        {
            get
            {
                return this.customDeviceCapabilitiesField;
            }
            set
            {
                this.customDeviceCapabilitiesField = value;
            }
        }

        public bool remoteRecordingSupport
        {
            get
            {
                return this.remoteRecordingSupportField;
            }
            set
            {
                this.remoteRecordingSupportField = value;
            }
        }

        public bool remotePlaybackSupport
        {
            get
            {
                return this.remotePlaybackSupportField;
            }
            set
            {
                this.remotePlaybackSupportField = value;
            }
        }

        public bool cameraHeadComsSupport
        {
            get
            {
                return this.cameraHeadComsSupportField;
            }
            set
            {
                this.cameraHeadComsSupportField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable = true)]
        public InputPort[] inputList
        {
            get
            {
                return this.inputListField;
            }
            set
            {
                this.inputListField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable = true)]
        public OutputPort[] outputList
        {
            get
            {
                return this.outputListField;
            }
            set
            {
                this.outputListField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable = true)]
        public string[] customClipExportExtensions
        {
            get
            {
                return this.customClipExportExtensionsField;
            }
            set
            {
                this.customClipExportExtensionsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable = true)]
        public string[] sybenexClipExportExtensions
        {
            get
            {
                return this.sybenexClipExportExtensionsField;
            }
            set
            {
                this.sybenexClipExportExtensionsField = value;
            }
        }

        private bool remoteRecordingSupportField = true;

        private bool remotePlaybackSupportField = true;

        private bool cameraHeadComsSupportField = true;

        private bool supportTimelineDataField = true;

        private bool supportSnapshotField = true;

        private bool supportPriodicSnapshotField = true;

        private bool supportForClipExportDuringPlaybackField = true;

        private bool supportClipExportPreviewPaneField = true;
    }


    /// <remarks/>
    [System.SerializableAttribute()]
    public class streamCapabilities
    {

        private bool supportAudioField = true;

        private bool supportStepForwardField = true;

        private bool supportStepBackField = true;

        private bool supportSmoothReverseField = true;

        private bool supportPauseField = true;

        private bool supportResumeField = true;

        private bool supportDeInterlaceField = true;

        private bool supportfieldmode = true;

        private bool supportLoopField = true;

        private bool supportAnalogPTZField = true;

        private bool supportClipExportField = true;

        private bool supportFocusField = true;

        private bool supportIrisField = true;

        private PlaybackSpeeds supportedPlaybackSpeedsField;

        private Fraction maxPlaybackSpeedForwardField;

        private Fraction maxPlaybackSpeedReverseField;

        private Fraction minPlaybackSpeedForwardField;

        private Fraction minPlaybackSpeedReverseField;

        bool supportPlayTimePreservation;

        bool supportDSTVideoPlayback;


        public bool supportAudio
        {
            get
            {
                return this.supportAudioField;
            }
            set
            {
                this.supportAudioField = value;
            }
        }

        public bool supportStepForward
        {
            get
            {
                return this.supportStepForwardField;
            }
            set
            {
                this.supportStepForwardField = value;
            }
        }

        public bool supportStepBack
        {
            get
            {
                return this.supportStepBackField;
            }
            set
            {
                this.supportStepBackField = value;
            }
        }

        public bool supportSmoothReverse
        {
            get
            {
                return this.supportSmoothReverseField;
            }
            set
            {
                this.supportSmoothReverseField = value;
            }
        }

        public bool supportPause
        {
            get
            {
                return this.supportPauseField;
            }
            set
            {
                this.supportPauseField = value;
            }
        }

        public bool supportResume
        {
            get
            {
                return this.supportResumeField;
            }
            set
            {
                this.supportResumeField = value;
            }
        }

        public PlaybackSpeeds supportedPlaybackSpeeds
        {
            get
            {
                return this.supportedPlaybackSpeedsField;
            }
            set
            {
                this.supportedPlaybackSpeedsField = value;
            }
        }

        public Fraction maxPlaybackSpeedForward
        {
            get
            {
                return this.maxPlaybackSpeedForwardField;
            }
            set
            {
                this.maxPlaybackSpeedForwardField = value;
            }
        }

        public Fraction maxPlaybackSpeedReverse
        {
            get
            {
                return this.maxPlaybackSpeedReverseField;
            }
            set
            {
                this.maxPlaybackSpeedReverseField = value;
            }
        }

        public Fraction minPlaybackSpeedForward
        {
            get
            {
                return this.minPlaybackSpeedForwardField;
            }
            set
            {
                this.minPlaybackSpeedForwardField = value;
            }
        }

        public Fraction minPlaybackSpeedReverse
        {
            get
            {
                return this.minPlaybackSpeedReverseField;
            }
            set
            {
                this.minPlaybackSpeedReverseField = value;
            }
        }

        public bool supportDeInterlace
        {
            get
            {
                return this.supportDeInterlaceField;
            }
            set
            {
                this.supportDeInterlaceField = value;
            }
        }

        public bool supportFieldMode
        {
            get
            {
                return this.supportfieldmode;
            }
            set
            {
                this.supportfieldmode = value;
            }
        }

        public bool supportLoop
        {
            get
            {
                return this.supportLoopField;
            }
            set
            {
                this.supportLoopField = value;
            }
        }

        public bool supportAnalogPTZ
        {
            get
            {
                return this.supportAnalogPTZField;
            }
            set
            {
                this.supportAnalogPTZField = value;
            }
        }

        public bool supportClipExport
        {
            get
            {
                return this.supportClipExportField;
            }
            set
            {
                supportClipExportField = value;
            }
        }

        public bool supportFocus
        {
            get
            {
                return this.supportFocusField;
            }
            set
            {
                this.supportFocusField = value;
            }
        }

        public bool supportIris
        {
            get
            {
                return this.supportIrisField;
            }
            set
            {
                this.supportIrisField = value;
            }
        }

        public bool supportPlayTimePreservationAfterSync
        {
            get { return this.supportPlayTimePreservation; }
            set { this.supportPlayTimePreservation = value; }
        }

        public bool supportDSTPlayback
        {
            get { return this.supportDSTVideoPlayback; }
            set { this.supportDSTVideoPlayback = value; }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class PlaybackSpeeds
    {

        private Fraction[] playbackSpeedField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable = false)]
        public Fraction[] playbackSpeed
        {
            get
            {
                return this.playbackSpeedField;
            }
            set
            {
                this.playbackSpeedField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public class streamDeviceConnectionParameters
    {

        private string addressField;

        private string secondaryAddressField;

        private string usernameField;

        private string passwordField;

        private string domainField;

        private bool domainFieldSpecified;

        private int iOHTTPPortField;

        private bool iOHTTPPortFieldSpecified;

        private ulong licensebitsField;

        private KeyValue[] featuresField;

        /// <remarks/>
        public string address
        {
            get
            {
                return this.addressField;
            }
            set
            {
                this.addressField = value;
            }
        }

        /// <remarks/>
        public string secondaryAddress
        {
            get
            {
                return this.secondaryAddressField;
            }
            set
            {
                this.secondaryAddressField = value;
            }
        }

        /// <remarks/>
        public string username
        {
            get
            {
                return this.usernameField;
            }
            set
            {
                this.usernameField = value;
            }
        }

        /// <remarks/>
        public string password
        {
            get
            {
                return this.passwordField;
            }
            set
            {
                this.passwordField = value;
            }
        }

        /// <remarks/>
        public string domain
        {
            get
            {
                return this.domainField;
            }
            set
            {
                this.domainField = value;
                this.domainFieldSpecified = true;
            }
        }

        /// <remarks/>
        public int IOHTTPPort
        {
            get
            {
                return this.iOHTTPPortField;
            }
            set
            {
                this.iOHTTPPortField = value;
                this.iOHTTPPortFieldSpecified = true;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IOHTTPPortSpecified
        {
            get
            {
                return this.iOHTTPPortFieldSpecified;
            }
            set
            {
                this.iOHTTPPortFieldSpecified = value;
            }
        }

        /// <remarks/>
        public ulong licensebits
        {
            get
            {
                return this.licensebitsField;
            }
            set
            {
                this.licensebitsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Feature", IsNullable = false)]
        public KeyValue[] Features
        {
            get
            {
                return this.featuresField;
            }
            set
            {
                this.featuresField = value;
            }
        }
    }

    public class ItemCollection
    {

        private string ItemNameField;

        private string ItemValueField;

        /// <remarks/>
        public string ItemName
        {
            get
            {
                return this.ItemNameField;
            }
            set
            {
                this.ItemNameField = value;
            }
        }

        /// <remarks/>
        public string ItemValue
        {
            get
            {
                return this.ItemValueField;
            }
            set
            {
                this.ItemValueField = value;
            }
        }
    }


    /// <remarks/>
    [System.SerializableAttribute()]
    public class RenderingEventMsg : IRenderingEventMsg
    {

        private RenderingEventTypes typeField;

        private RenderingEventID eventIdField;

        private uint sourceIDField;

        private uint sourceParentIDField;

        private string eventParam1Field;

        private string eventParam2Field;

        private string messageField;

        private bool bIsRecoverableField;
        private bool bIsRecoverableFieldSpecified;

        [XmlIgnore]
        public RenderingEventTypes RenderingEventType
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [XmlIgnore]
        public RenderingEventID RenderingEventId
        {
            get
            {
                return this.eventIdField;
            }
            set
            {
                this.eventIdField = value;
            }
        }

        public RenderingEventTypes type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        /// <remarks/>
        public RenderingEventID eventId
        {
            get
            {
                return this.eventIdField;
            }
            set
            {
                this.eventIdField = value;
            }
        }

        /// <remarks/>
        public string message
        {
            get
            {
                return this.messageField;
            }
            set
            {
                this.messageField = value;
            }
        }

        /// <remarks/>
        public uint sourceID
        {
            get
            {
                return this.sourceIDField;
            }
            set
            {
                this.sourceIDField = value;
            }
        }

        /// <remarks/>
        public uint sourceParentID
        {
            get
            {
                return this.sourceParentIDField;
            }
            set
            {
                this.sourceParentIDField = value;
            }
        }

        /// <remarks/>
        public string eventParam1
        {
            get
            {
                return this.eventParam1Field;
            }
            set
            {
                this.eventParam1Field = value;
            }
        }

        /// <remarks/>
        public string eventParam2
        {
            get
            {
                return this.eventParam2Field;
            }
            set
            {
                this.eventParam2Field = value;
            }
        }

        public bool IsRecoverable
        {
            get
            {
                return this.bIsRecoverableField;
            }
            set
            {
                this.bIsRecoverableFieldSpecified = true;
                this.bIsRecoverableField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool bIsRecoverableSpecified
        {
            get
            {
                return this.bIsRecoverableFieldSpecified;
            }
            set
            {
                this.bIsRecoverableFieldSpecified = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RenderingEventSource
    {
        private ulong deviceIdField;

        private ulong renderIdField;

        private ulong clipManagerIdField;

        private ulong clipRenderIdField;

        private ulong clipExportIdField;

        public ulong DeviceId
        {
            get
            {
                return this.deviceIdField;
            }
            set
            {
                this.deviceIdField = value;
            }
        }

        public ulong RenderId
        {
            get
            {
                return this.renderIdField;
            }
            set
            {
                this.renderIdField = value;
            }
        }

        public ulong ClipManagerId
        {
            get
            {
                return this.clipManagerIdField;
            }
            set
            {
                this.clipManagerIdField = value;
            }
        }

        public ulong ClipRenderId
        {
            get
            {
                return this.clipRenderIdField;
            }
            set
            {
                this.clipRenderIdField = value;
            }
        }


        public ulong ClipExportId
        {
            get
            {
                return this.clipExportIdField;
            }
            set
            {
                this.clipExportIdField = value;
            }
        }

    }
}
