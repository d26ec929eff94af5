using System;
using System.Collections;
using System.Data;

using GARLAVEX.RetailFramework;

using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.Data;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.StoreConnector.Processes
{
	/// <summary>
	/// Pushes orphaned Discount Rule Transactions to Central.
	/// All transactions still in the DiscountRuleTransactions table are with customers for which 
	/// a transaction processing via DiscountTransaction.UpdateLoyaltyData failed
	/// or in which case a transaction was from the current register sign-on batch.
	/// This process pushes the transactions in FIFO order in attempts to process the data.
	/// </summary>
	public class ProcessDiscountTransactions : BusinessProcess
	{
		private const int MaxCentralTries = 3;

		private CentralProtocol _central;
		private DataSet _dsCustomerIds;

		public ProcessDiscountTransactions( CentralProtocol central )
		{
			_central = central;
		}

		#region BusinessProcess Implementation

		public override bool IsProcessReady()
		{
			DiscountRuleTransaction transAction = new DiscountRuleTransaction();

			_dsCustomerIds = transAction.GetNewTransactionCustomers();

			if( _dsCustomerIds == null || _dsCustomerIds.Tables.Count == 0 || _dsCustomerIds.Tables[ 0 ].Rows.Count == 0 )
			{					
				return false;
			}
			
			return true;
		}
		public override void Execute()
		{
			DiscountRuleTransaction transAction = new DiscountRuleTransaction();

			if( _dsCustomerIds == null )
			{
				_dsCustomerIds = transAction.GetNewTransactionCustomers();
			}

			if( _dsCustomerIds == null || _dsCustomerIds.Tables.Count == 0 || _dsCustomerIds.Tables[ 0 ].Rows.Count == 0 )
			{					
				return;
			}

			CDiscountTransIn discounTransIn = new CDiscountTransIn();

			//Set the webservice data
			VSFStatus current = VSFStatus.GetCurrent();
			discounTransIn.SiteID = current.SiteId;
			discounTransIn.SiteKey = current.SiteKey;
			discounTransIn.AccessKey = current.AccessKey;

			foreach( DataRow drCustomer in _dsCustomerIds.Tables[ 0 ].Rows )
			{
				BusinessId customerId = new BusinessId( (int)drCustomer[ "CustomerId" ] );
				int custGarlavexId = (int)drCustomer[ "CustomerGarlavexId" ];
			
				//Get the transactions for each customer
				DataSet dsCustomerTrans = transAction.GetCustomerTransactions( customerId );

				if( dsCustomerTrans == null || dsCustomerTrans.Tables.Count == 0 || dsCustomerTrans.Tables[ 0 ].Rows.Count == 0 )
				{
					continue;
				}

				discounTransIn.CustomerID = custGarlavexId;

				ArrayList alTransItems = new ArrayList();
				
				//Build the actions for the webservice
				foreach( DataRow dr in dsCustomerTrans.Tables[ 0 ].Rows )
				{
					CItemTrans trans = new CItemTrans();

					//Action and ItemID
					DiscountTransAction action = (DiscountTransAction)Enum.ToObject( typeof(DiscountTransAction), Convert.ToInt32( dr[ "Action" ] ) ); //Action is an Int column
					trans.Timestamp = ((DateTime)dr[ "Created" ]).ToString( "MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture );
					trans.Action = action.ToString(); //We send the Action as string
					if( action == DiscountTransAction.Earn || action == DiscountTransAction.Void ) //Only set the ItemID for Earn and Void transactions
					{
						trans.ItemID = (int)dr[ "ProductGarlavexId" ];	//The product GARLAVEX ID there must be the product ID in Central
					} else {
						trans.ItemID = 0;
					}
				
					decimal amount = (decimal)dr[ "Amount" ];				
					trans.Value = amount;
					
					alTransItems.Add( trans );
				}

				if( alTransItems.Count == 0 )
				{
					continue;
				}
	
				discounTransIn.ItemTrans = new CItemTrans[ alTransItems.Count ];
				alTransItems.CopyTo( discounTransIn.ItemTrans );

				Central webService = GlobalRegistry.GetCentralWebService();

				//Try to push them at Central
				CDiscountTransOut discounTransOut = webService.DiscountTrans( discounTransIn );

				if( discounTransOut == null )
				{
					throw new VSFException( VSFLayer.ObjectAndDataAccess, "Central DiscountTrans webservice failed.  Returned NULL.  The transactions will be tried later." );
				}

				//Handle the response from Central
				switch( discounTransOut.ResultCode )
				{
					case CTRLResult.Success:
					{
						DeleteCustomerDiscountTrans( dsCustomerTrans );
						break;
					}
					case CTRLResult.DataErr:
					{
						Logger.LogError( LogCategory.DataIntegrity, "ProcessDiscountTransactions.Execute", "Central Failed DiscountTrans Process for Customer={0}",custGarlavexId.ToString() );
						FailCustomerDiscountTrans( dsCustomerTrans );
						break;
					}
					default:
					{
						throw new VSFException( VSFLayer.ObjectAndDataAccess, string.Format( "Central DiscountTrans webservice returned a general error. ResultCode={0}", discounTransOut.ResultCode.ToString() ) );
					}
				}					
			}
		}

		#endregion

		#region Process Transactions

		protected void DeleteCustomerDiscountTrans( DataSet dsCustomerTrans )
		{
			foreach( DataRow dr in dsCustomerTrans.Tables[ 0 ].Rows )
			{
				DiscountRuleTransaction transAction = (DiscountRuleTransaction)new DiscountRuleTransaction();

				if( transAction.Load( new BusinessId( (int)dr[ "Id" ] ) ) == true )
				{
					transAction.EntityMapper.DeleteEntity( transAction, false );
				}
			}
		}
		protected void FailCustomerDiscountTrans( DataSet dsCustomerTrans )
		{
			foreach( DataRow dr in dsCustomerTrans.Tables[ 0 ].Rows )
			{
				DiscountRuleTransaction transAction = (DiscountRuleTransaction)new DiscountRuleTransaction();

				if( transAction.Load( new BusinessId( (int)dr[ "Id" ] ) ) == true )
				{
					transAction.CentralTries += 1;
					if( transAction.CentralTries > MaxCentralTries )
					{
						transAction.CentralFailed = true;
					}
					transAction.EntityMapper.Save( transAction, false, EntitySaveType.Full );
				}
			}
		}

		#endregion
	}
}
