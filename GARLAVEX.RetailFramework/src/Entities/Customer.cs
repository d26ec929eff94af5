/*
 * Holds one store customer's account, tax, pricing, loyalty, visit and custom fields, and reaches
 * the database in two ways. The Query property casts EntityMapper to ICustomerQuery once and
 * caches it. The club, loyalty and group membership properties call it afresh on every read and
 * join the results with commas. LoyaltyBalances and DiscountRules each load once per instance and
 * are cached in fields. LoyaltyAlertMsg reads both to pick the first rule the customer is near to
 * triggering. DataSyncCopyTo, Equals and the equality operators compare or copy state field by
 * field after first handing off to the Person base class.
 */
using System;
using System.Collections;
using System.Text;

using GARLAVEX.RetailFramework.Synchronization;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;


namespace GARLAVEX.RetailFramework.Entities
{
	[DTO(typeof(GARLAVEX.RetailFramework.Synchronization.CustomerDTO), "Customer", "Customers")]
	public class Customer : Person
	{
		//Local client generated GUID
		private GARLAVEX.RetailFramework.BusinessTypes.BusinessId localId;
	    //internal synchronization global id to be sent to all clients to be stored under SystemId column
		private GARLAVEX.RetailFramework.BusinessTypes.BusinessId systemId;

