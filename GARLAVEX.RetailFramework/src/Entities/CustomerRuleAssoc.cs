/*
 * Holds a quantity balance, a money balance and a last-purchase time for one customer and product
 * pair, stored by their ids. Customer and Product are loaded lazily from those ids. Changing an id
 * to a different value drops the cached object so the next read reloads it, and assigning an
 * object rewrites the id, using an empty BusinessId for null. Query exposes the entity's mapper as
 * ICustomerRuleQuery, and DataSyncCopyTo and Clone copy different subsets of the state.
 */
using System;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// Represents a CustomerRuleAssoc from the CustomerRuleAssoc table.
	/// </summary>
    [DTO(typeof(DiscountBalanceDTO), "DiscountBalance", "DiscountBalances")]
	public class CustomerRuleAssoc: Entity
	{
        private BusinessId customerId;
        private BusinessId productId;
        private BusinessQuantity qtyBalance;
        private BusinessMoney balance;
        private BusinessDateTime lastPurchased;
        private Customer customer;
        private Product product;
        private ICustomerRuleQuery _query;

        public CustomerRuleAssoc()
        {
        }

        public BusinessId CustomerId
        {
            get { return customerId; }
            set
            {
                // The cached customer is discarded only when the new id differs by BusinessId's !=
                // operator, so assigning an equal id keeps it.
                if (customerId != value)
                    customer = null;
                customerId = value; 
            }
        }

        //Added a new property because we needed to get objects of customer
        public Customer Customer
        {
            get 
            {
                if (customer == null && !BusinessId.NullId(CustomerId))
                    customer = BusinessRegistry.Factory.Load<Customer>(CustomerId);
                return customer; 
            }
            set 
            {
                customer = value;
                // Writes the field rather than the CustomerId property, whose change check would
                // otherwise discard the customer just assigned.
                customerId = customer != null ? customer.Id : new BusinessId();
            }
        }

        public BusinessId ProductId
        {
            get { return productId; }
            set
            {
                if (productId != value)
                    product = null;
                productId = value; 
            }
        }

        public Product Product
        {
            get
            {
                if (product == null &&  !BusinessId.NullId(ProductId))
                    product = BusinessRegistry.Factory.Load<Product>(ProductId);
                return product;
            }
            set
            {
                product = value;
                // As with Customer, the field is written directly so the product just assigned
                // survives.
                productId = product != null ? product.Id : new BusinessId();
            }

        }

        public BusinessQuantity QtyBalance
        {
            get { return qtyBalance; }
            set { qtyBalance = value; }
        }

        public BusinessMoney Balance
        {
            get { return balance; }
            set { balance = value; }
        }

        public BusinessDateTime LastPurchased
        {
            get { return lastPurchased; }
            set { lastPurchased = value; }
        }

        #region Customization

        public ICustomerRuleQuery Query
        {
            get
            {
                // A successful cast is cached; a failed one is not, so every read retries and
                // throws again while the mapper lacks the interface.
                if (_query == null) _query = this.EntityMapper as ICustomerRuleQuery;
                if (_query == null)
                {
                    string msg = string.Format("CustomerRuleAssoc query type is not supported by the installed Application Connector");
                    throw new Exception(msg);
                }
                return _query;
            }
        }

        #endregion

        public override void DataSyncCopyTo(Entity entityTo)
        {
            // Copies only Id and LastPurchased to the destination; its balances and ids are left
            // as they were. The cast throws if entityTo is not a CustomerRuleAssoc.
            CustomerRuleAssoc dest = (CustomerRuleAssoc)entityTo;
            dest.Id = new BusinessId(this.Id);
            dest.LastPurchased = new BusinessDateTime(this.lastPurchased);
        }

        public override object Clone()
        {
            CustomerRuleAssoc newEntity = new CustomerRuleAssoc();
            newEntity.CustomerId = new BusinessId(customerId);
            // The cached customer is shared after CustomerId is set, so the setter's change check
            // cannot clear it; the cached product is not copied and the clone loads its own on
            // demand.
            newEntity.customer = this.customer;
            newEntity.ProductId = new BusinessId(productId);
            newEntity.QtyBalance = new BusinessQuantity(qtyBalance);
            newEntity.Balance = new BusinessMoney(balance);
            newEntity.LastPurchased = new BusinessDateTime(lastPurchased);
            return newEntity;
        }
    }
}
