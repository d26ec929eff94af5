// The enums of the central web service client (CentralV18/Central.asmx), in wsdl.exe's form.
namespace GARLAVEX.RetailFramework.CentralWebService {
    using System.Xml.Serialization;

    /// <summary>
    /// XmlSerializer writes enum members by name, so renaming a member changes the wire text, while
    /// reordering changes only the numbers that code casts to or from.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public enum CTRLResult {
        /// <summary>
        /// As member 0, this is what a new object or a missing ResultCode element reads as, so an
        /// unset result looks like a central error rather than Success.
        /// </summary>
        CentralError,
        Success,
        DataErr,
        BadAccessKey,
        BrokerMismatch,
        BadTimeSync,
        TooBusy,
        Deactivated,
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public enum CTRLControl {
        ContinueFast,
        DoCheckIn,
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public enum CTRLBrokerMode {
        /// <summary>
        /// Member 0, the value CCheckIn.BrokerMode sends if nobody sets it.
        /// </summary>
        Unknown,
        Active,
        Sleeping,
    }

    /// <remarks>Bit n of CCheckOut.Requests asks for member n.</remarks>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public enum CTRLRequests {
        /// <summary>
        /// Member order fixes the bits: ResetSystem is bit 0 (1) and RegisterNow, member 11, is bit
        /// 11 (2048). A Requests value of 5 sets bits 0 and 2, asking for ResetSystem and
        /// SleepMode. Inserting a member shifts every later bit.
        /// </summary>
        ResetSystem,
        RebootSystem,
        SleepMode,
        WakeMode,
        ImportDebugLog,
        ClearSyncCount,
        RevertSystem,
        UpgradeSystem,
        Initialize,
        ImportDB,
        RunSelfTest,
        RegisterNow,
    }

    /// <remarks>(int)member indexes CCheckOut.SyncCnt.</remarks>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public enum CTRLSyncItem {
        /// <summary>
        /// These 54 members map to SyncCnt indexes 0 through 53; ProductDownload, for example, is
        /// 33. Inserting or reordering members moves every later index, and indexing a shorter
        /// array with a late member throws IndexOutOfRangeException.
        /// </summary>
        BrokerProfile,
        FileStores,
        BrokerDownload,
        SiteDownload,
        SiteStatusReport,
        BrandDownload,
        DeviceUpload,
        DeviceDownload,
        CustomerUpload,
        CustomerDownload,
        PaymentMethodDownload,
        PaymentMethodTrxDownload,
        SubGroupDownload,
        SubGroupTransDownload,
        RosterDownload,
        RosterTransDownload,
        EventDownload,
        EventTransDownload,
        EventRsvpDownload,
        EventRsvpTransDownload,
        ClubDownload,
        ClubTransDownload,
        ClubRosterDownload,
        ClubRosterTransDownload,
        CategoryUpload,
        CategoryDownload,
        TaxGroupUpload,
        TaxGroupDownload,
        ReasonCodeUpload,
        ReasonCodeDownload,
        TenderUpload,
        TenderDownload,
        ProductUpload,
        ProductDownload,
        ProductClassUpload,
        ProductClassDownload,
        ProductVariantUpload,
        ProductVariantDownload,
        ShippingCarrierUpload,
        ShippingCarrierDownload,
        DiscountUploadRule,
        DiscountDownloadRule,
        DiscountUploadCoupon,
        DiscountDownloadCoupon,
        DiscountUploadLoyaltyProgram,
        DiscountDownloadLoyaltyProgram,
        DiscountUploadLoyaltyRuleAssoc,
        DiscountDownloadLoyaltyRuleAssoc,
        DiscountDownloadLoyaltyRoster,
        DiscountDownloadClearedLoyaltyRoster,
        DiscountUploadCustomerRuleAssoc,
        DiscountDownloadCustomerRuleAssoc,
        ClientTransUpload,
        ClientTransDownload,
    }

    /// <remarks>Mirrors the framework's DataSyncResult names (CResultInfo.Result carries them as text).</remarks>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public enum CTRLSyncResult {
        None,
        Success,
        Added,
        Updated,
        Deleted,
        AlreadyDone,
        Warning,
        Incomplete,
        Failure,
    }

    /// <remarks>The text of CSiteOp.State / CSiteOpOut.Status.</remarks>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public enum CTRLOpState {
        /// <summary>
        /// State and Status hold these names as strings, so any spelling change here breaks the
        /// match between the two sides.
        /// </summary>
        TransmitApproved,
        OperationPassed,
        OperationFailed,
        TransmitConfirmed,
        OperationQueued,
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public enum CTRLOperation {
        ImportEntity,
        ExportEntity,
    }

    /// <remarks>The text of CSetOp.Status.</remarks>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public enum CTRLSetStatus {
        /// <summary>
        /// The Status_ prefix is part of each name, so CSetOp.Status carries text such as
        /// "Status_Confirm".
        /// </summary>
        Status_Requeue,
        Status_Confirm,
        Status_Close,
    }

    /// <remarks>The text of COrderIn.Action.</remarks>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public enum CTRLOrderAction {
        CaptureOrder,
        OrderShipped,
        OrderPickup,
        ProblemOrder,
        CancelOrder,
        ComputeOrder,
    }

    /// <remarks>The text of CComplianceIn.Action.</remarks>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public enum CTRLComplianceAction {
        /// <summary>
        /// The two names match CTRLOrderAction's first two members and their order, so converting
        /// by name or by number gives the same action.
        /// </summary>
        CaptureOrder,
        OrderShipped,
    }

    /// <remarks>The text of CCreditCardIn.Action (same names as Services.CreditCardAction).</remarks>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace=Central.XmlNamespace)]
    public enum CTRLCreditCardAction {
        Charge,
        Cancel,
        Credit,
    }
}
