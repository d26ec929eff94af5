namespace GARLAVEX.RetailFramework.com.beldavex.www {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.BeldaVex.example/Services")]
    public enum ConnectorRegStatus {
        
        /// <remarks/>
        Success,
        
        /// <remarks/>
        Failure,
        
        /// <remarks/>
        AlreadyInUse,
        
        /// <remarks/>
        LicenseNotFound,
    }
}
