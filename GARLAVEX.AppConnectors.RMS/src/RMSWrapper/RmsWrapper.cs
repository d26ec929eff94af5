using System;

namespace GARLAVEX.AppConnectors.RMS.RMSWrapper
{
    /// <summary>
    /// The possible types of recalls RMS can do.  Order is the exception here, because orders aren't "recalled" but they are similar and not
    /// covered in the other enum.
    /// </summary>
    public enum RmsRecallType
    {
        None,
        TransactionForReturn,
        TransactionForRepost,
        TransactionForVoid,
        Order,
        TransactionOnHold
    }

    public enum RmsSessionType
    {
        NoPos = 0,
        StandardPos = 10,
        WebPos = 11
    }

    /// <summary>
    /// Mode of the RMS application
    /// </summary>
    [CLSCompliant(false)]
    public enum RmsApplicationMode
    {
        QSC,
        HQ,
    }

    [CLSCompliant(false)]
    [Flags]
    public enum RmsStatusCategoryEnum
    {
        /// <summary>
        /// RMS uses development statuses to indicate that a prototype feature that won't be implemented in the current version,
        /// but will hopefully be in a future version.
        /// </summary>
        statuscategoryDevelopment = 99 * statuscategoryServerFail,   /* 9900 */
        /// <summary>
        /// An system-related error(Network wasn't available, data file wasn't found, data file failed to open for read/write access)
        /// \n<b>Symbolic Name:</b> statuscategoryFileIoFail
        /// </summary>
        statuscategoryFileIOFail = 6 * statuscategoryServerFail,     /* 600 */
        /// <summary>
        /// A non-categorized element of a status, maybe a piece of information that was unparseable but didn’t break anything, or a 
        /// group of elements like the other statuses that contains a potential report to an authority.
        /// \n<b>Symbolic Name:</b> statuscategoryGeneral
        /// </summary>
        statuscategoryGeneral = 8 * statuscategoryServerFail,       /* 800 */
        /// <summary>
        /// This type is for hardware failure in the QSCs, like non-printing receipt printers, non-writing drawers, etc
        /// \n<b>Symbolic Name:</b> statuscategoryHardwareFail
        /// </summary>
        statuscategoryHardwareFail = 7 * statuscategoryServerFail,   /* 700 */
        /// <summary>
        /// This category indicates that an RMS action in currently dependant on a supervisor permission.
        /// \n<b>Symbolic Name:</b> statuscategoryInsufficientPrivilege
        /// </summary>
        statuscategoryInsufficientPrivilege = 5 * statuscategoryServerFail, /* 500 */
        /// <summary>
        /// This type of status is for when the operator tries to do something that isn’t allowed according to the RMS or business rules.
        /// \n<b>Symbolic Name:</b> statuscategoryInvalidOperation
        /// </summary>
        statuscategoryInvalidOperation = 4 * statuscategoryServerFail, /* 400 */
        /// <summary>
        /// Statuses of this type indicate values which may be legitimate, but weren’t found anywhere, so can’t be used.
        /// \n<b>Symbolic Name:</b> statuscategoryNotFound
        /// </summary>
        statuscategoryNotFound = 2 * statuscategoryServerFail,     /* 200 */
        /// <summary>
        /// This status indicates a problem with the server.
        /// \n<b>Symbolic Name:</b> statuscategoryServerFail
        /// </summary>
        statuscategoryServerFail = 100,      /* 100 */
        /// <summary>
        /// This type covers statuses that indicate values which can’t work like they are, for whatever reason,. And are valid in principle, but entered wrong.
        /// \n<b>Symbolic Name:</b> statuscategoryValidation
        /// </summary>
        statuscategoryValidation = 3 * statuscategoryServerFail,   /* 300 */
        /// <summary>
        /// This type indicates a warning to the operator–like prime the printer.  Not sure how this is really used today, except for BSP exception handling which we don't use anymore.
        /// \n<b>Symbolic Name:</b> statuscategoryWarning
        /// </summary>
        statuscategoryWarning = 9 * statuscategoryServerFail,    /* 900 */

    }
}
