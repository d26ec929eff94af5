/*
 * Holds the broker's settings as an XML-serialized object cached in one static instance, alongside
 * a fixed static table of entity sync settings that every instance shares. Current loads the
 * profile file from the machine config directory on first use and falls back to a default profile
 * if loading fails. A FileSystemWatcher drops the cache whenever that file changes or is created,
 * so the next access reloads it. Init copies direction, owner and timer from active profile
 * entries onto the shared table, so each construction or load rewrites that table. The
 * IsProcessHandled overloads answer process queries from the loaded lists, and Save writes only
 * active entries back to the file.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml.Serialization;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Serialization;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Synchronization;

using GARLAVEX.StoreConnector.Processes;




namespace GARLAVEX.StoreConnector
{
    /// <summary>
    /// This is the brokerProfile that is retrieved from a retail store
    /// machine prior to any store operation. This profile defines the
    /// configuration for each supported broker and what entities are
    /// to be handled by the broker.
    /// </summary>
    [DTO(
        typeof(BrokerProfileDTO),
        "BrokerProfile",
        "BrokerProfile"
    )]
    [XmlRoot("BrokerProfile", Namespace="http://www.retailsync.example/2005/1/BrokerProfile")]
    public class BrokerProfile : BusinessObject
    {
        //====================================================================
        // The one and only broker profile
        //====================================================================

        private static BrokerProfile instance = null;
        /// <summary>
        /// Created once by the static constructor and kept in a static field for the life of the
        /// type; it only resets the cached instance and never reloads the file itself.
        /// </summary>
        private static FileSystemWatcher watcher = null;

        
        /// <summary>
        /// Broker id given to a profile built by the parameterless constructor, so a default
        /// profile carries -1 until a loaded file or a caller sets a real id.
        /// </summary>
        private const int INVALID_ID  = -1;
        /// <summary>
        /// Same string as the namespace literal in the XmlRoot attribute on the class; the two are
        /// separate literals, so changing one leaves them out of step.
        /// </summary>
        public const string XmlNamespace = "http://www.retailsync.example/2005/1/BrokerProfile";
        
        /// <summary>
        /// File name that CreateFromFile, SaveToFile, the watcher filter and the corrupt-file
        /// cleanup in Current each combine with MachineConfig.Current.MachineConfigPath, so all
        /// four always address the same file.
        /// </summary>
        public const string BrokerFile = "BrokerProfile.xml";

        /// <summary>
        /// The unique broker identification.
        /// </summary>
        private int _brokerId;

        /// <summary>
        /// Indicates the role of this broker with respect
        /// to its site's other brokers. Exactly one broker
        /// per store will be marked IsMaster=true.
        /// </summary>
        private bool             _isMaster;

        /// <summary>
        /// Stored and exposed unchanged; no logic in this class reads it.
        /// </summary>
        private bool             _isPrimary;

        /// <summary>
        /// Represents intended frequency of updates to cental server.
        /// </summary>
        private SyncMode        _mode;

        /// <summary>
        /// The daily beginning time for 
        /// OFFHOURS sync mode
        /// </summary>
        private DateTime   _offHoursStart;
        
        /// <summary>
        /// The daily ending time for 
        /// OFFHOURS sync mode
        /// </summary>
        private DateTime   _offHoursEnd;


        /// <summary>
        /// Indicates if logging is enabled
        /// </summary>
        private string _logEnabled;

        /// <summary>
        /// Indicates if import file data is to be logged.
        /// </summary>
        private bool _logImport;

        /// <summary>
        /// Indicates if exception stack trace data is to be logged.
        /// </summary>
        private bool _logStack;

        /// <summary>
        /// Set only through its property, so its value comes from the deserialized file or a
        /// caller.
        /// </summary>
        private DirectorOrderExportType _orderExportType;

        /// <summary>
        /// Plain flag copied in and out through EncryptFiles; nothing here acts on it.
        /// </summary>
        private bool _encryptFiles;

        /// <summary>
        /// Left null by the constructor and created on first read of Entities, so Init and
        /// SaveToFile can loop over it even when no entries were loaded.
        /// </summary>
        private ArrayList entities;
        /// <summary>
        /// The three process lists are created empty by the constructor, but unlike Entities their
        /// getters return the field as is, so a setter given null leaves them null.
        /// </summary>
        private ArrayList centralProcesses;
        private ArrayList transferProcesses;
        private ArrayList onsiteProcesses;

        /// <summary>
        /// We load all Data-Transfer-Objects
        /// marked with these attributes into a 
        /// sync-able entity class.
        /// 
        /// Note: The order in which entities below are
        /// sync'ed is important.
        /// </summary>
        private static readonly EntitySyncConfig[] entitiesToSync = new EntitySyncConfig[]
        {
              new EntitySyncConfig(
                  typeof(BrokerProfile), 
                  1, 
                  SyncOwner.Central,
                  SyncDir.Export,
                  SyncDelete.None,
                  typeof(BrokerProfileDTO),
                  typeof(BrokerProfileSyncProcess), 
                  CTRLSyncItem.BrokerDownload, 
                  CTRLSyncItem.BrokerDownload, 
                  CentralTokens.Entities.BrokerProfile, 
                  CentralTokens.Formats.BrokerProfile, 
                  CentralTokens.Formats.NullToken),
                  
              new EntitySyncConfig(
                  typeof(Site), 
                  1, 
                  SyncOwner.Central,
                  SyncDir.Export,
                  SyncDelete.None,
                  typeof(SiteDTO),
                  typeof(DownloadOnlySyncProcess), 
                  CTRLSyncItem.SiteDownload, 
                  CTRLSyncItem.SiteStatusReport, 
                  CentralTokens.Entities.Site, 
                  CentralTokens.Formats.Sites, 
                  CentralTokens.Formats.DeletedIds),

              new EntitySyncConfig(
                  typeof(ClientProfile), 
                  1, 
                  SyncOwner.Central,
                  SyncDir.Export,
                  SyncDelete.None,
                  typeof(ClientProfileDTO),
                  typeof(ClientProfileSyncProcess), 
                  CTRLSyncItem.BrandDownload, 
                  CTRLSyncItem.BrandDownload, 
                  CentralTokens.Entities.ClientProfile, 
                  CentralTokens.Formats.ClientProfile, 
                  CentralTokens.Formats.ClientProfile),
                  
              new EntitySyncConfig(
                  typeof(SiteDevice), 
                  1, 
                  SyncOwner.Broker,
                  SyncDir.Both,
                  SyncDelete.None,
                  typeof(DeviceDTO),
                  typeof(EntitySyncProcess), 
                  CTRLSyncItem.DeviceUpload, 
                  CTRLSyncItem.DeviceDownload, 
                  CentralTokens.Entities.Device, 
                  CentralTokens.Formats.Devices, 
                  CentralTokens.Formats.NullToken),

              new EntitySyncConfig(
                  typeof(Customer), 
                  15, 
                  SyncOwner.Shared,
                  SyncDir.Both,
                  SyncDelete.Both,
                  typeof(CustomerDTO),
                  typeof(EntitySyncProcess), 
                  CTRLSyncItem.CustomerUpload, 
                  CTRLSyncItem.CustomerDownload, 
                  CentralTokens.Entities.Customer, 
                  CentralTokens.Formats.Customers, 
                  CentralTokens.Formats.DeletedIds),

              new EntitySyncConfig(
                  typeof(PaymentMethod), 
                  15, 
                  SyncOwner.Central,
                  SyncDir.Export,
                  SyncDelete.Export,
                  typeof(PaymentMethodDTO),
                  typeof(DownloadOnlySyncProcess), 
                  CTRLSyncItem.PaymentMethodTrxDownload,
                  CTRLSyncItem.PaymentMethodDownload,
                  CentralTokens.Entities.PaymentMethod, 
                  CentralTokens.Formats.PaymentMethods,
                  CentralTokens.Formats.DeletedIds),

              new EntitySyncConfig(
                  typeof(SubscriberGroup), 
                  15, 
                  SyncOwner.Central,
                  SyncDir.Export,
                  SyncDelete.Export,
                  typeof(GroupDTO),
                  typeof(DownloadOnlySyncProcess), 
                  CTRLSyncItem.SubGroupDownload, 
                  CTRLSyncItem.SubGroupTransDownload, 
                  CentralTokens.Entities.Group, 
                  CentralTokens.Formats.Groups,
                  CentralTokens.Formats.DeletedIds),
                
              new EntitySyncConfig(
                  typeof(GroupMembership), 
                  15, 
                  SyncOwner.Central,
                  SyncDir.Export,
                  SyncDelete.Export,
                  typeof(GroupMembershipDTO),
                  typeof(DownloadOnlyMembershipSyncProcess), 
                  CTRLSyncItem.RosterDownload, 
                  CTRLSyncItem.RosterTransDownload, 
                  CentralTokens.Entities.GroupRoster, 
                  CentralTokens.Formats.GroupRosters, 
                  CentralTokens.Formats.RosterDeletes),        

              new EntitySyncConfig(
                  typeof(Event), 
                  15, 
                  SyncOwner.Central,
                  SyncDir.Export,
                  SyncDelete.Export,
                  typeof(EventDTO),
                  typeof(DownloadOnlySyncProcess), 
                  CTRLSyncItem.EventDownload, 
                  CTRLSyncItem.EventTransDownload, 
                  CentralTokens.Entities.Event, 
                  CentralTokens.Formats.Events, 
                  CentralTokens.Formats.DeletedIds),
                
              new EntitySyncConfig(
                  typeof(EventRSVP), 
                  15, 
                  SyncOwner.Central,
                  SyncDir.Export,
                  SyncDelete.Export,
                  typeof(EventRSVPDTO),
                  typeof(DownloadOnlyMembershipSyncProcess), 
                  CTRLSyncItem.EventRsvpDownload, 
                  CTRLSyncItem.EventRsvpTransDownload, 
                  CentralTokens.Entities.EventRoster, 
                  CentralTokens.Formats.EventRosters, 
                  CentralTokens.Formats.RosterDeletes),
                
              new EntitySyncConfig(
                  typeof(Club), 
                  15, 
                  SyncOwner.Central,
                  SyncDir.Export,
                  SyncDelete.Export,
                  typeof(ClubDTO),
                  typeof(DownloadOnlySyncProcess), 
                  CTRLSyncItem.ClubDownload, 
                  CTRLSyncItem.ClubTransDownload, 
                  CentralTokens.Entities.Club, 
                  CentralTokens.Formats.Clubs,
                  CentralTokens.Formats.DeletedIds),    
                  
              new EntitySyncConfig(
                  typeof(ClubMembership), 
                  15, 
                  SyncOwner.Central,
                  SyncDir.Export,
                  SyncDelete.Export,
                  typeof(ClubMembershipDTO),
                  typeof(DownloadOnlyMembershipSyncProcess), 
                  CTRLSyncItem.ClubRosterDownload, 
                  CTRLSyncItem.ClubRosterTransDownload, 
                  CentralTokens.Entities.ClubRoster, 
                  CentralTokens.Formats.ClubRosters, 
                  CentralTokens.Formats.RosterDeletes),    
                  
              new EntitySyncConfig(
                  typeof(Category), 
                  15, 
                  SyncOwner.Broker,
                  SyncDir.Both,
                  SyncDelete.Both,
                  typeof(CategoryDTO),
                  typeof(CategorySyncProcess), 
                  CTRLSyncItem.CategoryUpload, 
                  CTRLSyncItem.CategoryDownload, 
                  CentralTokens.Entities.ProductCategory, 
                  CentralTokens.Formats.ProductCategories, 
                  CentralTokens.Formats.DeletedIds),
                
              new EntitySyncConfig(
                  typeof(TaxGroup), 
                  15, 
                  SyncOwner.Broker,
                  SyncDir.Both,
                  SyncDelete.Both,
                  typeof(TaxGroupDTO),
                  typeof(TaxGroupSyncProcess), 
                  CTRLSyncItem.TaxGroupUpload, 
                  CTRLSyncItem.TaxGroupDownload, 
                  CentralTokens.Entities.TaxGroup, 
                  CentralTokens.Formats.TaxGroups, 
                  CentralTokens.Formats.DeletedIds),
            
              new EntitySyncConfig(
                  typeof(ReasonCode), 
                  15, 
                  SyncOwner.Broker,
                  SyncDir.Both,
                  SyncDelete.Both,
                  typeof(ReasonCodeDTO),
                  typeof(EntitySyncProcess), 
                  CTRLSyncItem.ReasonCodeUpload, 
                  CTRLSyncItem.ReasonCodeDownload, 
                  CentralTokens.Entities.ReasonCode, 
                  CentralTokens.Formats.ReasonCodes, 
                  CentralTokens.Formats.DeletedIds),
                
              new EntitySyncConfig(
                  typeof(Tender), 
                  15, 
                  SyncOwner.Broker,
                  SyncDir.Both,
                  SyncDelete.Both,
                  typeof(TenderDTO),
                  typeof(TenderSyncProcess), 
                  CTRLSyncItem.TenderUpload, 
                  CTRLSyncItem.TenderDownload, 
                  CentralTokens.Entities.TenderCode, 
                  CentralTokens.Formats.TenderCodes, 
                  CentralTokens.Formats.DeletedIds),
                
                new EntitySyncConfig(
                    typeof(Product), 
                    15, 
                    SyncOwner.Broker,
                    SyncDir.Both,
                    SyncDelete.Both,
                    typeof(ProductDTO),
                    typeof(EntitySyncProcess), 
                    CTRLSyncItem.ProductUpload, 
                    CTRLSyncItem.ProductDownload, 
                    CentralTokens.Entities.ProductItem, 
                    CentralTokens.Formats.ProductItems,
                    CentralTokens.Formats.DeletedIds),

                new EntitySyncConfig(
                    typeof(ProductClass), 
                    15, 
                    SyncOwner.Broker,
                    SyncDir.Both,
                    SyncDelete.Both,
                    typeof(ProductClassDTO),
                    typeof(EntitySyncProcess), 
                    CTRLSyncItem.ProductClassUpload, 
                    CTRLSyncItem.ProductClassDownload, 
                    CentralTokens.Entities.ProductClass, 
                    CentralTokens.Formats.ProductClasses, 
                    CentralTokens.Formats.DeletedIds),
                
                new EntitySyncConfig(
                    typeof(ProductVariant), 
                    15, 
                    SyncOwner.Broker,
                    SyncDir.Both,
                    SyncDelete.Both,
                    typeof(ProductVariantDTO),
                    typeof(EntitySyncProcess), 
                    CTRLSyncItem.ProductVariantUpload, 
                    CTRLSyncItem.ProductVariantDownload, 
                    CentralTokens.Entities.ProductVariant, 
                    CentralTokens.Formats.ProductVariants,
                    CentralTokens.Formats.DeletedIds),
                
                new EntitySyncConfig(
                    typeof(ProductInventory), 
                    15, 
                    SyncOwner.Broker,
                    SyncDir.Import,
                    SyncDelete.None,
                    typeof(ProductInventoryDTO),
                    typeof(EntitySyncProcess), 
                    CTRLSyncItem.ProductUpload, 
                    CTRLSyncItem.ProductDownload, 
                    CentralTokens.Entities.ProductInventory, 
                    CentralTokens.Formats.ProductInventory,
                    CentralTokens.Formats.DeletedIds),
                
                new EntitySyncConfig(
                    typeof(ShippingCarrier), 
                    15, 
                    SyncOwner.Central,
                    SyncDir.Both,
                    SyncDelete.Both,
                    typeof(ShippingCarrierDTO),
                    typeof(EntitySyncProcess), 
                    CTRLSyncItem.ShippingCarrierUpload, 
                    CTRLSyncItem.ShippingCarrierDownload, 
                    CentralTokens.Entities.ShippingCarrier, 
                    CentralTokens.Formats.ShippingCarriers, 
                    CentralTokens.Formats.DeletedIds),
                 
                new EntitySyncConfig(
                    typeof(DiscountRule), 
                    15, 
                    SyncOwner.Central,
                    SyncDir.Export,
                    SyncDelete.Export,
                    typeof(DiscountRuleDTO),
                    typeof(DownloadOnlySyncProcess), 
                    CTRLSyncItem.DiscountUploadRule, 
                    CTRLSyncItem.DiscountDownloadRule, 
                    CentralTokens.Entities.DiscountRule, 
                    CentralTokens.Formats.DiscountRules, 
                    CentralTokens.Formats.DeletedIds),
                 
                new EntitySyncConfig(
                    typeof(Coupon), 
                    15, 
                    SyncOwner.Central,
                    SyncDir.Export,
                    SyncDelete.Export,
                    typeof(CouponDTO),
                    typeof(DownloadOnlySyncProcess), 
                    CTRLSyncItem.DiscountUploadCoupon, 
                    CTRLSyncItem.DiscountDownloadCoupon, 
                    CentralTokens.Entities.DiscountCoupon, 
                    CentralTokens.Formats.DiscountCoupons,
                    CentralTokens.Formats.DeletedIds),
                 
                new EntitySyncConfig(
                    typeof(LoyaltyProgram), 
                    15, 
                    SyncOwner.Central,
                    SyncDir.Export,
                    SyncDelete.Export,
                    typeof(LoyaltyProgramDTO),
                    typeof(DownloadOnlySyncProcess), 
                    CTRLSyncItem.DiscountUploadLoyaltyProgram, 
                    CTRLSyncItem.DiscountDownloadLoyaltyProgram, 
                    CentralTokens.Entities.LoyaltyProgram, 
                    CentralTokens.Formats.LoyaltyPrograms, 
                    CentralTokens.Formats.DeletedIds),
                 
                new EntitySyncConfig(
                    typeof(LoyaltyDiscountAssoc), 
                    15, 
                    SyncOwner.Central,
                    SyncDir.Export,
                    SyncDelete.Export,
                    typeof(LoyaltyRuleAssocDTO),
                    typeof(DownloadOnlySyncProcess), 
                    CTRLSyncItem.DiscountDownloadLoyaltyRuleAssoc, 
                    CTRLSyncItem.DiscountUploadLoyaltyRuleAssoc, 
                    CentralTokens.Entities.LoyaltyRule, 
                    CentralTokens.Formats.LoyaltyRules, 
                    CentralTokens.Formats.DeletedIds),
                 
                new EntitySyncConfig(
                    typeof(LoyaltyMembership), 
                    15, 
                    SyncOwner.Central,
                    SyncDir.Export,
                    SyncDelete.Export,
                    typeof(LoyaltyMembershipDTO),
                    typeof(DownloadOnlyMembershipSyncProcess), 
                    CTRLSyncItem.DiscountDownloadClearedLoyaltyRoster, 
                    CTRLSyncItem.DiscountDownloadLoyaltyRoster, 
                    CentralTokens.Entities.LoyaltyRoster, 
                    CentralTokens.Formats.LoyaltyRosters, 
                    CentralTokens.Formats.RosterDeletes),
                      
                new EntitySyncConfig(
                    typeof(CustomerRuleAssoc), 
                    15, 
                    SyncOwner.Central,
                    SyncDir.Export,
                    SyncDelete.Export,
                    typeof(DiscountBalanceDTO),
                    typeof(DiscountBalanceImportProcess), 
                    CTRLSyncItem.DiscountDownloadCustomerRuleAssoc, 
                    CTRLSyncItem.DiscountUploadCustomerRuleAssoc, 
                    CentralTokens.Entities.DiscountBalance, 
                    CentralTokens.Formats.DiscountBalances, 
                    CentralTokens.Formats.DeletedIds),
                  
                new EntitySyncConfig(
                    typeof(SalesOrder), 
                    15, 
                    SyncOwner.Central,
                    SyncDir.Export,
                    SyncDelete.None,
                    typeof(SalesOrderDTO),
                    typeof(OrderSyncProcess), 
                    CTRLSyncItem.ClientTransUpload, 
                    CTRLSyncItem.ClientTransDownload, 
                    CentralTokens.Entities.SalesOrder,
                    CentralTokens.Formats.SalesOrders,
                    CentralTokens.Formats.DeletedIds)
        };


        /// <summary>
        /// Construct empty broker profile
        /// </summary>
        public BrokerProfile()
        {           
            // Marks a profile built without a file, for example the fallback that Current creates
            // when loading fails.
            _brokerId = INVALID_ID;

            centralProcesses = new ArrayList();
            transferProcesses = new ArrayList();
            onsiteProcesses = new ArrayList();

            // Runs after the lists exist; at this point Entities is empty, so Init sets every
            // shared sync entry to SyncDir.None and then forces only the first two entries to
            // Export.
            Init();
        }

        /// <summary>
        /// Runs once, before the first use of any static member or the first instance, so the
        /// watcher is in place before Current ever caches a profile.
        /// </summary>
        static BrokerProfile()
        {
            // Watch for updates to the broker profile file
            watcher = new FileSystemWatcher(
                MachineConfig.Current.MachineConfigPath,
                BrokerFile);
            // Only Changed and Created are hooked: deleting or renaming the file leaves the cached
            // instance alive. A Save writes the file, raises Changed and so clears the cache, and
            // the next Current reads the saved file back through CreateFromFile.
            watcher.Changed += new FileSystemEventHandler(OnFileChanged);
            watcher.Created += new FileSystemEventHandler(OnFileChanged);
            // Without this the watcher raises no events and the cache would never be reset after
            // the first load.
            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Only clears the static reference; the actual reload is deferred to the next read of
        /// Current.
        /// </summary>
        private static void OnFileChanged(object source, FileSystemEventArgs e )
        {
            // Cleanup cached instance.
            instance = null;
        }

        /// <summary>
        /// Get the cached instance of the application settings.  A new instance is
        /// created if current one is expired.
        /// </summary>
        public static BrokerProfile Current
        {
            // Lazy load: instance is non-null after every path through this getter, since each
            // catch branch assigns a default profile.
            get
            {
                if (instance == null)
                {
                    // Try to load the settings from a file.
                    try
                    {
                        // CreateFromFile appends BrokerFile to this directory itself, so the
                        // directory, not the full file path, is passed here.
                        instance = CreateFromFile(MachineConfig.Current.MachineConfigPath);                       
                    }
                    catch (FileNotFoundException)
                    {
                        // Create default instance if the file did not exist.
                        instance = new BrokerProfile();
                    }
                    catch (Exception ex)
                    {
                        // Unable to cleanly load broker profile, so we must destroy and re-create.
                        instance = new BrokerProfile();
                        Logger.LogWarning(LogCategory.System, "BrokerProfile.Current", 
                            "Failed to load BrokerProfile.  Using default settings.  Load Error={0}", ex.Message);
                        // The default instance is already cached, so a failed delete changes
                        // nothing for this process; the empty catch keeps cleanup errors from
                        // escaping the getter.
                        try
                        {
                            string file = Path.Combine(MachineConfig.Current.MachineConfigPath, BrokerFile);
                            Logger.LogNotice(LogCategory.System, 
                                "Attempting to delete corrupted BrokerProfile from {0}", file);
                            // Deleting the file raises no watcher event that is handled here, so
                            // the default profile stays cached until the file is written again.
                            if (File.Exists(file))
                            {
                                File.Delete(file);
                            }
                        }
                        catch {}
                    }
                }
                // The default profile made in either catch block is cached but never saved to disk
                // by this getter.
                return instance;
            }
        }

        public int BrokerId
        {
            get { return _brokerId; }
            set { _brokerId = value; }
        }

        public bool IsMaster
        {
            get 
            { 
                return _isMaster; 
            }
            set 
            { 
                _isMaster = value; 
            }
        }

        public bool IsPrimary
        {
            get 
            { 
                return _isPrimary; 
            }
            set 
            { 
                _isPrimary = value; 
            }
        }

        /// <summary>
        /// Exposed as stored; the sync scheduling that reads it and the off-hours window is not in
        /// this class.
        /// </summary>
        public SyncMode SyncMode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// Stored as a full DateTime; this class does no checking that start comes before end.
        /// </summary>
        public DateTime OffHoursStart
        {
            get { return _offHoursStart; }
            set { _offHoursStart = value; }
        }

        public DateTime OffHoursEnd
        {
            get { return _offHoursEnd; }
            set { _offHoursEnd = value; }
        }

        public bool LogImport
        {
            get { return _logImport; }
            set { _logImport = value; }
        }

        /// <summary>
        /// Which orders the broker exports to central, as central's profile says.
        /// </summary>
        public DirectorOrderExportType OrderExportType
        {
            get { return _orderExportType; }
            set { _orderExportType = value; }
        }

        /// <summary>
        /// Whether central asks for encrypted payload files.
        /// </summary>
        public bool EncryptFiles
        {
            get { return _encryptFiles; }
            set { _encryptFiles = value; }
        }

        public bool LogStack
        {
            get { return _logStack; }
            set { _logStack = value; }
        }

        /// <summary>
        /// Held as a string rather than a bool like the other logging flags, and passed through
        /// unchanged.
        /// </summary>
        public string LogEnabled
        {
            get { return _logEnabled; }
            set { _logEnabled = value; }
        }

        /// <summary>
        /// Get the cached instance of the EntitySyncConfig array.
        /// </summary>
        [XmlIgnore]
        public EntitySyncConfig[] EntitiesToSync
        {
            // Returns the shared static array itself, so changes a caller makes to an element are
            // seen through every profile instance; XmlIgnore keeps it out of the profile file.
            get { return entitiesToSync; }
        }

        /// <summary>
        /// Each item is written as an Entity element typed as ProfileEntry; IsNullable lets a null
        /// item round-trip as an explicit nil element instead of being dropped.
        /// </summary>
        [XmlArray]
        [XmlArrayItem(
             ElementName = "Entity",
             IsNullable  = true, 
             Type        = typeof(ProfileEntry))]
        public ArrayList Entities
        {
            get 
            { 
                // Creating the list on demand means a file without an Entities element, or a
                // setter given null, still reads back as an empty list.
                if (entities == null) entities = new ArrayList(); 
                return entities; 
            }
            set { entities = value; }
        }

        /// <summary>
        /// The three process lists all use the element name Process, but each sits under its own
        /// array element named after its property, so entries do not mix when read back.
        /// </summary>
        [XmlArray]
        [XmlArrayItem(
             ElementName = "Process",
             IsNullable  = true, 
             Type        = typeof(ProfileEntry))]
        public ArrayList CentralProcesses
        {
            get { return centralProcesses; }
            set { centralProcesses = value; }
        }

        [XmlArray]
        [XmlArrayItem(
             ElementName = "Process",
             IsNullable  = true, 
             Type        = typeof(ProfileEntry))]
        public ArrayList TransferProcesses
        {
            get { return transferProcesses; }
            set { transferProcesses = value; }
        }

        [XmlArray]
        [XmlArrayItem(
             ElementName = "Process",
             IsNullable  = true, 
             Type        = typeof(ProfileEntry))]
        public ArrayList OnSiteProcesses
        {
            get { return onsiteProcesses; }
            set { onsiteProcesses = value; }
        }

        /// <summary>
        /// A process counts as handled when an active entry's EntryName equals the enum member name
        /// exactly, using case-sensitive string comparison; for example a member named Foo needs an
        /// active entry named "Foo".
        /// </summary>
        public bool IsProcessHandled(TransferProcessType process)
        {
            switch (process)
            {
                // The default label comes first in the text, but C# picks a case by value, so the
                // two file-store cases below are still matched before this branch.
                default:
                    if (TransferProcesses != null)
                    {
                        string name = Enum.GetName(typeof(TransferProcessType), process);
                        foreach (ProfileEntry entry in TransferProcesses)
                        {
                            if (entry.EntryName == name && entry.Active) return true;
                        }
                    }
                    return false;
                // These two transfer processes are reported as handled for every profile, whether
                // or not TransferProcesses lists them or marks them active.
                case TransferProcessType.ImportFileStores:
                case TransferProcessType.ExportFileStores:
                    return true;
            }
        }

        /// <summary>
        /// Same name-matching rule as the transfer overload, but with no processes that are always
        /// on, so an empty or null CentralProcesses answers false for every value.
        /// </summary>
        public bool IsProcessHandled(WebServiceProcess process)
        {
            if (CentralProcesses != null)
            {
                string name = Enum.GetName(typeof(WebServiceProcess), process);
                foreach (ProfileEntry entry in CentralProcesses)
                {
                    if (entry.EntryName == name && entry.Active) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches OnSiteProcesses by enum member name and the Active flag; the null check lets a
        /// profile whose list was set to null answer false instead of throwing.
        /// </summary>
        public bool IsProcessHandled(OnSiteProcess process)
        {
            if (OnSiteProcesses != null)
            {
                string name = Enum.GetName(typeof(OnSiteProcess), process);
                foreach (ProfileEntry entry in OnSiteProcesses)
                {
                    if (entry.EntryName == name && entry.Active) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first table entry whose EntityToken, as a string, equals the name; this is
        /// the same comparison Init uses to tie ProfileEntry names to table rows. It returns null
        /// when nothing matches.
        /// </summary>
        public EntitySyncConfig GetEntitySyncConfig(string entityName)
        {
            foreach (EntitySyncConfig key in EntitiesToSync)
            {
                if (entityName == key.EntityToken.ToString())
                    return key;
            }

            return null;
        }

        /// <summary>
        /// Compares against Type.Name, the simple class name without namespace, so "Customer" finds
        /// the Customer row; it returns the first match in table order, or null.
        /// </summary>
        public EntitySyncConfig GetEntitySyncConfigByType(string entityTypeName)
        {
            foreach (EntitySyncConfig key in EntitiesToSync)
            {
                if (entityTypeName == key.EntityType.Name)
                    return key;
            }

            return null;
        }

        /// <summary>
        /// Writing the file raises the watcher's Changed event, which clears the cached instance,
        /// so the next Current returns a freshly loaded copy rather than this object.
        /// </summary>
        public void Save()
        {
            SaveToFile(this, MachineConfig.Current.MachineConfigPath);
        }

        /// <summary>
        /// Expects a directory and appends BrokerFile to it; any exception from reading the file
        /// propagates to the caller, and Current is what turns failures into a default profile.
        /// </summary>
        public static BrokerProfile CreateFromFile(string path)
        {
            BrokerProfile broker = null;
            object       obj    = null;

            path = Path.Combine(path, BrokerFile);

            Serialize.ReadFile(path, out obj, typeof(BrokerProfile));

            // The as cast yields null when the file holds some other type, and the Init call below
            // then throws, which Current treats as a corrupt file.
            broker = obj as BrokerProfile;

            // Init runs again after the lists are filled, so the shared sync table picks up the
            // directions, owners and timers of the loaded entries.
            broker.Init();

            return broker;
        }

        /// <summary>
        /// Filters each list to its active entries and assigns the filtered lists back onto the
        /// broker, so the in-memory object also loses its inactive entries, not just the written
        /// file.
        /// </summary>
        public static void SaveToFile(BrokerProfile broker, string path)
        {
            // Entities is read through its lazy getter and cannot be null here, but the three
            // process lists must be non-null, since a foreach over a null list throws.
            ArrayList goodOnes = new ArrayList();

            // Only items that are still active should be serialized.
            foreach (ProfileEntry entry in broker.Entities)
            {
                if (entry.Active) {
                    goodOnes.Add(entry);
                }
            }
   
            // Inactive entries are dropped here, and the loops below drop them from the process
            // lists too. Init and IsProcessHandled already ignore inactive entries, so the saved
            // file answers every query the same as before.
            broker.Entities = goodOnes;

            goodOnes = new ArrayList();
            foreach (ProfileEntry entry in broker.CentralProcesses)
            {
                if (entry.Active) {
                    goodOnes.Add(entry);
                }
            }

            broker.CentralProcesses = goodOnes;

            goodOnes = new ArrayList();
            foreach (ProfileEntry entry in broker.TransferProcesses)
            {
                if (entry.Active) {
                    goodOnes.Add(entry);
                }
            }

            broker.TransferProcesses = goodOnes;

            goodOnes = new ArrayList();
            foreach (ProfileEntry entry in broker.OnSiteProcesses)
            {
                if (entry.Active) {
                    goodOnes.Add(entry);
                }
            }
            
            broker.OnSiteProcesses = goodOnes;
            
            path = Path.Combine(path, BrokerFile);

            // The whole object, including the filtered lists, is written to the combined path, and
            // EntitiesToSync is left out by its XmlIgnore attribute.
            Serialize.CreateFile(path, broker, typeof(BrokerProfile));
        }

        /// <summary>
        /// Rewrites the shared static table from this instance's Entities, so the last profile
        /// constructed or loaded decides the sync settings that every caller then sees.
        /// </summary>
        private void Init()
        {
            foreach (EntitySyncConfig esi in EntitiesToSync)
            { 
                // Every row is reset first, so an entity with no active matching entry ends up not
                // synced at all, whatever direction its constructor arguments gave it.
                esi.Direction = SyncDir.None;

                // Only include entities that have an entry in the config
                foreach (ProfileEntry key in this.Entities)
                {
                    // Only the first active entry with a matching token is used. Owner and
                    // SyncTimer are copied only on a match, so an unmatched row keeps its owner
                    // and timer from the constructor or an earlier Init, with its direction set to
                    // None.
                    if (key.Active && key.EntryName == esi.EntityToken.ToString())
                    {
                        esi.Direction = key.Direction;
                        esi.Owner     = key.Owner;
                        esi.SyncTimer = key.SyncTimer;
                        break;
                    }
                }                    
            }


			// Indexes 0 and 1 are the BrokerProfile and Site rows in table order, so these two
			// always export whatever the entries say; reordering the table would force export on
			// different entities.
			EntitiesToSync[0].Direction = SyncDir.Export;
			EntitiesToSync[1].Direction = SyncDir.Export;
        }
    }
}
