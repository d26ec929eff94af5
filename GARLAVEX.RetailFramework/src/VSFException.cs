/*
 * Exceptions that record which VSFLayer raised them. VSFApplicationException always uses the
 * Vertical layer and is what VSFFactory throws for failed lookups.
 */
using System;

namespace GARLAVEX.RetailFramework
{
	public class VSFException : ApplicationException
	{
		/// <summary>
		/// Set once by the constructor and exposed read-only through Layer.
		/// </summary>
		private VSFLayer layer;

		public VSFLayer Layer
		{
			get
			{
				return this.layer;
			}
		}

		public VSFException( VSFLayer layer, string message ) : base( message )
		{
			this.layer = layer;
		}

		public VSFException( VSFLayer layer, string message, Exception innerException ) : base( message, innerException )
		{
			this.layer = layer;
		}
	}

	public class VSFApplicationException : VSFException
	{
		public VSFApplicationException( string message ) : base( VSFLayer.Vertical, message )
		{
		}

		public VSFApplicationException( string message, Exception inner ) : base( VSFLayer.Vertical, message, inner )
		{
		}
	}
}
