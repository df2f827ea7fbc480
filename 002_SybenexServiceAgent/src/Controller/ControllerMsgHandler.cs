/*
 * Builds the packets a keyboard session sends to a controller, and parses the controller's
 * authentication and monitor replies. Initialize loads a keycode table from an XML file and four
 * lookup tables from two DataSets. FormPacket and FormOperationDataPacket turn command numbers
 * into text keycode lines through Header. FormOperationMacroPacket turns named parameters into a
 * bracketed macro string through FormMacroPacket. The authentication, raise-event and macro
 * packets are laid out by marshalling structs into a pinned byte array. Every header carries the
 * keyboard id, which is 0 after Initialize until ParseAuthPacket accepts a reply.
 */
#region [Using Directives]
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using Sybenex.Common.Constants;
using Sybenex.Controller.Configuration;
using Sybenex.ServiceAgent.Common;
using Sybenex.ServiceAgent.Types;
using Sybenex.Utilities;
using Sybenex.Runtime.Types;
using System.Diagnostics;
using Sybenex.Common.Types;
using System.Data;
using System.Xml;
#endregion ///<Using Directives>

namespace Sybenex.ServiceAgent.Controller
{
    /// <summary>
    /// Holds per-session state: the lookup tables filled by InitializeHashtable, and the keyboard
    /// id and monitor number set by ParseAuthPacket. Initialize must run first, because the
    /// table-based builders throw inside their try blocks on null tables and end with an error
    /// code, null or an empty string.
    /// </summary>
    public class ControllerMsgHandler
    {
        #region [ Class variable declarations ]
        /// <summary>
        /// Prefix of the Trace lines that Log writes when no logger is set.
        /// </summary>
        const string m_strClassName = "ControllerMsgHandler";
        const string m_strColon = ":";

        /// <summary>
        /// One of these four chars starts each keycode line, and Header picks it by how many
        /// decimal digits the keycode has.
        /// </summary>
        const char chHeaderSingleDigit = '\u000C';
        const char chHeaderDoubleDigit = '\r';
        const char chHeaderTripledigit = '\u000E';
        const char chHeaderQuadrupledigit = '\u000F';
        /// <summary>
        /// Second char of every header, placed between the digit-count char and chSubractItem.
        /// </summary>
        const char chHeaderTwo = '\0';

        /// <summary>
        /// chSubractItem, chId and strKeyboardItem are fixed parts of every header, placed around
        /// the three keyboard-id digits.
        /// </summary>
        const char chSubractItem = '*';
        const char chId = '5';

        const string strKeyboardItem = "K0";

        /// <summary>
        /// Separates header, keycode and value inside a keycode line, and separates parameters
        /// inside operation macros.
        /// </summary>
        const char chDelimiter = ',';
        /// <summary>
        /// In operation macros, '=' joins int-typed parameters and "==" joins all others.
        /// </summary>
        const char chEqualTo = '=';
        const string strDoubleEqualTo = "==";
        /// <summary>
        /// Ends every keycode line and every macro text.
        /// </summary>
        const char chCarriageReturn = '\r';

        /// <summary>
        /// Digit d of a number sent as keypresses is looked up in htblKeyCodes under index 5000 +
        /// d, so the XML must hold indexes 5000 to 5009.
        /// </summary>
        const long lNumbersStartIndex = 5000L;


        /// <summary>
        /// Created in Initialize and released in CleanUp; while it is null, Log writes to Trace
        /// instead.
        /// </summary>
        private ISybenexLogger m_objLogger;

        //HashTable to store keycode for corresponding numeric inputs
        private Hashtable htblKeyCodes;

        //HashTable to store input parameter name for the operation type
        private Hashtable htblParameters;

        //HashTable to store operation keycode for operation type
        private Hashtable htblOperations;

        //HashTable to store viewer command ID for operation type
        private Hashtable htblViewerCommandID;

        //HashTable to store type(int/string) of the input parameter
        private Hashtable htblVariableType;

        //Monitor Number
        private long lMonitorNumber = -1;

        //XML source of the keycodes
        private string m_strKeyCodesXMLPath;

        //controller operations and keycode map
        private DataSet m_dsOperationKeycodeMap;

        //operation parameters and macro params map
        private DataSet m_dsVariableParamMap;

        /// <summary>
        /// Sent as three digits in every header; it is 0 after Initialize and CleanUp and is
        /// replaced by ParseAuthPacket on an accepted reply.
        /// </summary>
        private long lKeyboardId = 0;

        #endregion ///<Class variable declarations>

        #region [ Constructor/Destructor ]

        /// <summary>
        /// Does no setup; Initialize must be called before any packet is built.
        /// </summary>
        public ControllerMsgHandler()
        {

        }


        #endregion ///<Constructor/Destructor>

        #region [ Public methods]

        /// <summary>
        /// Read by Header and FormMacroLinePacket each time a packet is formed, so setting it
        /// changes the id in all later packets.
        /// </summary>
        public long KeyboardId
        {
            get { return lKeyboardId; }
            set { lKeyboardId = value; }
        }

        /// <summary>
        /// Stays -1 until an accepted ParseAuthPacket stores the value from the reply; this class
        /// only stores it.
        /// </summary>
        public long MonitorNumber
        {
            get { return lMonitorNumber; }
            set { lMonitorNumber = value; }
        }

