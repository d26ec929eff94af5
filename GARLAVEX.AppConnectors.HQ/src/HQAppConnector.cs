/*
 * Supplies the ApplicationConnector overrides for HQ. EntityMapperFactory picks a mapper class per
 * entity type, and MapperComponent builds the connector's component. The five filename getters
 * hand back library names held in constants, and ShowConfigUI runs the store replication form
 * modally.
 */
using System;
using System.IO;
using System.Windows.Forms;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.AppConnectors.HQ
{
    /// <summary>
    /// The application connector for the HQ point-of-sale database: the HQ mapper for each entity
    /// that has one (the framework's DBEntityMapper otherwise), the HQ MapperComponent, and the
    /// five XML libraries, which ship in the Library folder beside this assembly and are read from
    /// MachineConfig.ConnectorPath once InstallLibraries has copied them there.
    /// </summary>
    public class HQAppConnector : ApplicationConnector
    {
        private const string TableLibraryFile = "HQTables.xml";
        private const string EntityMapFile = "HQEntityMaps.xml";
        private const string ProcLibraryFile = "HQStoredProcs.xml";
        private const string TriggerLibraryFile = "HQTriggers.xml";
        private const string AssemblyLibraryFile = "HQAssemblies.xml";

        /// <summary>
        /// Types are compared with ==, so only the exact listed types get an HQ mapper; a subclass
        /// of one of them, like any unlisted type, falls through to a plain DBEntityMapper built
        /// for that type. EventRSVP is served by EventMembershipMapper, and a new mapper is created
        /// on every call.
        /// </summary>
        public override DBEntityMapper EntityMapperFactory(Type entityType)
        {
            if (entityType == typeof(Category)) return new CategoryMapper();
            if (entityType == typeof(DepartmentCategory)) return new DepartmentCategoryMapper();
            if (entityType == typeof(Customer)) return new CustomerMapper();
            if (entityType == typeof(ClientProfile)) return new ClientProfileMapper();
            if (entityType == typeof(CustomerRuleAssoc)) return new CustomerRuleAssocMapper();
            if (entityType == typeof(EntitySyncQueue)) return new EntitySyncQueueMapper();
            if (entityType == typeof(ClubMembership)) return new ClubMembershipMapper();
            if (entityType == typeof(GroupMembership)) return new GroupMembershipMapper();
            if (entityType == typeof(EventRSVP)) return new EventMembershipMapper();
            if (entityType == typeof(Product)) return new ProductMapper();
            if (entityType == typeof(PurchaseOrder)) return new PurchaseOrderMapper();
            if (entityType == typeof(PurchaseOrderLine)) return new PurchaseOrderLineMapper();
            if (entityType == typeof(Tender)) return new TenderMapper();
            if (entityType == typeof(PhysicalInventoryEntry)) return new PhysicalInventoryEntryMapper();
            return new DBEntityMapper(entityType);
        }

        public override RetailFramework.MapperComponent MapperComponent()
        {
            return new MapperComponent();
        }

        /// <summary>
        /// The getters return bare file names without any folder part.
        /// </summary>
        public override string GetTableLibaryFilename() { return TableLibraryFile; }

        public override string GetEntityMapFilename() { return EntityMapFile; }

        public override string GetProcLibraryFilename() { return ProcLibraryFile; }

        public override string GetTriggerLibraryFilename() { return TriggerLibraryFile; }

        public override string GetAssemblyLibraryFilename() { return AssemblyLibraryFile; }

        /// <summary>
        /// The form is disposed when the using block ends, after ShowDialog has returned the result
        /// the user closed it with, which becomes this method's result.
        /// </summary>
        public override DialogResult ShowConfigUI()
        {
            using (ReplicationStoreForm form = new ReplicationStoreForm())
            {
                return form.ShowDialog();
            }
        }
    }
}
