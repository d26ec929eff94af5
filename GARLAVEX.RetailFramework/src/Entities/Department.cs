/*
 * Holds a department's name and code; Category.DataSyncCopyTo builds, saves and deletes these
 * records when a category moves to or from the top level.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities 
{
	/// <summary>
	/// Department (Department) class
	/// </summary>
	public class Department : Entity
	{
        private BusinessString name;
        private BusinessString code;

        public Department()
        {
        }

        public BusinessString Name
        {
            get { return name; }
            set { name = value; }
        }

        public BusinessString Code
        {
            get { return code; }
            set { code = value; }
        }
	}
}
