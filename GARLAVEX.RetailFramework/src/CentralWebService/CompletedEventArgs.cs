// Stands in for the *CompletedEventArgs classes of the central web service proxy (wsdl.exe
// output), one per delegate in CompletedEventHandlers.cs. Result throws as wsdl.exe's do when the
// call failed or was cancelled.
namespace GARLAVEX.RetailFramework.CentralWebService {
    using System.ComponentModel;

    public partial class ProcessOpCompletedEventArgs : AsyncCompletedEventArgs {
        /// <summary>
        /// Holds the values returned by the call; Result only ever reads the first slot.
        /// </summary>
        private object[] results;
        /// <summary>
        /// Error, cancellation and user state go to the base class, which Result consults; the
        /// results array is stored as passed in.
        /// </summary>
        internal ProcessOpCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// RaiseExceptionIfNecessary runs before the array is touched. A call that failed throws
        /// TargetInvocationException wrapping Error, and a cancelled call throws
        /// InvalidOperationException, so results[0] is only read after a successful call. A null
        /// first slot yields null. A slot of another type throws InvalidCastException.
        /// </summary>
        public CSiteOpOut Result { get { this.RaiseExceptionIfNecessary(); return ((CSiteOpOut)(this.results[0])); } }
    }

    public partial class ProcessResultsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ProcessResultsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Same check-then-cast as the other Result getters, producing a CTRLResult.
        /// </summary>
        public CTRLResult Result { get { this.RaiseExceptionIfNecessary(); return ((CTRLResult)(this.results[0])); } }
    }

    public partial class ProcessGiftCardCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ProcessGiftCardCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Reads results[0] as a CGiftCardOut only after the error and cancellation check passes.
        /// </summary>
        public CGiftCardOut Result { get { this.RaiseExceptionIfNecessary(); return ((CGiftCardOut)(this.results[0])); } }
    }

    public partial class ProcessOrderCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ProcessOrderCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Reads results[0] as a COrderOut only after the error and cancellation check passes.
        /// </summary>
        public COrderOut Result { get { this.RaiseExceptionIfNecessary(); return ((COrderOut)(this.results[0])); } }
    }

    public partial class RegisterCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal RegisterCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Reads results[0] as a CRegOut only after the error and cancellation check passes.
        /// </summary>
        public CRegOut Result { get { this.RaiseExceptionIfNecessary(); return ((CRegOut)(this.results[0])); } }
    }

    public partial class ShippingComplianceCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ShippingComplianceCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Reads results[0] as a CComplianceOut only after the error and cancellation check passes.
        /// </summary>
        public CComplianceOut Result { get { this.RaiseExceptionIfNecessary(); return ((CComplianceOut)(this.results[0])); } }
    }

    public partial class ShippingOptionsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ShippingOptionsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Reads results[0] as a CShipOptionsOut only after the error and cancellation check
        /// passes.
        /// </summary>
        public CShipOptionsOut Result { get { this.RaiseExceptionIfNecessary(); return ((CShipOptionsOut)(this.results[0])); } }
    }
}
