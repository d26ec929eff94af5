namespace GARLAVEX.RetailFramework.CentralWebService {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public class CRegIn {
        private int siteIDField;
        private int brokerIDField;
        private int formatRevField;
        private int resultRevField;
        private int centralRevField;
        private bool isPrimaryField;
        private string brokerCodeField;
        private string remoteIDField;
        private string titleField;
        private string siteKeyField;
        private string accessKeyField;
        private string brokerVersionField;
        private string sourceAddressField;
        private string sourceMachineField;
        private string remoteTimeField;

        public int SiteID {
            get {
                return this.siteIDField;
            }
            set {
                this.siteIDField = value;
            }
        }

        public int BrokerID {
            get {
                return this.brokerIDField;
            }
            set {
                this.brokerIDField = value;
            }
        }

        public int FormatRev {
            get {
                return this.formatRevField;
            }
            set {
                this.formatRevField = value;
            }
        }

        public int ResultRev {
            get {
                return this.resultRevField;
            }
            set {
                this.resultRevField = value;
            }
        }

        public int CentralRev {
            get {
                return this.centralRevField;
            }
            set {
                this.centralRevField = value;
            }
        }

        public bool IsPrimary {
            get {
                return this.isPrimaryField;
            }
            set {
                this.isPrimaryField = value;
            }
        }

        public string BrokerCode {
            get {
                return this.brokerCodeField;
            }
            set {
                this.brokerCodeField = value;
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

        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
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

        public string BrokerVersion {
            get {
                return this.brokerVersionField;
            }
            set {
                this.brokerVersionField = value;
            }
        }

        public string SourceAddress {
            get {
                return this.sourceAddressField;
            }
            set {
                this.sourceAddressField = value;
            }
        }

        public string SourceMachine {
            get {
                return this.sourceMachineField;
            }
            set {
                this.sourceMachineField = value;
            }
        }

        public string RemoteTime {
            get {
                return this.remoteTimeField;
            }
            set {
                this.remoteTimeField = value;
            }
        }
    }
}
