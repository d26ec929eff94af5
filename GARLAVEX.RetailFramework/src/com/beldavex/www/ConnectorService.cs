namespace GARLAVEX.RetailFramework.com.beldavex.www {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void ConnectorActivateCompletedEventHandler(object sender, ConnectorActivateCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void RegisterProductCompletedEventHandler(object sender, RegisterProductCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void ConnectorAccessedCompletedEventHandler(object sender, ConnectorAccessedCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void ConnectorRegisterCompletedEventHandler(object sender, ConnectorRegisterCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void ConnectorVersionCompletedEventHandler(object sender, ConnectorVersionCompletedEventArgs e);

    // The EventArgs the delegates above name. No client class of this service is in the tree and
    // nothing reads a result, so they carry only what AsyncCompletedEventArgs gives.
    public partial class ConnectorActivateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal ConnectorActivateCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }

    public partial class RegisterProductCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal RegisterProductCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }

    public partial class ConnectorAccessedCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal ConnectorAccessedCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }

    public partial class ConnectorRegisterCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal ConnectorRegisterCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }

    public partial class ConnectorVersionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal ConnectorVersionCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }
}
