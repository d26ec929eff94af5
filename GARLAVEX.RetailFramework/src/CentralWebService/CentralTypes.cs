// The data types of the central web service client (CentralV18/Central.asmx), in wsdl.exe's form.
namespace GARLAVEX.RetailFramework.CentralWebService {
    using System.Xml.Serialization;

    /// <remarks>Register request is CRegIn (CRegIn.cs); this is its answer.</remarks>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CRegOut {
        /// <summary>
        /// If the ResultCode element is missing, this keeps its default, CentralError.
        /// </summary>
        public CTRLResult ResultCode { get; set; }
        public int BrokerID { get; set; }
        public string BrokerKey { get; set; }
        public string AccessKey { get; set; }
        /// <remarks>Central's clock, "M/d/yyyy HH:mm:ss".</remarks>
        public string CentralTime { get; set; }
        /// <remarks>Milliseconds central spent on the call.</remarks>
        public int ProcessTime { get; set; }
        public int ThrottleActive { get; set; }
        public int ThrottleNormal { get; set; }
        public int ThrottleControl { get; set; }
        public string FTPServer { get; set; }
        public int FTPPort { get; set; }
        public string FTPUsername { get; set; }
        public string FTPPassword { get; set; }
    }

    /// <remarks>One operation in a checkpoint, either way.</remarks>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CSiteOp {
        public int OperationID { get; set; }
        /// <remarks>The broker's own BrokerOperation id.</remarks>
        public int RemoteKey { get; set; }
        /// <remarks>CentralTokens.Operations name, e.g. "Export_Entity".</remarks>
        public string Operation { get; set; }
        public string Params { get; set; }
        /// <remarks>CTRLOpState name.</remarks>
        public string State { get; set; }
        /// <remarks>FTP path of the payload file.</remarks>
        public string PayloadPath { get; set; }
        /// <remarks>FTP path of the results file.</remarks>
        public string ResultsPath { get; set; }
        public int Records { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CCheckIn {
        public int BrokerID { get; set; }
        public string BrokerKey { get; set; }
        public string AccessKey { get; set; }
        public int BatchNum { get; set; }
        /// <summary>
        /// If never set, this is sent as Unknown, member 0.
        /// </summary>
        public CTRLBrokerMode BrokerMode { get; set; }
        public bool ReturnOps { get; set; }
        public string RemoteTime { get; set; }
        public string CentralTime { get; set; }
        /// <summary>
        /// A null array is left out of the request; an empty array is sent as an empty element.
        /// </summary>
        public CSiteOp[] SiteOps { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CCheckOut {
        public CTRLResult ResultCode { get; set; }
        public string CentralTime { get; set; }
        public int ProcessTime { get; set; }
        /// <remarks>Bit mask over CTRLRequests.</remarks>
        public int Requests { get; set; }
        /// <remarks>Indexed by (int)CTRLSyncItem.</remarks>
        public int[] SyncCnt { get; set; }
        /// <summary>
        /// Stays null when the reply has no SiteOps element, so check for null before iterating.
        /// </summary>
        public CSiteOp[] SiteOps { get; set; }
    }

    /// <remarks>One operation's confirmation.</remarks>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CSetOp {
        /// <summary>
        /// OperationID and RemoteKey together tie this confirmation to the CSiteOp it answers; both
        /// fields appear in both types.
        /// </summary>
        public int OperationID { get; set; }
        public int RemoteKey { get; set; }
        /// <remarks>CTRLSetStatus name.</remarks>
        public string Status { get; set; }
        public bool Success { get; set; }
        public string Result { get; set; }
        public bool HasResults { get; set; }
        public int LoadTime { get; set; }
        public int NumBytes { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CConfirm {
        public int BrokerID { get; set; }
        public string BrokerKey { get; set; }
        public string AccessKey { get; set; }
        /// <summary>
        /// Follows the same rule as CCheckIn.SiteOps: null is omitted and an empty array is sent
        /// empty.
        /// </summary>
        public CSetOp[] SetOps { get; set; }
    }

    /// <remarks>A synchronous operation (ProcessOp).</remarks>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CSiteOpIn {
        /// <summary>
        /// BrokerID, BrokerKey and AccessKey match by name the three values CRegOut returns;
        /// CCheckIn, CConfirm and CResultInfo carry the same trio.
        /// </summary>
        public int BrokerID { get; set; }
        public string BrokerKey { get; set; }
        public string AccessKey { get; set; }
        public int RemoteKey { get; set; }
        public string Operation { get; set; }
        public string Params { get; set; }
        public string Owner { get; set; }
        /// <summary>
        /// The payload travels inline as a string, whereas CSiteOp points at files through
        /// PayloadPath and ResultsPath.
        /// </summary>
        public string Payload { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CSiteOpOut {
        public CTRLResult ResultCode { get; set; }
        public int OperationID { get; set; }
        public string Operation { get; set; }
        public string Params { get; set; }
        /// <remarks>CTRLOpState name.</remarks>
        public string Status { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// The reply also carries its payload inline.
        /// </summary>
        public string Payload { get; set; }

        // The server class's backing fields, read by some callers; not sent separately.
        [XmlIgnore] public int m_OperationID { get { return OperationID; } set { OperationID = value; } }
        /// <summary>
        /// Like m_OperationID, this alias shares storage with the serialized property, so writing
        /// either name changes both.
        /// </summary>
        [XmlIgnore] public string m_Status { get { return Status; } set { Status = value; } }
        [XmlIgnore] public string m_Payload { get { return Payload; } set { Payload = value; } }
    }

    /// <remarks>Results of a synchronous operation's entity (ProcessResults).</remarks>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CResultInfo {
        public int OperationID { get; set; }
        public int BrokerID { get; set; }
        public string BrokerKey { get; set; }
        public string AccessKey { get; set; }
        /// <remarks>DataSyncResult name.</remarks>
        public string Result { get; set; }
        public string Comment { get; set; }
        public string Payload { get; set; }
    }

    /// <remarks>ProcessOrder request; the answer is COrderOut (COrderOut.cs).</remarks>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class COrderIn {
        /// <summary>
        /// Identifies a site (SiteID, SiteKey) rather than a broker, as CComplianceIn,
        /// CShipOptionsIn, CDiscountIn, CDiscountTransIn and CCreditCardIn also do.
        /// </summary>
        public int SiteID { get; set; }
        public string SiteKey { get; set; }
        public string AccessKey { get; set; }
        /// <remarks>CTRLOrderAction name.</remarks>
        public string Action { get; set; }
        public int OrderID { get; set; }
        /// <summary>
        /// Every field is sent whatever the Action: unset ints go as 0, and null strings are left
        /// out.
        /// </summary>
        public int PackageID { get; set; }
        /// <summary>
        /// The decimal is written through XmlConvert with its scale kept, so 12.50 goes as "12.50",
        /// with no currency sign and no culture-specific separator.
        /// </summary>
        public decimal Total { get; set; }
        public string TrackingNum { get; set; }
        public string Note { get; set; }
        public string ProblemType { get; set; }
        public string ProblemHtml { get; set; }
    }
}
