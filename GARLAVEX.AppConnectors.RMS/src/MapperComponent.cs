/*
 * Converts values between stored RMS record fields and framework business entities, in both
 * directions. The public IsLoad flag picks the direction: true copies stored fields into
 * entity-side values, false writes stored fields from the entity. Several methods work on the
 * entity being mapped, which they read from Handler.Entity and cast to their own entity type, so
 * the caller must set Handler to the matching entity first. Related entities are looked up by id
 * through BusinessRegistry.Factory, and XML columns are read and written through DataTasks with a
 * DTO chosen by name.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Generic;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;
using GARLAVEX.RetailFramework.DB;
using EntityRegister = GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Data;

namespace GARLAVEX.AppConnectors.RMS
{     
    public class MapperComponent: GARLAVEX.RetailFramework.MapperComponent
    {
        /// <summary>
        /// Direction flag read by each mapping method: true means load (stored field to entity),
        /// false means save (entity to stored field). It must be set before a mapping call.
        /// </summary>
        public bool IsLoad;
        /// <summary>
        /// Holds the entity under mapping. The order, tax-group, shipping, inventory and
        /// purchase-order methods cast Handler.Entity to their own type, so a method must only run
        /// while that type is current.
        /// </summary>
        public MapHandler Handler;

        public MapperComponent()
        {
        }

        // Table: NoteHst
        // XML: <Notes><Note seq=""><Title></Title><Content></Content></Note></Notes>
        public void ConvertXmlMap(string dtoName,
            ref string fieldXml, ref EntityCollection collection)
        {            
            // On load, the XML text becomes an entity collection. On save, the collection is
            // serialized back to XML text. dtoName picks the DTO that shapes both directions.
            if (IsLoad)
            {
                // A new empty collection replaces the caller's first. Null or empty XML, or an
                // unknown dtoName, therefore loads as an empty collection and not as the old
                // value.
                collection = new EntityCollection();
                if (fieldXml != null &&
                    fieldXml.Length > 0)
                {
                    DTO dto = null;

                    // Only these two names are recognized. Any other name leaves dto null, and
                    // nothing is parsed.
                    switch (dtoName)
                    {
                        case "NotesHistoryDTO":
                            dto = new NotesHistoryDTO(DTOPurpose.Payload);
                            break;

                        case "DevicePropertiesDTO":
                            dto = new DevicePropertiesDTO(DTOPurpose.Payload);
                            break;
                    }

                    if (dto != null)
                    {
                        // The text is encoded as UTF-8 and wrapped in a read-only stream for the
                        // XML reader. The byte count passed below equals the array length.
                        byte[] byteArray = Encoding.UTF8.GetBytes(fieldXml);
                        using (MemoryStream stream = new MemoryStream(byteArray,
                            0, Encoding.UTF8.GetByteCount(fieldXml), false))
                        {
                            XmlTextReader reader = new XmlTextReader(stream);
                            // With no resolver, the reader does not fetch external resources
                            // referenced by the XML.
                            reader.XmlResolver = null;
                            collection = DataTasks.ReadEntitiesFromStream(reader, ref dto);
                        }
                    }
                }
                return;
            }

            // The field is cleared first, so a null or empty collection, or an unknown dtoName,
            // saves as null rather than as stale text.
            fieldXml = null;
            if (collection != null &&
                collection.Count > 0)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    DTO dto = null;

                    switch (dtoName)
                    {
                        case "NotesHistoryDTO":
                            dto = new NotesHistoryDTO(DTOPurpose.Payload);
                            break;

                        case "DevicePropertiesDTO":
                            dto = new DevicePropertiesDTO(DTOPurpose.Payload);
                            break;
                    }

                    if (dto != null)
                    {
                        DataTasks.WriteEntitiesToStream(collection, stream, ref dto);
                        // GetBuffer returns the whole internal buffer, which can be longer than
                        // the written data, so only stream.Length bytes are decoded.
                        fieldXml = Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Length);
                        StrUtil.RemoveTrailingNewLine(ref fieldXml);
                    }

                }
            }
        }
        // MERCHANDISE_HIERARCHY: TITLEx
        public void ProductClassDimensionMap(
            ref ObjectCollection dimensions, ref short numDimensions,
            ref string title1, ref string title2, ref string title3)
        {
            // On load, titles fill dimension slots 0 to 2, and numDimensions limits how many are
            // filled. Example: numDimensions 2 with title1 "Size" and title2 null gives slot 0
            // "Size" and slot 1 "".
            if (IsLoad)
            {
                if (dimensions == null)
                {
                    dimensions = new ObjectCollection();
                }
                // Indices of 3 or more match no branch, so dimensions beyond the third are never
                // written.
                for (int i = 0; i < numDimensions; i++)
                {
                    if (i == 0)
                    {
                        dimensions[i] = title1 == null ? "" : title1;
                    }
                    else if (i == 1)
                    {
                        dimensions[i] = title2 == null ? "" : title2;
                    }
                    else if (i == 2)
                    {
                        dimensions[i] = title3 == null ? "" : title3;
                    }
                }
                return;
            }

            // On save, the collection size becomes numDimensions, and absent or null slots become
            // empty titles. Example: a single entry "Color" saves as 1, "Color", "", "".
            int count = dimensions == null ? 0 : dimensions.Count;

            numDimensions = (short)count;
            title1 = count > 0 && dimensions[0] != null ? (string)dimensions[0] : "";
            title2 = count > 1 && dimensions[1] != null ? (string)dimensions[1] : "";
            title3 = count > 2 && dimensions[2] != null ? (string)dimensions[2] : "";
        }

        // ITEM_HIERARCHY: vALUEx
        public void ProductVariantMap(
            ref ObjectCollection variantValues,
            ref string value1, ref string value2, ref string value3)
        {
            // On load, all three slots are written whatever the values are. A null value becomes
            // "", and any other value passes through StrUtil.SafeString.
            if (IsLoad)
            {
                if (variantValues == null)
                {
                    variantValues = new ObjectCollection();
                }
                string vvalue1 = value1 == null ? "" : StrUtil.SafeString(value1);
                variantValues[0] = vvalue1;
                string vvalue2 = value2 == null ? "" : StrUtil.SafeString(value2);
                variantValues[1] = vvalue2;
                string vvalue3 = value3 == null ? "" : StrUtil.SafeString(value3);
                variantValues[2] = vvalue3;
                return;
            }

            // On save, missing or null slots become empty strings. Example: a two-entry collection
            // leaves value3 as "".
            int count = variantValues == null ? 0 : variantValues.Count;

            value1 = count > 0 && variantValues[0] != null ? (string)variantValues[0] : "";
            value2 = count > 1 && variantValues[1] != null ? (string)variantValues[1] : "";
            value3 = count > 2 && variantValues[2] != null ? (string)variantValues[2] : "";
        }

        public void VariantIdMap(
            int productClassRemoteId, int productRemoteId,
            ref int productClassGarlavexId, ref int productGarlavexId)
        {
            // Works only on load, and only fills a Garlavex id that is still 0 when its remote id
            // is nonzero. The id stays unchanged if the entity fails to load or its GarlavexId is
            // null. When IsLoad is false, the method does nothing.
            if (IsLoad)
            {
                if (productClassRemoteId != 0 && productClassGarlavexId == 0) 
                {
                    ProductClass pc = BusinessRegistry.Factory.CreateEntity<ProductClass>();
                    if (pc.Load(new BusinessId(productClassRemoteId)) && !BusinessId.NullId(pc.GarlavexId)) 
                    {
                        productClassGarlavexId = pc.GarlavexId.Value;
                    }
                }

                if (productRemoteId != 0 && productGarlavexId == 0)
                {
                    Product p = BusinessRegistry.Factory.CreateEntity<Product>();
                    if (p.Load(new BusinessId(productRemoteId)) && !BusinessId.NullId(p.GarlavexId))
                    {
                        productGarlavexId = p.GarlavexId.Value;
                    }
                }

            }
        }

        public void PriceSourceMap(ref PriceSource levelProp, ref short levelField)
        {
            // Stored codes 1, 6, 12, 13 and 14 map to PriceSource values. On load, an unlisted
            // code leaves levelProp unchanged.
            if (IsLoad)
            {
                switch (levelField)
                {
                    case 1:
                        levelProp = PriceSource.Product;
                        break;
                    case 6:
                        levelProp = PriceSource.Customer;
                        break;
                    case 12:
                        levelProp = PriceSource.CustomerItem;
                        break;
                    case 13:
                        levelProp = PriceSource.ProductVariant;
                        break;
                    case 14:
                        levelProp = PriceSource.CustomerItemVariant;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // ProductClass saves as code 1, the same as Product, so it loads back as Product.
                // An unlisted source returns with levelField unchanged.
                switch (levelProp)
                {
                    case PriceSource.Customer:
                        levelField = 6;
                        break;
                    case PriceSource.Product:
                    case PriceSource.ProductClass:
                        levelField = 1;
                        break;
                    case PriceSource.CustomerItem:
                        levelField = 12;
                        break;
                    case PriceSource.ProductVariant:
                        levelField = 13;
                        break;
                    case PriceSource.CustomerItemVariant:
                        levelField = 14;
                        break;
                    default:
                        return;
                }
            }
        }

        public void PriceLevelMap(ref PriceLevel levelProp, ref short levelField)
        {
            if (IsLoad)
            {
                // Base is set before the switch, so any unlisted code loads as Base. Example:
                // levelField 7 gives PriceLevel.Base.
                levelProp = PriceLevel.Base;
                switch (levelField)
                {
                    case 0:
                        levelProp = PriceLevel.Base;
                        break;
                    case 1:
                        levelProp = PriceLevel.Level1;
                        break;
                    case 2:
                        levelProp = PriceLevel.Level2;
                        break;
                    case 3:
                        levelProp = PriceLevel.Level3;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Zero is set first, so an unlisted level saves as 0, the Base code.
                levelField = 0;
                switch (levelProp)
                {
                    case PriceLevel.Base:
                        levelField = 0;
                        break;
                    case PriceLevel.Level1:
                        levelField = 1;
                        break;
                    case PriceLevel.Level2:
                        levelField = 2;
                        break;
                    case PriceLevel.Level3:
                        levelField = 3;
                        break;
                    default:
                        break;
                }
            }

        }

        public void OrderTypeMap(ref OrderType orderType, ref int typeField)
        {
            // On load, only code 2 gives SalesOrder. Codes 3, 5 and any other value give Quote.
            if (IsLoad)
            {
                switch (typeField)
                {
                    case 2:
                        orderType = OrderType.SalesOrder;
                        break;

                    case 3:
                    case 5:
                    default:
                        orderType = OrderType.Quote;
                        break;
                }
            }
            else
            {
                // On save, SalesOrder and Return both write 2, so a saved Return loads back as
                // SalesOrder.
                switch (orderType)
                {
                    case OrderType.SalesOrder:   
                    case OrderType.Return:
                        typeField = 2;
                        break;

                    default:
                        // Any other order type is logged and then thrown, which stops the save at
                        // this field.
                        string err = String.Format("Unhandled Order Type {0} in Save!", orderType);
                        Logger.LogError(LogCategory.Error,
                            "RMSMapperComponent.OrderTypeMap(isLoad=false)",
                            err);
                        throw new Exception(err);
                }
            }
        }

        public void OrderPurchaserMap(int idCustomer)
        {
            // Load only. The short-circuit means Handler is not touched on save. Customer ids of
            // zero or less are ignored, and Purchaser is set only when the factory returns a
            // customer.
            if (IsLoad &&
                Handler.Entity != null &&
                idCustomer > 0)
            {
                SalesOrder order = (SalesOrder)Handler.Entity;
                if (order != null)
                {
                    Customer c = BusinessRegistry.Factory.Load<Customer>(new BusinessId(idCustomer));
                    if (c != null)
                    {
                        order.Purchaser = c.PersonSummary;
                    }
                }
            }
        }

        public void OrderRecipientMap(int idShipTo)
        {
            // Load only. The order's Recipient is built from the Location loaded by ship-to id,
            // and it is left unchanged if that load fails or the id is not positive.
            if (IsLoad &&
                Handler.Entity != null &&
                idShipTo > 0)
            {
                SalesOrder order = (SalesOrder)Handler.Entity;
                if (order != null)
                {
                    Location location = BusinessRegistry.Factory.CreateEntity<Location>();
                    if (location.Load(new BusinessId(idShipTo)))
                    {
                        DeliveryReceiver recipient =  new DeliveryReceiver(location);
                        order.Recipient = recipient;
                    }
                }
            }
        }

        /// <summary>
        /// On load, any nonzero options value means true. On save, true is written as -1 and false
        /// as 0. Example: options 1 loads as true and saves back as -1.
        /// </summary>
        public void TaxOnMarginMap(ref bool taxOnMargin, ref int options)
        {
            if (IsLoad)
            {
                if (options == 0)
                {
                    taxOnMargin = false;
                }
                else
                {
                    taxOnMargin = true;
                }
            }
            else
            {
                if (taxOnMargin)
                {
                    options = -1;
                }
                else
                {
                    options = 0;
                }
            }
        }

        public void TaxGroupTaxes(ref int taxId1, ref int taxId2, ref int taxId3, ref int taxId4, ref int taxId5,
            ref int taxId6, ref int taxId7, ref int taxId8, ref int taxId9, ref int taxId10)
        {
            const int TAXES_SLOTS = 10;
            // Handler.Entity is read before the IsLoad check, so Handler must be set in both
            // directions. A null entity skips mapping entirely.
            TaxGroup tg = (TaxGroup)Handler.Entity;
            if (tg == null)
            {
                return;
            }

            if (IsLoad)
            {
                // Nonzero slot ids are loaded in slot order, and ids that fail to load are
                // skipped. Taxes is replaced only when at least one tax loaded, so all-zero slots
                // keep the existing list.
                List<Tax> taxes = new List<Tax>();

                int[] taxIds = new int[] { taxId1, taxId2, taxId3, taxId4, taxId5,
                    taxId6, taxId7, taxId8, taxId9, taxId10 };
                foreach (int taxid in taxIds)
                {
                    if (taxid != 0)
                    {
                        Tax t = BusinessRegistry.Factory.CreateEntity<Tax>();
                        if (t.Load(new BusinessId(taxid)))
                        {
                            taxes.Add(t);
                        }
                    }
                }
                if (taxes.Count > 0)
                {
                    tg.Taxes = taxes;
                }
            }
            else
            {
                // The new array starts all zero, and the first ten taxes fill it in list order.
                // Example: three taxes set taxId1 to taxId3 and leave taxId4 to taxId10 as 0;
                // taxes past the tenth are not saved.
                int[] taxIds = new int[TAXES_SLOTS];

                for (int i = 0; i < tg.Taxes.Count && i < TAXES_SLOTS; i++)
                {
                    taxIds[i] = (int)tg.Taxes[i].Id;
                }

                taxId1 = taxIds[0]; taxId2 = taxIds[1];
                taxId3 = taxIds[2]; taxId4 = taxIds[3];
                taxId5 = taxIds[4]; taxId6 = taxIds[5];
                taxId7 = taxIds[6]; taxId8 = taxIds[7];
                taxId9 = taxIds[8]; taxId10 = taxIds[9];
            }
        }

        /// <summary>
        /// Load only. ShipZone receives the factory's load result for zoneId directly, whatever it
        /// returns.
        /// </summary>
        public void ShipZoneMap(int zoneId)
        {
            if (IsLoad &&
                Handler.Entity != null)
            {
                ShippingRateSchedule sched = (ShippingRateSchedule)Handler.Entity;
                if (sched != null)
                {
                    sched.ShipZone = BusinessRegistry.Factory.Load<Zone>(new BusinessId(zoneId));
                }
            }

        }
        /// <summary>
        /// Load only. InventoryProduct is replaced only when the product loads by id.
        /// </summary>
        public void InventoryProductMap(int idProduct)
        {
            if (IsLoad && Handler.Entity != null)
            {
                PhysicalInventoryEntry pi = (PhysicalInventoryEntry)Handler.Entity;
                if (pi != null)
                {
                    Product p = BusinessRegistry.Factory.CreateEntity<Product>();
                    if (p.Load(new BusinessId(idProduct)))
                    {
                        pi.InventoryProduct = p;
                    }
                }
            }
        }

        /// <summary>
        /// Load only. A new Product is attached to the line first and then loaded in place by id.
        /// </summary>
        public void PurchaseOrderProductMap(int idProduct)
        {
            if (IsLoad &&
                Handler.Entity != null)
            {
                PurchaseOrderLine pol = (PurchaseOrderLine)Handler.Entity;
                if (pol != null)
                {
                    pol.POProduct = BusinessRegistry.Factory.CreateEntity<Product>();
                    pol.POProduct.Load(new BusinessId(idProduct));
                }
            }
        }
    }
}
