/*
 * Tells the framework how to work with the RMS database. EntityMapperFactory hands out a mapper
 * for each entity type, and the file-name getters name the XML libraries the framework loads. The
 * remaining overrides supply the mapper component, the configuration dialog and the answer to
 * which options are supported. The class keeps no state beyond constant file names, so its methods
 * can be called in any order.
 */
using System;
using System.IO;
using System.Windows.Forms;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.AppConnectors.RMS
{
    /// <summary>
    /// The application connector for the RMS point-of-sale database: the RMS mapper for each
    /// entity that has one (the framework's DBEntityMapper otherwise), the RMS MapperComponent, and
    /// the five XML libraries. The libraries ship in the Library folder beside this assembly and are
    /// read from MachineConfig.ConnectorPath (Folder\Connectors\RMS) once InstallLibraries has
    /// copied them there. It supports the broker's Order Import Settings, which SalesOrderMapper reads.
    /// </summary>
    public class RMSAppConnector : ApplicationConnector
    {
        /// <summary>
        /// These constants hold bare file names with no folder part, and each getter below returns
        /// one of them unchanged.
        /// </summary>
        private const string TableLibraryFile = "RMSTables.xml";
        private const string EntityMapFile = "RMSEntityMaps.xml";
        private const string ProcLibraryFile = "RMSStoredProcs.xml";
        private const string TriggerLibraryFile = "RMSTriggers.xml";
        private const string AssemblyLibraryFile = "RMSAssemblies.xml";

        /// <summary>
        /// Matches the requested type by exact equality, so a subclass of a listed entity falls
        /// through to the generic DBEntityMapper rather than the listed mapper. Each call builds a
        /// new mapper instance and nothing is cached, so a caller that wants to reuse a mapper must
        /// keep its own reference.
        /// </summary>
        public override DBEntityMapper EntityMapperFactory(Type entityType)
        {
            if (entityType == typeof(Category)) return new CategoryMapper();
            if (entityType == typeof(ClientProfile)) return new ClientProfileMapper();
            if (entityType == typeof(Customer)) return new CustomerMapper();
            if (entityType == typeof(CustomerRuleAssoc)) return new CustomerRuleAssocMapper();
            if (entityType == typeof(DepartmentCategory)) return new DepartmentCategoryMapper();
            if (entityType == typeof(DiscountRule)) return new DiscountRuleMapper();
            if (entityType == typeof(EntitySyncQueue)) return new EntitySyncQueueMapper();
            if (entityType == typeof(ClubMembership)) return new ClubMembershipMapper();
            if (entityType == typeof(GroupMembership)) return new GroupMembershipMapper();
            if (entityType == typeof(EventRSVP)) return new EventMembershipMapper();
            if (entityType == typeof(PhysicalInventory)) return new PhysicalInventoryMapper();
            if (entityType == typeof(PhysicalInventoryEntry)) return new PhysicalInventoryEntryMapper();
            if (entityType == typeof(Product)) return new ProductMapper();
            if (entityType == typeof(ProductClass)) return new ProductClassMapper();
            if (entityType == typeof(ProductVariant)) return new ProductVariantMapper();
            if (entityType == typeof(PurchaseOrder)) return new PurchaseOrderMapper();
            if (entityType == typeof(PurchaseOrderLine)) return new PurchaseOrderLineMapper();
            if (entityType == typeof(ReasonCode)) return new ReasonCodeMapper();
            if (entityType == typeof(SalesOrder)) return new SalesOrderMapper();
            if (entityType == typeof(SalesTransaction)) return new SalesTransactionMapper();
            if (entityType == typeof(ShippingService)) return new ShippingServiceMapper();
            if (entityType == typeof(Tender)) return new TenderMapper();
            // Any entity type without an RMS-specific mapper gets the framework's generic mapper,
            // built for that same type.
            return new DBEntityMapper(entityType);
        }

        public override RetailFramework.MapperComponent MapperComponent()
        {
            // Returns a fresh component on every call rather than a shared one.
            return new MapperComponent();
        }

        public override string GetTableLibaryFilename() { return TableLibraryFile; }

        public override string GetEntityMapFilename() { return EntityMapFile; }

        public override string GetProcLibraryFilename() { return ProcLibraryFile; }

        public override string GetTriggerLibraryFilename() { return TriggerLibraryFile; }

        public override string GetAssemblyLibraryFilename() { return AssemblyLibraryFile; }

        public override DialogResult ShowConfigUI()
        {
            // The dialog is built for this connector's Name, and its result is passed straight
            // back to the caller.
            return ConnectorAdmin.Create(Name).ShowConfigUI();
        }

        public override bool IsOptionSupported(Guid optionGuid)
        {
            // Exactly one option is supported, and any other Guid yields false.
            return optionGuid == AppConnectorGuids.OrderImportOptionGuid;
        }
    }
}
