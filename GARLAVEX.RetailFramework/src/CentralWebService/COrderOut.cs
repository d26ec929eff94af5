namespace GARLAVEX.RetailFramework.CentralWebService {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public partial class COrderOut {
        
        private CTRLResult m_ResultCodeField;
        
        private CTRLResult resultCodeField;
        
        private string transInfoField;
        
        private int orderIDField;
        
        /// <remarks/>
        public CTRLResult m_ResultCode {
            get {
                return this.m_ResultCodeField;
            }
            set {
                this.m_ResultCodeField = value;
            }
        }
        
        /// <remarks/>
        public CTRLResult ResultCode {
            get {
                return this.resultCodeField;
            }
            set {
                this.resultCodeField = value;
            }
        }
        
        /// <remarks/>
        public string TransInfo {
            get {
                return this.transInfoField;
            }
            set {
                this.transInfoField = value;
            }
        }
        
        /// <remarks/>
        public int OrderID {
            get {
                return this.orderIDField;
            }
            set {
                this.orderIDField = value;
            }
        }
    }
}
