/*
 * Holds a department category's name and code, with the id of the Department it sits under.
 * Category.DataSyncCopyTo creates these records when a department moves under a parent, and
 * re-points DepartmentId when a category changes parent.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities 
{
	/// <summary>
	/// DepartmentCategory (DepartmentCategory) class
	/// </summary>
	public class DepartmentCategory : Entity
	{
        private BusinessString name;
        private BusinessString code;
        private BusinessId departmentId;

        public BusinessId DepartmentId
        {
            get { return departmentId; }
            set { departmentId = value; }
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

        public DepartmentCategory()
        {
        }
	}
}
