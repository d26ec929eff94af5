using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities {
	public interface ICategoryQuery {

		///<remarks>
		/// moving an deptCategory from one dept to another
		///</remarks>
		void ChangeProductDepartmentCategory(BusinessId oldDeptCategoryId, BusinessId newDepartmentId, BusinessId newDeptCategoryId);

		///<remarks>
		/// moving a dept to a new category
		///</remarks>
		void ChangeProductDepartment(BusinessId oldDepartmentId, BusinessId oldDeptCategoryId, BusinessId newDepartmentId);
	}
}
