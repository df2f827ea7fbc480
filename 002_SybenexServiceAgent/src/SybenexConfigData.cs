/*
 * Holds one configuration answer as flat fields, each behind a property that reads or writes it
 * with no check or conversion. Nothing is computed here: whoever builds the answer fills the
 * properties, and consumers read them back. DataSet, DeletedDataSet, Masters and ConfigImportData
 * keep references to the objects, so changes made to those objects after assignment show through
 * these properties. The AutoDual class interface exposes the same properties to COM clients.
 */
using System;
using System.Data;
using Sybenex.Common.Types;
using Sybenex.Runtime.Types;

namespace Sybenex.ServiceAgent
{
    /// <summary>
    /// A configuration answer, as OnSybenexConfigCallback and the sync calls deliver it.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("5E0B8C41-7A2D-4B8E-9C61-2F4D9A0E6B13")]
    public class SybenexConfigData
    {
        /// <summary>
        /// No constructor sets anything, so until assigned the string and object fields are null
        /// and the Int64 fields are 0. A consumer should check for null before reading DataSet,
        /// Masters or ConfigImportData.
        /// </summary>
        private String m_strClientID;
        private String m_strSourceClientID;
        private TRESULT m_TRResult;
        private String m_strExceptionMessage;
        private Int64 m_lRequestID;
        private Int64 m_lInstanceID;
        private SESSION_TYPE m_lServiceType;
        private FUNCTION_TYPE m_enumFunctionType;
        private DataSet m_objDataSet;
        private DataSet m_objDeletedDataSet;
        private String m_strEntity;
        private Masters m_objMasters;
        private ConfigImport m_objConfigImport;

        public String ClientID
        {
            get { return m_strClientID; }
            set { m_strClientID = value; }
        }
        public String SourceClientID
        {
            get { return m_strSourceClientID; }
            set { m_strSourceClientID = value; }
        }
        public TRESULT Result
        {
            get { return m_TRResult; }
            set { m_TRResult = value; }
        }
        public String ExceptionMessage
        {
            get { return m_strExceptionMessage; }
            set { m_strExceptionMessage = value; }
        }
        /// <summary>
        /// A consumer pairs an answer with the call that issued it by comparing this value with the
        /// request ID that call returned.
        /// </summary>
        public Int64 RequestId
        {
            get { return m_lRequestID; }
            set { m_lRequestID = value; }
        }
        public Int64 InstanceID
        {
            get { return m_lInstanceID; }
            set { m_lInstanceID = value; }
        }
        public SESSION_TYPE ServiceType
        {
            get { return m_lServiceType; }
            set { m_lServiceType = value; }
        }
        public FUNCTION_TYPE FunctionType
        {
            get { return m_enumFunctionType; }
            set { m_enumFunctionType = value; }
        }
        /// <summary>
        /// The rows a query returned, or the rows an update changed.
        /// </summary>
        public DataSet DataSet
        {
            get { return m_objDataSet; }
            set { m_objDataSet = value; }
        }
        /// <summary>
        /// DeletedDataSet is a separate reference from DataSet, and setting one never touches the
        /// other.
        /// </summary>
        public DataSet DeletedDataSet
        {
            get { return m_objDeletedDataSet; }
            set { m_objDeletedDataSet = value; }
        }
        /// <summary>
        /// The configuration type an update touched.
        /// </summary>
        public String Entity
        {
            get { return m_strEntity; }
            set { m_strEntity = value; }
        }
        public Masters Masters
        {
            get { return m_objMasters; }
            set { m_objMasters = value; }
        }
        public ConfigImport ConfigImportData
        {
            get { return m_objConfigImport; }
            set { m_objConfigImport = value; }
        }
    }
}