        /// <summary>
        /// Replaces all five tables with empty ones before loading, so a repeated call reloads from
        /// scratch instead of failing on duplicate keys. E_INITIALIZE comes only from exceptions
        /// thrown in this method; a load failure returns InitializeHashtable's own code.
        /// </summary>
        public TRESULT Initialize(string strKeyCodesXMLPath, DataSet dsOperationKeycodeMap, DataSet dsVariableParamMap)
        {
            try
            {
                // Reset so that headers carry 0 until ParseAuthPacket sets the real id.
                lKeyboardId = 0;
                m_strKeyCodesXMLPath = strKeyCodesXMLPath;
                m_dsOperationKeycodeMap = dsOperationKeycodeMap;
                m_dsVariableParamMap = dsVariableParamMap;

                htblKeyCodes = null;
                htblKeyCodes = new Hashtable();

                htblParameters = null;
                htblParameters = new Hashtable();

                htblOperations = null;
                htblOperations = new Hashtable();

                htblVariableType = null;
                htblVariableType = new Hashtable();

                htblViewerCommandID = null;
                htblViewerCommandID = new Hashtable();

                //Create the Logger object and intialize it
                m_objLogger = null;
                // The logger is made before InitializeHashtable runs, so that load failures are
                // logged through it.
                m_objLogger = new SybenexLogger();
                m_objLogger.Initialize("SybenexMsgHandler");
                Log("Initialize", SYBENEX_LOG_TYPE.DEBUG, "ENTER");

                // On failure the tables may be left partly filled, and that code is returned
                // unchanged.
                TRESULT tResult = InitializeHashtable();
                if (tResult != TRESULT.S_OK)
                {
                    Log("Initialize", SYBENEX_LOG_TYPE.FAILURE, "Initialization of hashtable failed");
                    return tResult;
                }

                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                Log("Initialize", SYBENEX_LOG_TYPE.ERROR, "Initialization of ControllerMsgHandler failed :: " + ex.Message);
                return TRESULT.E_INITIALIZE;
            }
        }

        /// <summary>
        /// Logs first, while the logger still exists; later Log calls fall back to Trace.
        /// Afterwards the tables are null, so Initialize must run again before any table-based
        /// packet is built.
        /// </summary>
        public TRESULT CleanUp()
        {
            try
            {
                Log("CleanUp", SYBENEX_LOG_TYPE.DEBUG, "ENTER");
                if (m_objLogger != null)
                {
                    m_objLogger.Cleanup();
                    m_objLogger = null;
                }

                htblKeyCodes = null;
                htblParameters = null;
                htblOperations = null;
                htblViewerCommandID = null;
                htblVariableType = null;
                m_strKeyCodesXMLPath = null;
                m_dsOperationKeycodeMap = null;
                m_dsVariableParamMap = null;
                KeyboardId = 0;

                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("ControllerMsgHandler:CleanUp:" + ex.Message);
                return TRESULT.E_CLEANUP;
            }
        }

        /// <summary>
        /// Returns the path stored by Initialize, which InitializeHashtable loads.
        /// </summary>
        public string GetKeyCodesXMLPath()
        {
            return m_strKeyCodesXMLPath;
        }

        /// <summary>
        /// Expects the tables made by Initialize. Only htblKeyCodes is cleared here, so a second
        /// direct call repeats keys in the other four tables, Hashtable.Add throws and
        /// E_CONFIG_FILE is returned. The same code results from a missing root node or index
        /// attribute, non-numeric text, a non-Int32 column or a repeated key.
        /// </summary>
        public TRESULT InitializeHashtable()
        {
            XmlDocument objXMLDoc = null;
            Log("InitializeHashtable", SYBENEX_LOG_TYPE.DEBUG, "ENTER");
            try
            {
                objXMLDoc = new XmlDocument();
                // With no resolver, XmlDocument does not fetch external DTDs or entities that the
                // file references.
                objXMLDoc.XmlResolver = null;
                objXMLDoc.Load(GetKeyCodesXMLPath());

                htblKeyCodes.Clear();
                foreach (XmlNode objXMLChildofElem in objXMLDoc.SelectSingleNode("//root").ChildNodes)
                {
                    // Keys are boxed longs, so lookups must pass a long, because a boxed int 850
                    // would not match key 850L. Example: a child with index="5003" and inner text
                    // 51 maps 5003L to 51L.
                    htblKeyCodes.Add(long.Parse(objXMLChildofElem.Attributes.GetNamedItem("index").Value), long.Parse(objXMLChildofElem.InnerXml));
                }

                //Load values to hash tables from database resultset
                foreach (DataRow row in m_dsOperationKeycodeMap.Tables[0].Rows)
                {
                    // Each row can fill one table, both or neither; a DBNull in either column of a
                    // pair skips only that pair.
                    if (row["OperationID"] != DBNull.Value && row["KeyCode"] != DBNull.Value)
                    {
                        // Keys and values are boxed Int32 here, which matches the int lookups in
                        // FormOperationDataPacket and FormOperationMacroPacket.
                        htblOperations.Add(((Int32)row["OperationID"]), ((Int32)row["KeyCode"]));
                    }

                    if (row["OperationID"] != DBNull.Value && row["CommandLibraryID"] != DBNull.Value)
                    {
                        htblViewerCommandID.Add(((Int32)row["OperationID"]), ((Int32)row["CommandLibraryID"]));
                    }
                }

                foreach (DataRow row in m_dsVariableParamMap.Tables[0].Rows)
                {
                    if (row["OperationVariable"] != DBNull.Value && row["MacroParam"] != DBNull.Value)
                    {
                        // Maps a parameter name to the name used in the macro text; a repeated
                        // OperationVariable makes Add throw and fails the load.
                        htblParameters.Add((string)row["OperationVariable"], (string)row["MacroParam"]);
                    }

                    if (row["OperationVariable"] != DBNull.Value && row["VariableType"] != DBNull.Value)
                    {
                        // Later formatting treats only the exact string "int" differently; any
                        // other type string is handled the same way.
                        htblVariableType.Add((string)row["OperationVariable"], (string)row["VariableType"]);
                    }
                }

                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                Log("InitializeHashtable", SYBENEX_LOG_TYPE.ERROR, "Signon operation failed :: " + ex.Message);
                return TRESULT.E_CONFIG_FILE;
            }
            finally
            {
                objXMLDoc = null;
            }
        }

