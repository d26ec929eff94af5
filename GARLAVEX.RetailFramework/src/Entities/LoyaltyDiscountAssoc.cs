/*
 * Links a loyalty program to a discount rule with an ordinal, and is mapped to a loyalty rule DTO
 * by its attribute. Program and Rule resolve lazily from ProgramId and RuleId. Their setters first
 * resolve an object without an Id against stored records, by GarlavexId and then GlobalId, before
 * copying its Id back. Query exposes the entity's mapper as an ILoyaltyDiscountQuery and throws if
 * the mapper does not implement that interface.
 */
using System;

using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// Summary description for LoyaltyDiscountAssoc.
	/// </summary>
    [DTOAttribute(typeof(GARLAVEX.RetailFramework.Synchronization.LoyaltyRuleAssocDTO),"LoyaltyRule","LoyaltyRules")]
    public class LoyaltyDiscountAssoc : Entity
    {
        private BusinessId programId;
        private LoyaltyProgram program;
        private BusinessId ruleId;
        private DiscountRule rule;
        /// <summary>
        /// Stored as given; nothing here sorts by it or checks it.
        /// </summary>
        private int ordinal;
        /// <summary>
        /// Cache for Query, filled only by a successful cast.
        /// </summary>
        private ILoyaltyDiscountQuery _query;

        public LoyaltyDiscountAssoc()
		{
		}

        public BusinessId ProgramId
        {
            set { programId = value; }
            get { return programId; }
        }

        public BusinessId RuleId
        {
            set { ruleId = value; }
            get { return ruleId; }
        }

        public int Ordinal
        {
            set { ordinal = value; }
            get { return ordinal; }
        }

        public ILoyaltyDiscountQuery Query
        {
            get
            {
                if (_query == null)
                {
                    // A null result is not cached, so the cast is retried on every get. With a
                    // mapper that is not an ILoyaltyDiscountQuery, every get throws.
                    _query = this.EntityMapper as ILoyaltyDiscountQuery;
                }
                if (_query == null)
                {
                    string s = string.Format(
                        "LoyaltyDiscountAssoc query type is not supported by the installed Application Connector");
                    throw new Exception(s);
                }
                return _query;
            }
        }

        public LoyaltyProgram Program           
        {
            get 
            {
                if (this.program == null)
                {
                    // The id test is BusinessId.NullId rather than a plain null check. A failed
                    // Load leaves program null, so a later get retries.
                    if (!BusinessId.NullId(this.ProgramId))
                    {
                        this.program = BusinessRegistry.Factory.CreateEntity<LoyaltyProgram>();
                        if (!this.program.Load(this.ProgramId))
                        {
                            this.program = null;
                        }
                    }
                }
                return this.program; 
            }
            set
            {
                this.program = value;
                if (this.program != null && !BusinessId.NullId(this.program.Id))
                {
                    // Assigns program.Id directly rather than building a new BusinessId from it.
                    this.ProgramId = this.program.Id;
                }  
                else if (this.program != null)
                {                   
                    // Uses a fresh instance for the lookups, so a failed load does not alter the
                    // passed object. If nothing matches, the unsaved program stays cached and
                    // ProgramId is left unchanged.
                    LoyaltyProgram temp = BusinessRegistry.Factory.CreateEntity<LoyaltyProgram>();
                    if (!BusinessId.NullId(this.program.GarlavexId) && temp.LoadByGarlavexId(this.program.GarlavexId))
                    {
                        this.program = temp;
                    }
                    else if (this.program.GlobalId != null && temp.LoadByGlobalId(this.program.GlobalId))
                    {
                        this.program = temp;
                    }
                    if (this.program != null && !BusinessId.NullId(this.program.Id))
                    {
                        this.ProgramId = this.program.Id;
                    }  
                }
            }
        }

        public DiscountRule Rule               
        {
            get 
            {
                if (this.rule == null)
                {
                    // Same lazy load as Program, keyed by RuleId.
                    if (!BusinessId.NullId(this.RuleId))
                    {
                        this.rule = BusinessRegistry.Factory.CreateEntity<DiscountRule>();
                        if (!this.rule.Load(this.RuleId))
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
                    this.RuleId = this.rule.Id;
                }  
                else if (this.rule != null)
                {                   
                    // Same lookup order as the Program setter. RuleId changes only once the
                    // resolved rule has an Id.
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
                        this.RuleId = this.rule.Id;
                    }  
                }
            }
        }
	}
}
