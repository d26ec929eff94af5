/*
 * Holds one discount rule: its trigger and award settings, scope, channel filter, status, priority
 * and validity dates, plus collections of product and category associations. GetAllDiscountRules
 * fetches rules through the query interface the entity mapper provides and fills their
 * associations. DataSyncCopyTo merges those associations into another rule, and
 * IsRuleApplyToProduct decides whether a product qualifies. ChannelFilterStr converts the channel
 * filter to and from a text list of enum names, and DiscountRulePrioritySort orders rules by
 * Priority.
 */
using System;
using System.Collections;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// Represents a DiscountRule from the DiscountRule table.
	/// </summary>
    [DTO(typeof(DiscountRuleDTO), "DiscountRule", "DiscountRules")]
	public class DiscountRule : Entity
	{
        private BusinessString ruleName;
        private DiscountRuleType discountRuleType;
        private DiscountScope discountScope;
        private PriceLevel priceLevel;
        /// <summary>
        /// When true, IsRuleApplyToProduct accepts any loadable, discountable product without
        /// consulting Products or Categories.
        /// </summary>
        private bool allProducts;
        private ChannelType channelFilter;
        private bool exclusive;
        private int reasonId;
        private DiscountStatus status;
        private bool applyNextPurchase;
        private DiscountTriggerTarget triggerTarget;
        private DiscountTriggerType triggerType;
        private decimal triggerAmt;
        private float triggerWeight;
        private decimal triggerPoints;
        private float triggerQty;
        private int triggerLimit;
        private DiscountAwardTarget awardTarget;
        private DiscountAwardType awardType;
        private int awardProductId;
        private decimal awardAmt;
        private decimal awardPoints;
        private float awardPercent;
        private float awardQty;        
        private decimal notifyWithinX;
        private string withinXNotifyMsg;
        private bool includeDiscountedLines;
        private BusinessDateTime startDate = (BusinessDateTime)new DateTime(1900, 1, 1);
        private BusinessDateTime endDate = (BusinessDateTime)new DateTime(4712, 12, 31);
        private TimeFrameType timeFrame;
        /// <summary>
        /// Sort key for DiscountRulePrioritySort; lower values sort first.
        /// </summary>
        private int priority;

        private EntityCollection products;
        private EntityCollection categories;

        private IDiscountRuleQuery _query;
			
		public DiscountRule()
		{
            // Both collections start empty so they can be iterated before LoadAssociations runs;
            // the public setters can still replace them.
            products = new EntityCollection();
            categories = new EntityCollection();
		}

        /// <summary>
        /// Returns the position of sValue among Enum.GetNames, compared case-insensitively, or -1
        /// when no name matches; GetNames lists names in order of their underlying values, and the
        /// result is that position, not the value itself.
        /// </summary>
        int GetValue(Type EnumType, string sValue)
        {
            string[] arr;
            arr = Enum.GetNames(EnumType);
            for (int ixValue = 0; ixValue < arr.GetLength(0); ixValue++)
            {
                if (sValue.ToLower() == arr[ixValue].ToLower())
                    return ixValue;
            }
            return -1;
        }
        #region Customization

        public IDiscountRuleQuery Query
        {
            get
            {
                // The mapper cast is cached only on success; while the mapper lacks
                // IDiscountRuleQuery every read throws.
                if (_query == null) _query = this.EntityMapper as IDiscountRuleQuery;
                if (_query == null)
                {
                    string msg = string.Format("DiscountRule query type is not supported by the installed Application Connector");
                    throw new Exception(msg);
                }
                return _query;
            }
        }

        #endregion

        public int Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        public bool IncludeDiscountedLines
        {
            get { return includeDiscountedLines; }
            set { includeDiscountedLines = value; }
        }

        public ChannelType ChannelFilter
        {
            get { return channelFilter; }
            set { channelFilter = value; }
        }

        public DiscountTriggerTarget TriggerTarget
        {
            get { return triggerTarget; }
            set { triggerTarget = value; }
        }

        public DiscountTriggerType TriggerType
        {
            get { return triggerType; }
            set { triggerType = value; }
        }

        public decimal TriggerAmount
        {
            get { return triggerAmt; }
            set { triggerAmt = value; }
        }

        public float TriggerWeight
        {
            get { return triggerWeight; }
            set { triggerWeight = value; }
        }

        public decimal TriggerPoints
        {
            get { return triggerPoints; }
            set { triggerPoints = value; }
        }

        public float TriggerQty
        {
            get { return triggerQty; }
            set { triggerQty = value; }
        }

        public int TriggerLimit
        {
            get { return triggerLimit; }
            set { triggerLimit = value; }
        }

        public DiscountAwardTarget AwardTarget
        {
            get { return awardTarget; }
            set { awardTarget = value; }
        }
       
        public DiscountAwardType AwardType
        {
            get { return awardType; }
            set { awardType = value; }
        }

        public int AwardProductId
        {
            get { return awardProductId; }
            set { awardProductId = value; }
        }

        public decimal AwardAmount
        {
            get { return awardAmt; }
            set { awardAmt = value; }
        }

        public decimal AwardPoints
        {
            get { return awardPoints; }
            set { awardPoints = value; }
        }

        public float AwardPercent
        {
            get { return awardPercent; }
            set { awardPercent = value; }
        }

        public float AwardQty
        {
            get { return awardQty; }
            set { awardQty = value; }
        }

        public EntityCollection Products
        {
            get { return products; }
            set { products = value; }
        }

        public TimeFrameType TimeFrame
        {
            get { return timeFrame; }
            set { timeFrame = value; }
        }

        public BusinessDateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        public BusinessDateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }

        public EntityCollection Categories
        {
            get { return categories; }
            set { categories = value; }
        }

        public DiscountRuleType DiscountRuleType
        {
            get { return discountRuleType; }
            set { discountRuleType = value; }
        }

        public DiscountScope Scope
        {
            get { return discountScope; }
            set { discountScope = value; }
        }

        public PriceLevel PriceLevel
        {
            get { return priceLevel; }
            set { priceLevel = value; }
        }

        public string ChannelFilterStr
        {
            get
            {
                // Builds the names of every flag set in channelFilter, joined by a spaced bar; a
                // filter with no set flags gives an empty string. Example: a filter holding flags
                // A and B yields A | B.
                string sValue = "";
                bool notFirst = true;

                foreach (ChannelType enumValue in System.Enum.GetValues(typeof(ChannelType)))
                {
                    // A member whose AND with the filter is zero, including any zero-valued
                    // member, is skipped; the name written is that of the ANDed value.
                    if ((channelFilter & enumValue) > 0)
                    {
                        // notFirst is true only before the first name is written, so no separator
                        // precedes it.
                        if (notFirst)
                        {
                            sValue += Enum.GetName(typeof(ChannelType), channelFilter & enumValue);
                            notFirst = false;
                        }
                        else
                        {
                            sValue += " | " + Enum.GetName(typeof(ChannelType), channelFilter & enumValue);
                        }
                    }
                }
                return sValue;
            }
            set
            {
                ChannelType Value = ChannelType.None;
                // Each piece between bars is trimmed and looked up by name, so A | b and a|B give
                // the same result; unknown names are ignored.
                string[] arrValues = value.Split('|');
                foreach (string sValue in arrValues)
                {
                    string sInValue = sValue.Trim();
                    int ixValue = GetValue(typeof(ChannelType), sInValue);
                    // Only positions above 0 are used, which skips unknown names (-1) and whatever
                    // name comes first in GetNames; the position is then cast straight to
                    // ChannelType and ORed in.
                    if (ixValue > 0)
                    {
                        Value |= (ChannelType)GetValue(typeof(ChannelType), sInValue);
                    }
                }
                // If no piece was recognised the current filter is kept, so an empty or unknown
                // string does not clear it.
                if (Value != ChannelType.None)
                    channelFilter = Value;
            }
        }

        public bool Exclusive
        {
            get { return exclusive; }
            set { exclusive = value; }
        }

        public string WithinXNotifyMsg
        {
            get { return withinXNotifyMsg; }
            set { withinXNotifyMsg = value; }
        }

        public decimal NotifyWithinX
        {
            get { return notifyWithinX; }
            set { notifyWithinX = value; }
        }

        public int ReasonId
        {
            get { return reasonId; }
            set { reasonId = value; }
        }

        public DiscountStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        public bool AllProducts
        {
            get { return allProducts; }
            set { allProducts = value; }
        }
        public bool ApplyNextPurchase
        {
            get { return applyNextPurchase; }
            set { applyNextPurchase = value; }
        }

        public BusinessString Name
        {
            get { return ruleName; }
            set { ruleName = value; }
        }

        /// <summary>
        /// Returns all discount rules that apply to the customer. If activeOnly is set to false, all discount rules are returned
        /// </summary>
        /// <param name="customer"></param>
        /// <param name="activeOnly"></param>
        /// <returns></returns>
        public static ArrayList GetAllDiscountRules(Customer customer, bool activeOnly)
        {
            // A blank rule is created only to reach its Query, which throws when the mapper does
            // not support IDiscountRuleQuery.
            DiscountRule rule = BusinessRegistry.Factory.CreateEntity<DiscountRule>();
            ArrayList discountRules = null;

            // A customer with a real Id selects the customer-specific GetDiscounts overload; a
            // null customer or one with a null Id uses the general one.
            if (customer != null && !BusinessId.NullId(customer.Id))
            {
                discountRules = rule.Query.GetDiscounts(customer.Id, activeOnly);
            }
            else
            {
                discountRules = rule.Query.GetDiscounts(activeOnly);
            }

            // Associations are loaded for every returned rule so callers get Products and
            // Categories filled.
            foreach (DiscountRule r in discountRules)
            {
                r.LoadAssociations();
            }
            return discountRules;
        }

        public override void DataSyncCopyTo(Entity entityTo)
        {
            // Base fields are copied first; only this rule's associations are loaded here, and
            // dest's collections are matched as they already are.
            base.DataSyncCopyTo(entityTo);
            DiscountRule dest = entityTo as DiscountRule;

            // merge child entities
            this.LoadAssociations();

            ProductDiscountAssoc destProductItem;
            // Walks the source associations only; ones that exist only in dest are left untouched.
            foreach (ProductDiscountAssoc sourceProductItem in this.Products)
            {
                // make a match in the Products
                destProductItem = null;
                // A destination association matches when both ProductId and RuleId are equal; the
                // first match receives the copy and the search stops.
                foreach (ProductDiscountAssoc item in dest.Products)
                {
                    if (item.ProductId == sourceProductItem.ProductId && item.RuleId == sourceProductItem.RuleId)
                    {
                        destProductItem = item;
                        sourceProductItem.DataSyncCopyTo(destProductItem);
                        break;
                    }
                }
                if (destProductItem == null)     // not found, drop it
                    sourceProductItem.EntityMapper.DeleteEntity(sourceProductItem, false);
            }
            CategoryDiscountAssoc destCategoryItem;
            foreach (CategoryDiscountAssoc sourceCategoryItem in this.Categories)
            {
                // make a match in the Categorys
                destCategoryItem = null;
                // Categories follow the same rule, matching on CategoryId and RuleId.
                foreach (CategoryDiscountAssoc item in dest.Categories)
                {
                    if (item.CategoryId == sourceCategoryItem.CategoryId && item.RuleId == sourceCategoryItem.RuleId)
                    {
                        destCategoryItem = item;
                        sourceCategoryItem.DataSyncCopyTo(destCategoryItem);
                        break;
                    }
                }
                if (destCategoryItem == null)     // not found, drop it
                    sourceCategoryItem.EntityMapper.DeleteEntity(sourceCategoryItem, false);
            }
        }

        protected bool IsRuleApplyToProduct(BusinessId productId)
        {
            // Checks run in a fixed order and the first decisive one wins: a product that will not
            // load or is marked NotDiscountable is rejected even when AllProducts is set.
            Product product = BusinessRegistry.Factory.CreateEntity<Product>();
            // See if we have the product
            if (!product.Load(productId))
                return false;

            // Check if product is discountable
            if (product.NotDiscountable)
                return false;

            // Check if rule applies to ALL products
            if (AllProducts)
                return true;

            // Check if the product is in our product collection
            if (Products[productId] != null)
                return true;

            // Check the categories
            if (product.Category != null)
            {
                // Category matching only runs when the product has a Category, but it compares the
                // product's own DeptCategoryId and DepartmentId, not that Category.
                foreach (CategoryDiscountAssoc discountCategory in Categories)
                {
                    // Reading Category may load it, and an association whose category fails to
                    // load is skipped. A non-zero DeptCategoryId takes precedence and DepartmentId
                    // is then ignored; with DeptCategoryId 0 and DepartmentId 7, any product in
                    // department 7 qualifies, and a category with both zero never matches.
                    if (!(discountCategory.Category == null))
                    {
                        // Needs to be a match on Department and Category
                        if (discountCategory.Category.DeptCategoryId != 0)
                        {
                            if (!BusinessId.NullId(product.DeptCategoryId) && product.DeptCategoryId == discountCategory.Category.DeptCategoryId)
                                return true;
                        }
                        else if (discountCategory.Category.DepartmentId != 0)
                        {
                            if (!BusinessId.NullId(product.DepartmentId) && product.DepartmentId == discountCategory.Category.DepartmentId)
                                return true;
                        }
                    }
                }
            }
            return false;
        }
	}

    public class DiscountRulePrioritySort : IComparer
    {
        /// <summary>
        /// Orders rules by ascending Priority: priorities 3, 1, 2 sort to 1, 2, 3. Arguments that
        /// are null or not a DiscountRule come before any rule. Equal priorities compare as 0, so
        /// their relative order after an unstable sort such as ArrayList.Sort is not guaranteed.
        /// </summary>
        public int Compare(object x, object y)
        {
            DiscountRule T1 = x as DiscountRule;
            DiscountRule T2 = y as DiscountRule;
            if (T1 == null)
                if (T2 == null)
                    return 0;
                else
                    return -1;
            if (T2 == null)
                return 1;

            if (T1.Priority == T2.Priority)
                return 0;
            else
            {
                if (T1.Priority < T2.Priority)
                    return -1;
                else
                    return 1;
            }
        }
    }
}
