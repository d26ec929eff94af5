using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlTypes;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;


namespace GARLAVEX.AppConnectors.RMS
{
    /// <summary>
    /// Provides query capabilities specifically for the customer entity.
    /// </summary>
    public class CustomerMapper : DBEntityMapper, ICustomerQuery
    {
        private static bool newCustomerGlobalDefault;
        private static bool isHQConnected;
        private const string CustomerTable = "Customer";

        /// <summary>
        /// Constructor initializes global customer default from configuration settings.
        /// </summary>
        static CustomerMapper()
        {
            try
            {
                using (DataAccess da = new DataAccess())
                {
                    // Get setting values
                    DbParameter enabled = DataAccess.CreateOutParameter("@1", SqlDbType.Bit);
                    DbParameter globalDefault = DataAccess.CreateOutParameter("@2", SqlDbType.Bit);
                    DbParameter options = DataAccess.CreateOutParameter("@3", SqlDbType.Int);
                    DbParameter syncId = DataAccess.CreateOutParameter("@4", SqlDbType.Int);

                    da.Execute("select @1=EnableGlobalCustomers, @2=DefaultGlobalCustomer, @3=Options, @4=SyncId from Configuration", 
                        enabled, globalDefault, options, syncId);
                    bool enableCustomerSynch = (bool)enabled.Value;
                    bool globalDefaultCustomers = (bool)globalDefault.Value;
                    int optionsSetting = (int)options.Value;

                    isHQConnected = ((int)syncId.Value != 0);

                    /*
                     * Customer is considered global if
                     * Global customers are enabled and default flag is true 
                     *      or 
                     * customer sync is set to Sync w/ New Customers as Global (36)
                     */
                    if (enableCustomerSynch && globalDefaultCustomers != false)
                    {
                        newCustomerGlobalDefault = true;
                    }
                    else if ((optionsSetting & 36) == 36)
                    {
                        newCustomerGlobalDefault = true;
                    }
                    else
                    {
                        newCustomerGlobalDefault = false;
                    }
                }
            }
            catch (Exception x)
            {
                Logger.LogException(LogCategory.Configuration, x, "CustomerMapper.GetGlobalCustomerDefault");
            }
        }

        public CustomerMapper()
            : base( typeof(GARLAVEX.RetailFramework.Entities.Customer))
        { 
        }

        /// <summary>
        /// Escapes a value for use inside a quoted SQL string literal.
        /// </summary>
        /// <param name="value">The value to escape.</param>
        /// <returns>The escaped value, null if the value is null.</returns>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region DBEntityMapper overrides
        /// <summary>
        /// Add some custom logic to
        /// ensure account number is assigned at first save event.
        /// </summary>
        /// <param name="entity">The entity object to be persisted.</param>
        /// <param name="isEntitySync">if set to <c>true</c> if POS is synchronizing with external system.</param>
        /// <param name="saveType">Type of the save.</param>
        public override void Save(Entity entity, bool isEntitySync, EntitySaveType saveType)
        {
            Customer customer = entity as Customer;
            Logger.LogTrace(LogCategory.Customer, LogTraceLevel.Debug, "Customer.Save", "Saving (entitysync {4}, savetype {5}) {0} - Id ({1}, GarlavexId ({2}), GlobalId ({3}), AccountNumber ({6})",
                entity.EntityName, BusinessId.ToString(entity.Id), BusinessId.ToString(entity.GarlavexId), BusinessString.ToString(entity.GlobalId), isEntitySync, saveType, BusinessString.ToString(customer.AccountNumber));

            // Don't allow save if entity sync and customer was created here
            int glId = -1;
            if (!(BusinessString.IsNullOrEmpty(entity.GlobalId)))
            {
                string[] glParts = entity.GlobalId.Value.Split('.');
                if (glParts.Length > 0)
                {
                    int.TryParse(glParts[0], out glId);
                }
            }

            if (isEntitySync && isHQConnected && BusinessId.IsNull(customer.Id) && glId != 0)
            {
                throw new VSFApplicationException(String.Format("Cannot import customer entity (GarlavexId={0}).  Entity has not been synchronized by HQ yet ", (int)entity.GarlavexId));
            }
            // Acquire a transaction scope
            using (DataAccess da = new DataAccess(DbTransactionScope.Required))
            {
                // Set the customer number if necessary
                if (BusinessString.IsNullOrEmpty(customer.AccountNumber))
                {
                    customer.AccountNumber = GetNextAccountNumber();
                    Logger.LogTrace(LogCategory.Customer, LogTraceLevel.Debug, "Customer.Save", "New account number {0}", customer.AccountNumber);
                }

                if (BusinessId.IsNull(customer.Id))
                {
                    customer.GlobalCustomer = newCustomerGlobalDefault;
                }

                // Save the record
                base.Save(entity, isEntitySync, saveType);

                // Complete the transaction
                da.Complete();
            }

        }
        #endregion

