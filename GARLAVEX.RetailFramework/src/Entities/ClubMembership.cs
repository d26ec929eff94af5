/*
 * Holds one customer's membership in a club as a change-tracked entity. Most setters compare the
 * new value with the stored one and set Modified only when they differ, so reassigning an equal
 * value leaves the record unmodified. The club itself is not stored here; ClubId and Club pass
 * through to the base Membership's GroupId and MembershipGroup. The pickup site and the payment
 * method are each kept as an id plus a lazily loaded entity. Setting the id drops the cached
 * entity so the next read loads it through EntityContext, while setting the entity rewrites the id
 * to match.
 */
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// The names given in these attributes match the PaymentMethod and PickupSite properties below,
    /// which hold the two related entities as lazily loaded references.
    /// </summary>
    [DependsOnEntity(typeof(PaymentMethod), "PaymentMethod")]
    [DependsOnEntity(typeof(Site), "PickupSite")]
    [DTO(typeof(ClubMembershipDTO), "ClubRoster", "ClubRosters")]
    public class ClubMembership : Membership
    {
        /// <summary>
        /// Passing typeof(Club) to the base constructor fixes the membership group type for this
        /// class, which is the type the Club property casts to.
        /// </summary>
        public ClubMembership() : base(typeof(Club))
        {
        }

        private BusinessId shipServiceId;
        private string comment;
        private BusinessId giftCustomerId;
        private BusinessId referralCustomerId;
        private BusinessDateTime startDate;
        private BusinessDateTime expirationDate;
        private ClubMembershipStatus status;
        private BusinessDateTime reactivateDate;
        private BusinessString referenceNum;
        private BusinessString customCode1;
        private BusinessString customCode2;
        private BusinessString customCode3;
        private BusinessString customCode4;
        private ClubPaymentType paymentType;
        private ShippingPreference shipPreference;
        /// <summary>
        /// pickupSiteId is the stored key; pickupSite is only a cache and can stay null while the
        /// id is set, until PickupSite is first read.
        /// </summary>
        private BusinessId pickupSiteId;
        private Site pickupSite;
        private BusinessId shipToLocationId;
        private BusinessId paymentMethodId;
        private PaymentMethod paymentMethod;

        public ClubPaymentType PaymentType
        {
            get { return paymentType; }

            set
            {
                // Every plain setter in this class uses this guard, so Modified is raised only by
                // a real change and never cleared here.
                if (paymentType != value)
                {
                    paymentType = value;
                    this.Modified = true;
                }
            }
        }

        public BusinessString CustomCode1
        {
            get { return customCode1; }

            set
            {
                if (customCode1 != value)
                {
                    customCode1 = value;
                    this.Modified = true;
                }
            }
        }

        public BusinessString CustomCode2
        {
            get { return customCode2; }

            set
            {
                if (customCode2 != value)
                {
                    customCode2 = value;
                    this.Modified = true;
                }
            }
        }

        public BusinessString CustomCode3
        {
            get { return customCode3; }

            set
            {
                if (customCode3 != value)
                {
                    customCode3 = value;
                    this.Modified = true;
                }
            }
        }

        public BusinessString CustomCode4
        {
            get { return customCode4; }

            set
            {
                if (customCode4 != value)
                {
                    customCode4 = value;
                    this.Modified = true;
                }
            }
        }

        public BusinessDateTime StartDate
        {
            get { return startDate; }

            set
            {
                if (startDate != value)
                {
                    startDate = value;
                    this.Modified = true;
                }
            }
        }

        public BusinessDateTime ExpirationDate
        {
            get { return expirationDate; }

            set
            {
                if (expirationDate != value)
                {
                    expirationDate = value;
                    this.Modified = true;
                }
            }
        }

        /// <summary>
        /// The public name ReactivationDate is backed by the field reactivateDate.
        /// </summary>
        public BusinessDateTime ReactivationDate
        {
            get { return reactivateDate; }

            set
            {
                if (reactivateDate != value)
                {
                    reactivateDate = value;
                    this.Modified = true;
                }
            }
        }

        public ClubMembershipStatus Status
        {
            get { return status; }

            set
            {
                if (status != value)
                {
                    status = value;
                    this.Modified = true;
                }
            }
        }

        public BusinessString ReferenceNumber
        {
            get { return referenceNum; }

            set
            {
                if (referenceNum != value)
                {
                    referenceNum = value;
                    this.Modified = true;
                }
            }
        }

        public BusinessId GiftCustomerId
        {
            get { return giftCustomerId; }
            set
            {
                if (giftCustomerId != value)
                {
                    giftCustomerId = value;
                    this.Modified = true;
                }
            }
        }

        public BusinessId ReferralCustomerId
        {
            get { return referralCustomerId; }

            set
            {
                if (referralCustomerId != value)
                {
                    referralCustomerId = value;
                    this.Modified = true;
                }
            }
        }

        /// <summary>
        /// Comment is a plain string, so != compares contents: assigning an equal string leaves
        /// Modified untouched, while switching between null and an empty string counts as a change.
        /// </summary>
        public string Comment
        {
            get { return comment; }

            set
            {
                if (comment != value)
                {
                    comment = value;
                    this.Modified = true;
                }
            }
        }

        public BusinessId ShipServiceId
        {
            get { return shipServiceId; }
            set
            {
                if (shipServiceId != value)
                {
                    shipServiceId = value;
                    this.Modified = true;
                }
            }
        }

        public ShippingPreference ShipPreference
        {
            get { return shipPreference; }

            set
            {
                if (shipPreference != value)
                {
                    shipPreference = value;
                    this.Modified = true;
                }
            }
        }

        /// <summary>
        /// Id of the club this membership belongs to.
        /// </summary>
        public BusinessId ClubId
        {
            // This property sets no Modified flag itself; it reads and writes the base class's
            // GroupId directly.
            get { return this.GroupId; }
            set { this.GroupId = value; }
        }

        /// <summary>
        /// Club this membership belongs to.
        /// </summary>
        public Club Club
        {
            // The as cast returns null rather than throwing when the stored group is not a Club.
            get { return this.MembershipGroup as Club; }
            set { this.MembershipGroup = value; }
        }

        /// <summary>
        /// Site that customer can pickup shipped items.
        /// </summary>
        public BusinessId PickupSiteId
        {
            get { return this.pickupSiteId; }
            set
            {
                if (this.pickupSiteId != value)
                {
                    //load on demand
                    this.pickupSite = null;
                    // The cache is cleared before the id changes so the getter reloads the site
                    // for the new id; without it, PickupSite would keep returning the old site
                    // after the id moved.
                    this.pickupSiteId = value;
                    this.Modified = true;
                }
            }
        }

        /// <summary>
        /// Site that customer can pickup shipped items.
        /// </summary>
        public Site PickupSite
        {
            get
            {
                // A load happens only when nothing is cached and the id is not null. A null id
                // therefore gives null without a load, and a loaded site stays cached until the id
                // changes or a site is assigned.
                if(this.pickupSite == null && !BusinessId.NullId(this.pickupSiteId))
                {
                    this.pickupSite = EntityContext<Site>.Load(this.pickupSiteId);
                }
                return this.pickupSite;
            }
            set
            {
                // This setter has no equality guard, so it always sets Modified, even when the
                // same site is assigned again.
                this.pickupSite = value;
                // Assigning null stores BusinessId.Null, which makes the getter's NullId check
                // skip any load and return null.
                this.pickupSiteId = (this.pickupSite != null)
                    ? pickupSite.Id : BusinessId.Null;
                this.Modified = true;
            }
        }

        public BusinessId PaymentMethodId
        {
            get { return this.paymentMethodId; }
            set
            {
                // This compares through the PaymentMethodId getter, which returns the same field,
                // so it behaves like the guards in the other setters.
                if (this.PaymentMethodId != value)
                {
                    //load on demand
                    this.paymentMethod = null;
                    this.paymentMethodId = value;
                    this.Modified = true;
                }
            }
        }

        public PaymentMethod PaymentMethod
        {
            get
            {
                // Works like the PickupSite getter: one load per id, then the loaded payment
                // method is served from the cache.
                if (this.paymentMethod == null && !BusinessId.NullId(this.paymentMethodId))
                {
                    this.paymentMethod = EntityContext<PaymentMethod>.Load(this.paymentMethodId);
                }
                return this.paymentMethod;
            }
            set
            {
                // Like PickupSite, this always sets Modified and keeps the id in step with the
                // assigned entity. Here a null assignment stores a default-constructed BusinessId.
                this.paymentMethod = value;
                this.paymentMethodId = (this.paymentMethod != null)
                    ? paymentMethod.Id : new BusinessId();
                this.Modified = true;
            }
        }        

        /// <summary>
        /// The ship-to location is held only as an id, with no cached entity, so its setter has
        /// nothing to clear.
        /// </summary>
        public BusinessId ShipToLocationId
        {
            get { return shipToLocationId; }
            set
            {
                if (shipToLocationId != value)
                {
                    shipToLocationId = value;
                    this.Modified = true;
                }
            }
        }
    }
}
