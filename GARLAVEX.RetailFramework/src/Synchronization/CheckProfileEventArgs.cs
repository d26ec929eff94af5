/*
 * Carries an entity name and sync direction flags to event handlers, which report their verdict
 * through Passed. Passed starts false, so the check fails unless a handler sets it.
 */
using System;

namespace GARLAVEX.RetailFramework.Synchronization
{
	/// <summary>
	/// Description of CheckProfileEventArgs.	
	/// </summary>
	public class CheckProfileEventArgs : EventArgs
	{
		private bool			_passed;
		private SyncDirectionFlags	_flags;
		private string			_entityName;	
	
		public bool Passed
		{
			get{ return _passed; }
			set{ _passed = value; }
		}
		
		public SyncDirectionFlags Flags
		{
			get{ return _flags; }
		}
	
		public string EntityName
		{
			get{ return _entityName; }
		}
	
		public CheckProfileEventArgs( string entityName, SyncDirectionFlags flags )
		{
			_passed = false;
			_flags = flags;
			_entityName = entityName;	
		}
	}
}