        #region ICustomerQuery Members

        /// <summary>
        /// Returns a list of all customers.
        /// </summary>
        /// <param name="properties">Properties to be retrieved.</param>
        /// <returns>A dataset matching the names of the properties for which the values were requested.</returns>
        public DataSet QueryAllCustomers(string[] properties)
        {
            return GetDataSet(properties);
        }

        /// <summary>
        /// Is this customer a member of a club.
        /// </summary>
        /// <param name="customerId">The customer id to check.</param>
        /// <returns>True if a member, false otherwise.</returns>
        public bool IsCustomerClubMember(int customerId)
        {
            string sqlStatement = String.Format("select count(*) from garlavex_ClubMembership where PartyId = {0} and Status = '{1}'", customerId, (int)ClubMembershipStatus.Active);
            DataSet ds = base.PerformQuery(sqlStatement);
            return( (0 < (int)ds.Tables[0].Rows[0][0]));
        }

        /// <summary>
        /// Gets the active club membership names for a customer.
        /// </summary>
        /// <param name="customerId">The customer id to check.</param>
        /// <returns>An array of club names.</returns>
        public string[] QueryActiveClubs(int customerId)
        {
            string sqlStatement = String.Format("select distinct c.name from garlavex_ClubMembership cm join garlavex_Club c on c.Id = cm.ClubId where cm.PartyId = {0} and cm.Status = '{1}'", customerId, (int)ClubMembershipStatus.Active);
            DataSet ds = base.PerformQuery(sqlStatement);
            string[] result = new String[ds.Tables[0].Rows.Count];

            for (int ctr = 0; ctr < result.Length; ctr++)
            {
                result[ctr] = (string)ds.Tables[0].Rows[ctr]["Name"];
            }
            return(result);
        }

        /// <summary>
        /// Gets the names of any active loyalty programs the customer belongs to.
        /// </summary>
        /// <param name="customerId">The customer id to check.</param>
        /// <returns>An array of the names of loyalty programs the customer belongs to.</returns>
        public string[] QueryActiveLoyaltyMemberships(int customerId)
        {
            string sqlStatement = String.Format("select distinct lp.name from garlavex_LoyaltyMembership lm join garlavex_LoyaltyProgram lp on lp.Id = lm.ProgramId where lm.PartyId = {0} and lp.Status = '{1}'", customerId, (int)DiscountStatus.Active);
            DataSet ds = base.PerformQuery(sqlStatement);
            string[] result = new String[ds.Tables[0].Rows.Count];

            for (int ctr = 0; ctr < result.Length; ctr++)
            {
                result[ctr] = (string)ds.Tables[0].Rows[ctr]["Name"];
            }
            return(result);
        }

        
        /// <summary>
        /// Gets the names of any  groups the customer belongs to.
        /// </summary>
        /// <param name="customerId">The customer id to check.</param>
        /// <returns>An array of the names of groups the customer belongs to.</returns>
        public string[] QueryGroupMemberships(int customerId)
        {
            string sqlStatement = String.Format("select distinct c.name from garlavex_GroupMembership cm join garlavex_Group c on c.Id = cm.GroupId where cm.PartyId = {0}", customerId);
            DataSet ds = base.PerformQuery(sqlStatement);
            string[] result = new String[ds.Tables[0].Rows.Count];

            for (int ctr = 0; ctr < result.Length; ctr++)
            {
                result[ctr] = (string)ds.Tables[0].Rows[ctr]["Name"];
            }
            return( result);
        }

