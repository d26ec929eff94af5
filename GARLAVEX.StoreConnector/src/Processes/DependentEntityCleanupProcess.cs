/*
 * Removes or resets rows that point at parent records which no longer exist. This covers item
 * categories and departments, discount associations, customer-linked memberships and RSVPs,
 * loyalty tables, discount rule transactions and shipping services. Each statement runs through
 * ExecQuery in its own DataAccess on the ambient transaction scope, so a failing statement is
 * logged and the remaining statements still run.
 */
using System;
using System.Data.SqlClient;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Logging;


namespace GARLAVEX.StoreConnector.Processes
{
	/// <summary>
	/// Summary description for DependentEntityCleanupProcess.
	/// </summary>
	public class DependentEntityCleanupProcess : BusinessProcess  
	{
		public DependentEntityCleanupProcess()
		{
		}

		public override void Execute()
		{
			// The item statements below reset orphaned category and department ids to 0 instead of
			// deleting the items; ids already at 0 are left out of the check.
			base.Execute ();

			// item category and department are soft fk's and require special queries to determine orphaned entities
            ExecQuery("Update item set CategoryId=0 where CategoryId <> 0 and CategoryId not in (select id from category)" );
            ExecQuery("Update item set DepartmentId=0 where DepartmentId <> 0 and DepartmentId not in (select id from department)");

			ExecQuery("delete from garlavex_productdiscountassoc where ruleid not in (select id from garlavex_discountrule) or productid not in (select rmsid from garlavex_product)");
			ExecQuery("delete from garlavex_categorydiscountassoc where ruleid not in (select id from garlavex_discountrule) or categoryid not in (select id from garlavex_category)");

			// any entity table which refers to a retailcustomer member references needs to be cleaned up if retail customer is removed
			ExecQuery("delete from garlavex_groupmembership where partyid not in (select rmsid from garlavex_customer)");
			ExecQuery("delete from garlavex_eventrsvp where partyid not in (select rmsid from garlavex_customer)");
			ExecQuery("delete from garlavex_clubmembership where partyid not in (select rmsid from garlavex_customer)");

			// After rows for missing customers are removed above, the same three tables lose rows
			// whose group, event or club no longer exists.
			ExecQuery("delete from garlavex_groupmembership where groupid not in (select id from garlavex_group)");
			ExecQuery("delete from garlavex_eventrsvp where eventid not in (select id from garlavex_event)");
			ExecQuery("delete from garlavex_clubmembership where clubid not in (select id from garlavex_club)");
            
            ExecQuery("delete from garlavex_loyaltydiscountassoc where ruleId not in (select id from garlavex_discountrule)");
			ExecQuery("delete from garlavex_loyaltydiscountassoc where programId not in (select id from garlavex_loyaltyprogram)");
			ExecQuery("delete from garlavex_loyaltymembership where programid not in (select id from garlavex_loyaltyprogram)");

            ExecQuery("delete from garlavex_discountruletrans where ruleId not in (select id from garlavex_discountrule)");
			
			// Keeps only those shipping service rows whose RmsId still appears as an id in the
			// shippingservice table.
			ExecQuery("delete from garlavex_ShippingService where RmsId not in (select distinct id from shippingservice)");
        }

        private bool ExecQuery(string sql)
        {
            try
            {
                // The 300-second CommandTimeout allows for long table scans. Complete is reached
                // only when Execute succeeds.
                using( DataAccess _data = new DataAccess( DbTransactionScope.Ambient ) )
                {
					_data.CommandTimeout = 300;
					_data.Execute( sql );
                    _data.Complete();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Returns false after logging; Execute does not check the result, so the cleanup
                // continues with the next statement.
                Logger.LogException(LogCategory.ServiceBroker, ex, "DependentEntityCleanup");
                return false;
            }
        }
    }
}
