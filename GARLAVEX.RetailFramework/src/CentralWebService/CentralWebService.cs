namespace GARLAVEX.RetailFramework.CentralWebService {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CCTRLEnums {
        
        private CTRLResult m_ResultCodeField;
        
        private CTRLRequests m_RequestsField;
        
        private CTRLSyncItem m_SyncItemField;
        
        private CTRLSyncResult m_SyncResultField;
        
        private CTRLOpState m_OpStateField;
        
        private CTRLOperation m_OperationField;
        
        private CTRLSetStatus m_SetStatusField;
        
        private CTRLOrderAction m_OrderActionField;
        
        private CTRLComplianceAction m_ComplianceActionField;
        
        private CTRLCreditCardAction m_CreditCardActionField;
        
        private CTRLResult resultCodeField;
        
        private CTRLRequests requestsField;
        
        private CTRLSyncItem syncItemField;
        
        private CTRLSyncResult syncResultField;
        
        private CTRLOpState opStateField;
        
        private CTRLOperation operationField;
        
        private CTRLSetStatus setStatusField;
        
        private CTRLOrderAction orderActionField;
        
        private CTRLComplianceAction complianceActionField;
        
        private CTRLCreditCardAction creditCardActionField;
        
        public CTRLResult m_ResultCode {
            get {
                return this.m_ResultCodeField;
            }
            set {
                this.m_ResultCodeField = value;
            }
        }
        
        public CTRLRequests m_Requests {
            get {
                return this.m_RequestsField;
            }
            set {
                this.m_RequestsField = value;
            }
        }
        
        public CTRLSyncItem m_SyncItem {
            get {
                return this.m_SyncItemField;
            }
            set {
                this.m_SyncItemField = value;
            }
        }
        
        public CTRLSyncResult m_SyncResult {
            get {
                return this.m_SyncResultField;
            }
            set {
                this.m_SyncResultField = value;
            }
        }
        
        public CTRLOpState m_OpState {
            get {
                return this.m_OpStateField;
            }
            set {
                this.m_OpStateField = value;
            }
        }
        
        public CTRLOperation m_Operation {
            get {
                return this.m_OperationField;
            }
            set {
                this.m_OperationField = value;
            }
        }
        
        public CTRLSetStatus m_SetStatus {
            get {
                return this.m_SetStatusField;
            }
            set {
                this.m_SetStatusField = value;
            }
        }
        
        public CTRLOrderAction m_OrderAction {
            get {
                return this.m_OrderActionField;
            }
            set {
                this.m_OrderActionField = value;
            }
        }
        
        public CTRLComplianceAction m_ComplianceAction {
            get {
                return this.m_ComplianceActionField;
            }
            set {
                this.m_ComplianceActionField = value;
            }
        }
        
        public CTRLCreditCardAction m_CreditCardAction {
            get {
                return this.m_CreditCardActionField;
            }
            set {
                this.m_CreditCardActionField = value;
            }
        }
        
        public CTRLResult ResultCode {
            get {
                return this.resultCodeField;
            }
            set {
                this.resultCodeField = value;
            }
        }
        
        public CTRLRequests Requests {
            get {
                return this.requestsField;
            }
            set {
                this.requestsField = value;
            }
        }
        
        public CTRLSyncItem SyncItem {
            get {
                return this.syncItemField;
            }
            set {
                this.syncItemField = value;
            }
        }
        
        public CTRLSyncResult SyncResult {
            get {
                return this.syncResultField;
            }
            set {
                this.syncResultField = value;
            }
        }
        
        public CTRLOpState OpState {
            get {
                return this.opStateField;
            }
            set {
                this.opStateField = value;
            }
        }
        
        public CTRLOperation Operation {
            get {
                return this.operationField;
            }
            set {
                this.operationField = value;
            }
        }
        
        public CTRLSetStatus SetStatus {
            get {
                return this.setStatusField;
            }
            set {
                this.setStatusField = value;
            }
        }
        
        public CTRLOrderAction OrderAction {
            get {
                return this.orderActionField;
            }
            set {
                this.orderActionField = value;
            }
        }
        
        public CTRLComplianceAction ComplianceAction {
            get {
                return this.complianceActionField;
            }
            set {
                this.complianceActionField = value;
            }
        }
        
        public CTRLCreditCardAction CreditCardAction {
            get {
                return this.creditCardActionField;
            }
            set {
                this.creditCardActionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CDiscountTransOut {
        
        private CTRLResult m_ResultCodeField;
        
        private CTRLResult resultCodeField;
        
        private int customerIDField;
        
        public CTRLResult m_ResultCode {
            get {
                return this.m_ResultCodeField;
            }
            set {
                this.m_ResultCodeField = value;
            }
        }
        
        public CTRLResult ResultCode {
            get {
                return this.resultCodeField;
            }
            set {
                this.resultCodeField = value;
            }
        }
        
        public int CustomerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CItemTrans {
        
        private int itemIDField;
        
        private string actionField;
        
        private decimal valueField;
        
        private string timestampField;
        
        public int ItemID {
            get {
                return this.itemIDField;
            }
            set {
                this.itemIDField = value;
            }
        }
        
        public string Action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
        
        public decimal Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        public string Timestamp {
            get {
                return this.timestampField;
            }
            set {
                this.timestampField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CDiscountTransIn {
        
        private int siteIDField;
        
        private string siteKeyField;
        
        private string accessKeyField;
        
        private string remoteIDField;
        
        private string accountNumField;
        
        private int customerIDField;
        
        private CItemTrans[] itemTransField;
        
        public int SiteID {
            get {
                return this.siteIDField;
            }
            set {
                this.siteIDField = value;
            }
        }
        
        public string SiteKey {
            get {
                return this.siteKeyField;
            }
            set {
                this.siteKeyField = value;
            }
        }
        
        public string AccessKey {
            get {
                return this.accessKeyField;
            }
            set {
                this.accessKeyField = value;
            }
        }
        
        public string RemoteID {
            get {
                return this.remoteIDField;
            }
            set {
                this.remoteIDField = value;
            }
        }
        
        public string AccountNum {
            get {
                return this.accountNumField;
            }
            set {
                this.accountNumField = value;
            }
        }
        
        public int CustomerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
            }
        }
        
        public CItemTrans[] ItemTrans {
            get {
                return this.itemTransField;
            }
            set {
                this.itemTransField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CComplianceOut {
        
        private CTRLResult m_ResultCodeField;
        
        private int m_OrderIDField;
        
        private bool m_PassedField;
        
        private string m_StatusMsgField;
        
        private string m_ProblemsField;
        
        private string m_ShipAlertsField;
        
        private CTRLResult resultCodeField;
        
        private int orderIDField;
        
        private bool passedField;
        
        private string statusMsgField;
        
        private string problemsField;
        
        private string shipAlertsField;
        
        public CTRLResult m_ResultCode {
            get {
                return this.m_ResultCodeField;
            }
            set {
                this.m_ResultCodeField = value;
            }
        }
        
        public int m_OrderID {
            get {
                return this.m_OrderIDField;
            }
            set {
                this.m_OrderIDField = value;
            }
        }
        
        public bool m_Passed {
            get {
                return this.m_PassedField;
            }
            set {
                this.m_PassedField = value;
            }
        }
        
        public string m_StatusMsg {
            get {
                return this.m_StatusMsgField;
            }
            set {
                this.m_StatusMsgField = value;
            }
        }
        
        public string m_Problems {
            get {
                return this.m_ProblemsField;
            }
            set {
                this.m_ProblemsField = value;
            }
        }
        
        public string m_ShipAlerts {
            get {
                return this.m_ShipAlertsField;
            }
            set {
                this.m_ShipAlertsField = value;
            }
        }
        
        public CTRLResult ResultCode {
            get {
                return this.resultCodeField;
            }
            set {
                this.resultCodeField = value;
            }
        }
        
        public int OrderID {
            get {
                return this.orderIDField;
            }
            set {
                this.orderIDField = value;
            }
        }
        
        public bool Passed {
            get {
                return this.passedField;
            }
            set {
                this.passedField = value;
            }
        }
        
        public string StatusMsg {
            get {
                return this.statusMsgField;
            }
            set {
                this.statusMsgField = value;
            }
        }
        
        public string Problems {
            get {
                return this.problemsField;
            }
            set {
                this.problemsField = value;
            }
        }
        
        public string ShipAlerts {
            get {
                return this.shipAlertsField;
            }
            set {
                this.shipAlertsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CComplianceIn {
        
        private string m_ActionField;
        
        private int orderIDField;
        
        private int siteIDField;
        
        private string actionField;
        
        private string siteKeyField;
        
        private string accessKeyField;
        
        public string m_Action {
            get {
                return this.m_ActionField;
            }
            set {
                this.m_ActionField = value;
            }
        }
        
        public int OrderID {
            get {
                return this.orderIDField;
            }
            set {
                this.orderIDField = value;
            }
        }
        
        public int SiteID {
            get {
                return this.siteIDField;
            }
            set {
                this.siteIDField = value;
            }
        }
        
        public string Action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
        
        public string SiteKey {
            get {
                return this.siteKeyField;
            }
            set {
                this.siteKeyField = value;
            }
        }
        
        public string AccessKey {
            get {
                return this.accessKeyField;
            }
            set {
                this.accessKeyField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CShipOptions {
        
        private int m_ServiceIDField;
        
        private int m_TaxGroupIDField;
        
        private bool m_TaxShippingField;
        
        private string m_TaxCodeField;
        
        private string m_CarrierField;
        
        private string m_ServiceField;
        
        private decimal m_ChargeField;
        
        private int serviceIDField;
        
        private int taxGroupIDField;
        
        private bool taxShippingField;
        
        private string taxCodeField;
        
        private string carrierField;
        
        private string serviceField;
        
        private decimal chargeField;
        
        public int m_ServiceID {
            get {
                return this.m_ServiceIDField;
            }
            set {
                this.m_ServiceIDField = value;
            }
        }
        
        public int m_TaxGroupID {
            get {
                return this.m_TaxGroupIDField;
            }
            set {
                this.m_TaxGroupIDField = value;
            }
        }
        
        public bool m_TaxShipping {
            get {
                return this.m_TaxShippingField;
            }
            set {
                this.m_TaxShippingField = value;
            }
        }
        
        public string m_TaxCode {
            get {
                return this.m_TaxCodeField;
            }
            set {
                this.m_TaxCodeField = value;
            }
        }
        
        public string m_Carrier {
            get {
                return this.m_CarrierField;
            }
            set {
                this.m_CarrierField = value;
            }
        }
        
        public string m_Service {
            get {
                return this.m_ServiceField;
            }
            set {
                this.m_ServiceField = value;
            }
        }
        
        public decimal m_Charge {
            get {
                return this.m_ChargeField;
            }
            set {
                this.m_ChargeField = value;
            }
        }
        
        public int ServiceID {
            get {
                return this.serviceIDField;
            }
            set {
                this.serviceIDField = value;
            }
        }
        
        public int TaxGroupID {
            get {
                return this.taxGroupIDField;
            }
            set {
                this.taxGroupIDField = value;
            }
        }
        
        public bool TaxShipping {
            get {
                return this.taxShippingField;
            }
            set {
                this.taxShippingField = value;
            }
        }
        
        public string TaxCode {
            get {
                return this.taxCodeField;
            }
            set {
                this.taxCodeField = value;
            }
        }
        
        public string Carrier {
            get {
                return this.carrierField;
            }
            set {
                this.carrierField = value;
            }
        }
        
        public string Service {
            get {
                return this.serviceField;
            }
            set {
                this.serviceField = value;
            }
        }
        
        public decimal Charge {
            get {
                return this.chargeField;
            }
            set {
                this.chargeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CShipOptionsOut {
        
        private CTRLResult m_ResultCodeField;
        
        private CShipOptions[] m_ShipOptionsField;
        
        private CTRLResult resultCodeField;
        
        private CShipOptions[] shipOptionsField;
        
        public CTRLResult m_ResultCode {
            get {
                return this.m_ResultCodeField;
            }
            set {
                this.m_ResultCodeField = value;
            }
        }
        
        public CShipOptions[] m_ShipOptions {
            get {
                return this.m_ShipOptionsField;
            }
            set {
                this.m_ShipOptionsField = value;
            }
        }
        
        public CTRLResult ResultCode {
            get {
                return this.resultCodeField;
            }
            set {
                this.resultCodeField = value;
            }
        }
        
        public CShipOptions[] ShipOptions {
            get {
                return this.shipOptionsField;
            }
            set {
                this.shipOptionsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CShipOptionsIn {
        
        private int siteIDField;
        
        private string siteKeyField;
        
        private string accessKeyField;
        
        private string receiverField;
        
        private string itemsField;
        
        public int SiteID {
            get {
                return this.siteIDField;
            }
            set {
                this.siteIDField = value;
            }
        }
        
        public string SiteKey {
            get {
                return this.siteKeyField;
            }
            set {
                this.siteKeyField = value;
            }
        }
        
        public string AccessKey {
            get {
                return this.accessKeyField;
            }
            set {
                this.accessKeyField = value;
            }
        }
        
        public string Receiver {
            get {
                return this.receiverField;
            }
            set {
                this.receiverField = value;
            }
        }
        
        public string Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CDiscountOut {
        
        private CTRLResult m_ResultCodeField;
        
        private decimal m_DiscountField;
        
        private CTRLResult resultCodeField;
        
        private decimal discountField;
        
        private string orderInfoField;
        
        private string orderItemsField;
        
        public CTRLResult m_ResultCode {
            get {
                return this.m_ResultCodeField;
            }
            set {
                this.m_ResultCodeField = value;
            }
        }
        
        public decimal m_Discount {
            get {
                return this.m_DiscountField;
            }
            set {
                this.m_DiscountField = value;
            }
        }
        
        public CTRLResult ResultCode {
            get {
                return this.resultCodeField;
            }
            set {
                this.resultCodeField = value;
            }
        }
        
        public decimal Discount {
            get {
                return this.discountField;
            }
            set {
                this.discountField = value;
            }
        }
        
        public string OrderInfo {
            get {
                return this.orderInfoField;
            }
            set {
                this.orderInfoField = value;
            }
        }
        
        public string OrderItems {
            get {
                return this.orderItemsField;
            }
            set {
                this.orderItemsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CDiscountIn {
        
        private int siteIDField;
        
        private string siteKeyField;
        
        private string accessKeyField;
        
        private string accountNumField;
        
        private int customerIDField;
        
        private string orderInfoField;
        
        private string orderItemsField;
        
        private string channelField;
        
        private decimal shippingField;
        
        public int SiteID {
            get {
                return this.siteIDField;
            }
            set {
                this.siteIDField = value;
            }
        }
        
        public string SiteKey {
            get {
                return this.siteKeyField;
            }
            set {
                this.siteKeyField = value;
            }
        }
        
        public string AccessKey {
            get {
                return this.accessKeyField;
            }
            set {
                this.accessKeyField = value;
            }
        }
        
        public string AccountNum {
            get {
                return this.accountNumField;
            }
            set {
                this.accountNumField = value;
            }
        }
        
        public int CustomerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
            }
        }
        
        public string OrderInfo {
            get {
                return this.orderInfoField;
            }
            set {
                this.orderInfoField = value;
            }
        }
        
        public string OrderItems {
            get {
                return this.orderItemsField;
            }
            set {
                this.orderItemsField = value;
            }
        }
        
        public string Channel {
            get {
                return this.channelField;
            }
            set {
                this.channelField = value;
            }
        }
        
        public decimal Shipping {
            get {
                return this.shippingField;
            }
            set {
                this.shippingField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CCreditCardOut {
        
        private CTRLResult m_ResultCodeField;
        
        private int m_CustomerIDField;
        
        private string m_TransIDField;
        
        private string m_TransInfoField;
        
        private string m_TransCodeField;
        
        private string m_CreditCardKeyField;
        
        private CTRLResult resultCodeField;
        
        private int customerIDField;
        
        private string transIDField;
        
        private string transInfoField;
        
        private string transCodeField;
        
        private string creditCardKeyField;
        
        public CTRLResult m_ResultCode {
            get {
                return this.m_ResultCodeField;
            }
            set {
                this.m_ResultCodeField = value;
            }
        }
        
        public int m_CustomerID {
            get {
                return this.m_CustomerIDField;
            }
            set {
                this.m_CustomerIDField = value;
            }
        }
        
        public string m_TransID {
            get {
                return this.m_TransIDField;
            }
            set {
                this.m_TransIDField = value;
            }
        }
        
        public string m_TransInfo {
            get {
                return this.m_TransInfoField;
            }
            set {
                this.m_TransInfoField = value;
            }
        }
        
        public string m_TransCode {
            get {
                return this.m_TransCodeField;
            }
            set {
                this.m_TransCodeField = value;
            }
        }
        
        public string m_CreditCardKey {
            get {
                return this.m_CreditCardKeyField;
            }
            set {
                this.m_CreditCardKeyField = value;
            }
        }
        
        public CTRLResult ResultCode {
            get {
                return this.resultCodeField;
            }
            set {
                this.resultCodeField = value;
            }
        }
        
        public int CustomerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
            }
        }
        
        public string TransID {
            get {
                return this.transIDField;
            }
            set {
                this.transIDField = value;
            }
        }
        
        public string TransInfo {
            get {
                return this.transInfoField;
            }
            set {
                this.transInfoField = value;
            }
        }
        
        public string TransCode {
            get {
                return this.transCodeField;
            }
            set {
                this.transCodeField = value;
            }
        }
        
        public string CreditCardKey {
            get {
                return this.creditCardKeyField;
            }
            set {
                this.creditCardKeyField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CCreditCardIn {
        
        private int m_SiteIDField;
        
        private int m_CustomerIDField;
        
        private string m_TerminalIDField;
        
        private string m_TransIDField;
        
        private string m_SiteKeyField;
        
        private string m_AccessKeyField;
        
        private string m_ActionField;
        
        private decimal m_TotalAmountField;
        
        private string m_CreditCardKeyField;
        
        private string m_CreditCardNameField;
        
        private string m_CreditCardTypeField;
        
        private string m_CreditCardCodeField;
        
        private string m_CreditCardNumberField;
        
        private string m_CreditCardExpiresField;
        
        private int siteIDField;
        
        private int customerIDField;
        
        private string terminalIDField;
        
        private string transIDField;
        
        private string siteKeyField;
        
        private string accessKeyField;
        
        private string actionField;
        
        private decimal totalAmountField;
        
        private string creditCardKeyField;
        
        private string creditCardNameField;
        
        private string creditCardTypeField;
        
        private string creditCardCodeField;
        
        private string creditCardNumberField;
        
        private string creditCardExpiresField;
        
        public int m_SiteID {
            get {
                return this.m_SiteIDField;
            }
            set {
                this.m_SiteIDField = value;
            }
        }
        
        public int m_CustomerID {
            get {
                return this.m_CustomerIDField;
            }
            set {
                this.m_CustomerIDField = value;
            }
        }
        
        public string m_TerminalID {
            get {
                return this.m_TerminalIDField;
            }
            set {
                this.m_TerminalIDField = value;
            }
        }
        
        public string m_TransID {
            get {
                return this.m_TransIDField;
            }
            set {
                this.m_TransIDField = value;
            }
        }
        
        public string m_SiteKey {
            get {
                return this.m_SiteKeyField;
            }
            set {
                this.m_SiteKeyField = value;
            }
        }
        
        public string m_AccessKey {
            get {
                return this.m_AccessKeyField;
            }
            set {
                this.m_AccessKeyField = value;
            }
        }
        
        public string m_Action {
            get {
                return this.m_ActionField;
            }
            set {
                this.m_ActionField = value;
            }
        }
        
        public decimal m_TotalAmount {
            get {
                return this.m_TotalAmountField;
            }
            set {
                this.m_TotalAmountField = value;
            }
        }
        
        public string m_CreditCardKey {
            get {
                return this.m_CreditCardKeyField;
            }
            set {
                this.m_CreditCardKeyField = value;
            }
        }
        
        public string m_CreditCardName {
            get {
                return this.m_CreditCardNameField;
            }
            set {
                this.m_CreditCardNameField = value;
            }
        }
        
        public string m_CreditCardType {
            get {
                return this.m_CreditCardTypeField;
            }
            set {
                this.m_CreditCardTypeField = value;
            }
        }
        
        public string m_CreditCardCode {
            get {
                return this.m_CreditCardCodeField;
            }
            set {
                this.m_CreditCardCodeField = value;
            }
        }
        
        public string m_CreditCardNumber {
            get {
                return this.m_CreditCardNumberField;
            }
            set {
                this.m_CreditCardNumberField = value;
            }
        }
        
        public string m_CreditCardExpires {
            get {
                return this.m_CreditCardExpiresField;
            }
            set {
                this.m_CreditCardExpiresField = value;
            }
        }
        
        public int SiteID {
            get {
                return this.siteIDField;
            }
            set {
                this.siteIDField = value;
            }
        }
        
        public int CustomerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
            }
        }
        
        public string TerminalID {
            get {
                return this.terminalIDField;
            }
            set {
                this.terminalIDField = value;
            }
        }
        
        public string TransID {
            get {
                return this.transIDField;
            }
            set {
                this.transIDField = value;
            }
        }
        
        public string SiteKey {
            get {
                return this.siteKeyField;
            }
            set {
                this.siteKeyField = value;
            }
        }
        
        public string AccessKey {
            get {
                return this.accessKeyField;
            }
            set {
                this.accessKeyField = value;
            }
        }
        
        public string Action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
        
        public decimal TotalAmount {
            get {
                return this.totalAmountField;
            }
            set {
                this.totalAmountField = value;
            }
        }
        
        public string CreditCardKey {
            get {
                return this.creditCardKeyField;
            }
            set {
                this.creditCardKeyField = value;
            }
        }
        
        public string CreditCardName {
            get {
                return this.creditCardNameField;
            }
            set {
                this.creditCardNameField = value;
            }
        }
        
        public string CreditCardType {
            get {
                return this.creditCardTypeField;
            }
            set {
                this.creditCardTypeField = value;
            }
        }
        
        public string CreditCardCode {
            get {
                return this.creditCardCodeField;
            }
            set {
                this.creditCardCodeField = value;
            }
        }
        
        public string CreditCardNumber {
            get {
                return this.creditCardNumberField;
            }
            set {
                this.creditCardNumberField = value;
            }
        }
        
        public string CreditCardExpires {
            get {
                return this.creditCardExpiresField;
            }
            set {
                this.creditCardExpiresField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CGiftCardOut {
        
        private CTRLResult m_ResultCodeField;
        
        private int m_CustomerIDField;
        
        private decimal m_BalanceField;
        
        private string m_TransIDField;
        
        private string m_TransInfoField;
        
        private string m_TransCodeField;
        
        private CTRLResult resultCodeField;
        
        private int customerIDField;
        
        private decimal balanceField;
        
        private string transIDField;
        
        private string transInfoField;
        
        private string transCodeField;
        
        public CTRLResult m_ResultCode {
            get {
                return this.m_ResultCodeField;
            }
            set {
                this.m_ResultCodeField = value;
            }
        }
        
        public int m_CustomerID {
            get {
                return this.m_CustomerIDField;
            }
            set {
                this.m_CustomerIDField = value;
            }
        }
        
        public decimal m_Balance {
            get {
                return this.m_BalanceField;
            }
            set {
                this.m_BalanceField = value;
            }
        }
        
        public string m_TransID {
            get {
                return this.m_TransIDField;
            }
            set {
                this.m_TransIDField = value;
            }
        }
        
        public string m_TransInfo {
            get {
                return this.m_TransInfoField;
            }
            set {
                this.m_TransInfoField = value;
            }
        }
        
        public string m_TransCode {
            get {
                return this.m_TransCodeField;
            }
            set {
                this.m_TransCodeField = value;
            }
        }
        
        public CTRLResult ResultCode {
            get {
                return this.resultCodeField;
            }
            set {
                this.resultCodeField = value;
            }
        }
        
        public int CustomerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
            }
        }
        
        public decimal Balance {
            get {
                return this.balanceField;
            }
            set {
                this.balanceField = value;
            }
        }
        
        public string TransID {
            get {
                return this.transIDField;
            }
            set {
                this.transIDField = value;
            }
        }
        
        public string TransInfo {
            get {
                return this.transInfoField;
            }
            set {
                this.transInfoField = value;
            }
        }
        
        public string TransCode {
            get {
                return this.transCodeField;
            }
            set {
                this.transCodeField = value;
            }
        }
    }
}
