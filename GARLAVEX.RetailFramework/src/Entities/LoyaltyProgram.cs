/*
 * Models a loyalty program as a Group with a status, an all-customers flag and a collection of
 * discount rules. IsCustomerInProgram decides membership for one program from AllCustomers or the
 * inherited Memberships lookup. GetAllProgramDiscountRules answers the same question in SQL across
 * all programs. It then loads each matching association and filters its rule by status and POS
 * channel.
 */
using System.Collections;
using System.Xml.Serialization;
using System.Data;
 
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// Summary description for LoyaltyProgram.
	/// </summary>
    [DTOAttribute(typeof(GARLAVEX.RetailFramework.Synchronization.LoyaltyProgramDTO),"LoyaltyProgram","LoyaltyPrograms")]
    public class LoyaltyProgram : Group
    {
        private EntityCollection discountRules;
        private DiscountStatus status;
        private bool allCustomers;

		public LoyaltyProgram() 
        {
            // Starts with an empty collection, so DiscountRules is non-null unless a caller sets
            // it to null.
            this.discountRules = new EntityCollection();
        }

        public DiscountStatus Status
        {
            set { status = value; }
            get { return status; }
        }

        public bool AllCustomers
        {
            set { allCustomers = value; }
            get { return allCustomers; }
        }

        public EntityCollection DiscountRules
        {
            set 
            { 
                discountRules = value;
            }
            get 
            { 
                return discountRules;
            }
        }

        public bool IsActive()
        {
            // Only DiscountStatus.Active counts; any other status makes the program inactive.
            return (status == DiscountStatus.Active);
        }

        public bool IsCustomerInProgram(Customer customer)
        {
            // A customer whose Id is null belongs to no program, not even one open to all
            // customers, so an unsaved customer returns false. The customer itself must be
            // non-null, since its Id is read directly.
            if (!BusinessId.NullId(customer.Id))
            {
                if (this.AllCustomers == true)
                {
                    return true;
                }
                else if (this.Memberships[customer.Id] != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// retrieves the active discount rules with a POS channel filter
        /// from the active loyalty programs that apply to the customer
        /// (programs for all customers or programs the customer is a member of).
        public static ArrayList GetAllProgramDiscountRules(Customer customer)
        {
            ArrayList rules = new ArrayList();
            EventContext ctx = new EventContext();
            ctx.Dictionary[@"Customer"] = customer;
            string[] aggregates = { @"Id" };
            // Keeps associations of programs with Status 0 that are either open to all customers
            // or list this customer's id in the membership table. Distinct removes repeated
            // association ids.
            string qry = string.Format(
@"select distinct a.Id from garlavex_loyaltydiscountassoc a, garlavex_loyaltyprogram b where a.ProgramId = b.Id and b.Status = 0 AND(b.AllCustomers = 1 OR b.Id in (select ProgramId from garlavex_LoyaltyMembership where PartyId = {0}))", customer.Id.Value);
            // Created only to reach an EntityMapper for the raw query.
            LoyaltyProgram loyaltyProgram = BusinessRegistry.Factory.CreateEntity<LoyaltyProgram>();
            DataSet result = loyaltyProgram.EntityMapper.PerformQuery(qry, aggregates);
            // A null result, a result with no tables and an empty table all return the empty list,
            // never null.
            if (result == null || result.Tables.Count == 0 || result.Tables[0].Rows.Count == 0)
            {
                // no rows available.
                return rules;
            }
            LoyaltyDiscountAssoc thisDA;
            foreach (DataRow dRow in result.Tables[0].Rows)
            {
                thisDA = new LoyaltyDiscountAssoc();
                // Each row's Id is cast to int. Rows are skipped if the load fails, if the rule is
                // not Active, or if ChannelFilter lacks the POS flag. A filter with POS among
                // other flags passes. A rule reached through several associations is added once
                // for each.
                if (thisDA.Load(new BusinessId((int)dRow["Id"]))
                    && thisDA.Rule.Status == DiscountStatus.Active
                    && (thisDA.Rule.ChannelFilter & ChannelType.POS) == ChannelType.POS
                    )
                {
                    rules.Add(thisDA.Rule);
                }
            }
            return rules;
        }
	}
}