        /// <summary>
        /// Gets the set of state information.
        /// </summary>
        /// <returns>A DataSet with table of state information</returns>
        public DataSet QueryAllStateInfo()
        {
            const string sSQL = "select id, name, abbr from garlavex_StateInfo order by name";
            using (DataAccess dataAccess = new DataAccess())
            {
                DataSet dataSet = dataAccess.ExecuteDataSet(sSQL);

                if (dataSet != null)
                {
                    if (dataSet.Tables == null || dataSet.Tables.Count == 0)
                    {
                        dataSet = null;
                    }
                }

                return dataSet;
            }
        }

        public string QueryStateInfoNameFromAbbreviation(string abbreviation)
        {
            using (DataAccess dataAccess = new DataAccess())
            {
                string statement = string.Format("select name from garlavex_StateInfo where abbr = '{0}'", EscapeSqlLiteral(abbreviation));
                string stateInfoName = (string)dataAccess.ExecuteScalar(statement);

                return stateInfoName;
            }
        }

        public string QueryStateInfoAbbreviationFromName(string name)
        {
            using (DataAccess dataAccess = new DataAccess())
            {
                string statement = string.Format("select abbr from garlavex_StateInfo where name = '{0}'", EscapeSqlLiteral(name));
                string stateAbbreviation = (string)dataAccess.ExecuteScalar(statement);

                return stateAbbreviation;
            }
        }

        /// <summary>
        /// Add a new state info record
        /// </summary>
        /// <param name="name">Name of state/province</param>
        /// <param name="abbreviation">Abbreviation of state/province</param>
        /// <returns>Returns the identifier of the added record</returns>
        /// <exception cref="VSFApplicationException">Thrown if any input error occur or any SQL statement fails</exception>
        public int AddStateInfo(string name, string abbreviation)
        {
            int addedStateInfoId = -1;

            if (name == null || name.Length == 0)
            {
                throw new ArgumentNullException("name");
            }

            if (abbreviation == null || abbreviation.Length == 0)
            {
                throw new ArgumentNullException("abbreviation");
            }

            using (DataAccess dataAccess = new DataAccess())
            {
                string statement = string.Format("insert garlavex_StateInfo (name, abbr) values('{0}', '{1}');select @@IDENTITY",
                                                    EscapeSqlLiteral(name), EscapeSqlLiteral(abbreviation));

                object oIdOfInsertedRow = dataAccess.ExecuteScalar(statement);

                if (oIdOfInsertedRow == null)
                {
                    throw new VSFApplicationException(String.Format("Unable to add name {0}", name));
                }

                addedStateInfoId = Convert.ToInt32(oIdOfInsertedRow);
            }
            return addedStateInfoId;
        }

        /// <summary>
        /// Update a state info record
        /// </summary>
        /// <param name="id">The state info ID</param>
        /// <param name="name">Name of state or province</param>
        /// <param name="abbreviation">Abbreviation of state or province</param>
        /// <exception cref="VSFApplicationException">Thrown if any input error occur or any SQL statement fails</exception>
        public void UpdateStateInfo(int id, string name, string abbreviation)
        {
            if (name == null || name.Length == 0)
            {
                throw new ArgumentNullException("name");
            }

            if (id < 0)
            {
                throw new ArgumentException("id");
            }

            using (DataAccess dataAccess = new DataAccess())
            {
                string statement = string.Format(@"update garlavex_StateInfo set name = '{0}', abbr = '{1}' where id = '{2}'", 
                                                    EscapeSqlLiteral(name), EscapeSqlLiteral(abbreviation), id);

                dataAccess.Execute(statement);
            }
        }

        /// <summary>
        /// Delete a state info record
        /// </summary>
        /// <param name="id">The state info ID</param>
        /// <exception cref="VSFApplicationException">Thrown if SQL statement fails</exception>
        public void DeleteStateInfo(int id)
        {
            if (id < 0)
            {
                throw new ArgumentException("id");
            }

            using (DataAccess dataAccess = new DataAccess())
            {
                string statement = string.Format(@"delete garlavex_StateInfo where id = '{0}'", id);

                dataAccess.Execute(statement);
            }
        }

