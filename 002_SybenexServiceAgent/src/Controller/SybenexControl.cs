/*
 * Turns keyboard-style requests from COM or managed clients into calls on one ManageController:
 * switching, camera moves, sequences, recorders, macros, raw commands and events. Most operation
 * methods check their arguments, build a small structMessage array with a command code in lCommand
 * and a number in lSourceNum, pass it to ManageController.ExecuteCommand and return its TRESULT.
 * The others forward a string, line number, operation ID or event object to their own controller
 * method. Initialize must run first: it creates the logger and the controller, and hands
 * UpdateKeyboardID to the controller so it can push the keyboard ID back. Before Initialize, or
 * after CleanUp, objController is null, so each operation throws inside its own try block and
 * returns that method's failure code instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Data;

using Sybenex.Runtime.Types;
using Sybenex.Utilities;
using Sybenex.ServiceAgent.Common;
using Sybenex.ServiceAgent.Types;
using Sybenex.ServiceAgent.SystemService;
using Sybenex.Common.Types;

namespace Sybenex.ServiceAgent.Controller
{
    #region SybenexControl class definition
    /// <summary>
    /// Exposed to COM, and COM clients receive events through ISybenexControlCallback. The methods
    /// marked ComVisible(false) that take delegates are reachable only from managed callers.
    /// </summary>
    [ComVisible(true)]
    [Guid("4FE29CE2-8306-4714-8905-E5FD41E1E329")]
    [ComSourceInterfaces(typeof(ISybenexControlCallback))]
    public class SybenexControl : ISybenexControl
    {
        #region PRIVATE_DATA_MEMBERS
        /// <summary>
        /// Name given to the logger in Initialize.
        /// </summary>
        private const string m_strClassName = "SybenexControl";
        private const string m_strColon    = ":";  // ":" delimiter

        /// <summary>
        /// The single controller every operation goes through. Initialize replaces it and CleanUp
        /// sets it back to null.
        /// </summary>
        private ManageController objController;
        /// <summary>
        /// Created by Initialize and released by CleanUp. While it is null, Log writes to Trace
        /// instead.
        /// </summary>
        private ISybenexLogger m_objLogger;
        /// <summary>
        /// Written by Initialize and by the ClientID setter, and set to null again by CleanUp.
        /// </summary>
        private string m_strClientID;
        /// <summary>
        /// Stored by Initialize and cleared to null by CleanUp.
        /// </summary>
        private string m_strClientName;
        /// <summary>
        /// Starts at -1, and CleanUp puts it back to -1.
        /// </summary>
        private long m_lMonitorNumber = -1;
        /// <summary>
        /// Stays at -1 until the KeyboardID setter or the controller's UpdateKeyboardID callback
        /// writes it. CleanUp resets it to -1.
        /// </summary>
        private long m_lKeyboardID = -1;
        #endregion

        #region PRIVATE_EVENTS
        /// <summary>
        /// One delegate list is shared by every SybenexControl instance, so a handler subscribed
        /// through any instance is in the same static invocation list for all of them.
        /// </summary>
        public static event OnSybenexControlCallbackHandler OnSybenexControlCallback;
        #endregion

        #region Properties
        /// <summary>
        /// Get and set Client ID of Sybenex Control
        /// </summary>
        public string ClientID
        {
            // Returns whatever Initialize or the setter stored last, or null after CleanUp.
            get
            {
                return m_strClientID;
            }
            // Only replaces the stored string. Nothing is passed on to the controller.
            set
            {
                m_strClientID = value;
            }
        } // ClientID

        /// <summary>
        /// Get and set Keyboard ID of Sybenex Control
        /// </summary>
        long ISybenexControl.KeyboardID
        {
            // This is an explicit interface implementation, so it can only be reached through an
            // ISybenexControl reference, not through a variable typed as SybenexControl.
            get
            {
                // Gives -1 until the setter or the controller callback has written a value.
                return m_lKeyboardID;
            }
            set
            {
                // The setter and UpdateKeyboardID write the same field, so whichever runs later
                // wins.
                m_lKeyboardID = value;
            }
        } // KeyboardID
        #endregion
        /// <summary>
        /// Initialize resouces for Sybenex Control member functions 
        /// </summary>
        public TRESULT Initialize(string strClientID,
                                  string strClientName,
                                  ControllerConnectInfo objConnectInfo,
                                  string strKeyCodesXMLPath, 
                                  DataSet dsOperationKeycodeMap,
                                  DataSet dsVariableParamMap,
                                  int    iReconnectCount,
                                  int    iReconnectInterval,
                                  int    iSleepInterval,
                                  int    iConnectionTimeoutInterval)
        {
            // Every failure in here, including a null objConnectInfo, is caught and reported as
            // SYBENEX_ERROR_INSUFFICIENTRESOURCES rather than thrown to the COM caller.
            try
            {
                //Initialize Logger, after releasing the one of an earlier Initialize
                if (m_objLogger != null)
                {
                    // Releases the logger from an earlier Initialize before replacing it, so
                    // calling Initialize again does not just drop it.
                    m_objLogger.Cleanup();
                }
                // A fresh logger is made on every Initialize. Log calls after this point go to it
                // rather than to Trace.
                m_objLogger = new SybenexLogger();
                // The logger is named with the class-name constant before anything is logged
                // through it.
                m_objLogger.Initialize(m_strClassName);

                // The ENTER trace comes after the logger exists, so it reaches the new logger.
                Log("Initialize", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

                // Store client information
                m_strClientID     = strClientID;
                // Client ID and name are stored before the controller is built, so they stay set
                // even if a later step fails and returns early.
                m_strClientName   = strClientName;

                // Clean up save connection
                if (objController != null)
                {
                    // A controller left from an earlier Initialize is cleaned up first, so this
                    // instance never holds two at once.
                    objController.CleanUp();
                }
                // Clearing the field here means that if constructing the new ManageController
                // throws, the field holds null and not the old controller that was already cleaned
                // up.
                objController = null;

                // Create instance of ManageController
                objController = new ManageController();
                if (objController == null)
                {
                    return TRESULT.SYBENEX_ERROR_INVALIDDATA; 
                }

                // Intialize Controller information
                TRESULT tRetVal = objController.Initialize(objConnectInfo.IPAddress,
                                                            objConnectInfo.PortNumber,
                                                            strKeyCodesXMLPath, 
                                                            dsOperationKeycodeMap,
                                                            dsVariableParamMap,
                                                            iReconnectCount,
                                                            iReconnectInterval,
                                                            iSleepInterval,
                                                            iConnectionTimeoutInterval);

                // The controller's own failure code is passed straight back. The keyboard-ID
                // callback is then never subscribed, and objController still refers to the new
                // controller.
                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    return tRetVal;
                }

                // UpdateKeyboardID is handed to the controller as a delegate, and the controller
                // uses it to write into m_lKeyboardID. This is how KeyboardID can change without
                // the setter.
                tRetVal = objController.SubscribeNotifyKeyboardIDCB(UpdateKeyboardID);

                // A failed subscription is returned as the controller reported it, with the
                // controller left in place.
                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    return tRetVal;
                }


                // Success means both the controller's Initialize and the keyboard-ID subscription
                // returned SYBENEX_SUCCESS.
                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                // If the exception came before the new logger existed, Log sends this message to
                // Trace.
                Log("Initialize", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Initialization of SybenexControl failed :: " + e.Message);

                return TRESULT.SYBENEX_ERROR_INSUFFICIENTRESOURCES;
            }
        }

        /// <summary>
        /// Clean up all resources that are been initialized
        /// </summary>
        public TRESULT CleanUp()
        {
            // Returns the instance to its state before Initialize. A second call finds both
            // references null and only resets the plain fields.
            try
            {
                // Logged before the logger is released, so the entry still reaches it.
                Log("CleanUp", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE,"ENTER");
                // Cleaning up controller resouces
                if (objController != null)
                {
                    // Controller cleanup runs first. Once the field is null, every operation
                    // method fails through its catch block until Initialize runs again.
                    objController.CleanUp();
                    objController = null;
                }

                // The logger goes after the controller. From here on, Log writes to Trace.
                if (m_objLogger != null)
                {
                    m_objLogger.Cleanup();
                    m_objLogger = null;
                }
                // Fields go back to their starting values. The static OnSybenexControlCallback
                // list is not touched, so handlers added through SubscribeCallback stay
                // registered.
                m_strClientID = null;
                m_strClientName = null;
                m_lMonitorNumber = -1;
                m_lKeyboardID = -1;

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                // Trace is used directly because the exception may have come from the logger's own
                // Cleanup.
                System.Diagnostics.Trace.WriteLine("SybenexControl:CleanUp:" + e.Message);

                // A throw partway through skips the later steps. For example, if the controller's
                // CleanUp throws, objController is not nulled, the logger is not released and the
                // fields keep their values.
                return TRESULT.SYBENEX_ERROR_CLEANUPFAILED;
            }
        }

        /// <summary>
        /// This function is used to connect to the system.
        /// </summary>
        public TRESULT SingOn(long lKeyBoardID,
                              long lOperatorID,
                              string strPIN,
                              string strIPAddress,
                              string strPortNum)
        {
            // Log catches its own exceptions, so calling it outside the try block cannot throw.
            Log("SingOn", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE,"ENTER");
            try
            {
                // Initialize IP Adress and Port Number for Authenticating and Connecting to Sybenex System
                Log("SingOn", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG,"Before calling objController.Connect Workstation full name -> " + strIPAddress);

                // If Initialize has not succeeded, objController is null. The resulting exception
                // is caught and reported as SYBENEX_ERROR_LOGONFAILED. Convert.ToInt64 throws on a
                // non-numeric port string (also LOGONFAILED) and returns 0 for a null one.
                TRESULT tRetVal = objController.Connect(lKeyBoardID,
                                                        lOperatorID,
                                                        strPIN,
                                                        strIPAddress,
                                                        Convert.ToInt64(strPortNum));
                // The controller's code, such as a logon refusal, is returned unchanged.
                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                // The exception message is appended to the log text, and the caller gets only the
                // fixed code below.
                Log("SingOn", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Signon operation failed :: " + e.Message);

                return TRESULT.SYBENEX_ERROR_LOGONFAILED;
            }
        }

        /// <summary>
        /// This function is used to disconnect from system.
        /// </summary>
        public TRESULT SignOff(ref long lKeyBoardID,
                               long lOperatorID)
        {
            // As in SingOn, the ENTER trace is written before the try block.
            Log("SignOff", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");
            try
            {

                // lKeyBoardID is passed by reference all the way down. Whatever Disconnect writes
                // into it reaches the caller, even when Disconnect then returns a failure code.
                TRESULT tRetVal = objController.Disconnect(ref lKeyBoardID,
                                                            lOperatorID);
                // A non-success code from the controller is returned as is.
                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("SignOff", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "SignOff operation failed" + e.Message);
                // Any exception, including the null controller before Initialize, is reported as
                // SYBENEX_ERROR_LOGOFFFAILED.
                return TRESULT.SYBENEX_ERROR_LOGOFFFAILED;
            }
        }

        /// <summary>
        ///  This function is used to subscribe for different Sybenex control callback 
        /// </summary>
        [ComVisible(false)]
        public TRESULT SubscribeCallback(OnSybenexControlCallbackHandler dlgCtrlCbHandler)
        {
            // Registers a managed handler in two places: the static event shared by all instances,
            // and the current controller.
            Log("SubscribeCallback", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");
            try
            {
                // The handler joins the static list first. If the controller call below throws,
                // for example before Initialize, SYBENEX_ERROR_SUBSCRIBE_FAILED is returned but
                // the handler stays in the static list.
                OnSybenexControlCallback += dlgCtrlCbHandler;

                // The same delegate is also given to the controller's own subscription.
                objController.SubscribeCallback(dlgCtrlCbHandler);
            }
            catch (System.Exception e)
            {
                Log("SubscribeCallback", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, e.ToString());
                return TRESULT.SYBENEX_ERROR_SUBSCRIBE_FAILED;
            }
            // Success here means only that neither registration threw.
            return TRESULT.SYBENEX_SUCCESS;
        }

        /// <summary>
        /// This function is used unsubscribe for different Sybenex control callback 
        /// </summary>
        [ComVisible(false)]
        public TRESULT UnsubscribeCallback(OnSybenexControlCallbackHandler dlgCtrlCbHandler)
        {
            // Mirrors SubscribeCallback, removing the handler from the static event and then from
            // the controller.
            Log("UnsubscribeCallback", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");
            try
            {
                // Removing a delegate that is not in the list leaves the event unchanged. Because
                // the event is static, a removal through any instance affects all of them.
                OnSybenexControlCallback -= dlgCtrlCbHandler;

                // If this throws, the handler has already left the static list, yet the caller
                // receives SYBENEX_ERROR_SUBSCRIBE_FAILED.
                objController.UnsubscribeCallback(dlgCtrlCbHandler);
            }
            catch (System.Exception e)
            {
                Log("UnsubscribeCallback", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, e.ToString());
                return TRESULT.SYBENEX_ERROR_SUBSCRIBE_FAILED;
            }
            return TRESULT.SYBENEX_SUCCESS;
        }

        /// <summary>
        /// To switch the CCM switches like aux, mux, panel, recorder, salvo and sequence
        /// </summary>
        public TRESULT Switch(SYBENEX_CONTROL ctrlDestination,
                              long            lDestinationNum,
                              SYBENEX_CONTROL ctrlSource,
                              long            lSourceNum)
        {
            // Validation runs before the try block, and an invalid pair never reaches the
            // controller.
            Log("Switch", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

           // The destination number must be zero or more, and its type must be one of nine listed
           // SYBENEX_CONTROL values. Any other value, including an unnamed integer cast to the
           // enum, is rejected. For example, MONITOR 3 passes this check.
           if ((lDestinationNum >= 0) &&
               (ctrlDestination == SYBENEX_CONTROL.CAMERA ||
                ctrlDestination == SYBENEX_CONTROL.LOGICALGROUP ||
                ctrlDestination == SYBENEX_CONTROL.AUX        ||
               ctrlDestination == SYBENEX_CONTROL.MUX         ||
               ctrlDestination == SYBENEX_CONTROL.PANEL       ||
               ctrlDestination == SYBENEX_CONTROL.RECORDER    ||
               ctrlDestination == SYBENEX_CONTROL.SALVO       ||
               ctrlDestination == SYBENEX_CONTROL.SEQUENCE    ||
               ctrlDestination == SYBENEX_CONTROL.MONITOR))
           {
               // The source passes the same check against the same nine types. For example, CAMERA
               // 12 passes and CAMERA -1 does not.
               if ((lSourceNum >= 0) &&
                   (ctrlSource == SYBENEX_CONTROL.CAMERA      ||
                    ctrlSource == SYBENEX_CONTROL.LOGICALGROUP||
                   ctrlSource == SYBENEX_CONTROL.AUX          ||
                   ctrlSource == SYBENEX_CONTROL.MUX          ||
                   ctrlSource == SYBENEX_CONTROL.PANEL        ||
                   ctrlSource == SYBENEX_CONTROL.RECORDER     ||
                   ctrlSource == SYBENEX_CONTROL.SALVO        ||
                   ctrlSource == SYBENEX_CONTROL.SEQUENCE     ||
                   ctrlSource == SYBENEX_CONTROL.MONITOR))
               {
                   //appropriate. Do nothing
               }
               else
               {
                   // Reached when the destination is valid but the source is not.
                   Log("Switch", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                   return TRESULT.SYBENEX_ERROR_INVALIDARGS;
               }
           }
           else
           {
               // Reached when the destination fails its check. The source is then never examined.
               Log("Switch", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
               return TRESULT.SYBENEX_ERROR_INVALIDARGS;
           }


            try
            {
                // The two messages go as one list in a fixed order, destination first and source
                // second. For MONITOR 3 and CAMERA 12 this gives [ {MONITOR, 3}, {CAMERA, 12} ].
                structMessage[] structMessageList = new structMessage[2];
                // The array elements are structs that already exist, so Initialize is called on
                // each in place before its fields are set. Fields not assigned here keep what
                // Initialize leaves.
                structMessageList[0].Initialize();
                // The SYBENEX_CONTROL value, cast to int, becomes the command code for the
                // destination.
                structMessageList[0].lCommand = (int)(ctrlDestination);
                structMessageList[0].lSourceNum = lDestinationNum;

                structMessageList[1].Initialize();
                // The source gets its own command code from its SYBENEX_CONTROL value.
                structMessageList[1].lCommand = (int)(ctrlSource);
                structMessageList[1].lSourceNum = lSourceNum;

                // Both messages go to the controller in one call, which returns one result for the
                // pair.
                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                // A controller failure is logged at debug level, and the controller's code, not a
                // generic one, goes back to the caller.
                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("Switch", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "Switch execution operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Switch", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Switch operation failed" + e.Message);

                // Exceptions, including a null controller, become SYBENEX_ERROR_OPERATIONFAILED.
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }

        /// <summary>
        /// To select the ccm devices for the operation
        /// </summary>
        public TRESULT Select(SYBENEX_CONTROL ctrlDevice, long lDeviceNum)
        {
            // No type or range check is made and no ENTER trace is written. ctrlDevice and
            // lDeviceNum are forwarded as given.
            try
            {
                // The device's key line goes out as the first half of Switch does.
                structMessage[] structMessageList = new structMessage[1];
                structMessageList[0].Initialize();
                // The device type's enum value is used as the command code.
                structMessageList[0].lCommand = (int)(ctrlDevice);
                structMessageList[0].lSourceNum = lDeviceNum;

                // One message goes to the controller, and its result is returned as is.
                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("Select", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "Select execution operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Select", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Select operation failed" + e.Message);

                // Exceptions are mapped to SYBENEX_ERROR_OPERATIONFAILED, as in the other
                // operation methods.
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }

        /// <summary>
        /// To pan the camera left or right with the specified speed
        /// </summary>
        public TRESULT Pan(long lSourceNum, 
                           SYBENEX_CONTROL_DIRECTION panDirection,
                           long lSpeed)
        {
            // Pan, Tilt, Zoom, Iris, Focus and Flashback share one pattern: check the number, the
            // speed and a pair of allowed directions, then send a single message.
            Log("Pan", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // The camera number and speed must be zero or more, and the direction must be LEFT or
            // RIGHT. Pan(5, LEFT, 10) passes, while Pan(5, UP, 10) returns
            // SYBENEX_ERROR_INVALIDARGS.
            if ((lSourceNum < 0) ||
                (lSpeed < 0) ||
                (panDirection != SYBENEX_CONTROL_DIRECTION.LEFT &&
                 panDirection != SYBENEX_CONTROL_DIRECTION.RIGHT))
            {
                Log("Pan", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                structMessage[] structMessageList = new structMessage[1];
                structMessageList[0].Initialize();
                // The direction's enum value doubles as the command code, so LEFT and RIGHT each
                // map to their own command.
                structMessageList[0].lCommand = (int)(panDirection);
                structMessageList[0].lSourceNum = -1;    // lSourceNum not required for Pan operation
                // The speed is passed on unchanged. Zero is allowed because the check only rejects
                // values below zero.
                structMessageList[0].lSpeed = lSpeed;

                // A single message is sent. The controller's result is returned when it is not
                // success.
                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);
                
                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("Pan",SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG,"Pan execution operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Pan", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Pan operation failed" + e.Message);

                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }


        /// <summary>
        /// To tilt the camera up or down with the specified speed
        /// </summary>
        public TRESULT Tilt(long lSourceNum, 
                            SYBENEX_CONTROL_DIRECTION tiltDirection,
                            long lSpeed)
        {
            // Follows the same pattern as Pan, with the vertical direction pair.
            Log("Tilt", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // Only UP and DOWN are accepted. A number or speed below zero is rejected first,
            // whatever the direction.
            if ((lSourceNum < 0) ||
                (lSpeed < 0) ||
                (tiltDirection != SYBENEX_CONTROL_DIRECTION.UP &&
                 tiltDirection != SYBENEX_CONTROL_DIRECTION.DOWN))
            {
                Log("Tilt", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }


            try
            {
                structMessage[] structMessageList = new structMessage[1];
                structMessageList[0].Initialize();
                // UP or DOWN, cast to int, is the command code.
                structMessageList[0].lCommand = (int)(tiltDirection);
                structMessageList[0].lSourceNum = -1;    // lSourceNum not required for Tilt operation
                // The speed is forwarded as given, zero included.
                structMessageList[0].lSpeed = lSpeed;

                // The controller's code is returned unchanged on failure.
                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("Tilt", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "Tilt execution operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Tilt", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Tilt operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }


        /// <summary>
        /// To zoom the camera in or out with the specified speed
        /// </summary>
        public TRESULT Zoom(long lSourceNum,
                            SYBENEX_CONTROL_DIRECTION ZoomDirection,
                            long lSpeed)
        {
            // Follows the same pattern as Pan and Tilt, with the IN/OUT pair.
            Log("Zoom", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // Only IN or OUT is accepted. Zoom(2, LEFT, 5) fails here even though LEFT is valid
            // for Pan.
            if ((lSourceNum < 0) ||
                (lSpeed < 0) ||
                (ZoomDirection != SYBENEX_CONTROL_DIRECTION.IN &&
                 ZoomDirection != SYBENEX_CONTROL_DIRECTION.OUT))
            {
                Log("Zoom", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }


            try
            {
                structMessage[] structMessageList = new structMessage[1];
                structMessageList[0].Initialize();
                // The zoom direction doubles as the command code.
                structMessageList[0].lCommand = (int)(ZoomDirection);
                structMessageList[0].lSourceNum = -1;    // lSourceNum not required for Zoom operation
                // The speed is carried unchanged.
                structMessageList[0].lSpeed = lSpeed;

                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("Zoom", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "Zoom execution operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Zoom", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Zoom operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }

        /// <summary>
        /// To halt the PTZ operation currently happening.
        /// </summary>
        public TRESULT PTZHalt(long lSourceNum)
        {
            // Only the number is checked here, since there is no direction or speed.
            Log("PTZHalt", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");
            
            // Any number zero or above passes.
            if (lSourceNum < 0)
            {
                Log("PTZHalt", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                structMessage[] structMessageList = new structMessage[1];
                structMessageList[0].Initialize();

                // A fixed command code is used instead of a direction value, and lSpeed keeps
                // whatever Initialize set.
                structMessageList[0].lCommand = (int)SYBENEX_CONTROL_COMMAND.PTZ_HALT;
                
                structMessageList[0].lSourceNum = -1;    // lSourceNum not required for PTZ halt operation

                // The halt goes out as a single message.
                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("PTZHalt", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "PTZHalt execution operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("PTZHalt", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "PTZHalt operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }

        /// <summary>
        /// To Open/Close the iris with the specified speed
        /// </summary>
        public TRESULT Iris(long lSourceNum,
                            SYBENEX_CONTROL_DIRECTION IrisDirection,
                            long lSpeed)
        {
            // Follows the same pattern, with the OPEN/CLOSE pair.
            Log("Iris", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // The speed is checked for being below zero along with the number and direction.
            if ((lSourceNum < 0) ||
                (lSpeed < 0) ||
                (IrisDirection != SYBENEX_CONTROL_DIRECTION.OPEN&&
                 IrisDirection != SYBENEX_CONTROL_DIRECTION.CLOSE))
            {
                Log("Iris", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }


            try
            {
                structMessage[] structMessageList = new structMessage[1];
                structMessageList[0].Initialize();
                // OPEN or CLOSE is the command code.
                structMessageList[0].lCommand = (int)(IrisDirection);
                structMessageList[0].lSourceNum = -1;    // lSourceNum not required for Iris operation
                structMessageList[0].lSpeed = -1;

                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("Iris", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "Iris execution operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Iris", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Iris operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }


        /// <summary>
        /// To focus far or near with the specified speed
        /// </summary>
        public TRESULT Focus(long lSourceNum,
                             SYBENEX_CONTROL_DIRECTION FocusDirection,
                             long lSpeed)
        {
            // Follows the same pattern, with the NEAR/FAR pair.
            Log("Focus", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // Only NEAR and FAR pass. Any other direction, including IN or OUT, returns
            // SYBENEX_ERROR_INVALIDARGS.
            if ((lSourceNum < 0) ||
                (lSpeed < 0) ||
                (FocusDirection != SYBENEX_CONTROL_DIRECTION.NEAR &&
                 FocusDirection != SYBENEX_CONTROL_DIRECTION.FAR))
            {
                Log("Focus", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                structMessage[] structMessageList = new structMessage[1];
                structMessageList[0].Initialize();
                // The focus direction is sent as the command code.
                structMessageList[0].lCommand = (int)(FocusDirection);
                structMessageList[0].lSourceNum = -1;    // lSourceNum not required for Focus operation
                structMessageList[0].lSpeed = -1;

                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("Focus", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "Focus execution operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Focus", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Focus operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }


        /// <summary>
        /// To flash the callback camera at the specified speed
        /// </summary>
        public TRESULT Flashback(long lSourceNum,
                                 SYBENEX_CONTROL_DIRECTION FlashDirection,
                                 long lSpeed)
        {
            // Uses the POSITIVE/NEGATIVE direction pair.
            Log("Flashback", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // The number and speed must be zero or more, and the direction POSITIVE or NEGATIVE.
            if ((lSourceNum < 0) ||
                (lSpeed < 0) ||
                (FlashDirection != SYBENEX_CONTROL_DIRECTION.POSITIVE &&
                 FlashDirection != SYBENEX_CONTROL_DIRECTION.NEGATIVE))
            {
                Log("Flashback", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                structMessage[] structMessageList = new structMessage[1];
                structMessageList[0].Initialize();
                // The direction is the command code.
                structMessageList[0].lCommand = (int)(FlashDirection);
                // Unlike Pan, Tilt and Zoom, the camera number is sent in lSourceNum together with
                // the speed.
                structMessageList[0].lSourceNum = lSourceNum;
                structMessageList[0].lSpeed = lSpeed;

                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("Flashback", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "Flashback execution operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Flashback", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Flashback operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }


        /// <summary>
        /// To start the wipe wiper blade for the specified camera
        /// </summary>
        public TRESULT Wipe(long lSourceNum)
        {
            // Needs only the camera number, with a fixed command code.
            Log("Wipe", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // A number below zero is rejected before any message is built.
            if (lSourceNum < 0)
            {
                Log("Wipe", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                structMessage[] structMessageList = new structMessage[1];
                structMessageList[0].Initialize();
                // The WIPE code is fixed, and the camera number rides in lSourceNum.
                structMessageList[0].lCommand = (int)SYBENEX_CONTROL_COMMAND.WIPE;
                structMessageList[0].lSourceNum = lSourceNum;

                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("Wipe", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "Wipe execution operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Wipe", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Wipe operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }

        /// <summary>
        /// To start the wash blade for the specified camera
        /// </summary>
        public TRESULT Wash(long lSourceNum)
        {
            // Same shape as Wipe, with the WASH code.
            Log("Wash", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            if (lSourceNum < 0)
            {
                Log("Wash", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }
            try
            {
                structMessage[] structMessageList = new structMessage[1];
                structMessageList[0].Initialize();
                // The WASH code is fixed, and the camera number travels in lSourceNum.
                structMessageList[0].lCommand = (int)SYBENEX_CONTROL_COMMAND.WASH;
                structMessageList[0].lSourceNum = lSourceNum;

                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("Wash", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "Wash execution operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Wash", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Wash operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }

        /// <summary>
        /// To control sequence operations
        /// </summary>
        public TRESULT Sequence(long lSequenceNum,
                                SYBENEX_CONTROL_SEQUENCE seqOperation)
        {
            // Drives one sequence by number with one of five operations.
            Log("Sequence", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // The number must be zero or more, and the operation one of HALT, PAUSE, RUN,
            // FORWARD_TRAVERSE or REVERSE_TRAVERSE.
            if ((lSequenceNum < 0) ||
                (seqOperation != SYBENEX_CONTROL_SEQUENCE.HALT &&
                 seqOperation != SYBENEX_CONTROL_SEQUENCE.PAUSE &&
                 seqOperation != SYBENEX_CONTROL_SEQUENCE.RUN &&
                 seqOperation != SYBENEX_CONTROL_SEQUENCE.FORWARD_TRAVERSE &&
                 seqOperation != SYBENEX_CONTROL_SEQUENCE.REVERSE_TRAVERSE))
            {
                Log("Sequence", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                structMessage[] structMessageList = new structMessage[1];
                structMessageList[0].Initialize();
                // The operation's enum value is the command code, and the sequence number rides in
                // lSourceNum.
                structMessageList[0].lCommand = (int)(seqOperation);
                structMessageList[0].lSourceNum = lSequenceNum;

                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("Sequence", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "Sequence execution operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Sequence", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Sequence operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }

        /// <summary>
        /// To control sequence operations
        /// </summary>
        public TRESULT Sequence2(SYBENEX_CONTROL ctrlDestination,long lDestinationNum,long lSequenceNum,
                                SYBENEX_CONTROL_SEQUENCE seqOperation)
        {
            // Logs under the name Sequence, so its entries share a label with the one-message
            // Sequence method.
            Log("Sequence", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // Only the sequence number and operation are checked. ctrlDestination and
            // lDestinationNum pass through as given.
            if ((lSequenceNum < 0) ||
                (seqOperation != SYBENEX_CONTROL_SEQUENCE.HALT &&
                 seqOperation != SYBENEX_CONTROL_SEQUENCE.PAUSE &&
                 seqOperation != SYBENEX_CONTROL_SEQUENCE.RUN &&
                 seqOperation != SYBENEX_CONTROL_SEQUENCE.FORWARD_TRAVERSE &&
                 seqOperation != SYBENEX_CONTROL_SEQUENCE.REVERSE_TRAVERSE))
            {
                Log("Sequence", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                // Two messages go out, destination first and then the sequence operation, the same
                // shape Switch uses. MONITOR 4 with RUN on sequence 7 gives [ {MONITOR, 4}, {RUN,
                // 7} ].
                structMessage[] structMessageList = new structMessage[2];
                structMessageList[0].Initialize();
                structMessageList[0].lCommand = (int) (ctrlDestination);
                structMessageList[0].lSourceNum = lDestinationNum;

                structMessageList[1].Initialize();
                structMessageList[1].lCommand = (int) (seqOperation);
                structMessageList[1].lSourceNum = lSequenceNum;

                // The pair is sent in one call, and one result comes back.
                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("Sequence", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "Sequence execution operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Sequence", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Sequence operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }

        /// <summary>
        /// To play,record and stop the source
        /// </summary>
        public TRESULT Source(long lSourceNum,
                              SYBENEX_CONTROL_SOURCE srcOperations)
        {
            // Sends one of five source operations for a source number.
            Log("Source", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // Accepted operations are PLAYBACK, RECORD, STOP, VIEW_ALTERNATE and VIEW_PRESET, with
            // a source number of zero or more.
            if ((lSourceNum < 0) ||
                (srcOperations != SYBENEX_CONTROL_SOURCE.PLAYBACK &&
                 srcOperations != SYBENEX_CONTROL_SOURCE.RECORD &&
                 srcOperations != SYBENEX_CONTROL_SOURCE.STOP && 
                 srcOperations != SYBENEX_CONTROL_SOURCE.VIEW_ALTERNATE &&
                 srcOperations != SYBENEX_CONTROL_SOURCE.VIEW_PRESET))
            {
                Log("Source", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                structMessage[] structMessageList = new structMessage[1];
                structMessageList[0].Initialize();
                // The operation value is the command code, and the source number is lSourceNum.
                structMessageList[0].lCommand = (int)(srcOperations);
                structMessageList[0].lSourceNum = lSourceNum;

                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("Source", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "Source execution operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Source", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Source operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }


        /// <summary>
        /// To control Recorder operations
        /// </summary>
        public TRESULT Recorder(long lRecoderNum,
                                SYBENEX_CONTROL_RECORDER recOperations)
        {
            // Sends one of nine recorder operations for a recorder number.
            Log("Recorder", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // The recorder number must be zero or more, and the operation one of PLAY, PAUSE,
            // EJECT, FORWARD, RECORD, REVERSE, SLOW, STOP or TEXT.
            if ((lRecoderNum < 0) ||
                (recOperations != SYBENEX_CONTROL_RECORDER.PLAY &&
                 recOperations != SYBENEX_CONTROL_RECORDER.PAUSE &&
                 recOperations != SYBENEX_CONTROL_RECORDER.EJECT &&
                 recOperations != SYBENEX_CONTROL_RECORDER.FORWARD&&
                 recOperations != SYBENEX_CONTROL_RECORDER.RECORD &&
                 recOperations != SYBENEX_CONTROL_RECORDER.REVERSE &&
                 recOperations != SYBENEX_CONTROL_RECORDER.SLOW &&
                 recOperations != SYBENEX_CONTROL_RECORDER.STOP &&
                 recOperations != SYBENEX_CONTROL_RECORDER.TEXT))
            {
                Log("Recorder", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                structMessage[] structMessageList = new structMessage[1];
                structMessageList[0].Initialize();
                // The operation's enum value is the command code, and the recorder number goes in
                // lSourceNum.
                structMessageList[0].lCommand = (int)(recOperations);
                structMessageList[0].lSourceNum = lRecoderNum;

                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("Recorder", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "Recorder execution operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Recorder", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Recorder operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }


        /// <summary>
        /// To execute Macro operations
        /// </summary>
        public TRESULT Macro(long lMacroNum,
                             SYBENEX_CONTROL_MACRO macroCmd)
        {
            // Starts, stops or triggers a macro by number.
            Log("Macro", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // The macro number must be zero or more, and the command START, STOP or TRIGGER.
            if ((lMacroNum < 0) ||
                (macroCmd != SYBENEX_CONTROL_MACRO.START &&
                 macroCmd != SYBENEX_CONTROL_MACRO.STOP &&
                 macroCmd != SYBENEX_CONTROL_MACRO.TRIGGER))
            {
                Log("Macro", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                structMessage[] structMessageList = new structMessage[1];
                structMessageList[0].Initialize();
                // The macro command value is sent as the command code, with the macro number in
                // lSourceNum.
                structMessageList[0].lCommand = (int)(macroCmd);
                structMessageList[0].lSourceNum = lMacroNum;

                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("Macro", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "Macro execution operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("Macro", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "Macro operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }

        /// <summary>
        /// To Execute one or more command
        /// </summary>
        public TRESULT ExecuteCommand(string strCommand)
        {
            // Takes a whole command string rather than typed arguments.
            Log("ExecuteCommand", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // Only null is rejected. An empty string is passed on to the controller.
            if (strCommand == null)
            {
                Log("ExecuteCommand", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                // The string goes to the controller's ExecuteMacro, not to its message-list
                // ExecuteCommand, so parsing the text is left to the controller.
                TRESULT tRetVal = objController.ExecuteMacro(strCommand);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("ExecuteCommand", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "ExecuteCommand operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("ExecuteCommand", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "ExecuteCommand operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }

        /// <summary>
        /// To Execute one or more command
        /// </summary>
        public TRESULT ExecuteMacroLine(int iMacroLineNo)
        {
            // Runs one line chosen by number.
            Log("ExecuteMacroLine", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // Line zero is accepted, and only negative numbers are refused.
            if (iMacroLineNo < 0)
            {
                Log("ExecuteMacroLine", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                // The line number is forwarded unchanged, and the controller decides what it
                // refers to.
                TRESULT tRetVal = objController.ExecuteMacroLine(iMacroLineNo);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("ExecuteMacroLine", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "ExecuteCommand operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("ExecuteMacroLine", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "ExecuteCommand operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }

        /// <summary>
        /// Forwards an operation ID with its parameters to the controller's ExecuteOperationMacro.
        /// The ID must be zero or more, and arrayParameters is passed as given, null included.
        /// </summary>
        public TRESULT ExecuteOperation(int iOperationID,OperationParameter[] arrayParameters)
        {
            Log("ExecuteOperation", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            if (iOperationID < 0)
            {
                Log("ExecuteOperation", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                // The controller's code is returned if it is not success.
                TRESULT tRetVal = objController.ExecuteOperationMacro(iOperationID, arrayParameters);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("ExecuteOperation", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "ExecuteOperation operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("ExecuteOperation", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "ExecuteOperation operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }

        /// <summary>
        /// To send the raw command
        /// </summary>
        public TRESULT SendRawCommand(long lDeviceID, string strCommand)
        {
            // Sends caller-supplied command text for one device.
            Log("SendRawCommand", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // A null command or a device ID below zero is refused. An empty string is allowed.
            if (strCommand == null || lDeviceID < 0)
            {
                Log("SendRawCommand", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                // One message is built, carrying the SEND_RAW_COMMAND code, the device ID and the
                // text.
                structMessage[] structMessageList = new structMessage[1];

                structMessageList[0].Initialize();
                structMessageList[0].lCommand = (int)SYBENEX_CONTROL_COMMAND.SEND_RAW_COMMAND;
                structMessageList[0].lSourceNum = lDeviceID;
                // The raw command text rides in strCommand, alongside the SEND_RAW_COMMAND code and
                // the device ID.
                structMessageList[0].strCommand = strCommand;

                // The controller's result is returned as is on failure.
                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("SendRawCommand", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "SendRawCommand operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("SendRawCommand", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "SendRawCommand operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }

        /// <summary>
        /// To store the camera position in the specified preset
        /// </summary>
        public TRESULT SetPreset(long lDeviceID,
                                 long lPresetNumber)
        {
            // Stores the current camera position under a preset number.
            Log("SetPreset", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // Both the device ID and the preset number must be zero or more.
            if ((lPresetNumber < 0) || (lDeviceID < 0))
            {
                Log("SetPreset", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                structMessage[] structMessageList = new structMessage[1];
                structMessageList[0].Initialize();
                // The PRESET_SET code goes with the preset number in lSourceNum. MoveToPreset
                // sends the same preset number under the PRESET code.
                structMessageList[0].lCommand = (int)SYBENEX_CONTROL_COMMAND.PRESET_SET;
                structMessageList[0].lSourceNum = lPresetNumber;

                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("SetPreset", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "SetPreset operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("SetPreset", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "SetPreset operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }

        /// <summary>
        /// To Move the camera to the specified preset
        /// </summary>
        public TRESULT MoveToPreset(long lDeviceID, 
                                    long lPresetNumber)
        {
            // Recalls a stored preset, the counterpart of SetPreset.
            Log("MoveToPreset", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // The same checks as SetPreset apply: neither number may be below zero.
            if ((lPresetNumber < 0) || (lDeviceID < 0))
            {
                Log("MoveToPreset", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                structMessage[] structMessageList = new structMessage[1];
                structMessageList[0].Initialize();
                // The preset number travels in lSourceNum, alongside the PRESET code.
                structMessageList[0].lCommand = (int)SYBENEX_CONTROL_COMMAND.PRESET;
                structMessageList[0].lSourceNum = lPresetNumber;

                TRESULT tRetVal = objController.ExecuteCommand(structMessageList);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("MoveToPreset", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "MoveToPreset operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("MoveToPreset", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "MoveToPreset operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }

        /// <summary>
        /// To Raise Event specified to Controller
        /// </summary>
        public TRESULT RaiseEvent(SybenexRaiseEvent objSybenexRaiseEvent)
        {
            // Passes an event object to the controller.
            Log("RaiseEvent", SYBENEX_LOG_TYPE.SYBENEXLOG_TRACE, "ENTER");

            // Only a null event is rejected here. Its contents are not checked.
            if (objSybenexRaiseEvent == null)
            {
                Log("RaiseEvent", SYBENEX_LOG_TYPE.SYBENEXLOG_WARNING, "Invalid arguments");
                return TRESULT.SYBENEX_ERROR_INVALIDARGS;
            }

            try
            {
                // The event object goes to the controller's RaiseEventToController, and a failure
                // code is returned unchanged.
                TRESULT tRetVal = objController.RaiseEventToController(objSybenexRaiseEvent);

                if (tRetVal != TRESULT.SYBENEX_SUCCESS)
                {
                    Log("RaiseEvent", SYBENEX_LOG_TYPE.SYBENEXLOG_DEBUG, "RaiseEvent operation failed");

                    return tRetVal;
                }

                return TRESULT.SYBENEX_SUCCESS;
            }
            catch (System.Exception e)
            {
                Log("RaiseEvent", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, "RaiseEvent operation failed" + e.Message);
                return TRESULT.SYBENEX_ERROR_OPERATIONFAILED;
            }
        }
        #region ISybenexControl2 Members

        /// <summary>
        ///  This function is used to subscribe for Controller Seevice Status callback 
        /// </summary>
        public TRESULT SubscribeForControllerStatusCallback(OnSybenexControllerStatusCallbackHandler dlgStatusCbHandler)
        {
            // The delegate is passed straight to the controller, with no ENTER trace and no
            // argument check.
            try
            {
                // The controller's own result is returned directly. Before Initialize the null
                // controller throws, which becomes SYBENEX_ERROR_SUBSCRIBE_FAILED.
                return objController.SubscribeControllerStatusCB(dlgStatusCbHandler);
            }
            catch (System.Exception e)
            {
                Log("SubscribeForControllerStatusCallback", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, e.ToString());
                return TRESULT.SYBENEX_ERROR_SUBSCRIBE_FAILED;
            }
        }

        #endregion

        #region ISybenexControl3 Members

        /// <summary>
        /// This function is used to unsubscribe for Controller Service Status Callback
        /// </summary>
        public TRESULT UnSubscribeForControllerStatusCallback(OnSybenexControllerStatusCallbackHandler dlgStatusCbHandler)
        {
            try
            {
                // The counterpart of the subscription above. Its result and its failure mapping
                // behave the same way.
                return objController.UnSubscribeControllerStatusCB(dlgStatusCbHandler);
            }
            catch (System.Exception e)
            {
                Log("UnSubscribeForControllerStatusCallback", SYBENEX_LOG_TYPE.SYBENEXLOG_ERROR, e.ToString());
                return TRESULT.SYBENEX_ERROR_SUBSCRIBE_FAILED;
            }
        }

        #endregion

        #region PRIVATE_FUNCTIONS


        /// <summary>
        /// Given to the controller in Initialize. The controller calls it with a keyboard ID, which
        /// replaces whatever the KeyboardID setter stored.
        /// </summary>
        private void UpdateKeyboardID(long lKeyboardID)
        {
            m_lKeyboardID = lKeyboardID;
        }
        /// <summary>
        /// To call SybenexLogger member function
        /// </summary>
        private void Log(string strFnName, SYBENEX_LOG_TYPE sybenexLogType, string strLogMessage)
        {
            // Every method logs through here, and no exception from logging ever reaches the
            // caller.
            try
            {
                // Null before Initialize and after CleanUp, and in those states messages go to
                // Trace.
                if( m_objLogger != null )
                {	
                    m_objLogger.Log( strFnName, sybenexLogType, strLogMessage);
                }
                else
                {
                    // The fallback line carries the function name, log type and message, so
                    // entries stay readable without a logger.
                    System.Diagnostics.Trace.WriteLine("SybenexControl : " + strFnName + " : " + sybenexLogType.ToString() + strLogMessage);
                }
            }
            catch(System.Exception e)
            {
                // If the logger itself throws, only the exception message is traced and the
                // original entry is lost.
                System.Diagnostics.Trace.WriteLine("SybenexControl : Log : " + e.Message);
            }
        }
        #endregion
    } //SybenexControl
    #endregion

} // Sybenex.ServiceAgent.Controller
