/*
 * Records discount and loyalty changes per customer as rows that are read back later. Each of the
 * four static Create...Trans helpers builds one transaction, sets an action, customer, rule,
 * optional product and an amount, then saves it through the entity's mapper.
 * GetNewTransactionCustomers finds the customers that have such rows, and GetCustomerTransactions
 * lists one customer's rows with the external ids of their rule and product. The Customer and Rule
 * properties resolve related entities lazily from the stored ids. Their setters first resolve an
 * object that has no Id against stored records, then write its Id back.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Xml.Serialization;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// Summary description for DiscountRuleTransaction.
	/// </summary>
	public class DiscountRuleTransaction : Entity
	{
        /// <summary>
        /// Decides what Amount means: a money amount, a points value, an item amount or an item
        /// quantity, as set by the Create helpers below.
        /// </summary>
        private DiscountTransAction action;

        private BusinessMoney amount;

        private BusinessId customerId;

        private BusinessId ruleId;

        private BusinessId itemId;

        /// <summary>
        /// Cache for the Customer property, loaded on the first get from CustomerId and replaced
        /// whenever the setter runs.
        /// </summary>
        private Customer customer;

        private DiscountRule rule;

        /// <summary>
        /// GetNewTransactionCustomers only picks rows whose CentralFailed column is 0.
        /// </summary>
        private bool centralFailed;

        private int centralTries;

        public DiscountRuleTransaction()
        {
        }


        public DiscountTransAction Action
        {
            get { return action; }
            set { action = value; }
        }

        public BusinessMoney Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        public BusinessId CustomerId
        {
            get { return customerId; }
            set { customerId = value; }
        }

        public BusinessId RuleId
        {
            get { return ruleId; }
            set { ruleId = value; }
        }

        public BusinessId ItemId
        {
            get { return itemId; }
            set { itemId = value; }
        }

        public bool CentralFailed
        {
            get { return centralFailed; }
            set { centralFailed = value; }
        }

        public int CentralTries
        {
            get { return centralTries; }
            set { centralTries = value; }
        }

        public Customer Customer
        {
            get
            {
                // Loads only when nothing is cached and CustomerId is set. A failed Load leaves
                // the cache null, so the next get tries the database again.
                if (customer == null)
                {
                    if (CustomerId != null)
                    {
                        customer = BusinessRegistry.Factory.CreateEntity<Customer>();
                        if (!customer.Load(CustomerId))
                        {
                            customer = null;
                        }
                    }
                }
                return customer;
            }
            set
            {
                customer = value;
                // An object that already has a real Id is kept as is, and its Id is wrapped into a
                // new BusinessId for CustomerId.
                if (customer != null && !BusinessId.NullId(customer.Id))
                {
                    CustomerId = new BusinessId(customer.Id);
                }
                else if (customer != null)
                {                   
                    // For an object without an Id, look for the stored record by GarlavexId first
                    // and then by GlobalId, and use the loaded record instead of the passed
                    // object. If neither lookup matches, the passed object stays cached but
                    // CustomerId keeps its earlier value.
                    Customer temp = BusinessRegistry.Factory.CreateEntity<Customer>();
                    if (!BusinessId.NullId(customer.GarlavexId) && temp.LoadByGarlavexId(customer.GarlavexId))
                    {
                        customer = temp;
                    }
                    else if (customer.GlobalId != null && temp.LoadByGlobalId(customer.GlobalId))
                    {
                        customer = temp;
                    }
                    if (customer != null && !BusinessId.NullId(customer.Id))
                    {
                        CustomerId = new BusinessId(customer.Id);
                    }  
                }
            }
        }

        public DiscountRule Rule
        {
            get
            {
                // Same lazy load as Customer, keyed by RuleId.
                if (this.rule == null)
                {
                    if (RuleId != null)
                    {
                        this.rule = BusinessRegistry.Factory.CreateEntity<DiscountRule>();
                        if (!this.rule.Load(RuleId))
                        {
                            this.rule = null;
                        }
                    }
                }
                return this.rule;
            }
            set
            {
                this.rule = value;
                if (this.rule != null && !BusinessId.NullId(this.rule.Id))
                {
                    RuleId = new BusinessId(this.rule.Id);
                }
                else if (this.rule != null)
                {
                    // Same resolution as the Customer setter. If no lookup matches, the unsaved
                    // rule is cached while RuleId stays unchanged.
                    DiscountRule temp = BusinessRegistry.Factory.CreateEntity<DiscountRule>();
                    if (!BusinessId.NullId(this.rule.GarlavexId) && temp.LoadByGarlavexId(this.rule.GarlavexId))
                    {
                        this.rule = temp;
                    }
                    else if (this.rule.GlobalId != null && temp.LoadByGlobalId(this.rule.GlobalId))
                    {
                        this.rule = temp;
                    }
                    if (this.rule != null && !BusinessId.NullId(this.rule.Id))
                    {
                        RuleId = new BusinessId(this.rule.Id);
                    }  
                }
            }
        }

        /// about to send a request for loyalty balances,  
        /// first, find all distinct customers which might 
        /// apply.  note we must be careful because:
        /// -discount *might* not apply 
        /// (based on time) and 
        /// -transaction may have been reversed.
        public DataSet GetNewTransactionCustomers()
        {
            const string AGG_NAME = @"CustomerId";
            const string AGG_EVTID_NAME = @"CustomerGarlavexId";
            // The aliases name the result columns in the order they are selected and are passed to
            // PerformQuery with the SQL.
            string[] aliases = { AGG_NAME, AGG_EVTID_NAME };
            // Joins transactions to customers on the customer's RMSId column. It keeps only rows
            // with CentralFailed 0 and customers whose GarlavexId is positive. Because of
            // distinct, each (CustomerId, CustomerGarlavexId) pair appears once, however many rows
            // the customer has.
            string qry = string.Format(
                @"select distinct CustomerId, b.GarlavexId as CustomerGarlavexId from garlavex_DiscountRuleTrans a, garlavex_customer b where a.CentralFailed=0 and a.CustomerId = b.RMSId and b.GarlavexId > 0");
            DataSet idDataSet = EntityMapper.PerformQuery(qry, aliases);
            return idDataSet;
        }

        public DataSet GetCustomerTransactions(BusinessId customerId)
        {
            string[] aliases = { "Created", "Id", "Action", "Amount", "DiscountGarlavexId", "ProductGarlavexId" };
            // The left joins keep transactions whose rule or product has no match, with null
            // external ids. The last filter keeps rows without an item (ItemId 0 or null), and
            // keeps item rows only when the product has a positive GarlavexId. For example, a row
            // with ItemId 12 whose product is missing or has GarlavexId 0 is dropped. The customer
            // id is formatted into the SQL after an explicit int conversion.
            string qry = string.Format(
                @"select a.Created, a.Id, a.Action, a.Amount, b.GarlavexId as DiscountGarlavexId, c.GarlavexId as ProductGarlavexId
                    from garlavex_discountruletrans a
                    left join garlavex_discountrule b
                    on b.id = a.ruleid
                    left join garlavex_product c
                    on c.rmsid = a.itemid
                    where a.customerid = {0} 
                    and  ((a.ItemId = 0 or a.ItemId is null)
	                    or (a.ItemId > 0 and c.GarlavexId > 0))", (int)customerId);
            DataSet idDataSet = EntityMapper.PerformQuery(qry, aliases);
            return idDataSet;
        }

        public static void CreateLoyaltyAmountUpdateTrans(BusinessId customerId,
            BusinessId ruleId, decimal amount)
        {
            DiscountRuleTransaction trans = new DiscountRuleTransaction();
            trans.Action = DiscountTransAction.UpdateLoyaltyAmount;
            trans.CustomerId = customerId;
            trans.RuleId = ruleId;
            // Only this helper rounds: to two decimals, with halves away from zero. So 2.345
            // becomes 2.35 and -2.345 becomes -2.35.
            trans.Amount = new BusinessMoney(
                Math.Round(amount, 2, MidpointRounding.AwayFromZero));
            // Saved at once through the new instance's EntityMapper. The instance is not returned,
            // so the caller never sees it.
            trans.EntityMapper.Save(trans);
        }

        public static void CreateLoyaltyPointsUpdateTrans(BusinessId customerId,
            BusinessId ruleId,
            decimal points)
        {
            DiscountRuleTransaction trans = new DiscountRuleTransaction();
            trans.Action = DiscountTransAction.UpdateLoyaltyPoints;
            trans.CustomerId = customerId;
            trans.RuleId = ruleId;
            // Points go unrounded into the money-typed Amount field.
            trans.Amount = new BusinessMoney(points);
            trans.EntityMapper.Save(trans);
        }

        public static void CreateProductAmountUpdateTrans(BusinessId customerId,
            BusinessId ruleId,
            BusinessId productId,
            decimal amount)
        {
            DiscountRuleTransaction trans = new DiscountRuleTransaction();
            trans.Action = DiscountTransAction.UpdateItemAmount;
            trans.CustomerId = customerId;
            trans.RuleId = ruleId;
            // With ItemId set, GetCustomerTransactions keeps this row only if the product resolves
            // to a positive GarlavexId.
            trans.ItemId = productId;
            trans.Amount = new BusinessMoney(amount);
            trans.EntityMapper.Save(trans);
        }

        public static void CreateProductQtyUpdateTrans(BusinessId customerId,
            BusinessId ruleId,
            BusinessId productId,
            decimal quantity)
        {
            DiscountRuleTransaction trans = new DiscountRuleTransaction();
            trans.Action = DiscountTransAction.UpdateItemQuantity;
            trans.CustomerId = customerId;
            trans.RuleId = ruleId;
            trans.ItemId = productId;
            trans.Amount = new BusinessMoney(quantity); //can be negative
            trans.EntityMapper.Save(trans);
        }
	}
}