        /// <summary>
        /// Get the most recently updated city and state record matching a zip code.
        /// </summary>
        /// <param name="zipCode">The full or partial zip code to search with.</param>
        /// <returns>An array with the city in the first element and the state in the second.</returns>
        public string[] QueryCityAndStateFromZipCode(string zipCode)
        {
            string[] cityAndState = null;

            using (DataAccess dataAccess = new DataAccess())
            {
                string statement = String.Format("select city, state, lastupdated from customer where zip like '{0}%' order by lastupdated desc", EscapeSqlLiteral(zipCode));

                DataSet cityAndStateDataSet = dataAccess.ExecuteDataSet(statement);

                if (cityAndStateDataSet != null &&
                    cityAndStateDataSet.Tables != null &&
                    cityAndStateDataSet.Tables.Count > 0 &&
                    cityAndStateDataSet.Tables[0].Rows.Count > 0)
                {
                    cityAndState = new string[2];

                    cityAndState[0] = (string)cityAndStateDataSet.Tables[0].Rows[0]["city"];
                    cityAndState[1] = (string)cityAndStateDataSet.Tables[0].Rows[0]["state"];
                }
            }

            return (cityAndState);
        }


        /// <summary>
        /// Gets the country info from table Customer.
        /// </summary>
        /// <returns>A DataSet with table of country information</returns>
        public DataSet QueryAllCountryInfo()
        {
            const string sSQL = "select distinct country from customer order by country";
            using (DataAccess dataAccess = new DataAccess())
            {
                DataSet dataSet = dataAccess.ExecuteDataSet(sSQL);

                if (dataSet != null)
                {
                    if (dataSet.Tables == null || dataSet.Tables.Count == 0)
                    {
                        dataSet = null;
                    }
                }

                return dataSet;
            }
        }

        /// <summary>
        /// Find the POS assigned customer number for a given customer identifier.
        /// </summary>
        /// <param name="garlavexId">The customer object identifier.</param>
        /// <returns>The POS assigned customer identifier, null if not found.</returns>
        public BusinessId CustomerLinkIdForGarlavexId(BusinessId garlavexId)
        {
            // Find out if we have a row in garlavex_customer for this customer.
            using (DataAccess dataAccess = new DataAccess())
            {
                object scalarResult = dataAccess.ExecuteScalar(String.Format("select rmsid from garlavex_customer where GarlavexId = '{0}'", garlavexId.ToString()));
                if (scalarResult == null)
                {
                    return null;
                }
                else
                {
                    return new BusinessId(Convert.ToInt32(scalarResult));
                }
            }
        }

        /// <summary>
        /// Find the identifier of the customer object with a specific POS assigned customer number.
        /// </summary>
        /// <param name="linkId">The POS assigned customer number.</param>
        /// <returns>The customer object identifier, null if not found.</returns>
        public BusinessId CustomerGarlavexIdForLinkId(BusinessId linkId)
        {
            using (DataAccess dataAccess = new DataAccess())
            {
                object scalarResult = dataAccess.ExecuteScalar(String.Format("select garlavexId from garlavex_customer where rmsid = '{0}'", linkId.ToString()));
                if (scalarResult == null)
                {
                    return null;
                }
                else
                {
                    return new BusinessId(Convert.ToInt32(scalarResult));
                }
            }
        }

        /// <summary>
        /// Find all customers with names or account numbers that match the supplied search string.
        /// </summary>
        /// <param name="searchCriteria">The string to search on.</param>
        /// <param name="properties">Properties to be retrieved.</param>
        /// <returns>A dataset matching the names of the properties for which the values were requested.</returns>
        public DataSet Find(string searchCriteria, string[] properties)
        {
            DataSet resultDataSet = this.Find(searchCriteria, properties, 0, 0);
            return resultDataSet;
        }

