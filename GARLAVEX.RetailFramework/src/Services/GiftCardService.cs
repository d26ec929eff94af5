/*
 * Sends a gift card request to the central web service and wraps the reply in a GiftCardResponse.
 * When the request has no terminal id, one is found through the register's site device property
 * and written back onto the request, so the caller's object is changed. Card data is picked in
 * priority order: track 2, then track 1, then the typed card number. The reply counts as
 * successful only when its result code is Success.
 */
using System;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.CentralWebService;

namespace GARLAVEX.RetailFramework.Services
{
	public class GiftCardService : ServiceBase
	{
		public static GiftCardResponse Execute(GiftCardRequest request)
		{
			if(request == null)
				throw new ArgumentNullException("request");

			#region Find the Terminal Id
			if(string.IsNullOrEmpty(request.TerminalId))
			{
				//convert register Id to terminalId
				Register register = BusinessRegistry.Factory.Load<Register>(request.RegisterId);
				if(register == null)
					throw new VSFApplicationException(string.Format("Unable to process gift cards on this register (Id={0}). Register not found in the database.", request.RegisterId));

				SiteDevice device = BusinessRegistry.Factory.CreateEntity<SiteDevice>();
				// The device is found by its ExternalId, using the register's Id as the value; a
				// false return means there is no matching device, and the call stops.
				if(!device.EntityMapper.LoadByExternalId(device, "ExternalId", (int)register.Id))
					throw new VSFApplicationException(string.Format("Unable to process gift cards on this register (registerId={0}). Device not found in the database.", request.RegisterId));

				request.TerminalId = GetDeviceProperty(device, "GiftCardTID");

				// GetDeviceProperty returns null when no property of that name exists, so a
				// missing or empty GiftCardTID value ends the call here.
				if(string.IsNullOrEmpty(request.TerminalId))
					throw new VSFApplicationException(
						string.Format("Unable to process gift cards on this register (Id={0}).  Gift card processing requires a terminal Id to be configured for this device.",
						request.RegisterId));
			}

			#endregion
      
			#region Set central properties
			Central central = GlobalRegistry.GetCentralWebService();
			CGiftCardIn cin = new CGiftCardIn();
			VSFStatus status = VSFStatus.GetCurrent();
			cin.SiteID = status.SiteId;
			cin.SiteKey = status.SiteKey;
			cin.Action = request.Action.ToString();
			cin.TotalAmount = request.Amount;
			cin.TerminalID = request.TerminalId;
			
			if(!string.IsNullOrEmpty(request.Track2))
			{
				cin.EntryMode = "Swiped";
				cin.GiftCardNumber = request.Track2;
				// Appends '=' only when it is absent. For example, track 2 data "1234" is sent as
				// "1234=", while data that already ends in '=' is left as it is.
				if(!cin.GiftCardNumber.EndsWith("="))
					cin.GiftCardNumber += "=";
			} 
			else if(!string.IsNullOrEmpty(request.Track1))
			{
				cin.EntryMode = "Swiped";
				cin.GiftCardNumber = request.Track1;
			} 
			else
			{
				cin.EntryMode = "Manual";
				cin.GiftCardNumber = request.CardNumber;
			}
		 
			#endregion

			//execute the webservice call
			CGiftCardOut cout = central.ProcessGiftCard(cin);

			return new GiftCardResponse(request, cout.TransID, 
				cout.ResultCode == CTRLResult.Success, cout.Balance,
				cout.TransInfo);
		}

		private static string GetDeviceProperty(SiteDevice device, string propertyName)
		{
			foreach(DeviceProperty property in device.Properties)
			{
				// Names are compared case-sensitively, and the first match wins, so any later
				// property with the same name is ignored.
				if(propertyName == (string)property.Name)
					return (string)property.Value;
			}
			//return null if the property doesn't exist
			return null;
		}
	}
}
