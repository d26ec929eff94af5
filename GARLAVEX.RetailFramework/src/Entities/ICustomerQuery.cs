using System.Data;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities {
	public interface ICustomerQuery {

		DataSet Find(string searchCriteria, string[] properties);

		DataSet Find(string searchCriteria, string[] properties, int pageSize, int pageNum);

		///<remarks>
		///for use by subscribers when deciding if a product needs full export
		///therefore deleted customers not included
		///</remarks>
		DataSet QueryAllCustomers(string[] properties);

		bool IsCustomerClubMember(int customerId);

		BusinessString GetNextAccountNumber();

		string[] QueryActiveClubs(int customerId);

		string[] QueryActiveLoyaltyMemberships(int customerId);

		string[] QueryGroupMemberships(int customerId);

		string[] QueryCityAndStateFromZipCode(string zipCode);

		/// <summary>
		/// list of tbStateInfo records
		/// </summary>
		DataSet QueryAllStateInfo();

		string QueryStateInfoAbbreviationFromName(string name);

		string QueryStateInfoNameFromAbbreviation(string abbreviation);

		int AddStateInfo(string name, string abbreviation);

		void UpdateStateInfo(int id, string name, string abbreviation);

		void DeleteStateInfo(int id);

		/// <summary>
		/// list of tbCountryInfo records
		/// </summary>
		DataSet QueryAllCountryInfo();

		BusinessId CustomerLinkIdForGarlavexId(BusinessId garlavexId);
		BusinessId CustomerGarlavexIdForLinkId(BusinessId linkId);
	}
}