        /// <summary>
        /// Find all customers with names or account numbers that match the supplied search string.
        /// </summary>
        /// <param name="searchCriteria">The string to search on.</param>
        /// <param name="properties">Properties to be retrieved.</param>
        /// <param name="pageSize">Number of records to be returned.</param>
        /// <param name="pageNum">Page number of records to be retrieved.</param>
        /// <returns>A dataset matching the names of the properties for which the values were requested.</returns>
        public DataSet Find(string searchCriteria, string[] properties, int pageSize, int pageNum)
        {
            DataSet dataSet1 = null;

            // Find the first name-last name combo searches first
            string[] names = searchCriteria.Split(' ');
            if (names.Length == 2)
            {
                DBEntityMapCriteria criteria = new DBEntityMapCriteria(this);
                criteria.AddSearchCriteria( new DBSearchCriteria( base.FindPropertyMap("FirstName"), names[0]));
                criteria.AddSearchCriteria(new DBSearchCriteria(base.FindPropertyMap("LastName"), names[1]));
                string sqlText = criteria.BuildSelectStatement(properties);
                
                dataSet1 = base.PerformQuery(sqlText, properties);

                // flip the assignment of the name parts
                criteria = new DBEntityMapCriteria(this);
                criteria.AddSearchCriteria(new DBSearchCriteria(base.FindPropertyMap("FirstName"), names[1]));
                criteria.AddSearchCriteria(new DBSearchCriteria(base.FindPropertyMap("LastName"), names[0]));
                sqlText = criteria.BuildSelectStatement(properties);

                DataSet dataSet2 = base.PerformQuery(sqlText, properties);

                foreach (DataRow flippedRow in dataSet2.Tables[0].Rows)
                {
                    dataSet1.Tables[0].ImportRow(flippedRow);
                }
            }

            // Find the name, account number, or phone, e-mail or loyalty card number matching results 
            {
                DBEntityMapCriteria criteria = new DBEntityMapCriteria(this);
                criteria.AddSearchCriteria(new DBSearchCriteria(base.FindPropertyMap("LastName"), SearchOp.Like, String.Format("{0}%", searchCriteria)));
                criteria.AddSearchCriteria(new DBSearchCriteria(SearchLogical.Or, base.FindPropertyMap("AccountNumber"), SearchOp.Like, String.Format("{0}%", searchCriteria)));
                criteria.AddSearchCriteria(new DBSearchCriteria(SearchLogical.Or, base.FindPropertyMap("Phone"), SearchOp.Like, String.Format("%{0}%", searchCriteria)));
                criteria.AddSearchCriteria(new DBSearchCriteria(SearchLogical.Or, base.FindPropertyMap("EMail"), SearchOp.Like, String.Format("{0}%", searchCriteria)));
                criteria.AddSearchCriteria(new DBSearchCriteria(SearchLogical.Or, base.FindPropertyMap("LoyaltyCardNumber"), SearchOp.Like, String.Format("{0}%", searchCriteria)));

                criteria.AddOrderCriteria("LastName", OrderDirection.Ascending);
                criteria.AddOrderCriteria("FirstName", OrderDirection.Ascending);

                string sqlText = criteria.BuildSelectStatement(properties);
                DataSet resultDataSet = base.PerformQuery(sqlText, properties, pageNum, pageSize);
                if (dataSet1 != null)
                {
                    foreach (DataRow dataRow in dataSet1.Tables[0].Rows)
                    {
                        resultDataSet.Tables[0].ImportRow(dataRow);
                    }
                }
                return resultDataSet;
            }
        }
        #endregion

        /// <summary>
        /// Creates a 7 digit or a 12 digit account number where the first 5 digits are the store number.
        /// </summary>
        public BusinessString GetNextAccountNumber()
        {
            string accountNum = null;
            int count = 0;
            using (DataAccess da = new DataAccess())
            {
                do
                {
                    DbParameter number = DataAccess.CreateOutParameter("@1", SqlDbType.Int);
                    DbParameter store = DataAccess.CreateOutParameter("@2", SqlDbType.Int);
                    da.Execute("update Configuration set @1 = NextAutoAccountNumber, @2 = StoreID, NextAutoAccountNumber = NextAutoAccountNumber + 1",
                        number, store);

                    if ((int)store.Value == 0)
                    {
                        accountNum = string.Format("{0:0000000}", number.Value);
                    }
                    else
                    {
                        accountNum = string.Format("{0:00000}{1:0000000}", store.Value, number.Value);
                    }

                    count = (int)da.ExecuteScalar(string.Format("select count(*) from Customer where AccountNumber = '{0}'",
                        accountNum));

                    da.Complete();
                }
                while (count != 0);
            }

            return new BusinessString(accountNum);
        }
    }
}
