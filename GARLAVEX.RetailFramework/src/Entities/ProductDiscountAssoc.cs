/*
 * Links one discount rule to one product by their ids, loading each referenced object on first
 * read and caching it. Assigning a Rule or Product copies its Id into the stored id, first
 * swapping an object that has no Id for the stored record matching its GarlavexId or, failing
 * that, its GlobalId. Assigning null clears only the cached object. Both getters create an entity
 * and call Load, so a failed load leaves the cache null and the next read tries again.
 */
using System.Data;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// Represents a ProductDiscountAssoc.
	/// </summary>
	public class ProductDiscountAssoc : Entity
	{
        private BusinessId ruleId;
        private BusinessId productId;
        private DiscountMode discountMode;
        private Product product;
        private DiscountRule rule;

        public ProductDiscountAssoc()
		{
		}

        /// <summary>
        /// Stores only the ids; Rule and Product stay unloaded until read.
        /// </summary>
        public ProductDiscountAssoc(BusinessId ruleId, BusinessId productId)
		{
			this.ruleId = ruleId;
            this.productId = productId;
		}

        public BusinessId RuleId
        {
            get { return ruleId; }
            // Setting RuleId directly leaves any cached rule in place, so Rule keeps returning it.
            set { ruleId = value; }
        }

        public BusinessId ProductId
        {
            get { return productId; }
            set { productId = value; }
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
                if (rule == null && !BusinessId.NullId(RuleId))
                {
                    rule = BusinessRegistry.Factory.CreateEntity<DiscountRule>();
                    if (!rule.Load(RuleId))
                        rule = null;
                }
                return rule;
            }
            set
            {
                rule = value;
                // make sure we have the right ruleId
                if (rule != null && !BusinessId.NullId(rule.Id))
                    RuleId = rule.Id;
                else if (rule != null) //stay in sync
                {
                    // With no match the assigned rule is kept and RuleId keeps its old value,
                    // since the kept object still has a null Id.
                    DiscountRule newRule = BusinessRegistry.Factory.CreateEntity<DiscountRule>();
                    if (!BusinessId.NullId(rule.GarlavexId) && newRule.LoadByGarlavexId(rule.GarlavexId))
                        rule = newRule;
                    else if (rule.GlobalId != null && newRule.LoadByGlobalId(rule.GlobalId))
                        rule = newRule;
                    if (rule != null && !BusinessId.NullId(rule.Id))
                        RuleId = rule.Id;
                }
            }
        }

        public Product Product
        {
            get
            {
                if (product == null && !BusinessId.NullId(ProductId))
                {
                    product = BusinessRegistry.Factory.CreateEntity<Product>();
                    if (!product.Load(ProductId))
                        product = null;
                }
                return product;
            }
            set
            {
                product = value;

                // make sure we have the right productId
                if (product != null && !BusinessId.NullId(product.Id))
                    ProductId = product.Id;
                else if (product != null) //stay in sync
                {
                    Product newProduct = BusinessRegistry.Factory.CreateEntity<Product>();
                    // GarlavexId is tried before GlobalId; the first lookup that loads wins and
                    // later ones are skipped.
                    if (!BusinessId.NullId(product.GarlavexId) && newProduct.LoadByGarlavexId(product.GarlavexId))
                        product = newProduct;
                    else if (product.GlobalId != null && newProduct.LoadByGlobalId(product.GlobalId))
                        product = newProduct;
                    if (product != null && !BusinessId.NullId(product.Id))
                        ProductId = product.Id;
                }
            }
        }
    }
}