        /// <summary>
        /// Enforced by a custom query type
        /// </summary>
		public ICustomerQuery Query
		{
		    // The cast is kept in the query field after it first succeeds. If EntityMapper does
		    // not implement ICustomerQuery, the field stays null and every read throws, so each
		    // membership property fails here rather than with a null reference.
		    get
		    {
                if(query==null)
                    query = EntityMapper as ICustomerQuery;
                if(query==null)
                {
                    // string.Format is given no arguments here, so the message text comes out
                    // unchanged.
                    string eMsg = string.Format("Customer query type is not supported by the installed Application Connector");
                    throw new Exception(eMsg);
                }
                return query;
		    }
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessId LocalId
		{
			get
			{
				return localId;
			}
			set
			{
				localId = value;
			}
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessId SystemId
		{
			get
			{
				return systemId;
			}
			set
			{
				systemId = value;
			}
		}

        private PriceLevel priceLevel;

        private bool isTaxExempt;

        private bool isExcludedFromHistoryDiscounts;

        private bool isExcludedFromAccrualRules;

        private GARLAVEX.RetailFramework.BusinessTypes.BusinessString customText1;

		private GARLAVEX.RetailFramework.BusinessTypes.BusinessString customText2;

		private GARLAVEX.RetailFramework.BusinessTypes.BusinessString customText3;

        private GARLAVEX.RetailFramework.BusinessTypes.BusinessString customText4;

        private GARLAVEX.RetailFramework.BusinessTypes.BusinessString customText5;

        private double customNumber1;

        private double customNumber2;

        private double customNumber3;

        private double customNumber4;

        private double customNumber5;
        
        private GARLAVEX.RetailFramework.BusinessTypes.BusinessDateTime customDate1;

		private GARLAVEX.RetailFramework.BusinessTypes.BusinessDateTime customDate2;

		private GARLAVEX.RetailFramework.BusinessTypes.BusinessDateTime customDate3;

		private GARLAVEX.RetailFramework.BusinessTypes.BusinessDateTime customDate4;

		private GARLAVEX.RetailFramework.BusinessTypes.BusinessDateTime customDate5;

		private GARLAVEX.RetailFramework.BusinessTypes.BusinessString loyaltyCardNumber;

        private decimal loyaltyBalance;

        private int loyaltyPoints;

        private GARLAVEX.RetailFramework.BusinessTypes.BusinessMoney accountBalance;

        private GARLAVEX.RetailFramework.BusinessTypes.BusinessPercent currentDiscount;

        private GARLAVEX.RetailFramework.BusinessTypes.BusinessMoney creditLimit;

        private bool globalCustomer;

        private bool isEmployee;

		private GARLAVEX.RetailFramework.BusinessTypes.BusinessString customCode1;

		private GARLAVEX.RetailFramework.BusinessTypes.BusinessString customCode2;

		private GARLAVEX.RetailFramework.BusinessTypes.BusinessString customCode3;

		private GARLAVEX.RetailFramework.BusinessTypes.BusinessString customCode4;

		/// <summary>
		/// Null means the per-product balances have not been loaded yet. LoyaltyBalances fills it
		/// on first read, and the constructor sets it to null so that first read does the loading.
		/// </summary>
		private EntityCollection loyaltyBalances;

		/// <summary>
		/// Null until DiscountRules is first read. After that it holds every rule for the life of
		/// this instance, and LoyaltyAlertMsg sorts it in place.
		/// </summary>
		private System.Collections.ArrayList discountRules;
        
        private GARLAVEX.RetailFramework.BusinessTypes.BusinessMoney totalSales;

        private GARLAVEX.RetailFramework.BusinessTypes.BusinessMoney totalDiscounts;

        private GARLAVEX.RetailFramework.BusinessTypes.BusinessDateTime lastVisit;

		private int totalVisits;

		private GARLAVEX.RetailFramework.BusinessTypes.BusinessId salesRepId;
	    /// <summary>
	    /// Backing field for Query; null until the first successful cast of EntityMapper.
	    /// </summary>
	    private ICustomerQuery query;

		public bool IsEmployee
		{
			get
			{
				return isEmployee;
			}
			set
			{
				isEmployee = value;
			}
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessMoney AccountBalance
		{
			get
			{
				return accountBalance;
			}
			set
			{
				accountBalance = value;
			}
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessPercent CurrentDiscount
		{
			get
			{
				return currentDiscount;
			}
			set
			{
				currentDiscount = value;
			}
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessMoney CreditLimit
		{
			get
			{
				return creditLimit;
			}
			set
			{
				creditLimit = value;
			}
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessString CustomCode1
		{
			get
			{
				return customCode1;
			}
			set
			{
				customCode1 = value;
			}
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessString CustomCode2
		{
			get
			{
				return customCode2;
			}
			set
			{
				customCode2 = value;
			}
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessString CustomCode3
		{
			get
			{
				return customCode3;
			}
			set
			{
				customCode3 = value;
			}
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessString CustomCode4
		{
			get
			{
				return customCode4;
			}
			set
			{
				customCode4 = value;
			}
		}

        public double CustomNumber1
        {
            get
            {
                return customNumber1;
            }
            set
            {
                customNumber1 = value;
            }
        }

        public double CustomNumber2
        {
            get
            {
                return customNumber2;
            }
            set
            {
                customNumber2 = value;
            }
        }

        public double CustomNumber3
        {
            get
            {
                return customNumber3;
            }
            set
            {
                customNumber3 = value;
            }
        }

        public double CustomNumber4
        {
            get
            {
                return customNumber4;
            }
            set
            {
                customNumber4 = value;
            }
        }

        public double CustomNumber5
        {
            get
            {
                return customNumber5;
            }
            set
            {
                customNumber5 = value;
            }
        }
			
		public GARLAVEX.RetailFramework.BusinessTypes.BusinessDateTime CustomDate1
		{
			get
			{
				return customDate1;
			}
			set
			{
				customDate1 = value;
			}
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessDateTime CustomDate2
		{
			get
			{
				return customDate2;
			}
			set
			{
				customDate2 = value;
			}
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessDateTime CustomDate3
		{
			get
			{
				return customDate3;
			}
			set
			{
				customDate3 = value;
			}
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessDateTime CustomDate4
		{
			get
			{
				return customDate4;
			}
			set
			{
				customDate4 = value;
			}
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessDateTime CustomDate5
		{
			get
			{
				return customDate5;
			}
			set
			{
				customDate5 = value;
			}
		}

		public bool IsClubMember
		{
			get
			{
			    // Nothing is cached here, so each read of IsClubMember calls Query again. This
			    // depends on Query resolving, which throws when the mapper lacks ICustomerQuery.
			    return Query.IsCustomerClubMember((int)Id);
			}
		}

		public string ActiveClubMemberships
		{
			get
			{
			    var clubs = Query.QueryActiveClubs((int) Id);
			    // Joins the returned club values with commas and no spaces, so two clubs "A" and
			    // "B" give "A,B" and no clubs give an empty string.
			    return string.Join(",", clubs);
			}
		}

	    /// <summary>
        /// Retrieves the Loyalty memberships for this Customer from the Store Client DB
	    /// </summary>
	    public string ActiveLoyaltyMemberships
	    {
            get
            {
                var loyalty = Query.QueryActiveLoyaltyMemberships((int)Id);
                // Same pattern as ActiveClubMemberships: a fresh query on each read, with the
                // results joined by commas and no spaces.
                return string.Join(",", loyalty);
            }
	    }

        public string ActiveGroupMemberships
	    {
            get
            {
                var groups = Query.QueryGroupMemberships((int)Id);
                // Group memberships are queried without an active filter in the method name, and
                // they are joined the same comma-separated way.
                return string.Join(",", groups);
            }
	    }

        public PriceLevel PriceLevel
        {
            get
            {
                return priceLevel;
            }
            set
            {
                priceLevel = value;
            }
        }

        public bool IsTaxExempt
        {
            get
            {
                return isTaxExempt;
            }
            set
            {
                isTaxExempt = value;
            }
        }

        public bool IsExcludedFromHistoryDiscounts
        {
            get
            {
                return isExcludedFromHistoryDiscounts;
            }
            set
            {
                isExcludedFromHistoryDiscounts = value;
            }
        }

        public bool IsExcludedFromAccrualRules
        {
            get
            {
                return isExcludedFromAccrualRules;
            }
            set
            {
                isExcludedFromAccrualRules = value;
            }
        }

        public GARLAVEX.RetailFramework.BusinessTypes.BusinessString CustomText1
        {
            get
            {
                return customText1;
            }
            set
            {
                customText1 = value;
            }
        }

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessString CustomText2
		{
			get
			{
				return customText2;
			}
			set
			{
				customText2 = value;
			}
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessString CustomText3
		{
			get
			{
				return customText3;
			}
			set
			{
				customText3 = value;
			}
		}

        public bool GlobalCustomer
        {
            get
            {
                return globalCustomer;
            }
            set
            {
                globalCustomer = value;
            }
        }

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessString CustomText4
		{
			get
			{
				return customText4;
			}
			set
			{
				customText4 = value;
			}
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessString CustomText5
		{
			get
			{
				return customText5;
			}
			set
			{
				customText5 = value;
			}
		}
		
		public decimal LoyaltyBalance
		{
			get
			{
				return loyaltyBalance;
			}
			set
			{
				// Every stored balance is rounded to two places, with halves going away from zero.
				// So 2.345 becomes 2.35, -2.345 becomes -2.35 and 2.344 becomes 2.34. The
				// constructor also goes through this setter.
				loyaltyBalance = Math.Round(value, 2, MidpointRounding.AwayFromZero);
			}
		}

		public GARLAVEX.RetailFramework.BusinessTypes.BusinessString LoyaltyCardNumber
		{
			get
			{
				return loyaltyCardNumber;
			}
			set
			{
				loyaltyCardNumber = value;
			}
		}

		public int LoyaltyPoints
		{
			get
			{
				return loyaltyPoints;
			}
			set
			{
				loyaltyPoints = value;
			}
		}

		public EntityCollection LoyaltyBalances
		{
			get
			{
				// The loading happens only once per instance. If Id is null at the first read, an
				// empty collection is cached and is not refilled after Id is set later. Each
				// CustomerRuleAssoc row found for this customer is stored under its ProductId.
				if(loyaltyBalances == null)
				{
					loyaltyBalances = new EntityCollection();
					if(Id != null)
					{
						System.Collections.ArrayList rules = DBEntityMapper.GetMapper<CustomerRuleAssoc>().Search("CustomerId", Id.Value);
						foreach(CustomerRuleAssoc rule in rules)
							loyaltyBalances[rule.ProductId] = rule;
					}
				}
				return loyaltyBalances;
			}
		}

		public System.Collections.ArrayList DiscountRules
		{
			get
			{
				// All discount rules, not just this customer's, are loaded on first read and then
				// reused. Rules added or changed in the database afterwards are not seen by this
				// instance.
				if(discountRules == null)
					discountRules = DBEntityMapper.GetMapper<DiscountRule>().GetAll();
				return discountRules;
			}
		}

        public GARLAVEX.RetailFramework.BusinessTypes.BusinessMoney TotalSales
        {
            get
            {
                return totalSales;
            }
            set
            {
                totalSales = value;
            }
        }

        public GARLAVEX.RetailFramework.BusinessTypes.BusinessMoney TotalDiscounts
        {
            get
            {
                return totalDiscounts;
            }
            set
            {
                totalDiscounts = value;
            }
        }

        public GARLAVEX.RetailFramework.BusinessTypes.BusinessId SalesRepId
		{
			get
			{
				return salesRepId;
			}
			set
			{
				salesRepId = value;
			}
		}

        public GARLAVEX.RetailFramework.BusinessTypes.BusinessDateTime LastVisit
        {
            get
            {
                return lastVisit;
            }
            set
            {
                lastVisit = value;
            }
        }

		public int TotalVisits
		{
			get
			{
				return totalVisits;
			}
			set
			{
				totalVisits = value;
			}
		}

		public string LoyaltyAlertMsg
		{
			get
			{			
				// The rule scan runs inside the loop over balances. So with no loaded balances the
				// result is always an empty string, even for points-triggered rules that do not
				// use a balance. The first rule that passes the filters and matches its threshold
				// ends the search.
				foreach(CustomerRuleAssoc assoc in LoyaltyBalances)
				{
					var rules = DiscountRules;
					// rules and the discountRules field are the same list, which the getter has
					// just filled. Sorting it in place puts rules in DiscountRulePrioritySort
					// order before the scan, so a higher-priority match wins. The sort also leaves
					// DiscountRules in that order for any later caller.
					discountRules.Sort(new DiscountRulePrioritySort());

					foreach(DiscountRule rule in rules)
					{
						// A rule is skipped only when it is neither a purchase-history rule nor
						// points-triggered, so passing either test is enough to keep it.
						if(rule.DiscountRuleType != DiscountRuleType.PurchaseHistoryDiscount && rule.TriggerType != DiscountTriggerType.Points)
							continue;
						// The rule dates are cast to DateTime and compared with today's date. A
						// rule starting today is kept, and a Forever rule skips the end-date check
						// entirely.
						if((DateTime)rule.StartDate > DateTime.Today)
							continue;
						if(rule.TimeFrame != TimeFrameType.Forever && (DateTime)rule.EndDate < DateTime.Today)
							continue;
						if(rule.Status != DiscountStatus.Active)
							continue;
						// Rules with no notification text are skipped, since the text is what gets
						// returned.
						if(string.IsNullOrEmpty(rule.WithinXNotifyMsg))
							continue;
					
						// Each case adds the notify margin to the current figure and compares it
						// with the trigger. For example, Balance 90, NotifyWithinX 15 and
						// TriggerAmount 100 give 105 >= 100, so the message is returned. A balance
						// already at or past the trigger also matches. Trigger types not listed
						// fall through without matching.
						switch(rule.TriggerType)
						{
							case DiscountTriggerType.Amount:
								if(assoc.Balance.Value + rule.NotifyWithinX >= rule.TriggerAmount)
								return rule.WithinXNotifyMsg;
								break;
							case DiscountTriggerType.Quantity:
								// For quantity triggers, the margin is cast to float to be added
								// to the product's quantity balance before comparing with
								// TriggerQty.
								if(assoc.QtyBalance.Value + (float)rule.NotifyWithinX >= rule.TriggerQty)
								return rule.WithinXNotifyMsg;
								break;
							case DiscountTriggerType.Points:
								// The points case uses the customer-wide LoyaltyPoints rather than
								// anything on the current association. So the same result repeats
								// for every balance in the outer loop.
								if(LoyaltyPoints + rule.NotifyWithinX >= rule.TriggerPoints)
								return rule.WithinXNotifyMsg;
								break;
						}

					}
				}
				// An empty string, not null, signals that no rule is close to triggering.
				return "";
			}
		}

		/// <summary>
		/// Customers default to global. The balance is set through its rounding setter, and the
		/// balance collection starts unloaded.
		/// </summary>
		public Customer()
		{
			loyaltyBalances = null;
			LoyaltyBalance = 0;
			globalCustomer = true;
		}

		/// <summary>
		/// The base copy runs first. If the target is not a Customer, the method stops after that,
		/// so only the Person part is copied.
		/// </summary>
		public override void DataSyncCopyTo(Entity entityTo)
		{
			Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Verbose, "Customer.DataSyncCopyTo",
				"Calling base");
			base.DataSyncCopyTo(entityTo);

			Customer cust = entityTo as Customer;
			if(cust == null)
			{
				Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Verbose, "Entity.DataSyncCopyTo", "Entity was not of type customer");
				return;
			}

			// The target keeps its own account number when it has one. This one is copied only
			// when the target's is null.
			if(cust.AccountNumber==null)
			{
				Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Debug, "Entity.DataSyncCopyTo", "AccountNumber not found - using old account number {0}", this.AccountNumber);
				cust.AccountNumber = this.AccountNumber;
			}
			Logger.LogTrace(LogCategory.Entity, LogTraceLevel.Debug, "Entity.DataSyncCopyTo",
				"Setting remaining values: SystemId {0}, GlobalCustomer {1}", systemId, GlobalCustomer);
			// Only the fields below are copied here. Pricing, tax-exempt, custom text, date and
			// code, loyalty, balance, credit and sales rep fields are left as they are on the
			// target by this method.
			cust.SystemId = this.SystemId;
			cust.GlobalCustomer = this.GlobalCustomer;
            cust.CustomNumber1 = this.CustomNumber1;
	        cust.CustomNumber2 = this.CustomNumber2;
	        cust.CustomNumber3 = this.CustomNumber3;
	        cust.CustomNumber4 = this.CustomNumber4;
	        cust.CustomNumber5 = this.CustomNumber5;
            cust.IsExcludedFromHistoryDiscounts = IsExcludedFromHistoryDiscounts;
            cust.IsExcludedFromAccrualRules = IsExcludedFromAccrualRules;
			cust.TotalVisits = this.TotalVisits;
			cust.LastVisit = this.LastVisit;
			cust.TotalSales = this.TotalSales;
			cust.TotalDiscounts = this.TotalDiscounts;
		}

		/// <summary>
		/// Returns the string representation of the customer in the format:
		///	    fname lname (acctno) or if any of the parameters are missing
		///     it will be excluded from the string.
		///     
		///     If all parameters for the above format are missing the ToString 
		///     returns "&lt;None&gt;"
		/// </summary>
		public override string ToString()
		{
			// Builds the name part by part, adding a space or parentheses only when something is
			// already written. For example, "Ann", "Lee" and "1001" give "Ann Lee (1001)", and an
			// account number alone gives "1001".
			StringBuilder str = new StringBuilder();
			if(!GARLAVEX.RetailFramework.BusinessTypes.BusinessString.IsNullOrEmpty(FirstName))
			{
				str.Append(FirstName.ToString());
			}

			if(!GARLAVEX.RetailFramework.BusinessTypes.BusinessString.IsNullOrEmpty(LastName))
			{
				if(str.Length>0)str.Append(" ");
				str.Append(LastName.ToString());
			}

			if(!GARLAVEX.RetailFramework.BusinessTypes.BusinessString.IsNullOrEmpty(AccountNumber))
			{
				if(str.Length>0)
					str.AppendFormat(" ({0})", AccountNumber);
				else
					str.Append(AccountNumber.ToString());
			}

			if(str.Length == 0)
			{
				return "<None>";
			}
			else
			{
				return str.ToString();
			}
		}

		/// <summary>
		/// The cheap checks run first (null, type, same reference), then the base comparison, then
		/// each Customer field with its type's != operator. The first difference returns false.
		/// </summary>
		public override bool Equals(Object obj)
		{
			//do type check here
			if (obj == null) return false;

			if (!(obj is Customer)) return false;

			if (Object.ReferenceEquals(obj, this)) return true;

			// Person-level fields must match before any Customer fields are compared.
			if (!base.Equals(obj)) return false;

			Customer oCust = (Customer) obj;

			//do all other check here
			if(localId != oCust.localId) return false;

			if(systemId != oCust.systemId) return false;

			if(priceLevel != oCust.priceLevel) return false;

			if(isTaxExempt != oCust.isTaxExempt) return false;

			if(isExcludedFromHistoryDiscounts != oCust.isExcludedFromHistoryDiscounts) return false;
			if(isExcludedFromAccrualRules != oCust.isExcludedFromAccrualRules) return false;

			if(customText1 != oCust.customText1) return false;

			if(customText2 != oCust.customText2) return false;

			if(customText3 != oCust.customText3) return false;
			
			if(customText4 != oCust.customText4) return false;

			if(customText5 != oCust.customText5) return false;

			// The doubles are compared exactly, so 0.1 + 0.2 stored on one side and 0.3 on the
			// other count as different. A NaN custom number makes two distinct instances unequal.
			if(customNumber1 != oCust.customNumber1) return false;

			if(customNumber2 != oCust.customNumber2) return false;

			if(customNumber3 != oCust.customNumber3) return false;

			if(customNumber4 != oCust.customNumber4) return false;

			if(customNumber5 != oCust.customNumber5) return false;

			if(customDate1 != oCust.customDate1) return false;

			if(customDate2 != oCust.customDate2) return false;

			if(customDate3 != oCust.customDate3) return false;

			if(customDate4 != oCust.customDate4) return false;

			if(customDate5 != oCust.customDate5) return false;
			
			if(loyaltyCardNumber != oCust.loyaltyCardNumber) return false;
		
			// loyaltyBalance is already rounded to two places by its setter, so values that differ
			// only beyond the second decimal were merged on assignment.
			if(loyaltyBalance != oCust.loyaltyBalance) return false;

			if(loyaltyPoints != oCust.loyaltyPoints) return false;

			if(accountBalance != oCust.accountBalance) return false;

			if(currentDiscount != oCust.currentDiscount) return false;

			if(creditLimit != oCust.creditLimit) return false;
 
			if(globalCustomer != oCust.globalCustomer) return false;
			
			if(isEmployee != oCust.isEmployee) return false;

			if(customCode1 != oCust.customCode1) return false;

			if(customCode2 != oCust.customCode2) return false;

			if(customCode3 != oCust.customCode3) return false;

			if(customCode4 != oCust.customCode4) return false;

			if (totalSales != oCust.totalSales) return false;

			if(totalDiscounts != oCust.totalDiscounts) return false;

			if(lastVisit != oCust.lastVisit) return false;

			if(totalVisits != oCust.totalVisits) return false;

			// The cached query field is not compared either.
			if(salesRepId != oCust.salesRepId) return false;

			//we are not checking:
			// discountRules;
			//loyaltyBalances;


			//assume all attributes are equal and return true
			return true;
		}

		/// <summary>
		/// Casting to object forces reference comparison against null. Comparing the Customer
		/// values directly here would call this operator again and recurse without end.
		/// </summary>
		public static bool operator==(Customer a, Customer b)
		{
			if((object)a == null && (object)b == null)
				return true;

			if((object)a == null || (object)b == null)
				return false;

			if(Object.ReferenceEquals(a, b))
				return true;

			// Once both sides are non-null and distinct, the full field-by-field Equals decides.
			return a.Equals(b);
		}

		/// <summary>
		/// Defined as the negation of ==, so the two operators always agree, including when one or
		/// both sides are null.
		/// </summary>
		public static bool operator !=(Customer a, Customer b)
		{
			return !(a==b);
		}

	}
}
