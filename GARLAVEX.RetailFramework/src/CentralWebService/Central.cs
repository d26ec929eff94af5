// The client of the central web service, CentralV18/Central.asmx, in wsdl.exe's form.
namespace GARLAVEX.RetailFramework.CentralWebService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks>GlobalRegistry.GetCentralWebService sets Url, Proxy; callers set Timeout.</remarks>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="CentralSoap", Namespace=Central.XmlNamespace)]
    public partial class Central : SoapHttpClientProtocol {

        /// <summary>The XML namespace of the service and of all its types.</summary>
        public const string XmlNamespace = "http://www.BeldaVex.com/CentralV18";

        /// <summary>
        /// Cached completion delegate. It is created on the first ProcessOpAsync call and reused by
        /// every later one, so every ProcessOp completion passes through
        /// OnProcessOpOperationCompleted.
        /// </summary>
        private System.Threading.SendOrPostCallback ProcessOpOperationCompleted;

        /// <summary>
        /// Only Url is set here; Proxy and Timeout keep the SoapHttpClientProtocol defaults until
        /// something assigns them.
        /// </summary>
        public Central() {
            this.Url = "https://www.central-hub.example/CentralV18/Central.asmx";
        }

        /// <summary>
        /// Raised once for each ProcessOpAsync call that completes, provided a handler is attached
        /// at that moment; a handler added later does not see earlier replies.
        /// </summary>
        public event ProcessOpCompletedEventHandler ProcessOpCompleted;

        /// <summary>
        /// The string passed to Invoke must equal the C# method name, because Invoke finds the
        /// method by that name to read this attribute's SOAP action and its wrapped, literal
        /// message shape; renaming one without the other breaks the call.
        /// </summary>
        [SoapDocumentMethodAttribute(XmlNamespace + "/Register", RequestNamespace=XmlNamespace, ResponseNamespace=XmlNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public CRegOut Register(CRegIn regIn) {
            // Invoke blocks until the reply arrives or Timeout runs out. A SOAP fault surfaces as
            // a SoapException and a transport failure as a WebException, so in those cases no
            // result code is ever read.
            object[] results = this.Invoke("Register", new object[] { regIn });
            // No method here has out or ref parameters, so results holds just the return value at
            // index 0.
            return ((CRegOut)(results[0]));
        }

        [SoapDocumentMethodAttribute(XmlNamespace + "/Control", RequestNamespace=XmlNamespace, ResponseNamespace=XmlNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public CTRLControl Control(int brokerID) {
            // brokerID is sent as a bare int element; every other call here wraps its input in a
            // request object.
            object[] results = this.Invoke("Control", new object[] { brokerID });
            return ((CTRLControl)(results[0]));
        }

        [SoapDocumentMethodAttribute(XmlNamespace + "/Checkpoint", RequestNamespace=XmlNamespace, ResponseNamespace=XmlNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public CCheckOut Checkpoint(CCheckIn checkIn) {
            // The reply's SiteOps stays null when central sends no such element.
            object[] results = this.Invoke("Checkpoint", new object[] { checkIn });
            return ((CCheckOut)(results[0]));
        }

        [SoapDocumentMethodAttribute(XmlNamespace + "/ConfirmOps", RequestNamespace=XmlNamespace, ResponseNamespace=XmlNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public CTRLResult ConfirmOps(CConfirm confirm) {
            // The reply is one CTRLResult for the whole CConfirm, not one per CSetOp.
            object[] results = this.Invoke("ConfirmOps", new object[] { confirm });
            return ((CTRLResult)(results[0]));
        }

        [SoapDocumentMethodAttribute(XmlNamespace + "/ProcessOp", RequestNamespace=XmlNamespace, ResponseNamespace=XmlNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public CSiteOpOut ProcessOp(CSiteOpIn siteOp) {
            // Same wire call as ProcessOpAsync, but it holds the calling thread until the answer
            // or a fault arrives.
            object[] results = this.Invoke("ProcessOp", new object[] { siteOp });
            return ((CSiteOpOut)(results[0]));
        }

        /// <summary>
        /// userState comes back in the event arguments, and CancelAsync uses it to pick this call.
        /// </summary>
        public void ProcessOpAsync(CSiteOpIn siteOp, object userState) {
            if ((this.ProcessOpOperationCompleted == null)) {
                this.ProcessOpOperationCompleted = new System.Threading.SendOrPostCallback(this.OnProcessOpOperationCompleted);
            }
            // Returns at once; the reply is decoded off the calling thread and then posted to
            // OnProcessOpOperationCompleted.
            this.InvokeAsync("ProcessOp", new object[] { siteOp }, this.ProcessOpOperationCompleted, userState);
        }

        /// <summary>
        /// arg is the InvokeCompletedEventArgs that InvokeAsync builds, and the cast below relies
        /// on that.
        /// </summary>
        private void OnProcessOpOperationCompleted(object arg) {
            // With no subscriber the reply, including any error, is dropped.
            if ((this.ProcessOpCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                // Error and Cancelled are passed on unchanged, so a failed or cancelled call still
                // raises the event; handlers should check both before using the result.
                this.ProcessOpCompleted(this, new ProcessOpCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [SoapDocumentMethodAttribute(XmlNamespace + "/ProcessResults", RequestNamespace=XmlNamespace, ResponseNamespace=XmlNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public CTRLResult ProcessResults(CResultInfo resultInfo) {
            // Like ConfirmOps, this answers with a bare CTRLResult.
            object[] results = this.Invoke("ProcessResults", new object[] { resultInfo });
            return ((CTRLResult)(results[0]));
        }

        [SoapDocumentMethodAttribute(XmlNamespace + "/ProcessOrder", RequestNamespace=XmlNamespace, ResponseNamespace=XmlNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public COrderOut ProcessOrder(COrderIn orderIn) {
            // orderIn.Action carries a CTRLOrderAction name, so one call covers every order
            // action.
            object[] results = this.Invoke("ProcessOrder", new object[] { orderIn });
            return ((COrderOut)(results[0]));
        }

        [SoapDocumentMethodAttribute(XmlNamespace + "/ProcessGiftCard", RequestNamespace=XmlNamespace, ResponseNamespace=XmlNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public CGiftCardOut ProcessGiftCard(CGiftCardIn giftCardIn) {
            object[] results = this.Invoke("ProcessGiftCard", new object[] { giftCardIn });
            return ((CGiftCardOut)(results[0]));
        }

        [SoapDocumentMethodAttribute(XmlNamespace + "/ProcessCreditCard", RequestNamespace=XmlNamespace, ResponseNamespace=XmlNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public CCreditCardOut ProcessCreditCard(CCreditCardIn creditCardIn) {
            // creditCardIn.Action carries a CTRLCreditCardAction name, so charge, cancel and
            // credit share this single call.
            object[] results = this.Invoke("ProcessCreditCard", new object[] { creditCardIn });
            return ((CCreditCardOut)(results[0]));
        }

        [SoapDocumentMethodAttribute(XmlNamespace + "/ProcessDiscounts", RequestNamespace=XmlNamespace, ResponseNamespace=XmlNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public CDiscountOut ProcessDiscounts(CDiscountIn discountIn) {
            object[] results = this.Invoke("ProcessDiscounts", new object[] { discountIn });
            return ((CDiscountOut)(results[0]));
        }

        [SoapDocumentMethodAttribute(XmlNamespace + "/DiscountTrans", RequestNamespace=XmlNamespace, ResponseNamespace=XmlNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public CDiscountTransOut DiscountTrans(CDiscountTransIn transIn) {
            object[] results = this.Invoke("DiscountTrans", new object[] { transIn });
            return ((CDiscountTransOut)(results[0]));
        }

        [SoapDocumentMethodAttribute(XmlNamespace + "/ShippingOptions", RequestNamespace=XmlNamespace, ResponseNamespace=XmlNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public CShipOptionsOut ShippingOptions(CShipOptionsIn shipIn) {
            object[] results = this.Invoke("ShippingOptions", new object[] { shipIn });
            return ((CShipOptionsOut)(results[0]));
        }

        [SoapDocumentMethodAttribute(XmlNamespace + "/ShippingCompliance", RequestNamespace=XmlNamespace, ResponseNamespace=XmlNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public CComplianceOut ShippingCompliance(CComplianceIn complianceIn) {
            // complianceIn.Action carries a CTRLComplianceAction name.
            object[] results = this.Invoke("ShippingCompliance", new object[] { complianceIn });
            return ((CComplianceOut)(results[0]));
        }

        /// <summary>
        /// Hides the base method and only forwards to it. It affects just the pending asynchronous
        /// call whose userState matches.
        /// </summary>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
