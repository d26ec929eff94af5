/*
 * Applies a downloaded ClientProfile to the store. It sets two flags on the local Site, replaces
 * the custom code tables for seven code types, and writes the profile to ClientProfile.xml in the
 * client config folder. Codes are matched to existing rows by Slot and their items by Value.
 * Matches reuse the old ids so those rows are updated in place, and rows that central no longer
 * sends are deleted without sync. The cross check always passes, so only a missing Site makes the
 * download fail early.
 */
using System;
using System.IO;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;
using System.Collections;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.StoreConnector.Processes
{
	public class ClientProfileSyncProcess : DownloadOnlySyncProcess
	{
		protected override bool ProcessDownloadObject(DataSyncType syncType, BusinessObject centralEntity)
		{
            ClientProfile clientProfile = centralEntity as ClientProfile;
 
            // Update Site Entity
            int localSiteId = GlobalRegistry.SiteId;
            Site site = new Site();
            if (site.LoadByGarlavexId(new BusinessId(localSiteId)) == false)
            {
                clientProfile.SetSyncResult(DataSyncResult.Failure, "Dependent entity not found: Site");
                return false;
            }
            // Each flag is true only when its bit is set. A ProviderTypes value without
            // ShippingCompliance turns compliance off.
            site.ComplianceEnabled = ((clientProfile.ProviderTypes & ClientProfileProviderTypes.ShippingCompliance) == ClientProfileProviderTypes.ShippingCompliance);
            site.POSLoyaltyEnabled = ((clientProfile.RuleChannels & RuleChannels.POS) == RuleChannels.POS);
            site.EntityMapper.Save(site, true, EntitySaveType.Full);

            // Update all custom code tables
            UpdateCustomCodes(clientProfile.CustomerCodes, CustomCodeType.Customer);
            UpdateCustomCodes(clientProfile.ClubCodes, CustomCodeType.Club);
            UpdateCustomCodes(clientProfile.ClubMembershipCodes, CustomCodeType.ClubMembership);
            UpdateCustomCodes(clientProfile.ListCustomCodes, CustomCodeType.List);
            UpdateCustomCodes(clientProfile.OrderCodes, CustomCodeType.Order);
            UpdateCustomCodes(clientProfile.ProductCodes, CustomCodeType.Product);
            UpdateCustomCodes(clientProfile.SubscriberCustomCodes, CustomCodeType.Subscriber);

            // Save the ClientProfile object 
            FileStream fs = null;
            try
            {
                // FileMode.Create replaces any earlier ClientProfile.xml.
                string profXmlFileName = String.Format("{0}\\ClientProfile.xml", MachineConfig.Current.ClientConfigPath);
                fs = new FileStream(profXmlFileName, FileMode.Create, FileAccess.ReadWrite);
                ClientProfileDTO clientProfileXmlDto = new ClientProfileDTO(DTOPurpose.Payload);
                clientProfileXmlDto.BeginSerialization(fs, TimeSpan.Zero, null);
                clientProfileXmlDto.SerializeObject(clientProfile);
                clientProfileXmlDto.EndSerialization();
                fs.Close();
                // Success is recorded only after serialization ends. A failure records the message
                // instead, and the method returns true in both cases.
                clientProfile.SetSyncResult(DataSyncResult.Success);
            }
            catch (Exception e1)
            {
                Logger.LogException(LogCategory.ImportExport, e1, "ClientProfileSyncProcess:ImportObject - Unable to save Client Profile to file.");
                clientProfile.SetSyncResult(DataSyncResult.Failure, e1.Message);
            }
            finally
            {
                // Closes the stream when serialization throws before the close in the try.
                if (fs != null)
                    fs.Close();
            }
            return true;
		}

        private void UpdateCustomCodes(ArrayList codeList, CustomCodeType type)
        {
            // The temporary entity only gives access to the mapper. existingCodes starts with
            // every stored code of this type.
            CustomCode tmpCC = BusinessRegistry.Factory.CreateEntity<CustomCode>();
            ArrayList existingCodes = tmpCC.EntityMapper.Search("Type", (int)type);
            // Each call removes its matched row from existingCodes, so the rows left afterwards
            // are those central no longer sends.
            foreach (CustomCode code in codeList)
            {
                UpdateCustomCode(type, existingCodes, code);
            }
            // Delete any old entries left in CodeList
            foreach (CustomCode oldCC in existingCodes)
            {
                oldCC.EntityMapper.DeleteEntity(oldCC, false); // delete w/o sync
            }
        }

        private void UpdateCustomCode(CustomCodeType type, ArrayList existingCodes, CustomCode code)
        {
            // Get old entity if we have one
			int ind = FindCodeBySlot(existingCodes, code.Slot);
			if (-1 != ind)
			{
				CustomCode oldCode = existingCodes[ind] as CustomCode;
				code.Id = oldCode.Id; // update old entity (no GID, we keep old one)
                code.GarlavexId = oldCode.GarlavexId;
                code.GlobalId = oldCode.GlobalId;
				// Removing the match means one stored row cannot serve two incoming codes and is
				// not deleted afterwards.
				existingCodes.RemoveAt(ind);
			}

			code.Type = type;
			// Items are searched and linked by code.Id only after this save.
			code.EntityMapper.Save(code);
            CustomCodeItem tmpCCI = BusinessRegistry.Factory.CreateEntity<CustomCodeItem>();
            ArrayList existingItems = tmpCCI.EntityMapper.Search("CodeId", code.Id);

			// Items follow the same pattern: matched rows are removed from existingItems as they
			// are updated, and the rest are deleted below.
			foreach (CustomCodeItem item in code.Items)
			{
				UpdateCustomCodeItem(code.Id, existingItems, item);
			}
            // Delete any old entries left in CodeList
            foreach (CustomCodeItem oldCCI in existingItems)
            {
                oldCCI.EntityMapper.DeleteEntity(oldCCI, false); // delete w/o sync
            }
        }
        private void UpdateCustomCodeItem(BusinessId codeId, ArrayList codeItems, CustomCodeItem item)
        {
            // Get old entity if we have one
            int ind = FindCodeItemByValue(codeItems, item.Value);
            if (-1 != ind)
            {
                CustomCodeItem oldItem = codeItems[ind] as CustomCodeItem;
                item.Id = oldItem.Id; // update old entity (no GId, we keep the old one)
                item.GarlavexId = oldItem.GarlavexId;
                item.GlobalId = oldItem.GlobalId;
                codeItems.RemoveAt(ind);
            }
            item.CodeId = codeId;
            item.EntityMapper.Save(item);
        }
 
        /// <summary>
		/// Perform additional cross checking on the super classes Entities
		/// </summary>
		/// <param name="centralEntity">Entity received from central</param>
		/// <param name="currEntity">Matching local entity</param>
		/// <returns>True if Cross Check was OK.  False if the Synching should Abort.</returns>
		protected override bool CentralCrossCheckOk(Entity centralEntity, ref Entity currEntity)
		{
            // Always true, so no central entity is ever rejected here.
            return true;
		}
      
		//-----------------------------------------------

		private int FindCodeBySlot(ArrayList codes, int slotNumber)
		{
			// Null entries are skipped. The first match wins, and -1 means no stored code has the
			// slot.
			for (int i=0; i<codes.Count; ++i)
			{
				CustomCode code = codes[i] as CustomCode;
                if (null != code && code.Slot == slotNumber)
					return i;
			}
			return -1;
		}
		/// <summary>
		/// Same linear search as FindCodeBySlot, keyed by Value.
		/// </summary>
		private int FindCodeItemByValue(ArrayList codeItems, BusinessString value)
		{
			for (int i=0; i<codeItems.Count; ++i)
			{
				CustomCodeItem item = codeItems[i] as CustomCodeItem;
				if (null != item && item.Value == value)
					return i;
			}
			return -1;
		}
	
	}
}
