/*
 * Models a sellable product with its codes, prices, stock counts, tax group, supplier links and
 * category. The category is stored as a department id and a department-category id. The Category
 * property turns those ids into a Category on first read and, when assigned, derives the ids back
 * from the category and its parent. TaxId and TaxGroup keep each other in step, store-level rows
 * are fetched once on demand, and DataSyncCopyTo copies a product onto a target and then settles
 * the target's category.
 */
using System.Collections;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Synchronization;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.Entities 
{
	/// <summary>
	/// Product (Product) class
	/// </summary>
	[DependsOnEntity(typeof(TaxGroup), "TaxGroup")]
	[DependsOnEntity(typeof(Category), "Category" )]
    [DTO(typeof(ProductDTO), "ProductItem", "ProductItems")]
	public class Product : Entity
	{
		#region Instance Fields
		private GARLAVEX.RetailFramework.BusinessTypes.BusinessString name;
		private GARLAVEX.RetailFramework.BusinessTypes.BusinessString lookupCode;
        private EntityCollection aliases;
        private BusinessId supplierId;
        private EntityCollection productSuppliers;
	    /// <summary>
	    /// Set alone when the product sits directly in a department; when deptCategoryId is also
	    /// set, this is the department of that category's parent.
	    /// </summary>
	    private BusinessId departmentId;
	    private BusinessId deptCategoryId;
		/// <summary>
		/// Category built from the two ids above; null until Category is first read or set.
		/// </summary>
		private Category category = null;
		private Price price;
		private BusinessMoney cost;
		private BusinessMoney lowerPriceBound;
		private BusinessMoney upperPriceBound;
        private double quantity;
        private double quantityCommitted;
        private bool notDiscountable;
        private BusinessQuantity weight;
        private bool webItem;
		private BusinessString description;
		private BusinessString description2;
		private BusinessString description3;
		private BusinessString description4;

		private bool taxable;
		private BusinessId taxId;
		private TaxGroup taxGroup;
		private UnitOfMeasure uofm = null;
		/// <summary>
		/// These public fields also back the ParentItem, ParentQuantity, TareWeightPercent and
		/// BarcodeFormat properties, so they can be changed without going through the properties.
		/// </summary>
		public int parentItem;
		public double parentQuantity;
		public double tareWeightPercent;
		public short barcodeFormat;
	
		#endregion

		private ProductStatus status;
		private ProductItemType itemType;

        BusinessDateTime lastSold = null;
        /// <summary>
        /// StoreProduct search results for this product, fetched once by StoreProducts.
        /// </summary>
        private ArrayList storeProducts = null;

        
        public Product()
        {
            productSuppliers = new EntityCollection();
            category = null;
        }

        #region AutoGenProperties
		public bool IsTaxable
		{
			get { return taxable;  }
			set { taxable = value; }
		}

       	public ProductItemType ItemType
	    {
	    	get { return itemType; }
	    	set { itemType = value;   }
	    }

	    public ProductStatus Status
	    {
	        get { return status; }
	        set { status = value; }
	    }

        /// <summary>
        /// Maps onto Status, so setting false makes the status Active whatever it was before.
        /// </summary>
        public bool Inactive
        {
            get { return (status == ProductStatus.Inactive); }
            set { status = value?ProductStatus.Inactive:ProductStatus.Active; }
        }

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessString Name
		{
			get { return name;  }
			set { name = value; }
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessString LookupCode
		{
			get { return lookupCode;  }
			set { lookupCode = value; }
		}

		public EntityCollection Aliases
		{
			get { return aliases;  }
			set { aliases = value; }
		}

		public BusinessId SupplierId
		{
			get { return supplierId;  }
			set { supplierId = value; }
		}

        public EntityCollection ProductSuppliers
        {
            get { return productSuppliers;  }
            set { productSuppliers = value; }
        }

		public BusinessId DepartmentId
		{
			get { return departmentId;  }
			set { departmentId = value; }
		}

		public BusinessId DeptCategoryId
		{
			get { return deptCategoryId;  }
			set { deptCategoryId = value; }
		}

		public Category Category
		{
			get
			{
				// The department-category id wins: a product with both ids is looked up through
				// DeptCategoryId only.
				if (category == null)
				{
					if (!BusinessId.NullId(deptCategoryId))
					{
						category = BusinessRegistry.Factory.CreateEntity<Category>();
						// When no stored category matches, the new Category is still cached and
						// returned with only that id set, so the getter returns an object even for
						// an unknown id.
						if (!category.EntityMapper.LoadByExternalId(category, "DeptCategoryId", (int)deptCategoryId))
						{
							category.DeptCategoryId = new BusinessId(deptCategoryId);
						}
					}
					else if (!BusinessId.NullId(departmentId))
					{
						category = BusinessRegistry.Factory.CreateEntity<Category>();
						if (!category.EntityMapper.LoadByExternalId(category, "DepartmentId", (int)departmentId))
						{
							category.DepartmentId = new BusinessId(departmentId);
						}
					}
				}
				// With neither id set, the result is null and nothing is cached, so later reads
				// try again.
				return category; 
			}
			set
			{ 
				category = value;

				if (category != null)
				{
					// A category under a department category takes its department from its parent.
					// Without a parent, only a warning is logged: the ids stay as they were,
					// though the category object is still cached.
					if (category.DeptCategoryId != 0)
					{
						if (category.Parent != null)
						{
							departmentId = category.Parent.DepartmentId;
							deptCategoryId = category.DeptCategoryId;
						}
						else
						{
							Logger.LogWarning(LogCategory.Entity, "Product.set_Category", "Product.Category - Category Parent not found.  Unable to reset Category. Product Id={0}, LookupCode={1}", this.GlobalId, this.LookupCode);
						}
					}
					else
					{
						// A top-level category sets the department and clears the department
						// category. A category with neither id, or null, leaves both ids
						// unchanged.
						if (category.DepartmentId != 0)
						{
							departmentId = category.DepartmentId;
							deptCategoryId = null;
						}
					}
				}
			}
		}

		public Price Price
		{
			get { return price;  }
			set { price = value; }
		}

		public BusinessMoney Cost
		{
			get { return cost;  }
			set { cost = value; }
		}

		public BusinessMoney UpperPriceBound
		{
			get { return upperPriceBound;  }
			set { upperPriceBound = value; }
		}

		public BusinessMoney LowerPriceBound
		{
			get { return lowerPriceBound;  }
			set { lowerPriceBound = value; }
		}

        public double Quantity
        {
            get { return quantity; }
            set { quantity = value;}
        }

        public double QuantityCommitted
        {
            get { return quantityCommitted; }
            set { quantityCommitted = value; }
        }

        public bool NotDiscountable
        {
            get { return notDiscountable; }
            set { notDiscountable = value; }

        }

        public BusinessQuantity Weight
        {
            get { return weight; }
            set { weight = value; }
        }

        public bool WebItem
        {
            get { return webItem; }
            set { webItem = value; }
        }

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessString Description
		{
			get { return description;  }
			set { description = value; }
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessString Description2
		{
			get { return description2;  }
			set { description2 = value; }
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessString Description3
		{
			get { return description3;  }
			set { description3 = value; }
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessString Description4
		{
			get { return description4;  }
			set { description4 = value; }
		}

		public BusinessId TaxId
		{
			get { return taxId; }
			set
			{
				// Changing the id drops the cached TaxGroup, and TaxGroup does not reload it, so
				// TaxGroup reads null until it is assigned again.
				if(taxId != value)
                {
					taxId = value;
                   taxGroup = null;
                }
			}
		}

		public TaxGroup TaxGroup
		{
			get { return taxGroup;  }
			set 
			{	
				// Keeps taxId in step with the group; assigning null sets taxId to
				// BusinessId.Null.
				taxGroup = value;
				if (taxGroup != null)
				{
					taxId = taxGroup.Id;
				}
				else
				{
					taxId = BusinessId.Null;
				}
			}
		}

		UnitOfMeasure UofM
		{
			get { return uofm;  }
			set { uofm = value; }
		}

        public double ParentQuantity
        {
            get { return parentQuantity;  }
            set { parentQuantity = value; }
        }

        public double TareWeightPercent
        {
            get { return tareWeightPercent;  }
            set { tareWeightPercent = value; }
        }

		public short BarcodeFormat
		{
			get { return barcodeFormat;  }
			set { barcodeFormat = value; }
		}

        public int ParentItem
        {
            get { return parentItem;  }
            set { parentItem = value; }
        }
		#endregion AutoGenProperties

		public BusinessDateTime LastSold
		{
			get{ return lastSold; }
			set{ lastSold = value; }
		}

        public ArrayList StoreProducts
        {
            get
            {
                // Searched once by this product's Id and then cached, so later changes to store
                // products are not seen through this instance.
                if (storeProducts == null)
                {
                    storeProducts = BusinessRegistry.Factory.CreateEntity<StoreProduct>().EntityMapper.Search("ProductId", Id);
                }
                return storeProducts;
            }
        }


        /// <summary>
        /// entityTo must be a Product, because productTo is used without a null check. The method
        /// copies ids, pricing and quantities before resolving the category.
        /// </summary>
        public override void DataSyncCopyTo(Entity entityTo)
        {
            Product productTo = (entityTo as Product);

            base.DataSyncCopyTo(entityTo);
            productTo.SupplierId = new BusinessId(this.SupplierId);
            productTo.TaxId = this.TaxId;
            productTo.IsTaxable = this.IsTaxable;
            productTo.ParentItem = this.ParentItem;
            productTo.ParentQuantity = this.ParentQuantity;
            productTo.TareWeightPercent = this.TareWeightPercent;
            productTo.BarcodeFormat = this.BarcodeFormat;
            // Price is a class, so the target shares this product's Price object rather than
            // holding a copy.
            productTo.Price = this.Price;
            productTo.Cost = this.Cost;
            productTo.UpperPriceBound = this.UpperPriceBound;
            productTo.LowerPriceBound = this.LowerPriceBound;

            productTo.Quantity = this.Quantity;
            productTo.QuantityCommitted = this.QuantityCommitted;
            // The target's own ids decide its category first. If they lead to a category that
            // reloads by its Garlavex id, that category is assigned, and the setter derives the
            // target's department ids from it.
            Category cat = productTo.Category;
            if (cat != null && cat.LoadByGarlavexId(cat.GarlavexId))
            {
                productTo.Category = cat;
            }
            else
            {
                // Otherwise the target takes this product's category, and then this product's raw
                // ids overwrite whatever the Category setter derived.
                productTo.Category = this.Category;
                productTo.DepartmentId = new BusinessId(this.departmentId);
                productTo.DeptCategoryId = new BusinessId(this.deptCategoryId);
            }
            
        }
	}
}
