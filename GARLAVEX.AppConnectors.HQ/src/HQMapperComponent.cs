/*
 * Converts values in both directions between stored HQ fields and entity properties. Each mapping
 * method receives the field and the property by ref, and the shared IsLoad flag picks the
 * direction: on load the property is filled from the field, otherwise the field is written from
 * the property. Several methods act only on load. They cast Handler.Entity to the entity being
 * mapped and attach related entities that they load by id through BusinessRegistry.Factory, so
 * IsLoad and Handler must be set before those methods are called. A second class implements the
 * physical inventory entry query interface, and every query in it throws NotImplementedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Data;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.AppConnectors.HQ {
    /// <summary>
    /// Definitions of mapping functions between field and property values.
    /// </summary>
    /// <remarks>
    /// These mapping functions can be used to convert between a field value,
    /// which typically in primitive types, such as a short or string,  and 
    /// a potentially more complex property value.
    /// </remarks>
    public class MapperComponent : RetailFramework.MapperComponent {
        /// <summary>
        /// Every mapping method reads this flag. True means field to property (load), and false
        /// means property to field (save).
        /// </summary>
        public bool IsLoad;
        /// <summary>
        /// Supplies the entity currently being mapped through Handler.Entity. The single-id methods
        /// cast it to one specific entity type, so calling one while the handler holds a different
        /// type throws InvalidCastException.
        /// </summary>
        public MapHandler Handler;
        public MapperComponent() {
        }
       /// <summary>
        /// Converts XmlMap field to property
        /// </summary>
        /// <param name="dtoName"></param>
        /// <param name="fieldXml"></param>
        /// <param name="collection"></param>
        public void ConvertXmlMap(string dtoName, ref string fieldXml, ref EntityCollection collection) {
            // On load, collection is always replaced with a new EntityCollection, even when
            // fieldXml is null or empty or dtoName is not recognised, so whatever the caller
            // passed in is discarded.
            if (IsLoad) {
                collection = new EntityCollection();
                if (fieldXml != null && fieldXml.Length > 0) {
                    DTO dto = null;
                    // Only these two DTO names are handled. Any other name leaves dto null, so the
                    // loaded collection stays empty.
                    switch (dtoName) {
                        case "NotesHistoryDTO":
                            dto = new NotesHistoryDTO(DTOPurpose.Payload);
                            break;
                        case "DevicePropertiesDTO":
                            dto = new DevicePropertiesDTO(DTOPurpose.Payload);
                            break;
                    }
                    if (dto != null) {
                        byte[] bytes = Encoding.UTF8.GetBytes(fieldXml);
                        // GetByteCount matches bytes.Length here, so the stream covers the whole
                        // encoded text, and passing false makes it read-only.
                        using(MemoryStream stream = new MemoryStream(bytes, 0, Encoding.UTF8.GetByteCount(fieldXml), false)) {
                            XmlTextReader reader = new XmlTextReader(stream);
                            // Clearing XmlResolver stops the reader from fetching external DTDs or
                            // entities referenced by the stored XML.
                            reader.XmlResolver = null;
                            collection = DataTasks.ReadEntitiesFromStream(reader,  ref dto);
                        }
                    } 
                }
            } else {
                // The field is cleared first, so a null or empty collection, or an unrecognised
                // dtoName, saves null rather than keeping stale XML.
                fieldXml = null;
                if( collection!= null && collection.Count > 0) {
                    //Encode collection into XML format
                    using(MemoryStream notesStream = new MemoryStream()) {
                        DTO notesDTO = null;
                        switch (dtoName) {
                            case "NotesHistoryDTO":
                                notesDTO = new NotesHistoryDTO(DTOPurpose.Payload);
                                break;
                            case "DevicePropertiesDTO":
                                notesDTO = new DevicePropertiesDTO(DTOPurpose.Payload);
                                break;
                        }
                        if (notesDTO != null) {
                            DataTasks.WriteEntitiesToStream((object)collection, notesStream,  ref notesDTO);
                            // GetBuffer returns the whole internal buffer, which can be longer
                            // than what was written, so only the first Length bytes are decoded
                            // before the trailing newline is removed.
                            fieldXml = Encoding.UTF8.GetString(notesStream.GetBuffer(), 0, (int)notesStream.Length);
                            StrUtil.RemoveTrailingNewLine(ref fieldXml);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Converts field into product class dimension properties
        /// </summary>
        /// <param name="dimensions"></param>
        /// <param name="numDimensions"></param>
        public void ProductClassDimensionMap(ref ObjectCollection dimensions, ref short numDimensions, ref string title1, ref string title2, ref string title3) {
            // On load, fills at most the first three slots from the titles, and a null title
            // becomes "". The loop runs numDimensions times, but indices above 2 match no branch:
            // numDimensions 5 sets only slots 0 to 2, and 0 or a negative count sets none.
            int i;
            if (IsLoad) {
                if (dimensions == null) {
                    dimensions = new ObjectCollection();
                }
                for (i = 0; i < numDimensions; i++) {
                    if (i == 0)
                        dimensions[i] = title1 == null ? "" : title1;
                    else if (i == 1)
                        dimensions[i] = title2 == null ? "" : title2;
                    else if (i == 2)
                        dimensions[i] = title3 == null ? "" : title3;
                }
            } else {
                // On save, the entry count becomes numDimensions, and each title takes the
                // matching entry or "" when it is missing or null. For example, entries "Size" and
                // "Color" give numDimensions 2, title1 "Size", title2 "Color" and title3 "".
                // Entries are cast to string, so a non-string entry throws.
                int count = (dimensions == null ? 0 : dimensions.Count);
                numDimensions = (short)count;
                title1 = (count > 0 && dimensions[0] != null ? (string)dimensions[0] : "");
                title2 = (count > 1 && dimensions[1] != null ? (string)dimensions[1] : "");
                title3 = (count > 2 && dimensions[2] != null ? (string)dimensions[2] : "");
            }
        }
        /// <summary>
        /// Converts field into product class variant properties
        /// </summary>
        /// <param name="variantValues"></param>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <param name="value3"></param>
        public void ProductVariantMap(ref ObjectCollection variantValues, ref string value1, ref string value2, ref string value3) {
            // Unlike the dimension map, no count is consulted: all three slots are always written,
            // with null values stored as "" and other values passed through StrUtil.SafeString.
            if (IsLoad) {
                if (variantValues == null) {
                    variantValues = new ObjectCollection();
                }
                string s = value1 == null ? "" : StrUtil.SafeString(value1);
                variantValues[0] = s;

                s = value2 == null ? "" : StrUtil.SafeString(value2);
                variantValues[1] = s;

                s = value3 == null ? "" : StrUtil.SafeString(value3);
                variantValues[2] = s;
            } else {
                // On save, only the first three entries are read. Extra entries are ignored, and a
                // missing or null entry yields "".
                int count = (variantValues == null ? 0 : variantValues.Count);
                value1 = (count > 0 && variantValues[0] != null ? (string)variantValues[0] : "");
                value2 = (count > 1 && variantValues[1] != null ? (string)variantValues[1] : "");
                value3 = (count > 2 && variantValues[2] != null ? (string)variantValues[2] : "");
            }
        }
        /// <summary>
        /// Converts field into the variant id properties
        /// </summary>
        /// <param name="productClassRemoteId"></param>
        /// <param name="productRemoteId"></param>
        /// <param name="productClassGarlavexId"></param>
        /// <param name="productGarlavexId"></param>
        public void VariantIdMap(int productClassRemoteId, int productRemoteId,  ref int productClassGarlavexId, ref int productGarlavexId) {
            // Works only on load and only fills ids that are still 0. For example,
            // productClassRemoteId 42 with productClassGarlavexId 0 loads ProductClass 42 and
            // copies its GarlavexId if that is not null. A failed load or a null id leaves the
            // value at 0. The remote ids are passed by value and are never changed.
            if (IsLoad) {
                if (productClassRemoteId != 0 && productClassGarlavexId == 0) {
                    ProductClass pc = BusinessRegistry.Factory.CreateEntity<ProductClass>();
                    if (pc.Load(new BusinessId(productClassRemoteId))) {
                        if (!BusinessId.NullId(pc.GarlavexId)) {
                            productClassGarlavexId = pc.GarlavexId.Value;
                        }
                    }
                }
                if (productRemoteId != 0 && productGarlavexId == 0) {
                    Product p = BusinessRegistry.Factory.CreateEntity<Product>();
                    if (p.Load(new BusinessId(productRemoteId))) {
                        if (!BusinessId.NullId(p.GarlavexId)) {
                            productGarlavexId = p.GarlavexId.Value;
                        }
                    }
                }
            }
            // do nothing for save
        }
        /// <summary>
        /// Uses a fixed table in both directions: field 1 maps to 1, 12 to 2, 13 to 3 and 14 to 4.
        /// Any other value leaves the target untouched instead of resetting it, so loading field 5
        /// keeps whatever levelProp already held.
        /// </summary>
        public void PriceSourceMap(ref int levelProp, ref short levelField) {
            if (this.IsLoad) {
                switch (levelField) {
                    case 1:
                        levelProp = 1; break;
                    case 12:
                        levelProp = 2; break;
                    case 13:
                        levelProp = 3; break;
                    case 14:
                        levelProp = 4; break;
                    default:
                        break;
                }
            }
            else {
                switch (levelProp) {
                    case 1:
                        levelField = 1; break;
                    case 2:
                        levelField = 12; break;
                    case 3:
                        levelField = 13; break;
                    case 4:
                        levelField = 14; break;
                    default:
                        break;
                }
            }
        }
        public void PriceLevelMap(ref PriceLevel levelProp, ref short levelField) {
            if (this.IsLoad) {
                // Unlike PriceSourceMap, the target is reset before the switch, so an unrecognised
                // value falls back to Base on load (for example, field 7 gives Base) and to 0 on
                // save.
                levelProp = PriceLevel.Base;
                switch (levelField) {
                    case 0: levelProp = PriceLevel.Base; break;
                    case 1: levelProp = PriceLevel.Level1; break;
                    case 2: levelProp = PriceLevel.Level2; break;
                    case 3: levelProp = PriceLevel.Level3; break;
                }
            }
            else {
                levelField = 0;
                switch (levelProp) {
                    case PriceLevel.Base: levelField = 0; break;
                    case PriceLevel.Level1: levelField = 1; break;
                    case PriceLevel.Level2: levelField = 2; break;
                    case PriceLevel.Level3: levelField = 3; break;
                }
            }
        }
        /// <summary>
        /// On load, only the case where closedField is true and the status is already Closed is
        /// refined. It counts Transaction rows with RecallType 4 and RecallID equal to idWorkOrder:
        /// one or more rows gives Complete, and none gives NotPaid. Every other combination keeps
        /// the incoming orderStatus.
        /// </summary>
        public void OrderStatusMap(int idWorkOrder, int salesChannel, PaymentStatus paymentStatus, ref OrderStatus orderStatus, ref bool closedField) {
            if (this.IsLoad) {
                if (closedField && orderStatus == OrderStatus.Closed) {
                    string table = "Transaction";
                    string filter = String.Format(" WHERE RecallType=4 AND RecallID={0}", idWorkOrder);
                    int rowCount = DataAccess.GetTableRowCount(table, filter);
                    if (rowCount > 0) {
                        orderStatus = OrderStatus.Complete;
                    } else {
                        orderStatus = OrderStatus.NotPaid;
                    }
                }
            }
            else {
                // On save, closedField is false exactly when the status is Closed and true for
                // every other status.
                if (orderStatus == OrderStatus.Closed) {
                    closedField = false;
                } else {
                    closedField = true;
                }
            }
        }
        /// <summary>
        /// On load, field 2 gives Retail and any other value gives Normal. On save, both Retail and
        /// Account write 2, while any other type, Normal included, is logged and then throws. This
        /// means an order loaded as Normal throws if it is later saved through this map.
        /// </summary>
        public void OrderTypeMap(ref OrderType orderType, ref int typeField) {
            if (this.IsLoad) {
                switch (typeField) {
                    case 2:
                        orderType = OrderType.Retail; break;
                    default:
                         orderType = OrderType.Normal; break;
                }
            }
            else {
                switch (orderType) {
                    case OrderType.Retail:
                        typeField = 2; break;
                    case OrderType.Account:
                        typeField = 2; break;
                    default:
                        string msg = string.Format("Unhandled Order Type {0} in Save!", orderType);
                        Logger.LogError(LogCategory.Application, "HQMapperComponent.OrderTypeMap(isLoad=false)", msg);
                        throw new Exception(msg);
                }
            }
        }




        /// <summary>
        /// Acts only on load with a positive customer id. The sales order's Purchaser is set to the
        /// loaded customer's PersonSummary, and is kept unchanged when the factory returns null.
        /// </summary>
        public void OrderPurchaserMap(int idCustomer) {
            if (IsLoad && Handler.Entity != null && idCustomer > 0)  {
                SalesOrder order = (SalesOrder)Handler.Entity;
                if (order != null) {
                    Customer customer = BusinessRegistry.Factory.Load<Customer>(new BusinessId(idCustomer));
                    if (customer != null) {
                        order.Purchaser = customer.PersonSummary;
                    }
                }
            }
        }
        /// <summary>
        /// Acts only on load with a positive ship-to id. The recipient is built from the Location
        /// and assigned only when that location loads successfully.
        /// </summary>
        public void OrderRecipientMap(int idShipTo) {
            if (IsLoad && Handler.Entity != null && idShipTo > 0) {
                SalesOrder order = (SalesOrder)Handler.Entity;
                if (order != null) {
                    Location loc = BusinessRegistry.Factory.CreateEntity<Location>();
                    if (loc.Load(new BusinessId(idShipTo))) {
                        DeliveryReceiver receiver = new DeliveryReceiver(loc);
                        order.Recipient = receiver;
                    }
                }
            }
        }




        /// <summary>
        /// On load, any nonzero options value means true. On save, true writes -1 and false writes
        /// 0, so a stored 1 loads as true and is saved back as -1.
        /// </summary>
        public void TaxOnMarginMap(ref bool taxOnMargin, ref int options) {
            if (IsLoad) {
                if (options == 0) {
                    taxOnMargin = false;
                } else {
                    taxOnMargin = true;
                }
            } else {
                if (taxOnMargin) {
                    options = -1;
                } else {
                    options = 0;
                }
            }
        }




        /// <summary>
        /// On load, builds the group's tax list from up to ten ids in parameter order, skipping
        /// zero ids and ids that fail to load. For example, ids 5, 0, 8 with the rest 0 give the
        /// taxes 5 and 8 if both load. Taxes is replaced only when at least one tax loaded, so
        /// all-zero or all-failing ids keep the existing list.
        /// </summary>
        public void ReadTaxGroupItems(int taxId1, int taxId2, int taxId3, int taxId4, int taxId5, int taxId6, int taxId7, int taxId8, int taxId9, int taxId10) {
            if (IsLoad && Handler.Entity != null) {
                TaxGroup taxGroup = (TaxGroup)Handler.Entity;
                if (taxGroup != null) {
                    List<Tax> items = new List<Tax>();
                    int[] values = {taxId1, taxId2, taxId3, taxId4, taxId5, taxId6, taxId7, taxId8, taxId9, taxId10};
                    foreach (int taxId in values) {
                        if (taxId != 0) {
                            Tax tax = BusinessRegistry.Factory.CreateEntity<Tax>();
                            if (tax.Load(new BusinessId(taxId))) {
                                items.Add(tax);
                            }
                        }
                    }
                    if (items.Count > 0) {
                        taxGroup.Taxes = items;
                    }
                }
            }
        }
        /// <summary>
        /// The zone id is not checked, so 0 is passed to Load as well. Unlike OrderPurchaserMap,
        /// the factory's result is assigned without a null check.
        /// </summary>
        public void ShipZoneMap(int zoneId) {
            if (IsLoad && Handler.Entity != null) {
                ShippingRateSchedule sched = (ShippingRateSchedule)Handler.Entity;
                if (sched != null) {
                    sched.ShipZone = BusinessRegistry.Factory.Load<Zone>(new BusinessId(zoneId));
                }
            }
        }

        /// <summary>
        /// The product is assigned only when Load succeeds, so a failed load keeps the entry's
        /// previous InventoryProduct.
        /// </summary>
        public void InventoryProductMap(int idProduct) {
            if (IsLoad && Handler.Entity != null) {
                PhysicalInventoryEntry entry = (PhysicalInventoryEntry)Handler.Entity;
                if (entry != null) {
                    Product product = BusinessRegistry.Factory.CreateEntity<Product>();
                    if (product.Load(new BusinessId(idProduct))) {
                        entry.InventoryProduct = product;
                    }
                }
            }
        }
        /// <summary>
        /// POProduct is replaced by a fresh Product before Load is called, and Load's result is not
        /// checked. As a result, the line's product is replaced even when the id does not load.
        /// </summary>
        public void PurchaseOrderProductMap(int idProduct) {
            if (IsLoad && Handler.Entity != null) {
                PurchaseOrderLine line = (PurchaseOrderLine)Handler.Entity;
                if (line != null) {
                    line.POProduct = BusinessRegistry.Factory.CreateEntity<Product>();
                    line.POProduct.Load(new BusinessId(idProduct));
                }
            }
        }
    }

    /// <summary>
    /// Maps PhysicalInventoryEntry through DBEntityMapper, passing the entity type to the base
    /// constructor. Every IPhysicalInventoryEntryQuery method here throws NotImplementedException
    /// instead of returning an empty result.
    /// </summary>
    public class PhysicalInventoryEntryMapper : DBEntityMapper, IPhysicalInventoryEntryQuery {
        public PhysicalInventoryEntryMapper()
            : base(typeof(PhysicalInventoryEntry)) {
        }



        #region IPhysicalInventoryEntryQuery Members

        public System.Data.DataSet QueryEntriesForPhysicalInventoryId(BusinessId id, string[] properties, int pageNum, int pageSize)
        {
            throw new System.NotImplementedException("Query cannot be implemented in HQ Connector.");
        }

        /// <summary>
        /// The count query also throws rather than returning 0, so callers cannot use it to check
        /// for entries.
        /// </summary>
        public int QueryEntryCountForPhysicalInventoryId(BusinessId id)
        {
            throw new System.NotImplementedException("Query cannot be implemented in HQ Connector.");
        }

        public System.Collections.ArrayList QueryEntriesForPhysicalInventoryId(BusinessId id)
        {
            throw new System.NotImplementedException("Query cannot be implemented in HQ Connector.");
        }

        /// <summary>
        /// The lookup-code and alias lookups throw as well rather than returning null, so a caller
        /// cannot tell "not found" apart from "not supported" without catching the exception.
        /// </summary>
        public Entity QueryPhysicalInventoryEntryFromLookupCode(BusinessId id, BusinessString lookupCode)
        {
            throw new System.NotImplementedException("Query cannot be implemented in HQ Connector.");
        }

        public Entity QueryPhysicalInventoryEntryFromAlias(BusinessId id, BusinessString alias)
        {
            throw new System.NotImplementedException("Query cannot be implemented in HQ Connector.");
        }

        #endregion
    }

}
