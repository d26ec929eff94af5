using System;

namespace GARLAVEX.AppConnectors.RMS.RMSWrapper
{
    /// <summary>
    /// RmsException represents a failure from the RMS API.
    /// </summary>
    public class RmsException : Exception
    {
        // Private Members
        //***************************************************************************

        private RmsStatusCategoryEnum category;
        private RmsStatusCodeEnum statusCode;

        // Public Members
        //***************************************************************************

        /// <summary>
        /// Constructor of RmsException
        /// </summary>
        /// <param name="category">The failure category</param>
        /// <param name="statusCode">The status code of the failure from the category</param>
        public RmsException(RmsStatusCategoryEnum category, RmsStatusCodeEnum statusCode)
            : base(String.Format("RmsFailure: RmsStatusCategory={0}, RmsStatusCode={1}", category, statusCode))
        {
            this.category   = category;
            this.statusCode = statusCode;
        }

        /// <summary>
        /// Get the status category, for example BusinessLogic
        /// </summary>
        public RmsStatusCategoryEnum StatusCategory
        {
            get { return category; }
        }

        /// <summary>
        /// Status code, for example Not Applicable (NA)
        /// </summary>
        public RmsStatusCodeEnum StatusCode
        {
            get { return statusCode; }
        }
    }
}
