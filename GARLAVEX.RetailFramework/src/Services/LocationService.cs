/*
 * Requests a customer's shipping addresses from Central in the background and reports them through
 * the OnGetLocationsCompleted event. GetLocationsAsync starts an Export_Entity operation on the
 * web service proxy obtained at construction, and the proxy later calls ProcessOpCompleted.
 * ProcessOpCompleted turns a cancellation, a transport error, a non-success result code or the
 * parsed list of Location entities into one GetLocationCompleteEventArgs. Each location is linked
 * to a locally loaded Customer when one exists for the reported customer id. CancelAsync passes a
 * user-state token to the same proxy to stop a pending request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;
using GARLAVEX.RetailFramework.Logging;
using System.Xml.XPath;

namespace GARLAVEX.RetailFramework.Services
{
	/// <summary>
	/// Data and/or Control Client Location Asynchronous Service.
	/// </summary>
	public class LocationService: ServiceBase
	{
		/// <summary>
		/// Delegate for the Central call
		/// </summary>
		public delegate void GetLocationsCompleted(object sender, GARLAVEX.RetailFramework.Services.GetLocationCompleteEventArgs e); 
        /// <summary>
        /// Backing delegate for OnGetLocationsCompleted. The add and remove accessors lock on this
        /// instance, so subscriptions made from several threads do not overwrite each other.
        /// </summary>
        private GetLocationsCompleted GetLocationsCompleteEvent; 

		/// <summary>
		/// Occurs when GetLocationsAsync is complete.
		/// </summary>
		public event GetLocationsCompleted OnGetLocationsCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				GetLocationsCompleteEvent += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				GetLocationsCompleteEvent -= value;
			}
		}

        private CentralWebService.Central _central;

		/// <summary>
		/// Constructor.
		/// </summary>
		public LocationService()
		{
            // One proxy per service instance, used by both GetLocationsAsync and CancelAsync, so a
            // userState passed to one matches the request started by the other.
            _central = GlobalRegistry.GetCentralWebService();
		}

        public string SerializeLocation(Location location)
		{
			// Writes one Location through a CustomerShippingDTO with the same begin, serialize,
			// end sequence as ServiceBase.SerializeObject.
			DTO dto = new CustomerShippingDTO(DTOPurpose.Payload);
			StringBuilder outXml = new StringBuilder();

			using (StringWriter sw = new StringWriter(outXml))
			{
				dto.BeginSerialization(sw, TimeSpan.Zero, null);

                dto.SerializeObject(location);

				dto.EndSerialization();
			}

			return outXml.ToString();
		}

        internal static string GetNodeValue(XPathNavigator nav, string xPath)
        {
            XPathNodeIterator i = nav.Select(xPath);
            i.MoveNext();
            return i.Current.Value;
        }

        /// <summary>
        /// Asynchronous request for the shipping locations of a customer.
        /// </summary>
        /// <param name="customerId">The customer whose locations are requested.</param>
        /// <param name="userState">A context object (cookie) to be returned to the caller.</param>
        public void GetLocationsAsync(BusinessId customerId, object userState)
        {
            // create our site operation

            // Create the operation
            CSiteOpIn tOp = this.CreateSiteOperation("Export_Entity");
            // customerId.Value is appended directly, so customer 17 produces
            // "/Entity:CustomerShipping /Format:CustomerShipping /Action:Custom
            // /Values:AllLocations,CustomerID=17".
            tOp.Params = "/Entity:CustomerShipping /Format:CustomerShipping /Action:Custom /Values:AllLocations,CustomerID=" + customerId.Value;

            DateTime startTime = System.DateTime.Now;

            // Set up the event handler for the job
            _central.ProcessOpCompleted -= new ProcessOpCompletedEventHandler(ProcessOpCompleted);
            // Removing the handler before adding it keeps exactly one subscription on the proxy
            // however often this method runs, so each completion raises the event once.
            _central.ProcessOpCompleted += new ProcessOpCompletedEventHandler(ProcessOpCompleted);

            // Send the job
            _central.ProcessOpAsync(tOp, userState);

            // The elapsed time covers only starting the asynchronous call. The reply arrives later
            // in ProcessOpCompleted.
            Logger.LogTrace(LogCategory.Central, LogTraceLevel.Basic, "LocationService.GetShippingLocations", 
                "ProcessOp took {0} seconds", System.DateTime.Now.Subtract(startTime).ToString());

            //  wait for the callback...
        }

        /// <summary>
        /// Cancel a pending asynchronous request.
        /// </summary>
        /// <param name="userState">A context object (cookie) to be returned to the caller.</param>
        public void CancelAsync(object userState)
        {
            _central.CancelAsync(userState);
        }


        /// <summary>
		/// Handles the completion of the Central operation.
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Result of the operation</param>
		private void ProcessOpCompleted(object sender, ProcessOpCompletedEventArgs e)
		{
			GetLocationCompleteEventArgs _e = new GetLocationCompleteEventArgs();
			
			_e.Cancelled = e.Cancelled;
			_e.UserState = e.UserState;
			_e.Error = e.Error;

			// The proxy's Result property throws when the call was cancelled or failed, so these
			// cases are reported before Result is read.
			if (_e.Cancelled || _e.Error != null)
			{
				RaiseGetLocationsCompleted(_e);
				return;
			}

			// A call that completed with a code other than Success is reported as a
			// VSFApplicationException carrying Central's comment.
			if (e.Result.ResultCode != CTRLResult.Success)
			{
				_e.Error = new VSFApplicationException(e.Result.Comment);
				RaiseGetLocationsCompleted(_e);
				return;
			}

            try
            {
                // parse the result
                List<Location> list = new List<Location>();
                XPathDocument xmlDoc = new XPathDocument(new StringReader(e.Result.Payload));
                XPathNavigator nav = xmlDoc.CreateNavigator();

                // The payload's root element must be ShippingLocations, and each Location child
                // becomes one entity. A payload with no Location children yields an empty list.
                XPathNodeIterator i = nav.Select("ShippingLocations/Location");

                while (i.MoveNext())
                {
                    Location loc = BusinessRegistry.Factory.CreateEntity<Location>();

                    loc.GarlavexId = new BusinessId(int.Parse(GetNodeValue(i.Current, "Id")));
                    loc.Name = new BusinessString(GetNodeValue(i.Current, "Name"));
                    loc.CompanyName = new BusinessString(GetNodeValue(i.Current, "Company"));
                    loc.Address1 = GetNodeValue(i.Current, "Address1");
                    loc.Address2 = GetNodeValue(i.Current, "Address2");
                    loc.City = GetNodeValue(i.Current, "City");
                    loc.State = GetNodeValue(i.Current, "State");
                    loc.Zip = GetNodeValue(i.Current, "Zip");
                    loc.Country = GetNodeValue(i.Current, "Country");
                    loc.Phone = new Phone(GetNodeValue(i.Current, "Phone"));
                    loc.Fax = new Phone(GetNodeValue(i.Current, "Fax"));
                    loc.EMail = new EmailAddress(GetNodeValue(i.Current, "EMail"));
                    loc.GlobalId = new BusinessString(GetNodeValue(i.Current, "RemoteId"));
                    // Convert.ToBoolean accepts only "True" or "False" in any letter case. Other
                    // text throws FormatException, which is caught below.
                    loc.IsPrimary = Convert.ToBoolean(GetNodeValue(i.Current, "IsPrimary"));

                    // Entity Associations
                    Customer cust = BusinessRegistry.Factory.LoadByGarlavexId<Customer>(new BusinessId(Convert.ToInt32(GetNodeValue(i.Current, "CustomerId"))));
                    // When no local Customer matches the reported CustomerId, PartyId keeps the
                    // value the factory gave it.
                    if (cust != null)
                    {
                        loc.PartyId = cust.Id;
                    }

                    list.Add(loc);
                }

                // The list is assigned only after every node has parsed. Any parse or lookup
                // exception leaves Locations unset and is reported as Error instead.
                _e.Locations = list;
            }
            catch(Exception ex)
            {
                _e.Error = ex;
            }

			RaiseGetLocationsCompleted(_e);
		}

		private void RaiseGetLocationsCompleted(GetLocationCompleteEventArgs e)
		{
			GetLocationsCompleted handler = GetLocationsCompleteEvent;
			if (handler != null)
			{
				handler(this, e);
			}
		}
    }
}
