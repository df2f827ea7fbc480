using System;
using System.Xml.Serialization;

namespace Sybenex.ServiceAgent.Types.XML
{
    [Serializable]
    public class AnnotationRendererInitParameters
    {
        private string mPassword = "";
        private string mUserName = "";
        
        private bool mIsIntegralComponent;
        private bool mIsStanAloneAnalyticsServerComponent;
        private bool mIsAnalyticsEnabled;
        private string mServerIPAddress = "";

        public bool IsAnalyticsEnabled
        {
            get { return mIsAnalyticsEnabled; }
            set { mIsAnalyticsEnabled = value; }
        }

        public bool IsStanAloneAnalyticsServerComponent
        {
            get { return mIsStanAloneAnalyticsServerComponent; }
            set { mIsStanAloneAnalyticsServerComponent = value; }
        }

        public bool IsAnalyticsIntegralToDevice
        {
            get { return mIsIntegralComponent; }
            set { mIsIntegralComponent = value; }
        }

        public string Password
        {
            get { return mPassword; }
            set { mPassword = value; }
        }
        public string Username
        {
            get { return mUserName; }
            set { mUserName = value; }
        }
        public string ServerIpAddress
        {
            get { return mServerIPAddress; }
            set { mServerIPAddress = value; }
        }
    }

    [Serializable]
    public class PrivacyPicParameters
    {
        private float _pan1;
        private float _tilt1;
        private float _pan2;
        private float _tilt2;
        private float _pan3;
        private float _tilt3;
        private float _pan4;
        private float _tilt4;

        public float Pan1
        {
            get { return _pan1; }
            set { _pan1 = value; }
        }

        public float Tilt1
        {
            get { return _tilt1; }
            set { _tilt1 = value; }
        }

        public float Pan2
        {
            get { return _pan2; }
            set { _pan2 = value; }
        }

        public float Tilt2
        {
            get { return _tilt2; }
            set { _tilt2 = value; }
        }

        public float Pan3
        {
            get { return _pan3; }
            set { _pan3 = value; }
        }

        public float Tilt3
        {
            get { return _tilt3; }
            set { _tilt3 = value; }
        }

        public float Pan4
        {
            get { return _pan4; }
            set { _pan4 = value; }
        }

        public float Tilt4
        {
            get { return _tilt4; }
            set { _tilt4 = value; }
        }
    }

    [Serializable]
    public class QuadModePTZValues
    {
        private float _pan1;
        private float _tilt1;
        private float _pan2;
        private float _tilt2;
        private float _pan3;
        private float _tilt3;
        private float _pan4;
        private float _tilt4;
        private float _zoom1;
        private float _zoom2;
        private float _zoom3;
        private float _zoom4;

        public float Pan1
        {
            get { return _pan1; }
            set { _pan1 = value; }
        }

        public float Tilt1
        {
            get { return _tilt1; }
            set { _tilt1 = value; }
        }

        public float Pan2
        {
            get { return _pan2; }
            set { _pan2 = value; }
        }

        public float Tilt2
        {
            get { return _tilt2; }
            set { _tilt2 = value; }
        }

        public float Pan3
        {
            get { return _pan3; }
            set { _pan3 = value; }
        }

        public float Tilt3
        {
            get { return _tilt3; }
            set { _tilt3 = value; }
        }

        public float Pan4
        {
            get { return _pan4; }
            set { _pan4 = value; }
        }

        public float Tilt4
        {
            get { return _tilt4; }
            set { _tilt4 = value; }
        }

        public float Zoom1
        {
            get { return _zoom1; }
            set { _zoom1 = value; }
        }

        public float Zoom2
        {
            get { return _zoom2; }
            set { _zoom2 = value; }
        }

        public float Zoom3
        {
            get { return _zoom3; }
            set { _zoom3 = value; }
        }

        public float Zoom4
        {
            get { return _zoom4; }
            set { _zoom4 = value; }
        }
    }

