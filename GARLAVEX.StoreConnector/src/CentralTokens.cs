/*
 * Defines the fixed vocabularies of tokens used to describe central import and export operations:
 * their parameters, entities, payload formats, file stores and states. It also turns text names
 * back into enum values. Each converter wraps Enum.Parse, so a caller that reads a name from a
 * message or setting gets either the matching member or an exception, and no converter returns a
 * fallback value.
 */
using System;
using System.Diagnostics;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.StoreConnector
{
    public class CentralTokens
    {
        /// <summary>
        /// Every enum here starts with NullToken, which takes the value 0, the default of the type,
        /// so an unset field or a zeroed value reads as NullToken rather than as a real token.
        /// </summary>
        public enum Operations
        {
            NullToken,
            Import_Entity,
            Import_Process,
            Import_FileStore,
            Export_Entity,
            Export_Process,
            Export_FileStore
        }
        public enum Params
        {
            NullToken,
            Mask,
            Since,
            Entity,
            Format,
            Action,
            Process,
            FileStore
        }

        public enum Processes
        {
            NullToken,
            ChangeMode,
            SystemBackup,
            DebugTrace,
            Registration,
            DiscountTrans
        }

        public enum Actions
        {
            NullToken,
            Update,
            Delete,
            Refresh
        }

        public enum FileStore
        {
            NullToken,
            Common_Bin,
            Common_Config,
            Common_Kiosk,
            Client_Bin,
            Client_Config,
            Client_Kiosk,
            Custom_Bin,
            Custom_Config,
            Custom_Kiosk,
            Custom_Debug
        }

        public enum Entities
        {
            NullToken,
            Site,
            Club,
            Group,
            Event,
            Device,
            Customer,
            CustomerShipping,
            ClubRoster,
            GroupRoster,
            EventRoster,
            ProductItem,
            ProductCategory,
            ProductClass,
            ProductVariant,
            ShippingCarrier,
            ShippingZone,
            TaxGroup,
            SalesOrder,
            OrderSummary,
            ReasonCode,
            DiscountRule,
            DiscountBalance,
            DiscountCoupon,
            LoyaltyRule,
            LoyaltyProgram,
            LoyaltyRoster,
            BrokerProfile,
            ClientProfile,
            TenderCode,
            PaymentMethod,
            ProductInventory
        }

        /// <summary>
        /// Formats has more members than Entities, so the two cannot be matched by number: values
        /// agree from Sites = Site = 1 through Customers = Customer = 6, but 7 is CustomerIds here
        /// and CustomerShipping in Entities.
        /// </summary>
        public enum Formats
        {
            NullToken,
            Sites,
            Clubs,
            Groups,
            Events,
            Devices,
            Customers,
            CustomerIds,
            ClubRosters,
            GroupRosters,
            EventRosters,
            RootManifest,
            FileManifest,
            DeletedIds,
            RosterDeletes,
            CustomerShipping,
            CustomerRegistration,
            ProductItems,
            ProductCategories,
            ProductClasses,
            ProductVariants,
            ShippingCarriers,
            ShippingZones,
            TaxGroups,
            SalesOrders,
            OrderSummary,
            ReasonCodes,
            DiscountRules,
            DiscountBalances,
            DiscountCoupons,
            LoyaltyRules,
            LoyaltyPrograms,
            LoyaltyRosters,
            BrokerProfile,
            ClientProfile,
            TenderCodes,
            PaymentMethods,
            ProductInventory
        }

        /// <summary>
        /// OperationStates and OperationStatus are separate enums with separate converters, so a
        /// state name such as OperationQueued does not parse as an OperationStatus and throws
        /// instead.
        /// </summary>
        public enum OperationStates
        {
            NullToken,
            TransmitApproved,    
            OperationPassed,     
            OperationFailed,
            TransmitConfirmed,
            OperationQueued
        }
        public enum OperationStatus
        {
            NullToken,
            Status_Requeue,
            Status_Confirm,
            Status_Close
        }

        /// <summary>
        /// Apart from NullToken the values are 1, 2, 4 and 8, so they can be OR-ed together;
        /// Enum.Parse on "AddRemoteID, Mask" returns 1 | 4 = 5, a value with no single member name.
        /// </summary>
        public enum Options
        {
            NullToken,
            AddRemoteID,
            ExternalImport,
            Mask = 4,
            Manifest = 8
        }
        /// <summary>
        /// Enum.Parse matches names case-sensitively and throws ArgumentNullException for null and
        /// ArgumentException for an empty or unknown name. A numeric string such as "9" is accepted
        /// even though no Operations member has that value, giving (Operations)9. The other
        /// converters below behave the same way for their own enum.
        /// </summary>
        public static CentralTokens.Operations ConvertToOperationsToken(string opName)
        {
            return (CentralTokens.Operations)Enum.Parse(typeof(CentralTokens.Operations), opName);
        }
        public static CentralTokens.OperationStates ConvertToOperationStatesToken(string opState)
        {
            return (CentralTokens.OperationStates)Enum.Parse(typeof(CentralTokens.OperationStates), opState);
        }

        public static CentralTokens.OperationStatus ConvertToOperationStatusToken(string opStatus)
        {
            return (CentralTokens.OperationStatus)Enum.Parse(typeof(CentralTokens.OperationStatus), opStatus);
        }
        public static CentralTokens.Params ConvertToParameterToken(string parameterName)
        {
            return (CentralTokens.Params)Enum.Parse(typeof(CentralTokens.Params), parameterName);
        } 
        public static CentralTokens.Processes ConvertToProcessToken(string processName)
        {
            return (CentralTokens.Processes)Enum.Parse(typeof(CentralTokens.Processes), processName);
        }
        public static CentralTokens.Actions ConvertToActionToken(string action)
        {
            return (CentralTokens.Actions)Enum.Parse(typeof(CentralTokens.Actions), action);
        }
        public static CentralTokens.FileStore ConvertToFileStoreToken(string fileStore)
        {
            return (CentralTokens.FileStore)Enum.Parse(typeof(CentralTokens.FileStore), fileStore);
        }
        public static CentralTokens.Entities ConvertToEntityToken(string entityName)
        {
            return (CentralTokens.Entities)Enum.Parse(typeof(CentralTokens.Entities), entityName);
        } 
        public static CentralTokens.Formats ConvertToFormatToken(string format)
        {
            return (CentralTokens.Formats)Enum.Parse(typeof(CentralTokens.Formats), format);
        }
        public static CentralTokens.Options ConvertToOptionToken(string option)
        {
            return (CentralTokens.Options)Enum.Parse(typeof(CentralTokens.Options), option);
        }
        /// <summary>
        /// Unlike the converters above, the target here is SyncOwner from the RetailFramework
        /// namespace rather than a nested token enum; the parsing rules are the same.
        /// </summary>
        public static SyncOwner ConvertToSyncOwnerToken(string action)
        {
            return (SyncOwner)Enum.Parse(typeof(SyncOwner), action);
        }

    }
}
