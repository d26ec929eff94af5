namespace GARLAVEX.RetailFramework.CentralWebService {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class CGiftCardIn {
        
        private int siteIDField;
        
        private int gatewayIDField;
        
        private int customerIDField;
        
        private string terminalIDField;
        
        private int methodIDField;
        
        private string entryModeField;
        
        private string transIDField;
        
        private string siteKeyField;
        
        private string accessKeyField;
        
        private string actionField;
        
        private decimal totalAmountField;
        
        private string giftCardNumberField;
        
        /// <remarks/>
        public int SiteID {
            get {
                return this.siteIDField;
            }
            set {
                this.siteIDField = value;
            }
        }
        
        /// <remarks/>
        public int GatewayID {
            get {
                return this.gatewayIDField;
            }
            set {
                this.gatewayIDField = value;
            }
        }
        
        /// <remarks/>
        public int CustomerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
            }
        }
        
        /// <remarks/>
        public string TerminalID {
            get {
                return this.terminalIDField;
            }
            set {
                this.terminalIDField = value;
            }
        }
        
        /// <remarks/>
        public int MethodID {
            get {
                return this.methodIDField;
            }
            set {
                this.methodIDField = value;
            }
        }
        
        /// <remarks/>
        public string EntryMode {
            get {
                return this.entryModeField;
            }
            set {
                this.entryModeField = value;
            }
        }
        
        /// <remarks/>
        public string TransID {
            get {
                return this.transIDField;
            }
            set {
                this.transIDField = value;
            }
        }
        
        /// <remarks/>
        public string SiteKey {
            get {
                return this.siteKeyField;
            }
            set {
                this.siteKeyField = value;
            }
        }
        
        /// <remarks/>
        public string AccessKey {
            get {
                return this.accessKeyField;
            }
            set {
                this.accessKeyField = value;
            }
        }
        
        /// <remarks/>
        public string Action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
        
        /// <remarks/>
        public decimal TotalAmount {
            get {
                return this.totalAmountField;
            }
            set {
                this.totalAmountField = value;
            }
        }
        
        /// <remarks/>
        public string GiftCardNumber {
            get {
                return this.giftCardNumberField;
            }
            set {
                this.giftCardNumberField = value;
            }
        }
    }
}
