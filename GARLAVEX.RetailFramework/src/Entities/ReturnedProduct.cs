/*
 * Describes one product line in an order return: return and package ids, quantity, weight, refund
 * amount and tax, discount and full price. The product can be identified by id, by lookup code or
 * by a loaded Product. ProductId and LookupCode return the stored value or fall back to Product,
 * which loads lazily through BusinessRegistry.Factory. IsTaxable is derived from the refund tax.
 */
using System.ComponentModel;

using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    public class ReturnedProduct : Entity
    {
        private BusinessId _returnId;
        private BusinessString _productGlobalId;
        private BusinessMoney _refundAmount;
        private BusinessMoney _refundTax;
        private BusinessQuantity _quantity;
        private BusinessString _description;
        private BusinessString _lookupCode;
        private BusinessId _productId;
        private Product _product;
        private BusinessQuantity _weight;
        private BusinessId _packageId;
        private BusinessId _discountId;
        private BusinessMoney _discount;
        private BusinessMoney _fullPrice;

        public ReturnedProduct()
        {
        }

        public BusinessId ReturnId
        {
            get { return _returnId; }
            set { _returnId = value; }
        }

        public BusinessString ProductGlobalId
        {
            get { return this._productGlobalId; }
            set { this._productGlobalId = value; }
        }


        public BusinessMoney RefundAmount
        {
            get { return _refundAmount; }
            set { _refundAmount = value; }
        }

        public BusinessMoney RefundTax
        {
            get { return this._refundTax; }
            set { this._refundTax = value; }
        }

        public BusinessQuantity Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        public BusinessString Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Returns the stored code when non-empty, else the loaded product's code, else null.
        /// Setting it drops the cached Product so the next read reloads, and a stored ProductId
        /// still takes priority in that reload.
        /// </summary>
        public BusinessString LookupCode
        {
            get
            {
                if (!BusinessString.IsNullOrEmpty(this._lookupCode))
                {
                    return _lookupCode;
                }
                else if (this.Product != null)
                {
                    return this.Product.LookupCode;
                }
                return null;
            }
            set
            {
                this._lookupCode = value;
                this._product = null;
            }
        }

        /// <summary>
        /// With no stored id, reading this can trigger a product load by lookup code; setting it
        /// drops the cached Product.
        /// </summary>
        public BusinessId ProductId
        {
            get
            {
                if (!BusinessType.IsNull(this._productId))
                {
                    return _productId;
                }
                else if (this.Product != null)
                {
                    return this.Product.Id;
                }
                return null;
            }
            set
            {
                this._productId = value;
                this._product = null;
            }
        }

        /// <summary>
        /// Tries the id first and the lookup code only if no id is stored. A null load result is
        /// not cached, so later reads retry. The setter caches the given product but leaves any
        /// stored id and lookup code, and ProductId and LookupCode keep returning those over the
        /// new object's values.
        /// </summary>
        public Product Product
        {
            get
            {
                if (this._product == null)
                {
                    if (!BusinessType.IsNull(this._productId))
                    {
                        this._product = BusinessRegistry.Factory.Load<Product>(this._productId);
                    }
                    else if (!BusinessString.IsNullOrEmpty(this._lookupCode))
                    {
                        this._product = BusinessRegistry.Factory.LoadByDomainId<Product>(this._lookupCode);
                    }
                }
                return _product;
            }
            set { _product = value; }
        }

        /// <summary>
        /// True only when the stored refund tax compares greater than zero, so a refund tax of 0
        /// yields false and 1.50 yields true; there is no separate taxable flag to set.
        /// </summary>
        public bool IsTaxable
        {
            get { return this._refundTax > 0; }
        }

		public BusinessQuantity Weight
		{
			get { return this._weight; }
			set { this._weight = value; }
		}

        public BusinessId PackageId
        {
            get { return _packageId; }
            set { _packageId = value; }
        }

        public BusinessId DiscountId
        {
            get { return _discountId; }
            set { _discountId = value; }
        }

        public BusinessMoney Discount
        {
            get { return _discount; }
            set { _discount = value; }
        }

        public BusinessMoney FullPrice
        {
            get { return _fullPrice; }
            set { _fullPrice = value; }
        }
    }
}
