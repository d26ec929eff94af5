/*
 * Models a product category in a tree: each category links to a parent by local id and also
 * carries a department id and a department-category id. Parent is loaded lazily from ParentId, and
 * it can also be set through ParentGarlavexId, which looks the parent up by its Garlavex id.
 * DataSyncCopyTo copies a category onto a target. When the target's place in the tree differs, it
 * converts between a Department and a DepartmentCategory record, saves that record, moves products
 * through the category query and deletes the replaced record.
 */
using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;
using GARLAVEX.RetailFramework.Logging;
namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
	/// Category (Category) class
	/// </summary>
	[DependsOnEntity(typeof(Category),"Parent")]
    [DTO( typeof(CategoryDTO), "ProductCategory", "ProductCategories")]
	public class Category : Entity
	{
		#region Instance Fields
		/// <summary>
		/// Local id of the parent; 0 means top level, and Parent then loads nothing.
		/// </summary>
		private int parentId;
	    private BusinessId departmentId;
	    private BusinessId deptCategoryId;
		/// <summary>
		/// Cached parent, filled on the first read of Parent when parentId is not 0, or by the
		/// setters.
		/// </summary>
		private Category parent = null;
		private BusinessString categoryCode;
		private EntityCollection children;
        /// <summary>
        /// Static, so every Category instance shares the query taken from the first instance whose
        /// mapper supports ICategoryQuery.
        /// </summary>
        private static ICategoryQuery query;
		#endregion

		#region ClassMembers
        private BusinessString name;
        public EntityCollection Children
        {
            get { return children; }
            set { children = value; }
        }
        public BusinessString Name
        {
            get { return name; }
            set { name = value; }
        }
        public Category()
        {
            children = new EntityCollection();
        }

         /// <summary>
         /// Casts EntityMapper to ICategoryQuery on first use and throws when the mapper does not
         /// support it, so callers never receive null.
         /// </summary>
         public ICategoryQuery Query
        {
            get
            {
                if (query == null)
                {
                    query = EntityMapper as ICategoryQuery;
                }
                if (query == null)
                {
                    string msg = string.Format("Category Query type is not supported by the installed Application Connector");
                    throw (new Exception(msg));
                }
                return query;
            }
        }

		public int ParentId
		{
			get 
			{ 
				return parentId;
			}
			set
			{
				parentId = value;
			}
		}

	    public BusinessId DepartmentId
	    {
            get 
			{ 
				return departmentId;
			}
			set
			{
				departmentId = value;
			}
	    }

        public BusinessId DeptCategoryId
	    {
            get 
			{ 
				return deptCategoryId;
			}
			set
			{
				deptCategoryId = value;
			}
	    }

		/// <summary>
		/// Reading gives the parent's Garlavex id, or 0 when there is no parent or the parent has
		/// no Garlavex id; the read may load the parent through Parent.
		/// </summary>
		public int ParentGarlavexId
		{
			get
			{
				if( Parent != null && !BusinessId.NullId( Parent.GarlavexId ))
                {
					return (Parent as Category).GarlavexId.Value;
                }
				return 0;
			}
			set
			{
				// Setting 0 detaches the category from its parent and makes it top level.
				if ( value == 0 )
				{
					parent = null;
					parentId = 0;
				}
				else if ( Parent == null ||  BusinessId.NullId(Parent.GarlavexId) || ((Category)Parent).GarlavexId.Value != value)
				{
					// A lookup runs only when the current parent does not already have this
					// Garlavex id, and a failed LoadByGarlavexId leaves parent and parentId as
					// they were. For example, setting 57 while the parent already has Garlavex id
					// 57 loads nothing.
					Category cat = BusinessRegistry.Factory.CreateEntity<Category>();
					if ( cat.LoadByGarlavexId( new BusinessId ( value ))  )
					{
						parentId = cat.Id.Value;
						parent = cat;
					}
				}
			}
		}

		public Category Parent
		{
			get
			{
				// A failed load leaves parent null but keeps parentId, so the next read tries to
				// load again.
				if ( parent == null && parentId != 0 )
				{
					parent = BusinessRegistry.Factory.CreateEntity<Category>();
					if(!parent.Load(new BusinessId(parentId)))
					{
						parent = null;
					}		
				}
				return parent;
			}
			set
			{
				parent = value;
				// Assigning null, or a parent without an id, leaves parentId unchanged, so the
				// next read of Parent loads the parent again from that id.
				if ( parent != null && !BusinessId.NullId( parent.Id ))
				{
					parentId = parent.Id.Value;
				}
			}
		}

		public BusinessString Code
		{
			get { return categoryCode;  }
			set { categoryCode = value; }
		}

		#endregion

        /// <summary>
        /// After the base copy, picks one of four cases from the two parents: same parent, target
        /// moved to top level, this category was a department and now sits under a parent, or any
        /// other parent change.
        /// </summary>
        public override void DataSyncCopyTo(Entity entityTo)
        {

            base.DataSyncCopyTo(entityTo);

            Category catTo = (entityTo as Category);

            if (catTo != null)
            {
                // When both sides have the same parent, the ids are copied as they are and no
                // records change.
                if (catTo.ParentGarlavexId == this.ParentGarlavexId)
                {
                    catTo.ParentId = this.ParentId;
                    catTo.DepartmentId = this.DepartmentId;
                    catTo.DeptCategoryId = this.DeptCategoryId;
                }
                else if (catTo.ParentGarlavexId == 0)  //resetting to top level.
                {
                    // Top level needs a Department, so one is built from the old department
                    // category, using that category's code or this Name when it cannot be loaded.
                    // The department is saved and the target points at it with DeptCategoryId 0.
                    bool foundDept = false;
                    Department dept = BusinessRegistry.Factory.CreateEntity<Department>();
                    DepartmentCategory deptCat = BusinessRegistry.Factory.CreateEntity<DepartmentCategory>();

                    if (deptCat.Load(this.DeptCategoryId))
                    {
                        foundDept = true;
                        dept.Code = deptCat.Code;
                    }
                    else
                    {
                        dept.Code = this.Name;
                    }
                        
                    dept.Name = this.Name;
                    dept.EntityMapper.Save(dept);
                    catTo.DepartmentId = dept.Id;
                    catTo.DeptCategoryId = new BusinessId(0);

                    // Products filed under the old department category move to the new department
                    // first. The old DepartmentCategory is then deleted, but only if it was
                    // loaded.
                    this.Query.ChangeProductDepartmentCategory(this.DeptCategoryId, dept.Id, new BusinessId(0));
                    if (foundDept)
                    {
                        deptCat.EntityMapper.DeleteEntity(deptCat, false);
                    }
                }
                else if (this.DeptCategoryId == 0 && catTo.Parent != null)
                {
                    // This category has no department category but the target has a parent, so the
                    // department becomes a DepartmentCategory under the department of the target's
                    // parent.
                    bool foundDeptCat = false;
                    //if we are copying a category onto a department category we need to convert the dept cat
                    DepartmentCategory deptCat = BusinessRegistry.Factory.CreateEntity<DepartmentCategory>();
                    Department dept = BusinessRegistry.Factory.CreateEntity<Department>();

                    if (dept.Load(this.DepartmentId))
                    {
                        foundDeptCat = true;
                        deptCat.Code = dept.Code;
                    }
                    else
                    {
                        deptCat.Code = this.Name;
                    }
                    deptCat.Name = this.Name;
                    deptCat.DepartmentId = catTo.Parent.DepartmentId;
                    deptCat.EntityMapper.Save(deptCat);
                    catTo.DepartmentId = new BusinessId(0);
                    catTo.DeptCategoryId = deptCat.Id;

                    // Products move from the old department to the new department and department
                    // category before the old Department is deleted.
                    this.Query.ChangeProductDepartmentCategory(this.DepartmentId, deptCat.DepartmentId, deptCat.Id);
                    if (foundDeptCat)
                    {
                        dept.EntityMapper.DeleteEntity(dept, false);
                    }
                }
                else
                {
                    if (catTo.Parent != null)
                    {
                        // Any other parent change: the new parent is found by the target's
                        // ParentGarlavexId and the existing department category by this
                        // DeptCategoryId, and both must load for the move to happen.
                        Category parent = BusinessRegistry.Factory.CreateEntity<Category>();
                        DepartmentCategory newParent = BusinessRegistry.Factory.CreateEntity<DepartmentCategory>();

                        if (parent.LoadByGarlavexId(new BusinessId(catTo.ParentGarlavexId))
                            && newParent.Load(this.DeptCategoryId))
                        {
                            catTo.ParentId = parent.Id.Value;
                            if (this.Parent != null
                                && this.Parent.DepartmentId != 0)
                            {
                                // Products are moved to the new parent's department only when the
                                // old parent has a department to move them from.
                                this.Query.ChangeProductDepartment(this.Parent.DepartmentId, this.DeptCategoryId, parent.DepartmentId);
                            }
                            // The department category itself is re-pointed at the new parent's
                            // department and saved.
                            newParent.DepartmentId = parent.DepartmentId;
                            newParent.EntityMapper.Save(newParent);
                        }
                        else
                        {
                            // If either lookup fails, the target keeps this category's ParentId.
                            catTo.ParentId = this.ParentId;
                        }
                        // A category under a parent is identified by its department category, so
                        // the target's department id is cleared.
                        catTo.DepartmentId = null;
                        catTo.DeptCategoryId = this.DeptCategoryId;
                    }
                    else
                    {
                        // The target has no parent although the parent Garlavex ids differ. The
                        // change is logged and all three ids are copied unchanged.
                        Logger.LogWarning(LogCategory.Entity, "Category.DataSyncCopyTo", "Category - Unrecognized category change. Something is wrong with ID's. GarlavexId={0}, ParentGarlavexId={1}, Name={2}", catTo.GarlavexId.ToString(), catTo.ParentGarlavexId.ToString(), this.Name);
                        catTo.ParentId = this.ParentId;
                        catTo.DepartmentId = this.DepartmentId;
                        catTo.DeptCategoryId = this.DeptCategoryId;
                    }
                }
            }
        }
    }
}
