/*
 * Sends one retail entity at a time out through EntitySyncService and then saves it through
 * EntityContext, with one static method for each entity type. Each method first casts the incoming
 * Entity to its own type. If the cast fails, it logs a warning and throws VSFApplicationException.
 * Otherwise it runs the same retry loop: stamp Updated with BusinessDateTime.Now, export, then
 * save. The two membership methods instead load the parent club or subscriber group by id, add the
 * membership to its Memberships, pass the parent to ExportMembership, and save only the
 * membership.
 */
using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Services;

namespace GARLAVEX.DirectorImportHelper
{
    /// <summary>
    /// Has no fields and only static methods, so callers use it without creating an instance and
    /// one call leaves nothing behind for the next.
    /// </summary>
    public class SynchronizeEntity
    {
        /// <summary>
        /// Exports a customer and then saves it. The type check runs before the loop, so a wrong
        /// type is thrown at once and never retried.
        /// </summary>
        public static void SynchronizeCustomer(Entity entity)
        {
            // convert passed object to correct type
            Customer customer = entity as Customer;
            
            // A failed cast ends here. The message names the runtime type that was passed, e.g.
            // "entity of type Location should be of type customer."
            if (customer == null)
            {
                string msg = String.Format("Invalid parameter - entity of type {0} should be of type customer.", entity.GetType().Name);	                
                Logger.LogWarning(LogCategory.Execution, "SynchronizeEntity.SynchronizeCustomer", msg);
                
                throw new VSFApplicationException(msg);
            }
            
            int ctr = 0;
            
            // The loop condition allows ten passes, but the catch block throws once ctr exceeds 2.
            // Failures one and two set ctr to 1 and 2 and loop again; the third sets it to 3 and
            // throws. So there are at most three attempts, and the loop only ends through break or
            // throw.
            while (ctr < 10)
            {
                try
                {
                    // Stamped again on every attempt, so a retried attempt carries the time of
                    // that attempt, not of the first one.
                    customer.Updated = BusinessDateTime.Now;
                    
                    // A new service is created on each attempt rather than reused across retries.
                    EntitySyncService  ess = new EntitySyncService();

                    // Export runs before Save. If Save throws, the next attempt exports the
                    // customer again before trying to save.
                    ess.Export(customer);

                    EntityContext<Customer>.Save(customer);

                    // Leaves the loop after the first attempt in which both Export and Save return
                    // without throwing.
                    break;
                }
                catch (Exception x)
                {
                    // ctr counts failures, not attempts; this is the only place it changes.
                    ctr++;
                    
                    // Every failed attempt is logged, including the third one that then throws.
                    Logger.LogException(LogCategory.Execution, x, "SynchronizeEntity.SynchronizeCustomer");

                    if (ctr > 2)
                    {
                        // Only the last exception becomes the inner exception; earlier failures
                        // are recorded only in the log.
                        throw new VSFApplicationException("An error has occured while updating the customer information.", x);
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as SynchronizeCustomer, for a Location: check the type, then up to three
        /// attempts of stamp, export and save.
        /// </summary>
        public static void SynchronizeLocation(Entity entity)
        {
            Location location = entity as Location;
            
            if (location == null)
            {
                string msg = String.Format("Invalid parameter - entity of type {0} should be of type location.", entity.GetType().Name);	                
                Logger.LogWarning(LogCategory.Execution, "SynchronizeEntity.SynchronizeLocation", msg);
                
                throw new VSFApplicationException(msg);
            }
            
            int ctr = 0;
            
            while (ctr < 10)
            {
                try
                {
                    location.Updated = BusinessDateTime.Now;
                    
                    EntitySyncService  ess = new EntitySyncService();
                    
                    ess.Export(location);

                    EntityContext<Location>.Save(location);

                    break;
                }
                catch (Exception x)
                {
                    ctr++;
                    
                    Logger.LogException(LogCategory.Execution, x, "SynchronizeEntity.SynchronizeLocation");
                    
                    // Third failure: ctr is 3 here, so the error is wrapped and thrown instead of
                    // retried.
                    if (ctr > 2)
                    {
                        throw new VSFApplicationException("An error has occured while updating the location information.", x);
                    }
                }
            }
        }

        
        /// <summary>
        /// Same pattern for a TaxGroup: a wrong type throws without retry, and up to three attempts
        /// run Updated stamp, Export, then Save.
        /// </summary>
        public static void SynchronizeTaxGroup(Entity entity)
        {
            // convert passed object to correct type
            TaxGroup taxGroup = entity as TaxGroup;
            
            if (taxGroup == null)
            {
                string msg = String.Format("Invalid parameter - entity of type {0} should be of type taxgroup.", entity.GetType().Name);	                
                Logger.LogWarning(LogCategory.Execution, "SynchronizeEntity.SynchronizeTaxGroup", msg);

                throw new VSFApplicationException(msg);
            }

            int ctr = 0;
            
            while (ctr < 10)
            {
                try
                {
                    taxGroup.Updated = BusinessDateTime.Now;

                    EntitySyncService  ess = new EntitySyncService();

                    ess.Export(taxGroup);

                    EntityContext<TaxGroup>.Save(taxGroup);

                    break;
                }
                catch (Exception x)
                {
                    ctr++;

                    Logger.LogException(LogCategory.Execution, x, "SynchronizeEntity.SynchronizeTaxGroup");

                    if (ctr > 2)
                    {
                        throw new VSFApplicationException("An error has occured while updating the tax group information.", x);
                    }
                }
            }
        }

        /// <summary>
        /// The export goes through the owning Club rather than the membership itself. The
        /// membership is added to the club's Memberships, the club is passed to ExportMembership,
        /// and Save then stores only the membership.
        /// </summary>
        public static void SynchronizeClubMembership(Entity entity)
        {
            ClubMembership clubMem = entity as ClubMembership;
            
            if (clubMem == null)
            {
                string msg = String.Format("Invalid parameter - entity of type {0} should be of type Club Membership.", entity.GetType().Name);	                
                Logger.LogWarning(LogCategory.Execution, "SynchronizeEntity.SynchronizeClubMembership", msg);
                
                throw new VSFApplicationException(msg);
            }
            
            int ctr = 0;
            
            while (ctr < 10)
            {
                try
                {

                    clubMem.Updated = BusinessDateTime.Now;

                    
                    // The load is inside the try, so any exception from loading by ClubId, or from
                    // using the loaded club, counts as a failed attempt. The club is loaded again
                    // on every attempt.
                    Club club = EntityContext<Club>.Load(clubMem.ClubId);
                    
                    // Adding before ExportMembership means the club passed to the export already
                    // lists this membership.
                    club.Memberships.Add(clubMem);            
                    EntitySyncService ess = new EntitySyncService();
                    

                    ess.ExportMembership(club);

                    // Uses the non-generic EntityContext.Save on the membership. The loaded club
                    // is not saved by this method.
                    EntityContext.Save(clubMem);

                    break;
                }
                catch (Exception x)
                {
                    ctr++;
                    
                    Logger.LogException(LogCategory.Execution, x, "SynchronizeEntity.SynchronizeClubMembership");
                    
                    if(ctr > 2)
                    {
                        throw new VSFApplicationException("An error has occured while updating the club membership.", x);
                    }
                }
            }
        }
        
        /// <summary>
        /// Mirrors SynchronizeClubMembership, with a SubscriberGroup found by GroupId as the parent
        /// passed to ExportMembership.
        /// </summary>
        public static void SynchronizeGroupMembership(Entity entity)
        {            
            GroupMembership groupMem = entity as GroupMembership;
            
            if (groupMem == null)
            {
                string msg = String.Format("Invalid parameter - entity of type {0} should be of type Group Membership.", entity.GetType().Name);	                
                Logger.LogWarning(LogCategory.Execution, "SynchronizeEntity.SynchronizeGroupMembership", msg);

                throw new VSFApplicationException(msg);
            }
            
            int ctr = 0;
            
            while (ctr < 10)
            {
                try
                {
                    groupMem.Updated = BusinessDateTime.Now;

                    
                    // Reloaded on each attempt, before the membership is added. A failure here is
                    // retried like a failed export or save.
                    SubscriberGroup group = EntityContext<SubscriberGroup>.Load(groupMem.GroupId);
                    group.Memberships.Add(groupMem);

                    EntitySyncService ess = new EntitySyncService();
                    
                    ess.ExportMembership(group);

                    // Only the membership is saved. Changes to the group's Memberships made above
                    // are not saved by this method.
                    EntityContext.Save(groupMem);

                    break;
                }
                catch (Exception x)
                {
                    ctr++;
                    
                    Logger.LogException(LogCategory.Execution, x, "SynchronizeEntity.SynchronizeGroupMembership");

                    if (ctr > 2)
                    {
                        throw new VSFApplicationException("An error has occured while updating the group membership.", x);
                    }
                }
            }
        }
        
        /// <summary>
        /// Same pattern for a SalesOrder: a wrong type throws at once, then up to three attempts
        /// run the Updated stamp, Export and Save.
        /// </summary>
        public static void SynchronizeOrder(Entity entity)
        {
            // convert passed object to correct type
            SalesOrder order = entity as SalesOrder;
            
            if (order == null)
            {
                string msg = String.Format("Invalid parameter - entity of type {0} should be of type order.", entity.GetType().Name);	                
                Logger.LogWarning(LogCategory.Execution, "SynchronizeEntity.SynchronizeOrder", msg);
                
                throw new VSFApplicationException(msg);
            }
            
            int ctr = 0;
            
            while (ctr < 10)
            {
                try
                {
                    order.Updated = BusinessDateTime.Now;
                    
                    EntitySyncService  ess = new EntitySyncService();

                    // If Export throws, Save is skipped for that attempt, and the next attempt
                    // restamps and exports again.
                    ess.Export(order);
                    
                    EntityContext<SalesOrder>.Save(order);

                    break;
                }
                catch (Exception x)
                {
                    ctr++;
                    
                    Logger.LogException(LogCategory.Execution, x, "SynchronizeEntity.SynchronizeOrder");

                    if (ctr > 2)
                    {
                        throw new VSFApplicationException("An error has occured while updating the order information.", x);
                    }                    
                }
            }
        }
        

        /// <summary>
        /// Same pattern for a Category: check the type, then retry stamp, export and save, throwing
        /// after the third failure.
        /// </summary>
        public static void SynchronizeCategory(Entity entity)
        {
            // convert passed object to correct type
            Category category = entity as Category;
            
            if (category == null)
            {
                string msg = String.Format("Invalid parameter - entity of type {0} should be of type category.", entity.GetType().Name);	                
                Logger.LogWarning(LogCategory.Execution, "SynchronizeEntity.SynchronizeCategory", msg);

                throw new VSFApplicationException(msg);
            }
            
            int ctr = 0;
            
            while (ctr < 10)
            {
                try
                {
                    category.Updated = BusinessDateTime.Now;

                    EntitySyncService  ess = new EntitySyncService();
                    
                    ess.Export(category);

                    EntityContext<Category>.Save(category);

                    break;
                }
                catch (Exception x)
                {
                    ctr++;
                    
                    Logger.LogException(LogCategory.Execution, x, "SynchronizeEntity.SynchronizeCategory");
                    
                    // ctr reaches 3 only on the third failure, which is where the retries stop.
                    if (ctr > 2)
                    {
                        throw new VSFApplicationException("An error has occured while updating the category information.", x);
                    }
                }
            }
        }

        
        /// <summary>
        /// Same pattern for a Product: a wrong type throws without retry, and up to three attempts
        /// run Updated stamp, Export, then Save.
        /// </summary>
        public static void SynchronizeProduct(Entity entity)
        {
            // convert passed object to correct type
            Product product = entity as Product;
            
            if (product == null)
            {
                string msg = String.Format("Invalid parameter - entity of type {0} should be of type product.", entity.GetType().Name);	                
                Logger.LogWarning(LogCategory.Execution, "SynchronizeEntity.SynchronizeProduct", msg);

                throw new VSFApplicationException(msg);
            }
            
            int ctr = 0;
            
            while (ctr < 10)
            {
                try
                {
                    product.Updated = BusinessDateTime.Now;
                    
                    EntitySyncService  ess = new EntitySyncService();
                    
                    ess.Export(product);
                    
                    // Reached only after Export has returned in this same attempt, so a saved
                    // product has always been exported first.
                    EntityContext<Product>.Save(product);
                    
                    break;
                }
                catch (Exception x)
                {
                    ctr++;
                    
                    Logger.LogException(LogCategory.Execution, x, "SynchronizeEntity.SynchronizeProduct");
                    
                    if (ctr > 2)
                    {
                        // Wraps the third failure's exception; the two earlier failures appear
                        // only in the log.
                        throw new VSFApplicationException("An error has occured while updating the product information.", x);
                    }
                }
            }
        }
    }
}
