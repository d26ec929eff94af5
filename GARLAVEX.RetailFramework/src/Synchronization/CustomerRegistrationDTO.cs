/*
 * Maps a Customer, together with its group, club and event-RSVP collections, onto a
 * CustomerRegistrations XML tree for synchronization. Customer fields, with address parts drawn
 * from its Address object, sit directly under each Customer element. The GroupMemberships,
 * ClubMemberships and EventRSVPs collections become Groups, Clubs and Events elements, holding one
 * Membership or RSVP element per entry. The group id is the one value that needs code:
 * OnSerializeGroup, named on its mapping, swaps a membership's local group id for the group's
 * GarlavexId and throws when no such id can be found.
 */
using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Synchronization
{
	[DTOXmlElement(DTOPurpose.Both, null, null, null, "CustomerRegistrations")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.GroupMembership), DTOPurpose.Payload, null, "GroupId", "GroupId", SerializeMethod="OnSerializeGroup")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, null, "SignupSource", "SignupSource")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, "Address", "City", "City")]
	[DTOXmlElement(DTOPurpose.Payload, "Groups", "[]", typeof(GARLAVEX.RetailFramework.Entities.GroupMembership), "Membership")]
	[DTOXmlElement(DTOPurpose.Payload, "Customer", "EventRSVPs", typeof(EntityCollection), "Events")]
	[DTOXmlElement(DTOPurpose.Payload, "Events", "[]", typeof(GARLAVEX.RetailFramework.Entities.EventRSVP), "RSVP")]
	[DTOXmlElement(DTOPurpose.Payload, "Customer", "ClubMemberships", typeof(EntityCollection), "Clubs")]
	[DTOXmlElement(DTOPurpose.Payload, "Clubs", "[]", typeof(GARLAVEX.RetailFramework.Entities.ClubMembership), "Membership")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Both, null, "GarlavexId", "Id")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, null, "FirstName", "FName")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, null, "LastName", "LName")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, null, "Phone", "Phone")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, null, "Fax", "Fax")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, null, "CompanyName", "Company")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, null, "EMail", "EMail")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, null, "BirthDate", "Birthdate", TimeSync=false)]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, "Address", "Address1", "Address1")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, "Address", "Address2", "Address2")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, null, "CustomCode4", "CustomCode4")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, "Address", "State", "State")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, "Address", "Zip", "Zip")]
	[DTOXmlElement(DTOPurpose.Payload, "Customer", "GroupMemberships", typeof(EntityCollection), "Groups")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, null, "CreditCard", "CreditCard")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.ClubMembership), DTOPurpose.Payload, null, "ClubId", "ClubId")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, null, "CustomCode1", "CustomCode1")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, null, "CustomCode2", "CustomCode2")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, null, "CustomCode3", "CustomCode3")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Payload, null, "Expiration", "Expiration")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Results, null, "SyncResult", "Status")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.Customer), DTOPurpose.Results, null, "SyncReason", "Reason")]
	[DTOXmlElement(DTOPurpose.Both, "CustomerRegistrations", null, typeof(GARLAVEX.RetailFramework.Entities.Customer), "Customer")]
	[DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.EventRSVP), DTOPurpose.Payload, null, "EventId", "EventId")]
	public class CustomerRegistrationDTO : DTO
	{
		#region Constructors
		public CustomerRegistrationDTO( DTOPurpose purpose ) : base( purpose ) { }
		#endregion

		// Serializer hook for GroupMembership.GroupId. obj must be a GroupMembership or the cast
		// throws. Example: a membership with GroupId 7, whose group loads with GarlavexId 1200,
		// serializes as 1200.
		public object OnSerializeGroup(object obj,string elementName)
		{
			BusinessId groupId = ((GroupMembership)obj).GroupId;

			// A membership without a group cannot be resolved, so it fails before any load is
			// attempted.
			if (BusinessType.IsNull(groupId)) {
				throw new VSFApplicationException("Cannot serialize group membership.  GroupId is missing");
			}

			// A fresh SubscriberGroup is created through the registry factory and filled by Load;
			// a false return means no group was found for that id.
			SubscriberGroup group = BusinessRegistry.Factory.CreateEntity<SubscriberGroup>();

			if (!group.Load(groupId)) {
				throw new VSFApplicationException(String.Format("Cannot serialize group membership.  Group (Id={0}) not found.",groupId.Value));
			}

			// A loaded group with no GarlavexId has no central id to send, so serialization stops
			// instead of emitting an empty value.
			if (BusinessType.IsNull(group.GarlavexId)) {
				throw new VSFApplicationException(String.Format("Cannot serialize group membership.  Group (Id={0}) has not sychronized with Central yet",groupId.Value));
			}

			// The raw value is returned, not the BusinessId wrapper.
			return group.GarlavexId.Value;
		}
	}
}
