/*
 * Describes one problem found with an order as a problem type plus a title and a description. The
 * three properties store and return their fields with no checks.
 */
using System;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// Order problem entity
    /// </summary>
    public class OrderProblem
        : Entity
    {
        #region Init/Dispose
        /// <summary>
        /// Default constructor
        /// </summary>
        public OrderProblem()
        {
        }
        #endregion
        #region Properties and Fields

        #region ProblemType

        /// <summary>
        /// Until a caller sets it, this holds the default value for OrderProblemType.
        /// </summary>
        private OrderProblemType _problemType;
        /// <summary>
        /// Order problem Type
        /// </summary>
        public OrderProblemType ProblemType
        {
            get { return this._problemType; }
            set { this._problemType = value; }
        }

        #endregion

        #region Title

        /// <summary>
        /// Title and Description are independent text, and neither is filled in from the other or
        /// from ProblemType.
        /// </summary>
        private BusinessString _title;
        /// <summary>
        /// Get/Set Title
        /// </summary>
        public BusinessString Title
        {
            get { return this._title; }
            set { this._title = value; }
        }

        #endregion

        #region Description

        private BusinessString _description;
        /// <summary>
        /// Get/Set Description
        /// </summary>
        public BusinessString Description
        {
            get { return this._description; }
            set { this._description = value; }
        }

        #endregion

        #endregion
    }
}
