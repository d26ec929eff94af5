/*
 * Finds the local Category for one from central, creating one when needed. It tries GarlavexId,
 * then GlobalId, then the category code. A top-level category's code is looked up as a Department
 * and any other category's code as a DepartmentCategory. If no Category is linked to that record
 * yet, a new one is saved with the central ids. Errors are logged and give null, as does a code
 * that matches nothing.
 */
using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Services.Import;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.StoreConnector.Processes
{
	public class CategorySyncProcess : EntitySyncProcess
	{
		protected override Entity FindLocalEntity(Entity srcEntity)
		{
			Category srcCat = srcEntity as Category;
			
			try
			{
				// 2.0.4337.0 - Save using LoadByXX methods so that only one call to DB is made to reduce roundtrips and call overhead
				Category dstCat = BusinessRegistry.Factory.CreateEntity(srcEntity.GetType()) as Category;
				// GarlavexId is tried first, so it wins over GlobalId when both would match
				// different rows.
				if (dstCat.LoadByGarlavexId(srcEntity.GarlavexId))
					return dstCat;
				
				// An empty GlobalId is skipped rather than used as a lookup key.
				if (!BusinessString.IsNullOrEmpty(srcEntity.GlobalId) && dstCat.LoadByGlobalId(srcEntity.GlobalId))
					return dstCat;

			    // If Category parent just do lookup by replicated Department
			    if (srcCat.ParentId == 0)
				{
					Department dstDept = BusinessRegistry.Factory.CreateEntity<Department>();
					if (dstDept.EntityMapper.LoadByDomainId(dstDept, srcCat.Code))
					{
						// A new Category is built only when none already points at this
						// department. Either way the loaded or new dstCat is returned.
						if (dstCat.EntityMapper.LoadByExternalId(dstCat, "DepartmentId", (int)dstDept.Id) == false)
						{
							dstCat.DepartmentId = dstDept.Id;
							dstCat.Name = srcCat.Name;
							dstCat.GarlavexId = srcEntity.GarlavexId;
							dstCat.GlobalId = srcEntity.GlobalId;
							dstCat.EntityMapper.Save(dstCat, true, EntitySaveType.Full);
						}

						return dstCat;
					}
				}
				else
				{	// Else lookup by DepartmentCategory
					DepartmentCategory dstDeptCat = BusinessRegistry.Factory.CreateEntity<DepartmentCategory>();
					if (dstDeptCat.EntityMapper.LoadByDomainId(dstDeptCat, srcCat.Code))
					{
						// Same rule for subcategories, keyed by DeptCategoryId; DepartmentId is
						// copied from the department category.
						if (dstCat.EntityMapper.LoadByExternalId(dstCat, "DeptCategoryId", (int)dstDeptCat.Id) == false)
						{
							dstCat.DeptCategoryId = dstDeptCat.Id;
							dstCat.DepartmentId = dstDeptCat.DepartmentId;
							dstCat.Name = srcCat.Name;
							dstCat.GarlavexId = srcEntity.GarlavexId;
							dstCat.GlobalId = srcEntity.GlobalId;
							dstCat.EntityMapper.Save(dstCat, true, EntitySaveType.Full);
						}
						
						return dstCat;
					}
				}
			}
			catch (Exception ex)
			{
				string entityName = srcEntity.EntityContext;
				// A null id is logged as the placeholder text instead of an empty value.
				string garlavexId = BusinessId.NullId(srcEntity.GarlavexId) ? "{NullGarlavexId}" : srcEntity.GarlavexId.ToString();
				Logger.LogError(LogCategory.Import, "EntitySyncProcess.LoadEntity", "Failed Old Entity Load Entity Name='{0}' GarlavexId={1}.  Exception={2}", entityName, garlavexId,  ex.Message);
			}

			// Reached when no department or department category has the code, or after a logged
			// exception.
			return null;
		}
	}
}
