using System;
using System.Data;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.AppConnectors.RMS
{
    /// <summary>
    /// For the RMS mrTF, category doesn't have a seperate representation; category is built out of department and department-category.
    /// </summary>
    public class CategoryMapper : DBEntityMapper, ICategoryQuery
    {
        public CategoryMapper() : base(typeof(Category))
        {
        }


        /// <summary>
        /// The presence of an external RMS table (as opposed to GARLAVEX extension tables) indicates that these extension tables
        /// must not be indexed. 
        /// </summary>
        public override bool HasExternalTable
        {
            get { return true; }
        }

        protected override void OnPostLoadEntity(Entity entity)
        {
            Category category = entity as Category;

            if (category.ParentId == 0)
            {
                Department department = BusinessRegistry.Factory.Load<Department>(category.DepartmentId);
                if (department == null)
                {
                    int garlavexId = BusinessType.IsNull(entity.GarlavexId) ? 0 : entity.GarlavexId.Value;
                    throw new VSFApplicationException(string.Format("Cannot sync Department, local DepartmentId not found (evtid={0})", garlavexId));
                }
                category.Code = department.Code;
                category.Name = department.Name;
            }
            else
            {
                DepartmentCategory deptCat = BusinessRegistry.Factory.Load<DepartmentCategory>(category.DeptCategoryId);
                if (deptCat == null)
                {
                    int garlavexId = BusinessType.IsNull(entity.GarlavexId) ? 0 : entity.GarlavexId.Value;
                    throw new VSFApplicationException(string.Format("Cannot sync Category, local CategoryId not found (evtid={0})", garlavexId));
                }
                string catCode = "{cat}" + deptCat.Code;
                category.Code = new BusinessString(catCode);
                category.Name = deptCat.Name;
            }
        }

        public override void Save(Entity entity, bool isEntitySync, EntitySaveType saveType)
        {
            Category category = entity as Category;

            // Not currently successfully syncing the RMS department level with the POS category
            // level. So if the department id = 0, we'll assume it is a dept-category and will
            // force it to be understood as such here by setting the department id to 0.
            if (category.DepartmentId == null || category.DepartmentId == 0)
            {
                if (category.DeptCategoryId == null || category.DeptCategoryId == 0)
                {
                    if (category.Parent != null)
                    {
                        // Create the RMS dept-category
                        DepartmentCategory dc = BusinessRegistry.Factory.CreateEntity<DepartmentCategory>();
                        dc.Name = category.Name;
                        dc.Code = new BusinessString(CreateBaseCategoryCode((string)category.Code));
                        dc.DepartmentId = category.Parent.DepartmentId;
                        dc.EntityMapper.Save(dc, false, saveType);
                        category.DeptCategoryId = dc.Id;
                        category.DepartmentId = new BusinessId(0);
                    }
                    else
                    {
                        // Create the RMS department
                        Department dept = BusinessRegistry.Factory.CreateEntity<Department>();
                        dept.Name = category.Name;
                        dept.Code = category.Code; 
                        dept.EntityMapper.Save(dept, false, saveType);
                        category.DepartmentId = dept.Id;
                        category.DeptCategoryId = new BusinessId(0);
                    }
                }
            }
            base.Save(entity, isEntitySync, saveType);
        }



        

        /// <summary>
        /// Updates products department-category membership.  All products with the old department-category are moved
        /// to the new department and the new department-category.
        /// </summary>
        /// <param name="oldDeptCategoryId"></param>
        /// <param name="newDepartmentId"></param>
        /// <param name="newDeptCategoryId"></param>
        public void ChangeProductDepartmentCategory(BusinessId oldDeptCategoryId, BusinessId newDepartmentId, BusinessId newDeptCategoryId)
        {
            using (DataAccess da = new DataAccess())
            {
                string sql = "UPDATE item set DepartmentId=@1, CategoryId=@2 where CategoryId=@3";
                da.Execute(sql,
                    DataAccess.CreateParameter("@1", SqlDbType.Int, (int)newDepartmentId),
                    DataAccess.CreateParameter("@2", SqlDbType.Int, (int)newDeptCategoryId),
                    DataAccess.CreateParameter("@3", SqlDbType.Int, (int)oldDeptCategoryId));

                da.Complete();
            }
        }

        /// <summary>
        /// Updates products department.  All products with the old department and the old department-category
        /// are changed to the new department.
        /// </summary>
        /// <param name="oldDepartmentId"></param>
        /// <param name="oldDeptCategoryId"></param>
        /// <param name="newDepartmentId"></param>
        public void ChangeProductDepartment(BusinessId oldDepartmentId, BusinessId oldDeptCategoryId, BusinessId newDepartmentId)
        {
            using (DataAccess da = new DataAccess())
            {
                string sql = "UPDATE item set DepartmentId=@1 where DepartmentId=@2 AND CategoryId=@3";
                da.Execute(sql,
                    DataAccess.CreateParameter("@1", SqlDbType.Int, (int)newDepartmentId),
                    DataAccess.CreateParameter("@2", SqlDbType.Int, (int)oldDepartmentId),
                    DataAccess.CreateParameter("@3", SqlDbType.Int, (int)oldDeptCategoryId));

                da.Complete();
            }
        }



        /// <summary>
        /// Determines whether the specified category can be written back to RMS.  For example, if the category
        /// is a dept-category, its department must also be synced to RMS.  A dept-category with a parent that has
        /// not been synced would fail the check.  The check returns TRUE if it is a dept-level category or doesn't fail
        /// any of the checks for dept-category.  Or in other words, it returns false if the category fails checks.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public override bool CanSynchronize(Entity entity)
        {
            Category category = entity as Category;
            if (category == null)
                throw new ArgumentException("entity is not of type Category");

            // if category is a dept-category (not dept-level category), check that the parent department has been synced
            if (category.ParentId != 0)
            {
                Category parentCategory = BusinessRegistry.Factory.CreateEntity<Category>();
                if (!parentCategory.Load(new BusinessId(category.ParentId)))
                    return false;
                if (BusinessId.NullId(parentCategory.GarlavexId))
                    return false;
            }
            return true;

        }

        /// <summary>
        /// Method converting the category code into a base category code by stripping of category specific prefixes
        /// </summary>
        /// <param name="inputCode">Category code</param>
        /// <returns>Base category code</returns>
        private string CreateBaseCategoryCode(string inputCode)
        {
            // clean the input code
            if (inputCode.StartsWith("{cat}"))
            {
                inputCode = inputCode.Substring("{cat}".Length);
            }
            return inputCode;
        }
        
    }
}
