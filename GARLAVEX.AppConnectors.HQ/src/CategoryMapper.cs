/*
 * Maps Category entities onto local tables: a category whose ParentId is 0 stands for a
 * Department, and one with a parent stands for a DepartmentCategory. OnPostLoadEntity copies Code
 * and Name from that record and prefixes child codes with "{cat}". Save creates a missing
 * Department or DepartmentCategory, stores its Id on the category, then calls the base save. Two
 * methods move item rows between departments and categories with direct UPDATE statements, and
 * CanSynchronize holds a child back until its parent has a GarlavexId.
 */
using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using System.Data.Common;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.AppConnectors.HQ
{
    public class CategoryMapper : DBEntityMapper, ICategoryQuery
    {
        public CategoryMapper()
            : base(typeof(Category))
        {

        }

        public override bool HasExternalTable
        {
            get
            {
                return true;
            }
        }

        protected override void OnPostLoadEntity(Entity entity)
        {
            Category category = entity as Category;
            
            // Root categories read their Code and Name from the Department with the same
            // DepartmentId. If that Department is missing, the load stops with an exception
            // instead of leaving the category blank, and a null GarlavexId is reported as 0.
            if (category.ParentId == 0)
            {
                //category with no parent has a 1 to 1 mapping with department
                Department dept = BusinessRegistry.Factory.Load<Department>(category.DepartmentId);
                if (dept == null)
                {
                    int garlavexId = BusinessType.IsNull(entity.GarlavexId) ? 0 : entity.GarlavexId.Value;
                    throw new VSFApplicationException(string.Format("Cannot sync Department, local DepartmentId not found (evtid={0})", garlavexId));
                }

                category.Code = dept.Code;
                category.Name = dept.Name;
            }
            else
            {
                // Child categories read from the DepartmentCategory named by DeptCategoryId
                // instead, and they fail the same way when it is absent.
                DepartmentCategory deptCat = BusinessRegistry.Factory.Load<DepartmentCategory>(category.DeptCategoryId);
                if (deptCat == null)
                {
                    int garlavexId = BusinessType.IsNull(entity.GarlavexId) ? 0 : entity.GarlavexId.Value;
                    throw new VSFApplicationException(string.Format("Cannot sync Category, local CategoryId not found (evtid={0})", garlavexId));
                }
                // Workaround to locating business rules to DepartmentCategory entities associated with Parent Category
                category.Code = new BusinessString("{cat}" + deptCat.Code);
                category.Name = deptCat.Name;
            }
        }

        /// <summary>
        /// Local records are created only when both DepartmentId and DeptCategoryId are null or 0;
        /// a category already linked to either goes straight to the base save. For example, a new
        /// root category with Code "BAKERY" and no Parent gets a Department coded "BAKERY". It
        /// takes that Department's Id and has DeptCategoryId set to 0.
        /// </summary>
        public override void Save(Entity entity, bool isEntitySync, EntitySaveType saveType)
        {
            Category category = entity as Category;
            if (category.DepartmentId == null || category.DepartmentId == 0)
            {
                if (category.DeptCategoryId == null || category.DeptCategoryId == 0)
                {
                    // Code is required because it becomes the new Department's code or, once
                    // stripped of its prefix, the new DepartmentCategory's code.
                    if (BusinessType.IsNull(category.Code))
                        throw new VSFApplicationException(string.Format("Cannot save a Category with null Code.  (evtid={0})", category.GarlavexId));

                    if (category.Parent != null)
                    {
                        //create new department category
                        DepartmentCategory deptCategory = BusinessRegistry.Factory.CreateEntity<DepartmentCategory>();
                        deptCategory.Name = category.Name;
                        // Removing the prefix stores "{cat}BREAD" as "BREAD", which
                        // OnPostLoadEntity turns back into "{cat}BREAD" when reading.
                        deptCategory.Code = new BusinessString(CreateBaseCategoryCode(category));
                        deptCategory.DepartmentId = category.Parent.DepartmentId;
                        // The DepartmentCategory is saved first so that its Id exists when it is
                        // copied onto the category.
                        deptCategory.EntityMapper.Save(deptCategory, false, saveType);
                        category.DeptCategoryId = deptCategory.Id;

                        //no department associated with this category
                        category.DepartmentId = new BusinessId(0);
                    }
                    else
                    {
                        //create new department
                        Department department = BusinessRegistry.Factory.CreateEntity<Department>();
                        department.Name = category.Name;
                        department.Code = category.Code;
                        department.EntityMapper.Save(department, false, saveType);
                        category.DepartmentId = department.Id;

                        //no deptCategory associated with this product
                        category.DeptCategoryId = new BusinessId(0);
                    }
                }
            }

            base.Save(entity, isEntitySync, saveType);
        }

        /// <summary>
        /// Moves every item whose CategoryId equals the old id to the new department and category
        /// in a single UPDATE. The ids are written into the SQL text with ToString.
        /// </summary>
        public void ChangeProductDepartmentCategory(BusinessId oldDeptCategoryId, BusinessId newDepartmentId, BusinessId newDeptCategoryId)
        {
            using (DataAccess da = new DataAccess())
            {
                string update = string.Format("UPDATE item set DepartmentId={0}, CategoryId={1} where CategoryId={2}",
                    newDepartmentId.ToString(), newDeptCategoryId.ToString(), oldDeptCategoryId.ToString());
                da.Execute(update);

                da.Complete();
            }
        }

        /// <summary>
        /// This is narrower than ChangeProductDepartmentCategory: only items matching both the old
        /// department and the old category move, and their CategoryId stays unchanged.
        /// </summary>
        public void ChangeProductDepartment(BusinessId oldDepartmentId, BusinessId oldDeptCategoryId, BusinessId newDepartmentId)
        {
            using (DataAccess da = new DataAccess())
            {
                string update = string.Format("UPDATE item set DepartmentId={0} where DepartmentId={1} AND CategoryId={2}",
                                    newDepartmentId.ToString(), oldDepartmentId.ToString(), oldDeptCategoryId.ToString());
                da.Execute(update);

                da.Complete();
            }
        }


        #region ISyncableMapper Members

        /// <summary>
        /// Returns false while the parent cannot be loaded or has no GarlavexId yet. Root
        /// categories, and children whose parent has one, return true; anything that is not a
        /// Category throws.
        /// </summary>
        public override bool CanSynchronize(Entity entity)
        {
            Category category = entity as Category;
            if (category == null)
                throw new ArgumentException("entity is not of type Category");

            //entities only considered dirty if their parent has already been synchronized
            if (category.ParentId != 0)
            {
                Category parent = BusinessRegistry.Factory.CreateEntity<Category>();
                if (!parent.Load(new BusinessId(category.ParentId)))
                {
                    return false;
                }
                if (BusinessId.NullId(parent.GarlavexId))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// helper method to construct the base department category code from the HQ category code...basically the HQ category code 
        /// starts off with {cat} so remove that piece of info
        /// </summary>
        /// <param name="cat"></param>
        /// <returns></returns>
        private string CreateBaseCategoryCode(Category cat)
        {
            string temp = (string)cat.Code;
            if (temp.StartsWith("{cat}"))
            {
                // 5 is the length of "{cat}"; codes without the prefix are returned unchanged.
                temp = temp.Substring(5);
            }

            return temp;
        }
    }
}