        /// <summary>
        /// Builds the fixed start of a keycode line; only the first char depends on the keycode, by
        /// range: below 10 (negatives included), 10–99, 100–999, or 1000 and up. Example: keyboard
        /// id 7 and keycode 850 give the triple-digit char, '\0', '*', '5', "007", "K0", ','. For
        /// ids above 999, lKeyboardId / 100 has several digits, so the id part grows past three
        /// chars.
        /// </summary>
        private string Header(long lKeycode)
        {
            if (lKeycode >= 1000)
            {
                return string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}", chHeaderQuadrupledigit, chHeaderTwo, chSubractItem, chId,
                   (lKeyboardId / 100).ToString(),
                   (lKeyboardId % 100 / 10).ToString(),
                   (lKeyboardId % 10).ToString(),
                   strKeyboardItem,
                   chDelimiter);
            }
            else if (lKeycode >= 100 && lKeycode < 1000)
            {
                return string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}", chHeaderTripledigit, chHeaderTwo, chSubractItem, chId,
                   (lKeyboardId / 100).ToString(),
                   (lKeyboardId % 100 / 10).ToString(),
                   (lKeyboardId % 10).ToString(),
                   strKeyboardItem,
                   chDelimiter);
            }
            else if (lKeycode >= 10 && lKeycode < 100)
            {
                return string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}", chHeaderDoubleDigit, chHeaderTwo, chSubractItem, chId,
                   (lKeyboardId / 100).ToString(),
                   (lKeyboardId % 100 / 10).ToString(),
                   (lKeyboardId % 10).ToString(),
                   strKeyboardItem,
                   chDelimiter);
            }
            else
            {
                return string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}", chHeaderSingleDigit, chHeaderTwo, chSubractItem, chId,
                   (lKeyboardId / 100).ToString(),
                   (lKeyboardId % 100 / 10).ToString(),
                   (lKeyboardId % 10).ToString(),
                   strKeyboardItem,
                   chDelimiter);
            }
        }

        /// <summary>
        /// Press-and-release pair for the key stored under index 850: the same line twice, first
        /// with value 1, then with 0. If index 850 is missing, the unbox throws, and FormPacket's
        /// catch turns that into E_CONFIG_DATA.
        /// </summary>
        private string Footer()
        {
            string strCommand = Header((long)htblKeyCodes[850L]) + (long)htblKeyCodes[850L] + chDelimiter;
            return strCommand + 1 + chCarriageReturn + strCommand + 0 + chCarriageReturn;
        }


        /// <summary>
        /// ASCIIEncoding makes one byte per char, and chars above 127 become '?'.
        /// </summary>
        public byte[] StrToByteArray(string str)
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            return encoding.GetBytes(str);
        }



        /// <summary>
        /// One line: header + keycode + ',' + "1" + CR. If lNumber is not in htblKeyCodes, the null
        /// unbox throws here; it is logged and null is returned.
        /// </summary>
        private string FormDataPacket(long lNumber)
        {
            try
            {
                string strCommand = Header((long)htblKeyCodes[lNumber]) + (long)htblKeyCodes[lNumber] + chDelimiter;
                return (strCommand + 1 + chCarriageReturn);
            }
            catch (Exception ex)
            {
                Log("FormDataPacket", SYBENEX_LOG_TYPE.ERROR, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Like FormDataPacket, but the value after the keycode is lSpeed instead of 1, so speed 40
        /// ends the line with ",40" and a carriage return; returns null if lNumber has no keycode.
        /// </summary>
        private string FormDataPacket_WithSpeed(long lNumber, long lSpeed)
        {
            try
            {
                string strCommand = Header((long)htblKeyCodes[lNumber]) + (long)htblKeyCodes[lNumber] + chDelimiter;
                return (strCommand + lSpeed + chCarriageReturn);
            }
            catch (Exception ex)
            {
                Log("FormDataPacket_WithSpeed", SYBENEX_LOG_TYPE.ERROR, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Same shape with value 0, which is used for the halt command PTZ_HALT.
        /// </summary>
        private string FormPTZHaltPacket(long lNumber)
        {
            try
            {
                string strCommand = Header((long)htblKeyCodes[lNumber]) + (long)htblKeyCodes[lNumber] + chDelimiter;
                return (strCommand + 0 + chCarriageReturn);
            }
            catch (Exception ex)
            {
                Log("FormPTZHaltPacket", SYBENEX_LOG_TYPE.ERROR, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Looks up the keycode in the operation table from m_dsOperationKeycodeMap instead of the
        /// XML table, and yields a press line (1) then a release line (0). An unknown id makes the
        /// null unbox throw, so the result is an empty string, not null.
        /// </summary>
        public string FormOperationDataPacket(int iOperationID)
        {
            try
            {
                string strCommand = Header((int)htblOperations[iOperationID]) + (int)htblOperations[iOperationID] + chDelimiter;
                return strCommand + 1 + chCarriageReturn + strCommand + 0 + chCarriageReturn;
            }
            catch (Exception ex)
            {
                Log("FormOperationDataPacket", SYBENEX_LOG_TYPE.ERROR, ex.Message);
                return "";
            }
        }


        /// <summary>
        /// Sends a number as one keycode line per decimal digit, most significant first: digits are
        /// taken from the low end and each new line is put in front. Example 305: 5 gives index
        /// 5005, 0 gives 5000, 3 gives 5003, so the lines come out as 5003, 5000, 5005. The
        /// do-while sends 0 as a single digit line.
        /// </summary>
        private void ParseAndFormDataPacket(long lNumber, out string strPacket)
        {

            long lSourceNum = lNumber;
            strPacket = null;

            try
            {
                do
                {
                    strPacket = FormDataPacket(lSourceNum % 10 + lNumbersStartIndex) + strPacket;
                    lSourceNum = lSourceNum / 10;
                }
                while (lSourceNum > 0);
            }
            catch (Exception ex)
            {
                Log("ParseAndFormDataPacket", SYBENEX_LOG_TYPE.ERROR, "Exception :: " + ex.Message);
            }
        }

        //This function takes the structured input from keyboard and converts it to an appropriate
        //string form in which the it has to be sent to the controller.
        public TRESULT FormPacket(structMessage[] objMessage, out byte[] bytePacket)
        {
            // All messages are built as text first and converted to bytes only at the end, so any
            // failure leaves bytePacket null.
            string strPacket = "";
            string strTemp = "";
            bool bVariable = false;
            bytePacket = null;

            Log("FormPacket", SYBENEX_LOG_TYPE.DEBUG, "ENTER");

            try
            {
                // Per message, the order is: command line or lines, digits of lSourceNum, raw
                // strCommand, digits of lSpeed, footer. Example: a general command with lSourceNum
                // 12 and lSpeed -1 yields its keycode line, the lines for 5001 and 5002, then the
                // footer pair.
                for (int i = 0; i < objMessage.Length; i++)
                {
                    // The directions LEFT to OUT carry their speed as the value in the keycode
                    // line itself, so the speed is not sent again as digits below.
                    if (objMessage[i].lCommand == (long)SYBENEX_CONTROL_DIRECTION.LEFT
                        || objMessage[i].lCommand == (long)SYBENEX_CONTROL_DIRECTION.RIGHT
                        || objMessage[i].lCommand == (long)SYBENEX_CONTROL_DIRECTION.UP
                        || objMessage[i].lCommand == (long)SYBENEX_CONTROL_DIRECTION.DOWN
                        || objMessage[i].lCommand == (long)SYBENEX_CONTROL_DIRECTION.IN
                        || objMessage[i].lCommand == (long)SYBENEX_CONTROL_DIRECTION.OUT)
                    {
                        bVariable = false;
                        // lCommand doubles as the htblKeyCodes index, so each direction value must
                        // be an index in the XML file.
                        strTemp = FormDataPacket_WithSpeed(objMessage[i].lCommand, objMessage[i].lSpeed);
                    }
                    else if (objMessage[i].lCommand == (long)SYBENEX_CONTROL_COMMAND.PTZ_HALT)
                    {
                        // The halt line is sent with value 0, and PTZ_HALT is also left out of
                        // the footer further down.
                        bVariable = false;
                        strTemp = FormPTZHaltPacket((long)SYBENEX_CONTROL_COMMAND.PTZ_HALT);
                    }
                    else if (objMessage[i].lCommand == (long)SYBENEX_CONTROL_COMMAND.PRESET_SET)
                    {
                        // PRESET_SET is sent as the PRESET key followed by its own. objPreset only
                        // holds the PRESET command number.
                        bVariable = false;
                        structMessage objPreset = new structMessage();
                        objPreset.Initialize();
                        objPreset.lCommand = (long)SYBENEX_CONTROL_COMMAND.PRESET;

                        strTemp = FormDataPacket(objPreset.lCommand);
                        strPacket += strTemp;
                        strTemp = null;

                        strTemp = FormDataPacket(objMessage[i].lCommand);
                    }
                    else
                    {
                        // Only commands in this branch get their speed sent again as separate
                        // digit packets.
                        bVariable = true;
                        // OPEN, CLOSE, NEAR and FAR also land here, so they get their speed digits
                        // but, by the footer test below, no footer.
                        strTemp = FormDataPacket(objMessage[i].lCommand);
                    }

                    // The helpers return null when the keycode is missing, and the packet is
                    // refused.
                    if (strTemp == null)
                    {
                        Log("FormPacket", SYBENEX_LOG_TYPE.FAILURE, "Formation of command packet failed");
                        return TRESULT.E_CONFIG_DATA;
                    }

                    //Add it to the packet
                    strPacket += strTemp;
                    strTemp = null;

                    // -1 marks no source number; any other value, including 0, is sent as digit
                    // lines.
                    if (objMessage[i].lSourceNum != -1)
                    {
                        ParseAndFormDataPacket(objMessage[i].lSourceNum, out strTemp);

                        if (strTemp == null)
                        {
                            Log("FormPacket", SYBENEX_LOG_TYPE.FAILURE, "Formation of command packet failed");
                            return TRESULT.E_CONFIG_DATA;
                        }

                        //Append to the packet
                        strPacket += strTemp;
                        strTemp = null;
                    }

                    // Example: a 5-char command adds chars 5 and 0 before its text, and a 300-char
                    // command adds 44 and 1.
                    if (!string.IsNullOrEmpty(objMessage[i].strCommand))
                    {
                        // Raw command text goes as a line of its own: its length, low byte first,
                        // then the text.
                        strPacket += (char)(objMessage[i].strCommand.Length & 0xFF) + ((char)(objMessage[i].strCommand.Length >> 8)).ToString() + objMessage[i].strCommand;
                    }
                    // -1 marks no speed; other values are sent as digits only when the general
                    // branch above set bVariable.
                    if (objMessage[i].lSpeed != -1)
                    {
                        if (bVariable)
                        {
                            ParseAndFormDataPacket(objMessage[i].lSpeed, out strTemp);

                            if (strTemp == null)
                            {
                                Log("FormPacket", SYBENEX_LOG_TYPE.FAILURE, "Formation of command packet failed");
                                return TRESULT.E_CONFIG_DATA;
                            }

                            strPacket += strTemp;
                            strTemp = null;
                        }
                    }

                    // The directions LEFT to FAR and PTZ_HALT get no trailing 850 press/release
                    // pair; every other command gets one.
                    if (objMessage[i].lCommand != (long)SYBENEX_CONTROL_DIRECTION.LEFT
                        && objMessage[i].lCommand != (long)SYBENEX_CONTROL_DIRECTION.RIGHT
                        && objMessage[i].lCommand != (long)SYBENEX_CONTROL_DIRECTION.UP
                        && objMessage[i].lCommand != (long)SYBENEX_CONTROL_DIRECTION.DOWN
                        && objMessage[i].lCommand != (long)SYBENEX_CONTROL_DIRECTION.IN
                        && objMessage[i].lCommand != (long)SYBENEX_CONTROL_DIRECTION.OUT
                        && objMessage[i].lCommand != (long)SYBENEX_CONTROL_DIRECTION.OPEN
                        && objMessage[i].lCommand != (long)SYBENEX_CONTROL_DIRECTION.CLOSE
                        && objMessage[i].lCommand != (long)SYBENEX_CONTROL_DIRECTION.NEAR
                        && objMessage[i].lCommand != (long)SYBENEX_CONTROL_DIRECTION.FAR
                        && objMessage[i].lCommand != (long)SYBENEX_CONTROL_COMMAND.PTZ_HALT)
                    {
                        strPacket += Footer();
                    }
                }
                // Converted once after the loop, so the bytes hold every message in input order.
                bytePacket = StrToByteArray(strPacket);

                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                Log("FormPacket", SYBENEX_LOG_TYPE.ERROR, "Formation of packet failed :: " + ex.Message);
                return TRESULT.E_CONFIG_DATA;
            }
        }

        //This function takes the raise event parameters from rendering framework and converts
        //it to an appropriate struct in which it has to be sent to the controller.
        public TRESULT FormRaiseEventPacket(SybenexRaiseEvent objRaiseEvent, out byte[] bytePacket)
        {
            short usLen = 263;
            bytePacket = null;

            Log("FormRaiseEventPacket", SYBENEX_LOG_TYPE.DEBUG, "ENTER");

            try
            {
                SybenexClientEvent objClientEvent = new SybenexClientEvent();
                // The length field counts the bytes after itself: the total marshalled size minus
                // the size of m_Len.
                usLen = (short)(Marshal.SizeOf(objClientEvent) - Marshal.SizeOf(objClientEvent.m_Len));

                objClientEvent.m_Len = usLen;
                objClientEvent.m_Preamble = 63;
                objClientEvent.m_Command = 20;
                // The event fields are taken as they are from objRaiseEvent.
                objClientEvent.m_EventID = objRaiseEvent.EventID;
                objClientEvent.m_MasterDeviceID = objRaiseEvent.MasterDeviceID;
                objClientEvent.m_DeviceID = objRaiseEvent.DeviceID;
                objClientEvent.m_EventParams = objRaiseEvent.EventParams;

                int iRawsize = Marshal.SizeOf(objClientEvent);
                bytePacket = null;
                byte[] bytePacketRaw = new byte[iRawsize];

                // Pinned so that the array's address stays fixed while StructureToPtr writes the
                // struct's bytes into it.
                GCHandle gch = GCHandle.Alloc(bytePacketRaw, GCHandleType.Pinned);
                IntPtr pBuf = gch.AddrOfPinnedObject();

                Marshal.StructureToPtr(objClientEvent, pBuf, true);

                Marshal.Copy(pBuf, bytePacketRaw, 0, iRawsize);
                // The returned array is a separate copy of the marshalled bytes, apart from the
                // pinned buffer that is freed next.
                bytePacket = new byte[iRawsize];
                Array.Copy(bytePacketRaw, bytePacket, iRawsize);
                gch.Free();

                if (bytePacket == null)
                {
                    Log("FormRaiseEventPacket", SYBENEX_LOG_TYPE.FAILURE, " failed");
                    return TRESULT.E_PARSE;
                }
                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                Log("FormRaiseEventPacket", SYBENEX_LOG_TYPE.ERROR, "RaiseEvent packet formation failed :: " + ex.Message);
                return TRESULT.E_CONFIG_DATA;
            }
        }

        /// <summary>
        /// Lays out SybenexClientMesg with the length field set to the struct size minus m_Len. The
        /// operator id is narrowed to int and the keyboard id to short before they are stored.
        /// </summary>
        public TRESULT FormAuthPacket(long lKeyBoardID, long lOperatorID, string strPIN, string strIPAddress, out byte[] bytePacket)
        {
            int iRawsize = 29;
            bytePacket = null;

            Log("FormAuthPacket", SYBENEX_LOG_TYPE.DEBUG, "ENTER");

            try
            {
                SybenexClientMesg objClientMesg = new SybenexClientMesg();

                iRawsize = Marshal.SizeOf(objClientMesg) - Marshal.SizeOf(objClientMesg.m_Len);

                objClientMesg.m_Len = (short)iRawsize;
                objClientMesg.m_Preamble = 63;
                objClientMesg.m_Command = 1; //AUTHENTICATION
                objClientMesg.m_lCommand = 1; //AUTHENTICATION
                objClientMesg.m_lOperatorID = (int)lOperatorID;
                objClientMesg.m_lKeyboardID = (short)lKeyBoardID;
                objClientMesg.m_byteIPAddress = strIPAddress;
                
                Log("FormAuthPacket", SYBENEX_LOG_TYPE.FAILURE, "Workstation full name -> " + strIPAddress);


                // msIndexPtr gets the same value as m_Len.
                objClientMesg.msIndexPtr = (short)iRawsize;

                // Measured again for the full struct, now including m_Len, to size the buffer.
                iRawsize = Marshal.SizeOf(objClientMesg);


                bytePacket = null;
                byte[] bytePacketRaw = new byte[iRawsize];

                GCHandle gch = GCHandle.Alloc(bytePacketRaw, GCHandleType.Pinned);
                IntPtr pBuf = gch.AddrOfPinnedObject();

                Marshal.StructureToPtr(objClientMesg, pBuf, true);

                Marshal.Copy(pBuf, bytePacketRaw, 0, iRawsize);
                bytePacket = new byte[iRawsize];
                Array.Copy(bytePacketRaw, bytePacket, iRawsize);
                gch.Free();

                if (bytePacket == null)
                {
                    Log("FormAuthPacket", SYBENEX_LOG_TYPE.FAILURE, " failed");
                    return TRESULT.E_PARSE;
                }
                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                Log("FormAuthPacket", SYBENEX_LOG_TYPE.ERROR, "Authentication packet formation failed :: " + ex.Message);
                return TRESULT.E_CONFIG_DATA;
            }
        }



        /// <summary>
        /// Lays out SybenexMacroMsg and returns only its first iRawsize + 2 bytes; macros longer
        /// than 100 chars return E_INVALIDARG.
        /// </summary>
        public TRESULT FormMacroPacket(string strMacro, out byte[] bytePacket)
        {
            // Computed before the try, so a null strMacro throws to the caller instead of
            // returning a code. Example "A=1": 3 + 6 = 9, the stored text "[A=1]" plus a carriage
            // return is 6 chars, and the returned array is 11 bytes.
            int iRawsize = (strMacro.Length + 5 + 1);
            bytePacket = null;

            Log("FormMacroPacket", SYBENEX_LOG_TYPE.DEBUG, "ENTER");

            try
            {
                if (strMacro.Length > 100) return TRESULT.E_INVALIDARG;

                SybenexMacroMsg objClientMesg = new SybenexMacroMsg();

                objClientMesg.m_Len = (short)iRawsize;
                objClientMesg.m_Preamble = 35;
                objClientMesg.m_Zero = 0;
                objClientMesg.m_Comma = 44;
                // The brackets and the carriage return add 3 chars to the macro.
                objClientMesg.m_byteMacro = '[' + strMacro + ']' + chCarriageReturn;


                int iStructSize = Marshal.SizeOf(objClientMesg);


                bytePacket = null;
                byte[] bytePacketRaw = new byte[iStructSize];

                GCHandle gch = GCHandle.Alloc(bytePacketRaw, GCHandleType.Pinned);
                IntPtr pBuf = gch.AddrOfPinnedObject();

                Marshal.StructureToPtr(objClientMesg, pBuf, true);

                Marshal.Copy(pBuf, bytePacketRaw, 0, iStructSize);
                // Only the leading iRawsize + 2 bytes of the marshalled struct are kept; if the
                // struct marshals smaller, Array.Copy throws and E_CONFIG_DATA is returned.
                bytePacket = new byte[iRawsize + 2];
                Array.Copy(bytePacketRaw, 0, bytePacket, 0, iRawsize + 2);
                gch.Free();

                if (bytePacket == null)
                {
                    Log("FormMacroPacket", SYBENEX_LOG_TYPE.FAILURE, "Macro structure to byte conversion failed");
                    return TRESULT.E_PARSE;
                }

                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                Log("FormMacroPacket", SYBENEX_LOG_TYPE.ERROR, "Macro packet formation failed :: " + ex.Message);
                return TRESULT.E_CONFIG_DATA;
            }
        }


        public TRESULT FormMacroLinePacket(int iMacroLineNo, out byte[] bytePacket)
        {
            int iRawsize = (lKeyboardId.ToString().Length + iMacroLineNo.ToString().Length + 5 + 5);
            bytePacket = null;

            Log("FormMacroLinePacket", SYBENEX_LOG_TYPE.DEBUG, "ENTER");

            try
            {
                // Negative line numbers are refused before any struct is built.
                if (iMacroLineNo < 0) return TRESULT.E_INVALIDARG;

                SybenexMacroMsg objClientMesg = new SybenexMacroMsg();

                objClientMesg.m_Len = (short)iRawsize;
                objClientMesg.m_Preamble = 35;
                objClientMesg.m_Zero = 0;
                objClientMesg.m_Comma = 44;
                objClientMesg.m_byteMacro = '[' + "@K=" + lKeyboardId.ToString() + ']' + "%" + iMacroLineNo.ToString() + chCarriageReturn;

                int iStructSize = Marshal.SizeOf(objClientMesg);

                bytePacket = null;
                byte[] bytePacketRaw = new byte[iStructSize];

                GCHandle gch = GCHandle.Alloc(bytePacketRaw, GCHandleType.Pinned);
                IntPtr pBuf = gch.AddrOfPinnedObject();

                Marshal.StructureToPtr(objClientMesg, pBuf, true);

                Marshal.Copy(pBuf, bytePacketRaw, 0, iStructSize);
                bytePacket = new byte[iRawsize + 2];
                Array.Copy(bytePacketRaw, 0, bytePacket, 0, iRawsize + 2);
                gch.Free();

                if (bytePacket == null)
                {
                    Log("FormMacroLinePacket", SYBENEX_LOG_TYPE.FAILURE, "Macro structure to byte conversion failed");
                    return TRESULT.E_PARSE;
                }

                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                Log("FormMacroLinePacket", SYBENEX_LOG_TYPE.ERROR, "Macro packet formation failed :: " + ex.Message);
                return TRESULT.E_CONFIG_DATA;
            }
        }

        /// <summary>
        /// Builds a comma-separated name/value macro from the parameters and the operation's
        /// command id, then returns FormMacroPacket's result. Example: int parameter with macro
        /// name P1 and value 3, string parameter P2 with value abc, CommandID macro C typed int,
        /// viewer id 40, giving "P1=3,P2==abc,C=40".
        /// </summary>
        public TRESULT FormOperationMacroPacket(OperationParameter[] arrayParameters, int iOperationID, out byte[] bytePacket)
        {
            string strMacro = null;
            Log("FormOperationMacroPacket", SYBENEX_LOG_TYPE.DEBUG, "ENTER");
            bytePacket = null;

            try
            {

                foreach (OperationParameter op in arrayParameters)
                {
                    // Both lookups use op.Name; a name with no type entry reads null and gets "=="
                    // like any non-int type.
                    if ((string)htblVariableType[op.Name] == "int")
                    {
                        strMacro += (string)htblParameters[op.Name] + chEqualTo + op.Value + chDelimiter;
                    }
                    else
                    {
                        strMacro += (string)htblParameters[op.Name] + strDoubleEqualTo + op.Value + chDelimiter;
                    }
                }

                //Add CommandID explicitly
                if ((string)htblVariableType["CommandID"] == "int")
                {
                    strMacro += (string)htblParameters["CommandID"] + chEqualTo + (int)htblViewerCommandID[iOperationID] + chDelimiter;
                }
                else
                {
                    strMacro += (string)htblParameters["CommandID"] + strDoubleEqualTo + (int)htblViewerCommandID[iOperationID] + chDelimiter;
                }

                //To remove the last extra , in the macro
                strMacro = strMacro.Substring(0, strMacro.Length - 1);

                // A macro still over 100 chars after trimming makes FormMacroPacket return
                // E_INVALIDARG.
                return FormMacroPacket(strMacro, out bytePacket);
            }
            catch (Exception ex)
            {
                Log("FormOperationMacroPacket", SYBENEX_LOG_TYPE.ERROR, "FormOperationMacroPacket failed :: " + ex.Message);
                return TRESULT.E_CONFIG_DATA;
            }
        }



        /// <summary>
        /// Status 8 is the only accepted reply. On success it sets the keyboard id used in every
        /// later header, and the monitor number. A reply shorter than SybenexClientAuthRes is
        /// refused.
        /// </summary>
        public TRESULT ParseAuthPacket(DumpMesg D, out SybenexClientAuthRes objAuthPacket)
        {
            Log("ParseAuthPacket", SYBENEX_LOG_TYPE.DEBUG, "ENTER");
            objAuthPacket = new SybenexClientAuthRes();

            try
            {
                if (D.Len < Marshal.SizeOf(typeof(SybenexClientAuthRes)))
                {
                    Log("ParseAuthPacket", SYBENEX_LOG_TYPE.FAILURE, "Authentication packet too short");
                    return TRESULT.E_PARSE_DATA;
                }
                // D.Len bytes are copied from D.Buff, so Buff must hold at least that many or
                // Array.Copy throws and E_PARSE_DATA is returned.
                byte[] serializablePacket = new byte[D.Len];
                Array.Copy(D.Buff, 0, serializablePacket, 0, D.Len);

                IntPtr p = IntPtr.Zero;
                p = Marshal.AllocHGlobal(D.Len);
                Marshal.Copy(serializablePacket, 0, p, D.Len);
                // Reads the struct from the start of the unmanaged copy; bytes past its size are
                // ignored.
                objAuthPacket = (SybenexClientAuthRes)Marshal.PtrToStructure(p, typeof(SybenexClientAuthRes));
                Marshal.FreeHGlobal(p);

                Trace.WriteLine("12345: ControllerMsgHandler:ParseAuthPacket:STATUS-" + objAuthPacket.Status + "KeyboardID-" + objAuthPacket.KeyboardID);

                if (objAuthPacket.Status == 8)
                {
                    KeyboardId = objAuthPacket.KeyboardID;
                    MonitorNumber = objAuthPacket.MonitorNumber;
                    return TRESULT.S_OK;
                }

                Log("ParseAuthPacket", SYBENEX_LOG_TYPE.FAILURE, "Authentication packet parsing failed");
                // Any other status leaves KeyboardId and MonitorNumber unchanged, though
                // objAuthPacket still carries the parsed reply.
                return TRESULT.E_UNAUTHORIZED;
            }
            catch (Exception ex)
            {
                Log("ParseAuthPacket", SYBENEX_LOG_TYPE.ERROR, "Authentication packet parsing failed :: " + ex.Message);
                return TRESULT.E_PARSE_DATA;
            }
        }

        /// <summary>
        /// The first 2 bytes of the reply are skipped and the rest is read as SybenexMonitorData.
        /// A reply shorter than 2 plus that struct's size is refused.
        /// </summary>
        public TRESULT ParseDataPacket(DumpMesg D, out SybenexControlData objSybenexControlData)
        {
            int iTrackRawSize = 2;
            Log("ParseDataPacket", SYBENEX_LOG_TYPE.DEBUG, "ENTER");
            objSybenexControlData = new SybenexControlData();
            try
            {
                // Set before the length check, so the out value is marked MONITOR even when
                // parsing fails.
                objSybenexControlData.ctrlCBType = SYBENEX_CONTROL_CALLBACK.MONITOR;
                if (D.Len - iTrackRawSize < Marshal.SizeOf(typeof(SybenexMonitorData)))
                {
                    Log("ParseDataPacket", SYBENEX_LOG_TYPE.FAILURE, "Data packet too short");
                    return TRESULT.E_PARSE_DATA;
                }
                byte[] serializablePacket = new byte[D.Len];
                Array.Copy(D.Buff, 0, serializablePacket, 0, D.Len);

                IntPtr p = IntPtr.Zero;
                // Example: a 50-byte reply gives 48 bytes from offset 2 to read as the struct.
                int iRawsizeLen = D.Len - iTrackRawSize;
                p = Marshal.AllocHGlobal(iRawsizeLen);
                Marshal.Copy(serializablePacket, iTrackRawSize, p, iRawsizeLen);
                objSybenexControlData.MonitorData = (SybenexMonitorData)Marshal.PtrToStructure(p, typeof(SybenexMonitorData));
                Marshal.FreeHGlobal(p);

                if (objSybenexControlData.MonitorData == null)
                {
                    Log("ParseDataPacket", SYBENEX_LOG_TYPE.FAILURE, "byte[] to object convertion failed");
                    return TRESULT.E_PARSE;
                }
                Log("ParseDataPacket", SYBENEX_LOG_TYPE.DEBUG, "Exit");
                return TRESULT.S_OK;
            }
            catch (Exception ex)
            {
                Log("ParseDataPacket", SYBENEX_LOG_TYPE.ERROR, "Data packet parsing failed :: " + ex.Message);
                return TRESULT.E_PARSE_DATA;
            }
        }
        #endregion ///<Public methods>


        /// <summary>
        /// Sybenex Log function
        /// </summary>
        /// <param name="strFnName">Function name</param>
        /// <param name="sybenexLogType">LOG type</param>
        /// <param name="strLogMessage">LOG Message</param>
        private void Log(string strFnName, SYBENEX_LOG_TYPE sybenexLogType, string strLogMessage)
        {
            try
            {
                // Before Initialize or after CleanUp, messages go to Trace with the class name,
                // function name and log type.
                if (m_objLogger != null)
                {
                    m_objLogger.Log(strFnName, sybenexLogType, strLogMessage);
                }
                else
                {
                    Trace.WriteLine(
                          m_strClassName +
                          " : " +
                          strFnName +
                          " : " +
                          sybenexLogType.ToString() +
                          strLogMessage);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from logging are caught here and written to Trace rather than passed
                // to the caller.
                Trace.WriteLine(m_strClassName + " : Log : " + ex.Message);
            }
        }
    }
}
