/*
 * Carries the outcome of a GetLocation operation to event handlers: the list of locations found,
 * the caller's state object, any error and a cancelled flag.
 */
using System;
using System.Collections.Generic;

namespace GARLAVEX.RetailFramework.Services {
    using System;
    using GARLAVEX.RetailFramework.Entities;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    /// <summary>
    /// Event arguments for the completion of 'GetLocation' operation.
    /// </summary>
    public class GetLocationCompleteEventArgs : System.EventArgs {
        
        private System.Collections.Generic.List<Location> _locations;
        
        private object _userState;

        private System.Exception _error;
        
        private bool _cancelled;
        
        /// Returns the results of the operation.
        public System.Collections.Generic.List<Location> Locations {
            get {
                return this._locations;
            }
            // Every setter in this class is internal, so only code in this assembly fills the
            // arguments; handlers elsewhere can only read them.
            internal set {
                this._locations = value;
            }
        }
        
        public object UserState {
            get {
                return this._userState;
            }
            internal set {
                this._userState = value;
            }
        }
        
        /// <summary>
        /// Error, Cancelled and Locations are independent fields and nothing here clears one when
        /// another is set, so a handler cannot judge success from Locations alone.
        /// </summary>
        public System.Exception Error {
            get {
                return this._error;
            }
            internal set {
                this._error = value;
            }
        }
        
        public bool Cancelled {
            get {
                return this._cancelled;
            }
            internal set {
                this._cancelled = value;
            }
        }
    }
}
