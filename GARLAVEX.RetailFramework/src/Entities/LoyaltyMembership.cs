using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;
 
namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// Summary description for LoyaltyMembership.
	/// </summary>
    [DTOAttribute(typeof(GARLAVEX.RetailFramework.Synchronization.LoyaltyMembershipDTO),"LoyaltyRoster","LoyaltyRosters")]
    public class LoyaltyMembership : Membership
    {
        /// we need to be able to load party ids from the program id or vice versa, 
        /// and to assign the class type of the group side of the membership.
        public LoyaltyMembership() : base(typeof(LoyaltyProgram))
        {
        }

        public BusinessId ProgramId
        {
            get { return this.GroupId; }
            set { this.GroupId = value; }
        }

        public LoyaltyProgram Program
        {
            get { return this.MembershipGroup as LoyaltyProgram; }
        }
    }
}
