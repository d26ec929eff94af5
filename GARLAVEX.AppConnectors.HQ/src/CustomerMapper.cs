/*
 * Maps Customer entities onto the HQ database and answers customer look-ups for ICustomerQuery.
 * Save fills in whatever identity a new customer lacks (an account number, the global flag, a
 * SystemId and a LocalId) before handing off to the base mapper, drawing numbers from
 * GetNextAccountNumber and GetNextHQID. AllowSyncInsert lets a synced insert through only when the
 * GlobalId carries site "0". The query members run SQL against the Customer table and the garlavex
 * club, group and customer-link tables, and Find layers an exact first-and-last-name search over a
 * broad substring search and merges the two result sets.
 */
using System;
using System.Data;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.AppConnectors.HQ
{
    public class CustomerMapper : DBEntityMapper, ICustomerQuery
    {
        private const string CustomerTable = "Customer";

        public CustomerMapper()
            : base(typeof(Customer))
        {
        }

        #region DBEntityMapper Members

        /// <summary>
        /// Decides from the site prefix of the GlobalId whether a synced insert is accepted:
        /// "0.1234" gives site "0" and returns true, while "12.1234" gives "12" and returns false.
        /// </summary>
        public override bool AllowSyncInsert(Entity entity)
        {
            Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Debug, "CustomerMapper.AllowSyncInsert",
                "Checking {0}", entity.EntityName);

            Customer cust = entity as Customer;
            if (cust == null)
            {
                Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Verbose, "CustomerMapper.AllowSyncInsert",
                    "entity was not a customer");
                // Entities that are not customers carry no site prefix to check, so they are let
                // through.
                return true;
            }

            string globalId = cust.GlobalId;

            Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Verbose, "CustomerMapper.AllowSyncInsert",
                "Checking GlobalId {0}", globalId);

            // Extract the site for the global id
            // Global id consists of 'nn.id' where nn is a 2 character site code. The globalId we
            // are checking here comes from the HQ system and all the created in the domain actually 
            // get the globalId 'OO.HQID'.  So the OO indicates the instance that created this entity - 
            // including the fact that it may be created by the HQ system itself (which in all current cases
            // will be done on the HQ server (as the master)...
            var pos = globalId.IndexOf('.');
            // The GlobalId must contain a '.': with none, IndexOf returns -1 and Substring(0, -1)
            // throws ArgumentOutOfRangeException, and a null GlobalId throws before that.
            var site = globalId.Substring(0, pos);

            Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Verbose, "CustomerMapper.AllowSyncInsert",
                "Found site = {0}", site);

            // Only allow sync on the insert if created by the HQ server (as master domain instance)
            if (site != "0")
            { return false; }

            return true;
        }

        /// <summary>
        /// Every step runs inside the DataAccess opened here with DbTransactionScope.Required, so
        /// the identity fields assigned below are set before base.Save writes the row.
        /// </summary>
        public override void Save(Entity entity, Boolean isEntitySync, EntitySaveType saveType)
        {
            Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Debug, "CustomerMapper.Save",
                "Entering for save type {0}, entity sync {1}", saveType, isEntitySync);

            Customer cust = entity as Customer;

            Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Verbose, "CustomerMapper.Save",
                "Checking {0}", entity.GlobalId);

            using (DataAccess da = new DataAccess(DbTransactionScope.Required))
            {
                // A null or empty account number gets the next unused seven-digit number, such as
                // "0000042"; an account number supplied by the caller is kept unchanged.
                if (BusinessString.IsNullOrEmpty(cust.AccountNumber))
                {
                    // This uses the autogen account number parts directly,
                    // and does not record the max account number as a separate record.  The only disadvantage
                    // of this is that we lose the account number parts, as they would only be the local parts,
                    // not the full uniue parts... That seems a small price to pay, and will fix many issues
                    // in editing the account numbers.
                    cust.AccountNumber = GetNextAccountNumber();

                    Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Verbose, "CustomerMapper.Save",
                        "Needed new account number {0}", cust.AccountNumber);
                }
                // A null Id marks a customer that has not been stored yet; existing customers keep
                // their GlobalCustomer value.
                if (BusinessType.IsNull(cust.Id))
                {
                    // Make new customers global here in case the API does not set them to be global,
                    // as the UI is bound to this option...
                    cust.GlobalCustomer = true;
                    Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Verbose, "CustomerMapper.Save",
                        "Creating new customer as global");
                }
                // Only a missing SystemId draws a new value, so re-saving an existing customer
                // does not consume another HQID.
                if (BusinessType.IsNull(cust.SystemId))
                {
                    cust.SystemId = GetNextHQID();

                    Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Verbose, "CustomerMapper.Save",
                        "Needed new systemid", cust.SystemId);
                }

                // Need to assign a local id to locally created objects 
                if (BusinessType.IsNull(cust.LocalId))
                {
                    // LocalId is copied from SystemId, so this step must stay after the SystemId
                    // assignment above; moved earlier, a new customer would copy a null id.
                    cust.LocalId = cust.SystemId;
                    Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Verbose, "CustomerMapper.Save",
                        "Needed new localid", cust.LocalId);
                }

                Logger.LogTrace(LogCategory.EntityMapper, LogTraceLevel.Verbose, "CustomerMapper.Save",
                    "Calling base save");
                base.Save(entity, isEntitySync, saveType);
                // Complete is reached only when base.Save returns normally; an exception leaves
                // the using block without it.
                da.Complete();
            }
        }
        #endregion

        #region ICustomerQuery Members

        public DataSet QueryAllCustomers(string[] properties)
        {
            return GetDataSet(properties);
        }

        /// <summary>
        /// Counts membership rows for the party whose Status is '0' and reports true for a count of
        /// one or more; the scalar is cast straight to int, which matches what count(*) returns.
        /// </summary>
        public Boolean IsCustomerClubMember(int customerId)
        {
            string query = String.Format("select count(*) from garlavex_ClubMembership where PartyId = {0} and Status = '{1}'",
                customerId, 0);

            DataSet current = PerformQuery(query);

            return 0 < (int)current.Tables[0].Rows[0][0];
        }

        public string[] QueryActiveClubs(int customerId)
        {
            string query = String.Format("select distinct c.name from garlavex_ClubMembership cm join garlavex_Club c on c.Id = cm.ClubId where cm.PartyId = {0} and cm.Status = '{1}'",
                customerId, 0);

            DataSet current = PerformQuery(query);
            // The array is sized from the row count, so a customer with no active clubs gets an
            // empty array rather than null. Rows are read by "Name" although the query selects
            // c.name; DataTable column lookup falls back to a case-insensitive match.
            string[] ret = new string[current.Tables[0].Rows.Count];

            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = (String)current.Tables[0].Rows[i]["Name"];
            }

            return ret;

        }

        public string[] QueryActiveLoyaltyMemberships(int customerId)
        {
            // Callers always receive an empty array, never null.
            return new string[]{};
        }

        public string[] QueryGroupMemberships(int customerId)
        {
            string query = String.Format("select distinct c.name from garlavex_GroupMembership cm join garlavex_Group c on c.Id = cm.GroupId where cm.PartyId = {0}",
                customerId);

            DataSet current = PerformQuery(query);
            // Same pattern as QueryActiveClubs but with no status filter: every group the party
            // belongs to is listed once, thanks to distinct.
            string[] ret = new string[current.Tables[0].Rows.Count];

            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = (string)current.Tables[0].Rows[i]["Name"];
            }

            return ret;
        }

        #region StateInfo
        /// <summary>
        /// The state-info, zip-code and country-info members return null, -1 or nothing, so callers
        /// must test for null results before use.
        /// </summary>
        public DataSet QueryAllStateInfo()
        {
            return null;
        }

        public string QueryStateInfoAbbreviationFromName(string name)
        {
            return null;
        }

        public string QueryStateInfoNameFromAbbreviation(string abbreviation)
        {
            return null;
        }

        public int AddStateInfo(string name, string abbreviation)
        {
            return -1;
        }

        public void UpdateStateInfo(int id, string name, string abbreviation)
        {
        }

        public void DeleteStateInfo(int id)
        {
        }
        #endregion

        public string[] QueryCityAndStateFromZipCode(string zipCode)
        {
            //No true correlation in HQ dabase
            return null;
        }

        #region CountryInfo
        public DataSet QueryAllCountryInfo()
        {
            return null;
        }
        #endregion

        /// <summary>
        /// Follows the garlavex_customer link row with the matching GarlavexId to the linked
        /// Customer id (its rmsid column) and wraps that as a BusinessId; a null scalar returns
        /// null instead of an id.
        /// </summary>
        public BusinessId CustomerLinkIdForGarlavexId(BusinessId garlavexId)
        {
            using (DataAccess da = new DataAccess())
            {
                object val = da.ExecuteScalar(String.Format(
                    "select c.id from customer c join garlavex_customer ec on c.id = ec.rmsid where ec.GarlavexId = '{0}'", 
                    garlavexId.ToString()));
                if (val == null)
                {
                    return null;
                }
                return new BusinessId(Convert.ToInt32(val));
            }
        }

        public BusinessId CustomerGarlavexIdForLinkId(BusinessId linkId)
        {
            using (DataAccess da = new DataAccess())
            {
                // The reverse look-up, from a Customer id to its GarlavexId, which Convert.ToInt32
                // must be able to turn into an int.
                object val = da.ExecuteScalar(String.Format(
                    "select ec.GarlavexId from customer c join garlavex_customer ec on c.id = ec.rmsid where c.id = '{0}'",
                    linkId.ToString()));
                if (val == null)
                {
                    return null;
                }
                return new BusinessId(Convert.ToInt32(val));
            }
        }

        /// <summary>
        /// Single field - plus first and last name...
        /// </summary>
        public DataSet Find(string searchCriteria, string[] properties)
        {
            DataSet nameResults = null;

            string nameParts = searchCriteria;
            // The exact-name pass runs only when splitting on single spaces yields exactly two
            // parts: "Ann Lee" searches FirstName "Ann" with LastName "Lee", while "Ann", "Mary
            // Ann Lee" or "Ann  Lee" with two spaces skip it. It is needed because the broad
            // search below looks for the whole string "%Ann Lee%" inside each single field, which
            // does not match a first and last name stored in separate columns.
            string[] parts = nameParts.Split(' ');
            if (parts.Length == 2)
            {
                DBEntityMapCriteria nameSearch = new DBEntityMapCriteria(this);
                nameSearch.AddSearchCriteria(new DBSearchCriteria(FindPropertyMap("FirstName"), parts[0]));
                nameSearch.AddSearchCriteria(new DBSearchCriteria(FindPropertyMap("LastName"), parts[1]));
                string qry = nameSearch.BuildSelectStatement(properties);
                nameResults = PerformQuery(qry, properties);
            }

            // The broad pass ORs a substring LIKE over seven properties (last name, first name,
            // account number, phone, company, email and loyalty card), so "555" matches any
            // customer whose phone or account number contains it; rows are ordered by last name,
            // then first name.
            DBEntityMapCriteria search = new DBEntityMapCriteria(this);
            search.AddSearchCriteria(new DBSearchCriteria(FindPropertyMap("LastName"), SearchOp.Like, String.Format("%{0}%", searchCriteria)));
            search.AddSearchCriteria(new DBSearchCriteria(SearchLogical.Or, FindPropertyMap("FirstName"), SearchOp.Like, String.Format("%{0}%", searchCriteria)));
            search.AddSearchCriteria(new DBSearchCriteria(SearchLogical.Or, FindPropertyMap("AccountNumber"), SearchOp.Like, String.Format("%{0}%", searchCriteria)));
            search.AddSearchCriteria(new DBSearchCriteria(SearchLogical.Or, FindPropertyMap("Phone"), SearchOp.Like, String.Format("%{0}%", searchCriteria)));
            search.AddSearchCriteria(new DBSearchCriteria(SearchLogical.Or, FindPropertyMap("CompanyName"), SearchOp.Like, String.Format("%{0}%", searchCriteria)));
            search.AddSearchCriteria(new DBSearchCriteria(SearchLogical.Or, FindPropertyMap("EMail"), SearchOp.Like, String.Format("%{0}%", searchCriteria)));
            search.AddSearchCriteria(new DBSearchCriteria(SearchLogical.Or, FindPropertyMap("LoyaltyCardNumber"), SearchOp.Like, String.Format("%{0}%", searchCriteria)));
            search.AddOrderCriteria("LastName", OrderDirection.Ascending);
            search.AddOrderCriteria("FirstName", OrderDirection.Ascending);

            string sql = search.BuildSelectStatement(properties);
            DataSet results = PerformQuery(sql, properties);
            if (nameResults != null)
            {
                // The broad search's DataSet is the one returned, with the exact-name rows merged
                // into it.
                results.Merge(nameResults);
            }

            return results;
        }

        /// <summary>
        /// Get results in a paged fashion
        /// </summary>
        public DataSet Find(string searchCriteria, string[] properties, int pageSize, int pageNum)
        {
            DataSet nameResults = null;

            string nameParts = searchCriteria;
            string[] parts = nameParts.Split(' ');
            if (parts.Length == 2)
            {
                DBEntityMapCriteria nameSearch = new DBEntityMapCriteria(this);
                nameSearch.AddSearchCriteria(new DBSearchCriteria(FindPropertyMap("FirstName"), parts[0]));
                nameSearch.AddSearchCriteria(new DBSearchCriteria(FindPropertyMap("LastName"), parts[1]));
                string qry = nameSearch.BuildSelectStatement(properties);
                nameResults = PerformQuery(qry, properties);
            }

            DBEntityMapCriteria search = new DBEntityMapCriteria(this);
            search.AddSearchCriteria(new DBSearchCriteria(FindPropertyMap("LastName"), SearchOp.Like, String.Format("%{0}%", searchCriteria)));
            search.AddSearchCriteria(new DBSearchCriteria(SearchLogical.Or, FindPropertyMap("FirstName"), SearchOp.Like, String.Format("%{0}%", searchCriteria)));
            search.AddSearchCriteria(new DBSearchCriteria(SearchLogical.Or, FindPropertyMap("AccountNumber"), SearchOp.Like, String.Format("%{0}%", searchCriteria)));
            search.AddSearchCriteria(new DBSearchCriteria(SearchLogical.Or, FindPropertyMap("Phone"), SearchOp.Like, String.Format("%{0}%", searchCriteria)));
            search.AddSearchCriteria(new DBSearchCriteria(SearchLogical.Or, FindPropertyMap("CompanyName"), SearchOp.Like, String.Format("%{0}%", searchCriteria)));
            search.AddSearchCriteria(new DBSearchCriteria(SearchLogical.Or, FindPropertyMap("EMail"), SearchOp.Like, String.Format("%{0}%", searchCriteria)));
            search.AddSearchCriteria(new DBSearchCriteria(SearchLogical.Or, FindPropertyMap("LoyaltyCardNumber"), SearchOp.Like, String.Format("%{0}%", searchCriteria)));
            search.AddOrderCriteria("LastName", OrderDirection.Ascending);
            search.AddOrderCriteria("FirstName", OrderDirection.Ascending);

            string sql = search.BuildSelectStatement(properties);
            // Only the broad pass is paged, with the page number passed before the page size; the
            // exact-name rows are unpaged and merged afterwards, so a page can hold more than
            // pageSize rows and carries them on every page.
            DataSet results = PerformQuery(sql, properties, pageNum, pageSize);
            if (nameResults != null)
            {
                results.Merge(nameResults);
            }

            return results;
        }

        /// <summary>
        /// Obsolete: Both extension of proc to pass back autonum and callers
        /// of proc should use core.AccountNumber type...
        /// </summary>
        /// <returns>string</returns>
        public BusinessString GetNextAccountNumber()
        {
            // One output parameter is reused on every pass of the loop below and carries the
            // counter value read by each UPDATE.
            System.Data.Common.DbParameter outParameter = DataAccess.CreateOutParameter("@1", SqlDbType.Int);

            string accountNumber = null;
            int exists;
            using (DataAccess da = new DataAccess())
            {
                do
                {
                    // A single UPDATE both reads the current NextAutoAccountNumber into @1 and
                    // advances the stored counter by one.
                    da.Execute("update HQConfiguration set @1 = NextAutoAccountNumber, NextAutoAccountNumber = NextAutoAccountNumber + 1",
                        outParameter);
                    // Pads the counter to seven digits: 42 becomes "0000042"; values above 9999999
                    // keep all their digits.
                    accountNumber = String.Format("{0:0000000}", outParameter.Value);

                    // A number already held by a customer is skipped and the loop takes the next
                    // one: with the counter at 41 and "0000041" in use, the first pass consumes 41
                    // and the second returns "0000042", leaving the counter at 43.
                    exists = (int)da.ExecuteScalar(String.Format("select count(*) from Customer where AccountNumber = '{0}'", accountNumber));
                }
                while (exists != 0);

                da.Complete();
                return new BusinessString(accountNumber);
            }
        }

        /// <summary>
        /// Requests the next HQID (repeated ID) for assignment for a new customer.  Global
        /// customers start at 0x40000000 - locally created customers will have ids up
        /// till there and the HQID will be the same as the localid.
        /// </summary>
        public BusinessId GetNextHQID()
        {
            System.Data.Common.DbParameter outParameter = DataAccess.CreateOutParameter("@1", SqlDbType.Int);

            using (DataAccess da = new DataAccess())
            {
                // COALESCE gives 0x40000000 when MAX(HQID) is null, so a table with no HQIDs
                // yields 0x40000001.
                da.ExecuteScalar("select @1=COALESCE(MAX(HQID), 0x40000000) + 1 from Customer",
                    outParameter);

                da.Complete();

                // Results at or below 0x40000000 are raised to 0x40000001, keeping new HQIDs above
                // the local range: a highest HQID of 500 gives 501, which becomes 0x40000001
                // (1073741825), while a highest of 0x40000005 gives 0x40000006.
                if ((int)outParameter.Value < 0x40000001)
                    return new BusinessId(0x40000001);
                else
                    return new BusinessId((int)outParameter.Value);
            }
        }

        #endregion
    }
}
