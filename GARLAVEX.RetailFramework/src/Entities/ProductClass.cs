/*
 * Extends Product with up to three dimension strings kept in an ObjectCollection, read and written
 * by index or through Dimension1 to Dimension3, plus a UseComponentPrice flag.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities 
{
    /// <summary>
	/// ProductClass (ProductClass) class
	/// </summary>
	[DTO( typeof(ProductClassDTO), "ProductClass", "ProductClasses")]
	public class ProductClass : Product
	{
		#region Instance Fields
		private int numDimensions;
		private ObjectCollection dimensions;
        private bool useComponentPrice;
		#endregion
		#region Class Members

		public ProductClass()
		{
			this.dimensions = new ObjectCollection();
		}
		
		public int NumDimensions
		{
			get 
			{ 
				return numDimensions;
			}
			set
			{
				numDimensions = value;
			}
		}

		public ObjectCollection Dimensions
		{
			get 
			{ 
				return dimensions;
			}
			set
			{
				dimensions = value;
			}
		}

        public bool UseComponentPrice
        {
            get
            {
                return useComponentPrice;
            }
			set
			{
				useComponentPrice = value;
			}
        }

		/// <summary>
		/// Reading is bounded by NumDimensions, while writing is bounded by 3. For example, with
		/// NumDimensions 1, setting Dimension2 to "Size" stores the value, but Dimension2 reads as
		/// an empty string until NumDimensions is at least 2.
		/// </summary>
		public string this[int index]
		{
			get
			{
				if (this.dimensions == null || index < 0 || index >= numDimensions)
				{
					return "";
				}
				return (string)this.dimensions[index];
			}
			set
			{
				if (this.dimensions == null)
				{
					this.dimensions = new ObjectCollection();
				}
                // Indexes outside 0 to 2 are ignored without an error.
                if (index >= 0 && index < 3)
                {
                    this.dimensions[index] = value;
                }
			}
		}

        public string Dimension1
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

		public string Dimension2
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

		public string Dimension3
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
		#endregion
	}
}
