/*
 * Holds a coupon's code, name, description, usage limits, status and validity dates, and refers to
 * its DiscountRule by a plain int id in which 0 means no rule. The Rule property loads that rule
 * lazily. When Rule is assigned, it writes the rule's Id back into RuleId, first swapping an
 * id-less rule for its stored copy found by GarlavexId or GlobalId. The DTO attribute ties the
 * entity to CouponDTO under the names DiscountCoupon and DiscountCoupons.
 */
using System;
using System.Data;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{

	/// <summary>
	/// Represents a Coupon from the Coupon table.
	/// </summary>
    [DTO(typeof(CouponDTO), "DiscountCoupon", "DiscountCoupons")]
	public class Coupon: Entity
	{
        private DiscountStatus status;
        private BusinessString name;
        private BusinessString code;
        private int ruleId;
        private DiscountRule rule;
        private int limit;
        private int customerLimit;
        private BusinessString description;
        /// <summary>
        /// Unset dates default to 1 January 1900 through 31 December 4712, the same span
        /// DiscountRule uses.
        /// </summary>
        private BusinessDateTime startDate = (BusinessDateTime)new DateTime(1900,1,1);
        private BusinessDateTime endDate = (BusinessDateTime)new DateTime(4712,12,31);
        private TimeFrameType timeFrame;
			
		public Coupon()
		{
		}

        public DiscountStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        public BusinessString Name
        {
            get { return name; }
            set { name = value;  }
        }

        public BusinessString Code
        {
            get { return code; }
            set { code = value; }
        }

        public int RuleId
        {
            get { return ruleId; }
            set { ruleId = value;  }
        }

        public int Limit
        {
            get { return limit; }
            set { limit = value; }
        }

        public int CustomerLimit
        {
            get { return customerLimit; }
            set { customerLimit = value;  }
        }

        public BusinessString Description
        {
            get { return description; }
            set { description = value;  }
        }

        public TimeFrameType TimeFrame
        {
            get { return timeFrame; }
            set { timeFrame = value;  }
        }

        public BusinessDateTime StartDate
        {
            get { return startDate;  }
            set { startDate = value;  }
        }

        public BusinessDateTime EndDate
        {
            get { return endDate;  }
            set { endDate = value; }
        }

        public DiscountRule Rule
        {
            get
            {
                if (rule == null && RuleId != 0)
                {
                    // The int id is wrapped in a new BusinessId for the factory; the result is
                    // cached, so the rule is loaded once per instance while it stays set.
                    rule = BusinessRegistry.Factory.Load<DiscountRule>(new BusinessId(RuleId) );
                }
                return rule;
            }
            set
            {
                // Unlike the association classes, assigning null here also resets RuleId to 0; an
                // id-less rule that matches no stored record leaves RuleId unchanged.
                rule = value;
                // make sure we have the right ruleId
                if (rule != null && !BusinessId.NullId(rule.Id))
                    RuleId = rule.Id.Value;
                else if (rule != null) //stay in sync
                {
                    DiscountRule newRule = BusinessRegistry.Factory.CreateEntity<DiscountRule>();
                    if (!BusinessId.NullId(rule.GarlavexId) && newRule.LoadByGarlavexId(rule.GarlavexId))
                        rule = newRule;
                    else if (rule.GlobalId != null && newRule.LoadByGlobalId(rule.GlobalId))
                        rule = newRule;
                    if (rule != null && !BusinessId.NullId(rule.Id))
                        RuleId = rule.Id.Value;
                }
                else
                    RuleId = 0;
            }
        }

        public override string ToString()
        {
            // Falls back from name to code to the GarlavexId: with an empty name and code SAVE10
            // the result is SAVE10, and with both empty it is the text Coupon (id) built by
            // string.Format.
            if (!BusinessString.IsNullOrEmpty(this.name))
                return this.name;
            else if (!BusinessString.IsNullOrEmpty(this.code))
                return this.code;
            else
                return string.Format("Coupon ({0})", this.GarlavexId.ToString());
        }

        /// <summary>
        /// Only Status is checked; StartDate, EndDate and TimeFrame do not affect the result.
        /// </summary>
        public bool IsActive()
        {
            return status == DiscountStatus.Active;
        }
    }
}
