/*
 * Links a product to a supplier, with that supplier's cost, tax rate, master pack size, minimum
 * order and reorder number. The linked Product and Supplier are loaded lazily from ProductId and
 * SupplierId. Assigning either one writes its id back, with different rules for each side. Query
 * exposes the mapper as an IProductSupplierQuery.
 */
using System;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities 
{
	/// <summary>
	/// ProductSupplier (ProductSupplier) class
	/// </summary>
	public class ProductSupplier : Entity
	{
		#region Instance Fields
		private BusinessId productId;
		private BusinessId supplierId;
		private Supplier supplierMember;
		private Product productMember;
		private BusinessMoney cost;
		private double taxRate; 
		private int masterPackQuantity;
		private double minimumOrder;
		private BusinessString reorderNumber;
		/// <summary>
		/// Static, so every ProductSupplier uses the query taken from the first instance whose
		/// mapper supports the interface.
		/// </summary>
		private static IProductSupplierQuery query;
		#endregion
		#region Class Members

        #region Public Properties
        /// <summary>
        /// Throws rather than returning null when the mapper does not implement
        /// IProductSupplierQuery.
        /// </summary>
        public IProductSupplierQuery Query
        {
            get
            {
                if (query == null)
                {
                    query = EntityMapper as IProductSupplierQuery;
                }
                if (query == null)
                {
                    string msg = string.Format( "Product Supplier type is not supported by the installed Application Connector");
                    throw (new Exception( msg ));
                }
                return query;
            }
        }

		public BusinessId ProductId
		{
			get { return productId;  }
			set { productId = value; }
		}

		public BusinessId SupplierId
		{
			get { return supplierId;  }
			set { supplierId = value; }
		}

		public BusinessMoney Cost
		{
			get { return cost;  }
			set { cost = value; }
		}

		public double TaxRate
		{
			get { return taxRate;  }
			set { taxRate = value; }
		}

		public int MasterPackQuantity
		{
			get { return masterPackQuantity;  }
			set { masterPackQuantity = value; }
		}

		public double MinimumOrder
		{
			get { return minimumOrder;  }
			set { minimumOrder = value; }
		}

		public BusinessString ReorderNumber
		{
			get { return reorderNumber;  }
			set { reorderNumber = value; }
		}

        public Product ProductMember
        {
            get
            {
                // Only a successful Load is cached; after a failed load the getter returns null
                // and tries again on the next read.
                if( productMember == null && productId != null )
                {
                    Product product = BusinessRegistry.Factory.CreateEntity<Product>();
                    if ( product.Load( productId ))
                    {
                        productMember = product;
                    }
                }
                return productMember;
            }
            set
            {
                productMember = value;
                // The product's id replaces ProductId whenever it is present, so the two stay in
                // step.
                if ( productMember != null &&  productMember.Id != null )
                {
                    ProductId = productMember.Id;
                }
            }
        }

        public Supplier SupplierMember
        {
            get
            {
                // Loaded through the factory and cached as returned; changing SupplierId
                // afterwards does not reset this cache.
                if( supplierMember == null && supplierId != null )
                {
                    supplierMember = BusinessRegistry.Factory.Load<Supplier>(supplierId);
                }
                return supplierMember;
            }
            set
            {
                supplierMember = value;
                // Unlike ProductMember, the supplier's id is written only while SupplierId is
                // still null, so an existing SupplierId is kept even if it names another supplier.
                if ( SupplierId == null && supplierMember != null && supplierMember.Id != null)
                {
                    SupplierId = supplierMember.Id;
                }
            }
        }
 		#endregion

        #endregion
    }
}