    [Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="RenderingXSD.xsd")]
    public static class PlaybackDirection
    {
        public static string REVERSE = "REVERSE";
        public static string FORWARD = "FORWARD";
        public static string SMOOTH_REVERSE = "SMOOTH_REVERSE";
    }


    [Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "RenderingXSD.xsd")]
    public static class RetrievalType
    {
        public static string PLAYBACK = "PLAYBACK";
        public static string DOWNLOAD = "DOWNLOAD";
        public static string LIVE = "LIVE";
    }

    [Serializable]
    public class DeviceRendererInitParameters
    {

    	public RenderingOption renderingOption {
    		get {
    			return this.renderingOptionField;
    		}
    		set {
    			this.renderingOptionField = value;
    		}
    	}

    	public ulong displayWindowHandle {
    		get {
    			return this.displayWindowHandleField;
    		}
    		set {
    			this.displayWindowHandleField = value;
    		}
    	}

    	public bool colorCorrectionOption {
    		get {
    			return this.colorCorrectionOptionField;
    		}
    		set {
    			this.colorCorrectionOptionField = value;
    		}
    	}

    	public openRetrievalStreamParameters openRetrievalStreamParameters {
    		get {
    			return this.openRetrievalStreamParametersField;
    		}
    		set {
    			this.openRetrievalStreamParametersField = value;
    		}
    	}

        private RenderingOption renderingOptionField;
        private ulong displayWindowHandleField;
        private bool colorCorrectionOptionField;
        private openRetrievalStreamParameters openRetrievalStreamParametersField;

        private int cameraUniqueKey;
        private AnnotationRendererInitParameters annotationInitParameters;

        private int dewarpType;
        private int campos;
        private int viewtype;
        private string lensid;

        private bool hasprivacy;
        private string privacyparams;

        private bool hasQuadValues;
        private string mQuadPTZvalues;

        public bool HasQuadPTZValues
        {
            get { return hasQuadValues; }
            set { hasQuadValues = value; }
        }

        public string QuadPTZValues
        {
            get { return mQuadPTZvalues; }
            set { mQuadPTZvalues = value; }
        }
        
        public AnnotationRendererInitParameters AnnotationInitParams
        {
            get { return annotationInitParameters; }
            set { annotationInitParameters = value; }
        }

    	public int CameraUniqueKey
    	{
    		get { return cameraUniqueKey; }
    		set { cameraUniqueKey = value; }
    	}

        public int CamPos
        {
            get { return campos; }
            set { campos = value; }
        }

        public int DewarpType
        {
            get { return dewarpType; }
            set { dewarpType = value; }
        }

        public int ViewType
        {
            get { return viewtype; }
            set { viewtype = value; }
        }
        public string LensID
        {
            get { return lensid; }
            set { lensid = value; }
        }

        public bool HasPrivacy
        {
            get { return hasprivacy; }
            set { hasprivacy = value; }
        }
        public string PrivacyParams
        {
            get { return privacyparams; }
            set { privacyparams = value; }
        }

        public bool OutProcRendering { get; set; }
    }

    [Serializable]
    public class openRetrievalStreamParameters
    {
        private string clipIdField;

        private string videoSourceField;

        private System.DateTime startTimeField;

        private bool startTimeFieldSpecified;

        private System.DateTime endTimeField;

        private bool endTimeFieldSpecified;

        private bool pausedField;

        private bool pausedFieldSpecified;

        private string playbackDirectionField;

        private bool playbackDirectionFieldSpecified;

        private long positionField;

        private bool positionFieldSpecified;

        private System.DateTime dateTimePositionField;

        private bool dateTimePositionFieldSpecified;

        private Fraction playbackSpeedField;

        private bool playbackSpeedFieldSpecified;

        private string retrievalTypeField;

        private bool retrievalTypeFieldSpecified;

        private KeyValue[] featuresField;

        private BitRate bitRateField;

        private bool bitRateFieldSpecified;

        private bool skipVideoGapsField;

        private bool skipVideoGapsFieldSpecified;

        private Resolution resolutionField;

        private bool resolutionFieldSpecified;

        private string videoStandardField;

        private bool videoStandardFieldSpecified;

        private bool LoopField;

    	private long displayWindowHandleField;

    	private RenderingOption renderingOptionField;

        private RemoteStreamInitParams _remoteStreamInitParams;
        public string clipId
        {
            get
            {
                return this.clipIdField;
            }
            set
            {
                this.clipIdField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string videoSource
        {
            get
            {
                return this.videoSourceField;
            }
            set
            {
                this.videoSourceField = value;
            }
        }

        public System.DateTime startTime
        {
            get
            {
                return this.startTimeField;
            }
            set
            {
                this.startTimeField = value;
                this.startTimeSpecified = true;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool startTimeSpecified
        {
            get
            {
                return this.startTimeFieldSpecified;
            }
            set
            {
                this.startTimeFieldSpecified = value;
            }
        }

        public System.DateTime endTime
        {
            get
            {
                return this.endTimeField;
            }
            set
            {
                this.endTimeField = value;
                this.endTimeFieldSpecified = true;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool endTimeSpecified
        {
            get
            {
                return this.endTimeFieldSpecified;
            }
            set
            {
                this.endTimeFieldSpecified = value;
            }
        }

        public bool paused
        {
            get
            {
                return this.pausedField;
            }
            set
            {
                this.pausedField = value;
                this.pausedFieldSpecified = true;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pausedSpecified
        {
            get
            {
                return this.pausedFieldSpecified;
            }
            set
            {
                this.pausedFieldSpecified = value;
            }
        }

        public string playbackDirection
        {
            get
            {
                return this.playbackDirectionField;
            }
            set
            {
                this.playbackDirectionField = value;
                this.playbackDirectionFieldSpecified = true;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool playbackDirectionSpecified
        {
            get
            {
                return this.playbackDirectionFieldSpecified;
            }
            set
            {
                this.playbackDirectionFieldSpecified = value;
            }
        }

        public long position
        {
            get
            {
                return this.positionField;
            }
            set
            {
                this.positionField = value;
                this.positionFieldSpecified = true;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool positionSpecified
        {
            get
            {
                return this.positionFieldSpecified;
            }
            set
            {
                this.positionFieldSpecified = value;
            }
        }

        public System.DateTime dateTimePosition
        {
            get
            {
                return this.dateTimePositionField;
            }
            set
            {
                this.dateTimePositionField = value;
                this.dateTimePositionFieldSpecified = true;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dateTimePositionSpecified
        {
            get
            {
                return this.dateTimePositionFieldSpecified;
            }
            set
            {
                this.dateTimePositionFieldSpecified = value;
            }
        }

        public Fraction playbackSpeed
        {
            get
            {
                return this.playbackSpeedField;
            }
            set
            {
                this.playbackSpeedField = value;
                this.playbackSpeedFieldSpecified = true;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool playbackSpeedSpecified
        {
            get
            {
                return this.playbackSpeedFieldSpecified;
            }
            set
            {
                this.playbackSpeedFieldSpecified = value;
            }
        }

        public string retrievalType
        {
            get
            {
                return this.retrievalTypeField;
            }
            set
            {
                this.retrievalTypeField = value;
                this.retrievalTypeFieldSpecified = true;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool retrievalTypeSpecified
        {
            get
            {
                return this.retrievalTypeFieldSpecified;
            }
            set
            {
                this.retrievalTypeFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Feature", IsNullable=false)]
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

        public BitRate bitRate
        {
            get
            {
                return this.bitRateField;
            }
            set
            {
                this.bitRateField = value;
                this.bitRateFieldSpecified = true;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool bitRateSpecified
        {
            get
            {
                return this.bitRateFieldSpecified;
            }
            set
            {
                this.bitRateFieldSpecified = value;
            }
        }

        public bool skipVideoGaps
        {
            get
            {
                return this.skipVideoGapsField;
            }
            set
            {
                this.skipVideoGapsField = value;
                this.skipVideoGapsFieldSpecified = true;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool skipVideoGapsSpecified
        {
            get
            {
                return this.skipVideoGapsFieldSpecified;
            }
            set
            {
                this.skipVideoGapsFieldSpecified = value;
            }
        }

        public bool loop
        {
            get
            {
                return this.LoopField;
            }
            set
            {
                this.LoopField = value;
            }
        }

        public RenderingOption renderingOption
        {
            get
            {
                return this.renderingOptionField;
            }
            set
            {
                this.renderingOptionField = value;
            }
        }

        public long displayWindowHandle
        {
            get
            {
                return this.displayWindowHandleField;
            }
            set
            {
                this.displayWindowHandleField = value;
            }
        }

        public Resolution resolution
        {
            get
            {
                return this.resolutionField;
            }
            set
            {
                this.resolutionField = value;
                this.resolutionSpecified = true;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool resolutionSpecified
        {
            get
            {
                return this.resolutionFieldSpecified;
            }
            set
            {
                this.resolutionFieldSpecified = value;
            }
        }

        public string videoStandard
        {
            get
            {
                return this.videoStandardField;
            }
            set
            {
                this.videoStandardField = value;
                this.videoStandardSpecified = true;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool videoStandardSpecified
        {
            get
            {
                return this.videoStandardFieldSpecified;
            }
            set
            {
                this.videoStandardFieldSpecified = value;
            }
        }

        public RemoteStreamInitParams remoteStreamInitParams
        {
            get { return _remoteStreamInitParams; }
            set { _remoteStreamInitParams = value; }
        }
    }

    [Serializable]
    public class retrievalStreamParameters {
    	
    	[System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
    	public string videoSource
    	{
    		get
    		{
    			return this.videoSourceField;
    		}
    		set
    		{
    			this.videoSourceField = value;
    		}
    	}

    	public bool paused
    	{
    		get
    		{
    			return this.pausedField;
    		}
    		set
    		{
    			this.pausedField = value;
    			this.pausedSpecified = true;
    		}
    	}
    	[System.Xml.Serialization.XmlIgnoreAttribute()]
    	public bool pausedSpecified
    	{
    		get
    		{
    			return this.pausedFieldSpecified;
    		}
    		set
    		{
    			this.pausedFieldSpecified = value;
    		}
    	}

    	public string playbackDirection
    	{
    		get
    		{
    			return this.playbackDirectionField;
    		}
    		set
    		{
    			this.playbackDirectionField = value;
    			this.playbackDirectionSpecified = true;
    		}
    	}
    	[System.Xml.Serialization.XmlIgnoreAttribute()]
    	public bool playbackDirectionSpecified
    	{
    		get
    		{
    			return this.playbackDirectionFieldSpecified;
    		}
    		set
    		{
    			this.playbackDirectionFieldSpecified = value;
    		}
    	}

    	public long position
    	{
    		get
    		{
    			return this.positionField;
    		}
    		set
    		{
    			this.positionField = value;
    			this.positionSpecified = true;
    		}
    	}
    	[System.Xml.Serialization.XmlIgnoreAttribute()]
    	public bool positionSpecified
    	{
    		get
    		{
    			return this.positionFieldSpecified;
    		}
    		set
    		{
    			this.positionFieldSpecified = value;
    		}
    	}

    	public System.DateTime dateTimePosition
    	{
    		get
    		{
    			return this.dateTimePositionField;
    		}
    		set
    		{
    			this.dateTimePositionField = value;
    			this.dateTimePositionSpecified = true;
    		}
    	}
    	[System.Xml.Serialization.XmlIgnoreAttribute()]
    	public bool dateTimePositionSpecified
    	{
    		get
    		{
    			return this.dateTimePositionFieldSpecified;
    		}
    		set
    		{
    			this.dateTimePositionFieldSpecified = value;
    		}
    	}

    	public Fraction playbackSpeed
    	{
    		get
    		{
    			return this.playbackSpeedField;
    		}
    		set
    		{
    			this.playbackSpeedField = value;
    			this.playbackSpeedSpecified = true;
    		}
    	}
    	[System.Xml.Serialization.XmlIgnoreAttribute()]
    	public bool playbackSpeedSpecified
    	{
    		get
    		{
    			return this.playbackSpeedFieldSpecified;
    		}
    		set
    		{
    			this.playbackSpeedFieldSpecified = value;
    		}
    	}

    	public string retrievalType
    	{
    		get
    		{
    			return this.retrievalTypeField;
    		}
    		set
    		{
    			this.retrievalTypeField = value;
    			this.retrievalTypeSpecified = true;
    		}
    	}
    	[System.Xml.Serialization.XmlIgnoreAttribute()]
    	public bool retrievalTypeSpecified
    	{
    		get
    		{
    			return this.retrievalTypeFieldSpecified;
    		}
    		set
    		{
    			this.retrievalTypeFieldSpecified = value;
    		}
    	}

    	public BitRate bitRate
    	{
    		get
    		{
    			return this.bitRateField;
    		}
    		set
    		{
    			this.bitRateField = value;
    			this.bitRateSpecified = true;
    		}
    	}
    	[System.Xml.Serialization.XmlIgnoreAttribute()]
    	public bool bitRateSpecified
    	{
    		get
    		{
    			return this.bitRateFieldSpecified;
    		}
    		set
    		{
    			this.bitRateFieldSpecified = value;
    		}
    	}

    	private string videoSourceField;
    	private bool pausedField;
    	private bool pausedFieldSpecified;
    	private string playbackDirectionField;
    	private bool playbackDirectionFieldSpecified;
    	private long positionField;
    	private bool positionFieldSpecified;
    	private System.DateTime dateTimePositionField;
    	private bool dateTimePositionFieldSpecified;
    	private Fraction playbackSpeedField;
    	private bool playbackSpeedFieldSpecified;
    	private string retrievalTypeField;
    	private bool retrievalTypeFieldSpecified;
    	private BitRate bitRateField;
    	private bool bitRateFieldSpecified;
	}

    [Serializable]
    public class liveStreamParameters
    {

    	[System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
    	public string videoSource
    	{
    		get
    		{
    			return this.videoSourceField;
    		}
    		set
    		{
    			this.videoSourceField = value;
    		}
    	}

    	public BitRate bitRate
    	{
    		get
    		{
    			return this.bitRateField;
    		}
    		set
    		{
    			this.bitRateField = value;
    		}
    	}

    	public Resolution resolution
    	{
    		get
    		{
    			return this.resolutionField;
    		}
    		set
    		{
    			this.resolutionField = value;
    		}
    	}

    	public string videoStandard
    	{
    		get
    		{
    			return this.videoStandardField;
    		}
    		set
    		{
    			this.videoStandardField = value;
    		}
    	}

    	[System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
    	public string compressionFactor
    	{
    		get
    		{
    			return this.compressionFactorField;
    		}
    		set
    		{
    			this.compressionFactorField = value;
    		}
    	}

    	public string compressionType
    	{
    		get
    		{
    			return this.compressionTypeField;
    		}
    		set
    		{
    			this.compressionTypeField = value;
    		}
    	}

    	public uint gopRate
    	{
    		get
    		{
    			return this.gopRateField;
    		}
    		set
    		{
    			this.gopRateField = value;
    		}
    	}

    	public bool audioEnabled
    	{
    		get
    		{
    			return this.audioEnabledField;
    		}
    		set
    		{
    			this.audioEnabledField = value;
    			this.audioEnabledSpecified = true;
    		}
    	}
    	[System.Xml.Serialization.XmlIgnoreAttribute()]
    	public bool audioEnabledSpecified
    	{
    		get
    		{
    			return this.audioEnabledFieldSpecified;
    		}
    		set
    		{
    			this.audioEnabledFieldSpecified = value;
    		}
    	}

    	public bool monochrome
    	{
    		get
    		{
    			return this.monochromeField;
    		}
    		set
    		{
    			this.monochromeField = value;
    			this.monochromeSpecified = true;
    		}
    	}
    	[System.Xml.Serialization.XmlIgnoreAttribute()]
    	public bool monochromeSpecified
    	{
    		get
    		{
    			return this.monochromeFieldSpecified;
    		}
    		set
    		{
    			this.monochromeFieldSpecified = value;
    		}
    	}

    	public bool supportsAspectRatioCorrection
    	{
    		get
    		{
    			return this.supportsAspectRatioCorrectionField;
    		}
    		set
    		{
    			this.supportsAspectRatioCorrectionField = value;
    			this.supportsAspectRatioCorrectionSpecified = true;
    		}
    	}
    	[System.Xml.Serialization.XmlIgnoreAttribute()]
    	public bool supportsAspectRatioCorrectionSpecified
    	{
    		get
    		{
    			return this.supportsAspectRatioCorrectionFieldSpecified;
    		}
    		set
    		{
    			this.supportsAspectRatioCorrectionFieldSpecified = value;
    		}
    	}

    	[System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
    	public string frameMode
    	{
    		get
    		{
    			return this.frameModeField;
    		}
    		set
    		{
    			this.frameModeField = value;
    		}
    	}

    	private string videoSourceField;
    	private BitRate bitRateField;
    	private Resolution resolutionField;
    	private string videoStandardField;
    	private string compressionFactorField;
    	private string compressionTypeField;
    	private uint gopRateField;
    	private bool audioEnabledField;
    	private bool audioEnabledFieldSpecified;
    	private bool monochromeField;
    	private bool monochromeFieldSpecified;
    	private bool supportsAspectRatioCorrectionField;
    	private bool supportsAspectRatioCorrectionFieldSpecified;
    	private string frameModeField;
	}

    [Serializable]
    public class BitRate
    {
    	public uint frameRate
    	{
    		get
    		{
    			return this.frameRateField;
    		}
    		set
    		{
    			this.frameRateField = value;
    			this.frameRateSpecified = true;
    		}
    	}
    	[System.Xml.Serialization.XmlIgnoreAttribute()]
    	public bool frameRateSpecified
    	{
    		get
    		{
    			return this.frameRateFieldSpecified;
    		}
    		set
    		{
    			this.frameRateFieldSpecified = value;
    		}
    	}

    	public uint maximumBandwidth
    	{
    		get
    		{
    			return this.maximumBandwidthField;
    		}
    		set
    		{
    			this.maximumBandwidthField = value;
    			this.maximumBandwidthSpecified = true;
    		}
    	}
    	[System.Xml.Serialization.XmlIgnoreAttribute()]
    	public bool maximumBandwidthSpecified
    	{
    		get
    		{
    			return this.maximumBandwidthFieldSpecified;
    		}
    		set
    		{
    			this.maximumBandwidthFieldSpecified = value;
    		}
    	}

    	public uint iFrameRate
    	{
    		get
    		{
    			return this.iFrameRateField;
    		}
    		set
    		{
    			this.iFrameRateField = value;
    			this.iFrameRateSpecified = true;
    		}
    	}
    	[System.Xml.Serialization.XmlIgnoreAttribute()]
    	public bool iFrameRateSpecified
    	{
    		get
    		{
    			return this.iFrameRateFieldSpecified;
    		}
    		set
    		{
    			this.iFrameRateFieldSpecified = value;
    		}
    	}
        private uint frameRateField;
        private bool frameRateFieldSpecified;
        private uint maximumBandwidthField;
        private bool maximumBandwidthFieldSpecified;
        private uint iFrameRateField;
        private bool iFrameRateFieldSpecified;
    }
    
    [Serializable]
    public class Resolution
    {
    	public uint width
    	{
    		get
    		{
    			return this.widthField;
    		}
    		set
    		{
    			this.widthField = value;
    		}
    	}

    	public uint height
    	{
    		get
    		{
    			return this.heightField;
    		}
    		set
    		{
    			this.heightField = value;
    		}
    	}

    	private uint widthField;
    	private uint heightField;
	}

    [Serializable]
    public static class VideoStandard
    {
        public static string PAL = "PAL";
        public static string NTSC = "NTSC";
    }
           
    [Serializable]
    public static class CompressionType
    {
        public static string MJPG = "MJPG";
        public static string MPEG2 = "MPEG2";
        public static string MPEG4 = "MPEG4";
        public static string Other = "other";
    }

    [Serializable]
	public class Fraction {

    	private int enumeratorField = 1;
    	private int denominatorField = 1;
    	private bool denominatorFieldSpecified;

    	public int enumerator
    	{
    		get
    		{
    			return this.enumeratorField;
    		}
    		set
    		{
    			this.enumeratorField = value;
    		}
    	}

    	public int denominator
    	{
    		get
    		{
    			return this.denominatorField;
    		}
    		set
    		{
    			this.denominatorField = value;
    			this.denominatorSpecified = true;
    		}
    	}
    	[System.Xml.Serialization.XmlIgnoreAttribute()]
    	public bool denominatorSpecified
    	{
    		get
    		{
    			return this.denominatorFieldSpecified;
    		}
    		set
    		{
    			this.denominatorFieldSpecified = value;
    		}
    	}
	}

    [Serializable]
    public class clipExportInitParams
    {
    	public string clipId
    	{
    		get
    		{
    			return this.clipIdField;
    		}
    		set
    		{
    			this.clipIdField = value;
    		}
    	}
    	
    	[System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
    	public string videoSource
    	{
    		get
    		{
    			return this.videoSourceField;
    		}
    		set
    		{
    			this.videoSourceField = value;
    		}
    	}

    	public System.DateTime startTime
    	{
    		get
    		{
    			return this.startTimeField;
    		}
    		set
    		{
    			this.startTimeField = value;
    		}
    	}

    	public System.DateTime endTime
    	{
    		get
    		{
    			return this.endTimeField;
    		}
    		set
    		{
    			this.endTimeField = value;
    		}
    	}

    	public string clipFileFullPath
    	{
    		get
    		{
    			return this.clipFileFullPathField;
    		}
    		set
    		{
    			this.clipFileFullPathField = value;
    		}
    	}

    	public enumClipVideoFormat clipFormat
    	{
    		get
    		{
    			return this.clipFormatField;
    		}
    		set
    		{
    			this.clipFormatField = value;
    		}
    	}

    	public bool writeTimestamp
    	{
    		get
    		{
    			return this.writeTimestampField;
    		}
    		set
    		{
    			this.writeTimestampField = value;
    		}
    	}

    	public string customClipFormat
    	{
    		get
    		{
    			return this.customClipFormatField;
    		}
    		set
    		{
    			this.customClipFormatField = value;
    		}
    	}

    	[System.Xml.Serialization.XmlArrayItemAttribute("Feature", IsNullable=false)]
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

    	public string OperatorComment
    	{
    		get
    		{
    			return this.OperatorCommentField;
    		}
    		set
    		{
    			this.OperatorCommentField = value;
    		}
    	}

    	private string clipIdField;
    	
    	private string videoSourceField;
    	
    	private System.DateTime startTimeField;
    	
    	private System.DateTime endTimeField;
    	
    	private string clipFileFullPathField;
    	
    	private enumClipVideoFormat clipFormatField;
    	
    	private bool writeTimestampField;
    	
    	private string customClipFormatField;
    	
    	private KeyValue[] featuresField;

        private string OperatorCommentField;

        private RemoteStreamInitParams _remoteStreamInitParams;
        public RemoteStreamInitParams remoteStreamInitParams
        {
            get { return _remoteStreamInitParams; }
            set { _remoteStreamInitParams = value; }
        }
    }

    [Serializable]
    public class RemoteStreamInitParams
    {
        public string MasterID
        {
            get { return _masterID ; }
            set { _masterID = value; }
        }

        public string MasterType
        {
            get { return _masterType; }
            set { _masterType = value; }
        }

        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        private KeyValue[] _arrKeyVal;
        public KeyValue[] Features
        {
            get { return _arrKeyVal; }
            set { _arrKeyVal = value; }
        }

        private string _masterID = string.Empty;
        private string _masterType = string.Empty;
        private string _address = string.Empty;
    }
}
