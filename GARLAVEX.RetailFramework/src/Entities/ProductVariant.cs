/*
 * Represents one variant of a product class: the ids of the class and of the concrete product, as
 * remote ids and as Garlavex ids, plus up to three variant values. The values are stored in an
 * ObjectCollection and read by index or through Value1 to Value3, and NumDimensions is derived
 * from them. DataSyncCopyTo adds only the remote ids to the base copy.
 */
using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities 
{
    /// <summary>
	/// ProductVariant (ProductVariant) class
	/// </summary>
	[DependsOnEntity( typeof( int ), "ProductClassGarlavexId" )]
	[DependsOnEntity( typeof( int ), "ProductGarlavexId" )]
	[DTO( typeof(ProductVariantDTO), "ProductVariant", "ProductVariants")]
	public class ProductVariant : Entity
	{
		#region Instance Fields
		private int numDimensions;
		private int productClassRemoteId;
		private int productClassGarlavexId;
		private int productRemoteId;
		private int productGarlavexId;
		private ObjectCollection variantValues;
		#endregion

		#region ClassMembers

        #region AutoGenProperties

		public int ProductClassRemoteId
		{
			get { return productClassRemoteId;  }
			set { productClassRemoteId = value; }
		}

		public int ProductClassGarlavexId
		{
			get { return productClassGarlavexId;  }
			set { productClassGarlavexId = value; }
		}

		public int ProductRemoteId
		{
			get { return productRemoteId;  }
			set { productRemoteId = value; }
		}

		public int ProductGarlavexId
		{
			get { return productGarlavexId;  }
			set { productGarlavexId = value; }
		}

		/// <summary>
		/// Returns the position of the last non-empty string, not the number of non-empty strings.
		/// For "L", "", "Blue" it returns 3, and for "L", "", "" it returns 1; a null or empty
		/// collection, or one without Objects, gives 0.
		/// </summary>
		public static int CountDimensions( ObjectCollection collection )
		{
			if ( collection == null || collection.Count < 1 || collection.Objects == null )
			{
				return 0;
			}

			int dims = 0;
			int x = 1;
			foreach ( string str in collection.Objects )
			{
				if ( str != null && str.Length > 0 )
				{
					dims = x;
				}
				x++;
			}

			return dims;
		}

		/// <summary>
		/// The getter recounts from VariantValues on every read, so it follows the stored values.
		/// </summary>
		public int NumDimensions
		{
			get 
			{
				return CountDimensions( variantValues );
			}
			set
			{
				numDimensions = value;
			}
		}

		public ObjectCollection VariantValues
		{
			get 
			{ 
				return variantValues;
			}
			set
			{
				variantValues = value;
			}
		}

		public string this[int index]
        {
			get 
			{ 
				
				// Out-of-range indexes and missing values read as null, whereas ProductClass's
				// indexer returns an empty string.
				if ( variantValues == null || index < 0 || index >= variantValues.Count)
				{
					return null;
				}
				object str = variantValues[index];
				if ( str == null )
				{
					return null;
				}
				return (string)str;
			}
			set
			{
				if ( variantValues == null )
				{
					variantValues = new ObjectCollection();
				}
				// Only indexes 0 to 2 are written; any other index is ignored.
				if ( index >= 0 && index < 3 )
				{
					variantValues[index] = value;
				}
			}
		}

		public string Value1
		{
			get 
			{
				return this[0];
			}
			set
			{
				this[0] = value;
			}
		}

		public string Value2
		{
			get 
			{
				return this[1];
			}
			set
			{
				this[1] = value;
			}
		}

		public string Value3
		{
			get 
			{
				return this[2];
			}
			set
			{
				this[2] = value;
			}
		}

		#endregion AutoGenProperties

		/// <summary>
		/// A target of another type gets only the base copy; a ProductVariant target also receives
		/// the two remote ids.
		/// </summary>
		public override void DataSyncCopyTo(Entity entityTo)
		{
				base.DataSyncCopyTo(entityTo);

				ProductVariant productTo = (entityTo as ProductVariant);

				if ( productTo != null )
				{
					productTo.ProductRemoteId = this.ProductRemoteId;
					productTo.ProductClassRemoteId = this.ProductClassRemoteId;
				}
		}

		public ProductVariant() : this(0, 0)
		{
		}

		/// <summary>
		/// A null class or product, or one without an Id, contributes 0.
		/// </summary>
		public ProductVariant( ProductClass productClass, Product product ) : this( productClass == null || productClass.Id == null ? 0 : productClass.Id.Value,
			product == null || product.Id == null ? 0 : product.Id.Value )
		{
		}		

		/// <summary>
		/// The given ids are stored as remote ids, not as Garlavex ids, and the values collection
		/// starts empty.
		/// </summary>
		public ProductVariant( int productClassId, int productId ) : base()
		{
			productClassRemoteId = productClassId;
			productRemoteId = productId;
			variantValues = new ObjectCollection();
		}

        #endregion ClassMembers

    }
}
