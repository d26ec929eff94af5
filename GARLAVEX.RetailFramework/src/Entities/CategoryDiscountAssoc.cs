/*
 * Links one discount rule to one category by holding both ids, and resolves each id to its object
 * through BusinessRegistry.Factory the first time the object is read, caching it afterward.
 * Assigning an object works the other way: its Id is copied into the stored id. An object that has
 * no Id yet is first swapped for the stored record matching its GarlavexId, or failing that its
 * GlobalId. The id setters only store the id and leave any cached object in place.
 */
using System.Data;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// Represents a CategoryDiscountAssoc
	/// </summary>
    public class CategoryDiscountAssoc : Entity
    {
        private BusinessId ruleId;
        private BusinessId categoryId;
        private DiscountMode discountMode;
        private Category category;
        private DiscountRule rule;

        public CategoryDiscountAssoc()
		{
		}

        public CategoryDiscountAssoc(BusinessId ruleId, BusinessId categoryId)
        {
            this.ruleId = ruleId;
            this.categoryId = categoryId;
        }

        public BusinessId RuleId
        {
            get { return ruleId; }
            set { ruleId = value; }
        }

        public BusinessId CategoryId
        {
            get { return categoryId; }
            set { categoryId = value; }
        }

        public DiscountMode DiscountMode
        {
            get { return discountMode; }
            set { discountMode = value;  }
        }

        public DiscountRule Rule
        {
            get
            {
                // Loads at most once: the rule is fetched only while nothing is cached and RuleId
                // is set, and whatever Load returns is kept for later reads.
                if (rule == null && !BusinessId.NullId(RuleId))
                    rule = BusinessRegistry.Factory.Load<DiscountRule>(this.ruleId);
                return rule;
            }
            set
            {
                // Assigning null clears the cached rule but leaves RuleId as it was.
                rule = value;
                // make sure we have the right ruleId
                if (rule != null && !BusinessId.NullId(rule.Id))
                    RuleId = rule.Id;
                else if (rule != null) //stay in sync
                {
                    // The assigned rule has no Id, so a fresh entity looks up the stored rule by
                    // GarlavexId, then by GlobalId; on a hit the stored copy replaces the assigned
                    // object, otherwise the assigned object is kept and RuleId is not changed.
                    DiscountRule newRule = BusinessRegistry.Factory.CreateEntity<DiscountRule>();
                    if (!BusinessId.NullId(rule.GarlavexId) && newRule.LoadByGarlavexId(rule.GarlavexId))
                        rule = newRule;
                    else if (rule.GlobalId != null && newRule.LoadByGlobalId(rule.GlobalId))
                        rule = newRule;
                    if (!BusinessId.NullId(rule.Id))
                        RuleId = rule.Id;
                }
            }
        }

        public Category Category
        {
            get
            {
                if (category == null && !BusinessId.NullId(CategoryId))
                {
                    category = BusinessRegistry.Factory.CreateEntity<Category>();
                    // A failed Load sets the cache back to null, so the next read tries again
                    // instead of returning an unloaded Category.
                    if (!category.Load(CategoryId))
                        category = null;
                }
                return category;
            }
            set
            {
                category = value;
                // make sure we have the right categoryId
                if (category != null && !BusinessId.NullId(category.Id))
                    CategoryId = category.Id;
                else if (category != null) //stay in sync
                {
                    Category newCategory = BusinessRegistry.Factory.CreateEntity<Category>();
                    if (!BusinessId.NullId(category.GarlavexId) && newCategory.LoadByGarlavexId(category.GarlavexId))
                        category = newCategory;
                    else if (category.GlobalId != null && newCategory.LoadByGlobalId(category.GlobalId))
                        category = newCategory;
                    if (category != null && !BusinessId.NullId(category.Id))
                        CategoryId = category.Id;
                }
            }
        }        
    }
}
