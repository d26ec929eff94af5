/*
 * Abstract base for grouping entities, holding a name, a description, a signup setting and a
 * membership collection that starts empty rather than null. DeleteAllMemberships removes this
 * group's membership rows directly from the database. It chooses the table and key column from the
 * runtime type name of the subclass.
 */
using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Data;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;

namespace GARLAVEX.RetailFramework.Entities
{
    public abstract class Group : Entity
    {
        private BusinessString name;
        private BusinessString description;
        private EntityCollection memberships;
        private GroupSignup _signupAllowed;

        public GroupSignup SignupAllowed
        {
            get { return _signupAllowed; }
            set { _signupAllowed = value; }
        }

        public Group()
        {
            memberships = new EntityCollection();
        }

        public void DeleteAllMemberships()
        {
            // A group with no Id has never been saved, so there are no rows to delete and no
            // database call is made.
            if (BusinessType.IsNull(Id))
                return;

            string deleteScript = null;
            // Matches exact class names, so only these four names select a script.
            switch (GetType().Name)
            {
                case "Club":
                    // The COALESCE condition keeps rows whose GarlavexId is null or zero. Only the
                    // loyalty case below deletes every row for the program.
                    deleteScript = string.Format("delete from garlavex_clubmembership where ClubId = {0} and COALESCE(GarlavexId,0) <> 0", (int)Id);
                    break;
                case "SubscriberGroup":
                    deleteScript = string.Format("delete from garlavex_groupmembership where GroupId = {0} and COALESCE(GarlavexId,0) <> 0", (int)Id);
                    break;
                case "Event":
                    deleteScript = string.Format("delete from garlavex_eventRSVP where EventId = {0} and COALESCE(GarlavexId,0) <> 0", (int)Id);
                    break;
                case "LoyaltyProgram":
                    deleteScript = string.Format("delete from garlavex_loyaltymembership where ProgramId = {0}", (int)Id);
                    break;
            }

            DataAccess da = new DataAccess();
            try
            {
                da.Execute(deleteScript);
            }
            finally
            {
                // The DataAccess is disposed even when Execute throws.
                if (da != null) ((IDisposable)da).Dispose();
            }
        }

        public BusinessString Name
        {
            get { return name; }
            set { name = value; }
        }
        public BusinessString Description
        {
            get { return description; }
            set { description = value; }
        }
        public EntityCollection Memberships
        {
            get { return memberships; }
            set { memberships = value; }
        }
    }
}
