-- Point-of-sale tables of the store database (the host's own schema, which the connectors only
-- read and write), for the SQL Server stand-in: each table and column that the SQL of the HQ and
-- RMS connectors and the broker's clean-up names. Run on a new database by
-- GARLAVEX.Stubs.SqlServer --seed pos-seed.sql.
CREATE TABLE [dbo].[Item] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, ItemLookupCode nvarchar(25) NOT NULL DEFAULT(''),
    Description nvarchar(30) NOT NULL DEFAULT(''), DepartmentID int NOT NULL DEFAULT(0), CategoryID int NOT NULL DEFAULT(0),
    ItemType int NOT NULL DEFAULT(0), QuantityCommitted float NOT NULL DEFAULT(0))
CREATE TABLE [dbo].[Department] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY)
CREATE TABLE [dbo].[Category] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY)
CREATE TABLE [dbo].[ItemClass] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, DBTimeStamp timestamp)
CREATE TABLE [dbo].[ItemClassComponent] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, DBTimeStamp timestamp)
CREATE TABLE [dbo].[Customer] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, AutoID int NOT NULL DEFAULT(0), HQID int NOT NULL DEFAULT(0),
    AccountNumber nvarchar(20) NOT NULL DEFAULT(''), Address nvarchar(50) NOT NULL DEFAULT(''),
    Address2 nvarchar(50) NOT NULL DEFAULT(''), City nvarchar(50) NOT NULL DEFAULT(''), State nvarchar(20) NOT NULL DEFAULT(''),
    Zip nvarchar(15) NOT NULL DEFAULT(''), Country nvarchar(20) NOT NULL DEFAULT(''), LastUpdated datetime NULL)
CREATE TABLE [dbo].[CustomCaption] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, Style int NOT NULL DEFAULT(0), Caption nvarchar(50) NOT NULL DEFAULT(''))
CREATE TABLE [dbo].[Configuration] (StoreID int NOT NULL DEFAULT(0), NextAutoAccountNumber int NOT NULL DEFAULT(1),
    EnableGlobalCustomers bit NOT NULL DEFAULT(0), DefaultGlobalCustomer bit NOT NULL DEFAULT(0), Options int NOT NULL DEFAULT(0),
    SyncId int NOT NULL DEFAULT(0))
INSERT INTO [Configuration] (StoreID, NextAutoAccountNumber) VALUES (1, 1)
CREATE TABLE [dbo].[HQConfiguration] (NextAutoAccountNumber int NOT NULL DEFAULT(1))
INSERT INTO [HQConfiguration] (NextAutoAccountNumber) VALUES (1)
CREATE TABLE [dbo].[Store] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY)
CREATE TABLE [dbo].[Register] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, CurrentBatchNumber int NOT NULL DEFAULT(0))
CREATE TABLE [dbo].[Cashier] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, Number nvarchar(9) NOT NULL DEFAULT(''), Password nvarchar(10) NOT NULL DEFAULT(''))
CREATE TABLE [dbo].[Tender] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY)
CREATE TABLE [dbo].[ReasonCode] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, DBTimeStamp timestamp)
CREATE TABLE [dbo].[ShippingService] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, DBTimeStamp timestamp)
CREATE TABLE [dbo].[Transaction] (TransactionNumber int IDENTITY(1,1) NOT NULL PRIMARY KEY, RecallType int NOT NULL DEFAULT(0),
    RecallID int NOT NULL DEFAULT(0))
CREATE TABLE [dbo].[TransactionEntry] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, TransactionNumber int NOT NULL DEFAULT(0))
CREATE TABLE [dbo].[TenderEntry] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, TransactionNumber int NOT NULL DEFAULT(0))
CREATE TABLE [dbo].[TaxEntry] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, TransactionNumber int NOT NULL DEFAULT(0))
CREATE TABLE [dbo].[TaxTotals] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, StoreID int NOT NULL DEFAULT(0), TaxID int NOT NULL DEFAULT(0),
    BatchNumber int NOT NULL DEFAULT(0), Date datetime NULL)
CREATE TABLE [dbo].[TenderTotals] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, StoreID int NOT NULL DEFAULT(0), TenderID int NOT NULL DEFAULT(0),
    BatchNumber int NOT NULL DEFAULT(0))
CREATE TABLE [dbo].[DailySales] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, StoreID int NOT NULL DEFAULT(0), Date datetime NULL,
    Type int NOT NULL DEFAULT(0), TypeID int NOT NULL DEFAULT(0), Total money NOT NULL DEFAULT(0))
CREATE TABLE [dbo].[Journal] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, StoreID int NOT NULL DEFAULT(0), Time datetime NULL,
    TransactionType int NOT NULL DEFAULT(0), ReferenceID int NOT NULL DEFAULT(0), CashierID int NOT NULL DEFAULT(0),
    CustomerID int NOT NULL DEFAULT(0), BatchNumber int NOT NULL DEFAULT(0))
CREATE TABLE [dbo].[Order] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY)
CREATE TABLE [dbo].[OrderEntry] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, OrderID int NOT NULL DEFAULT(0), ItemID int NOT NULL DEFAULT(0),
    QuantityOnOrder float NOT NULL DEFAULT(0))
CREATE TABLE [dbo].[OrderHistory] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, StoreID int NOT NULL DEFAULT(0), BatchNumber int NOT NULL DEFAULT(0),
    Date datetime NULL, OrderID int NOT NULL DEFAULT(0), CashierID int NOT NULL DEFAULT(0), TransactionNumber int NOT NULL DEFAULT(0))
CREATE TABLE [dbo].[Shipping] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, TransactionNumber int NOT NULL DEFAULT(0),
    OrderHistoryID int NOT NULL DEFAULT(0), TrackingNumber nvarchar(50) NOT NULL DEFAULT(''))
CREATE TABLE [dbo].[ShipTo] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY)
CREATE TABLE [dbo].[PurchaseOrder] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY)
CREATE TABLE [dbo].[PurchaseOrderEntry] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, PurchaseOrderID int NOT NULL DEFAULT(0),
    ItemID int NOT NULL DEFAULT(0), Price money NOT NULL DEFAULT(0), QuantityReceivedToDate float NOT NULL DEFAULT(0))
CREATE TABLE [dbo].[InventoryTransferLog] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, ItemID int NOT NULL DEFAULT(0), DetailID int NOT NULL DEFAULT(0),
    Quantity float NOT NULL DEFAULT(0), DateTransferred datetime NULL, StoreID int NOT NULL DEFAULT(0), ReferenceID int NOT NULL DEFAULT(0),
    ReasonCodeID int NOT NULL DEFAULT(0), CashierID int NOT NULL DEFAULT(0), Type int NOT NULL DEFAULT(0),
    ReferenceEntryID int NOT NULL DEFAULT(0), Cost money NOT NULL DEFAULT(0), BatchNumber int NOT NULL DEFAULT(0))
-- HQ connector: the columns its table library (HQTables.xml) verifies and its maps and SQL use.
ALTER TABLE [Store] ADD Name nvarchar(30) NOT NULL DEFAULT(''), StoreCode nvarchar(10) NOT NULL DEFAULT('')
ALTER TABLE [Department] ADD Name nvarchar(30) NOT NULL DEFAULT(''), Code nvarchar(17) NOT NULL DEFAULT('')
ALTER TABLE [Category] ADD DepartmentID int NOT NULL DEFAULT(0), Name nvarchar(30) NOT NULL DEFAULT(''), Code nvarchar(17) NOT NULL DEFAULT('')
ALTER TABLE [Item] ADD Price money NOT NULL DEFAULT(0), PriceA money NOT NULL DEFAULT(0), PriceB money NOT NULL DEFAULT(0),
    PriceC money NOT NULL DEFAULT(0), Cost money NOT NULL DEFAULT(0), TaxID int NOT NULL DEFAULT(0), Quantity float NOT NULL DEFAULT(0),
    Inactive bit NOT NULL DEFAULT(0)
CREATE TABLE [dbo].[ItemDynamic] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, ItemID int NOT NULL DEFAULT(0), StoreID int NOT NULL DEFAULT(0),
    TaxID int NOT NULL DEFAULT(0), Quantity float NOT NULL DEFAULT(0), QuantityCommitted float NOT NULL DEFAULT(0),
    Price money NOT NULL DEFAULT(0), PriceA money NOT NULL DEFAULT(0), PriceB money NOT NULL DEFAULT(0), PriceC money NOT NULL DEFAULT(0))
ALTER TABLE [Customer] ADD FirstName nvarchar(30) NOT NULL DEFAULT(''), LastName nvarchar(50) NOT NULL DEFAULT(''),
    Company nvarchar(50) NOT NULL DEFAULT(''), PhoneNumber nvarchar(30) NOT NULL DEFAULT(''), EmailAddress nvarchar(255) NOT NULL DEFAULT(''),
    GlobalCustomer bit NOT NULL DEFAULT(0), PriceLevel smallint NOT NULL DEFAULT(0)
ALTER TABLE [Tender] ADD Description nvarchar(25) NOT NULL DEFAULT(''), Code nvarchar(10) NOT NULL DEFAULT(''), DisplayOrder int NOT NULL DEFAULT(0)
ALTER TABLE [PurchaseOrder] ADD PONumber nvarchar(20) NOT NULL DEFAULT(''), POTitle nvarchar(50) NOT NULL DEFAULT(''),
    StoreID int NOT NULL DEFAULT(0), SupplierID int NOT NULL DEFAULT(0), Status int NOT NULL DEFAULT(0), DatePlaced datetime NULL
ALTER TABLE [PurchaseOrderEntry] ADD ItemDescription nvarchar(30) NOT NULL DEFAULT(''), QuantityOrdered float NOT NULL DEFAULT(0)
INSERT INTO [Store] (Name, StoreCode) VALUES ('Headquarters', 'HQ')
INSERT INTO [Store] (Name, StoreCode) VALUES ('Main Street', 'S01')
-- RMS connector: the columns its table library (RMSTables.xml) verifies and its maps use.
ALTER TABLE [ReasonCode] ADD Code nvarchar(17) NOT NULL DEFAULT(''), Description nvarchar(30) NOT NULL DEFAULT(''), Type int NOT NULL DEFAULT(0)
ALTER TABLE [ShippingService] ADD Code nvarchar(17) NOT NULL DEFAULT(''), Description nvarchar(30) NOT NULL DEFAULT('')
-- RMS connector, its posting of sales orders and its other maps (RMSEntityMaps.xml).
ALTER TABLE [Customer] ADD TotalSales money NOT NULL DEFAULT(0), TotalSavings money NOT NULL DEFAULT(0), TotalVisits int NOT NULL DEFAULT(0),
    LastVisit datetime NULL, AccountBalance money NOT NULL DEFAULT(0), SalesRepID int NOT NULL DEFAULT(0)
ALTER TABLE [Item] ADD LastSold datetime NULL, SupplierID int NOT NULL DEFAULT(0)
ALTER TABLE [ItemClass] ADD ItemLookupCode nvarchar(25) NOT NULL DEFAULT(''), Description nvarchar(30) NOT NULL DEFAULT(''),
    Dimensions int NOT NULL DEFAULT(0)
ALTER TABLE [ItemClassComponent] ADD ItemClassID int NOT NULL DEFAULT(0), ItemID int NOT NULL DEFAULT(0)
ALTER TABLE [Order] ADD StoreID int NOT NULL DEFAULT(0), Time datetime NULL, Comment nvarchar(255) NOT NULL DEFAULT(''),
    CustomerID int NOT NULL DEFAULT(0), ShipToID int NOT NULL DEFAULT(0), Deposit money NOT NULL DEFAULT(0), Tax money NOT NULL DEFAULT(0),
    Total money NOT NULL DEFAULT(0), Taxable bit NOT NULL DEFAULT(0), ReferenceNumber nvarchar(50) NOT NULL DEFAULT(''),
    ShippingChargeOnOrder money NOT NULL DEFAULT(0), ShippingServiceID int NOT NULL DEFAULT(0), Closed bit NOT NULL DEFAULT(0)
ALTER TABLE [OrderEntry] ADD Cost money NOT NULL DEFAULT(0), FullPrice money NOT NULL DEFAULT(0), PriceSource int NOT NULL DEFAULT(0),
    Price money NOT NULL DEFAULT(0), QuantityRTD float NOT NULL DEFAULT(0), Taxable bit NOT NULL DEFAULT(0),
    Description nvarchar(30) NOT NULL DEFAULT(''), Comment nvarchar(255) NOT NULL DEFAULT('')
ALTER TABLE [Transaction] ADD StoreID int NOT NULL DEFAULT(0), BatchNumber int NOT NULL DEFAULT(0), Time datetime NULL,
    CustomerID int NOT NULL DEFAULT(0), CashierID int NOT NULL DEFAULT(0), ShipToID int NOT NULL DEFAULT(0), Total money NOT NULL DEFAULT(0),
    SalesTax money NOT NULL DEFAULT(0), Comment nvarchar(255) NOT NULL DEFAULT(''), ReferenceNumber nvarchar(50) NOT NULL DEFAULT(''),
    Status int NOT NULL DEFAULT(0)
ALTER TABLE [TransactionEntry] ADD StoreID int NOT NULL DEFAULT(0), ItemID int NOT NULL DEFAULT(0), Price money NOT NULL DEFAULT(0),
    FullPrice money NOT NULL DEFAULT(0), Cost money NOT NULL DEFAULT(0), Quantity float NOT NULL DEFAULT(0), SalesTax money NOT NULL DEFAULT(0),
    Taxable bit NOT NULL DEFAULT(0), PriceSource int NOT NULL DEFAULT(0), Comment nvarchar(255) NOT NULL DEFAULT(''),
    DiscountReasonCodeID int NOT NULL DEFAULT(0)
ALTER TABLE [TenderEntry] ADD StoreID int NOT NULL DEFAULT(0), BatchNumber int NOT NULL DEFAULT(0), OrderHistoryID int NOT NULL DEFAULT(0),
    TenderID int NOT NULL DEFAULT(0), Description nvarchar(25) NOT NULL DEFAULT(''), Amount money NOT NULL DEFAULT(0),
    AmountForeign money NOT NULL DEFAULT(0)
ALTER TABLE [TaxEntry] ADD StoreID int NOT NULL DEFAULT(0), TaxID int NOT NULL DEFAULT(0), TransactionEntryID int NOT NULL DEFAULT(0),
    Tax money NOT NULL DEFAULT(0), TaxableAmount money NOT NULL DEFAULT(0)
ALTER TABLE [TaxTotals] ADD Tax money NOT NULL DEFAULT(0)
ALTER TABLE [TenderTotals] ADD Count int NOT NULL DEFAULT(0), Shift money NOT NULL DEFAULT(0), ShiftForeign money NOT NULL DEFAULT(0)
CREATE TABLE [dbo].[Batch] (BatchNumber int IDENTITY(1,1) NOT NULL PRIMARY KEY, StoreID int NOT NULL DEFAULT(0), RegisterID int NOT NULL DEFAULT(0),
    Status int NOT NULL DEFAULT(0), OpeningTime datetime NULL, Sales money NOT NULL DEFAULT(0), Returns money NOT NULL DEFAULT(0),
    Tax money NOT NULL DEFAULT(0), SalesPlusTax money NOT NULL DEFAULT(0), Discounts money NOT NULL DEFAULT(0),
    CostOfGoods money NOT NULL DEFAULT(0), TotalTendered money NOT NULL DEFAULT(0), CustomerCount int NOT NULL DEFAULT(0))
ALTER TABLE [Shipping] ADD ShippingServiceID int NOT NULL DEFAULT(0), Name nvarchar(50) NOT NULL DEFAULT(''), Company nvarchar(50) NOT NULL DEFAULT(''),
    Carrier nvarchar(50) NOT NULL DEFAULT(''), Service nvarchar(50) NOT NULL DEFAULT(''), Charge money NOT NULL DEFAULT(0), DateShipped datetime NULL
CREATE TABLE [dbo].[PhysicalInventory] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, Code nvarchar(17) NOT NULL DEFAULT(''),
    Description nvarchar(30) NOT NULL DEFAULT(''), OpenTime datetime NULL, CloseTime datetime NULL, Status int NOT NULL DEFAULT(0))
CREATE TABLE [dbo].[PhysicalInventoryEntry] (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, PhysicalInventoryID int NOT NULL DEFAULT(0),
    ItemID int NOT NULL DEFAULT(0), QuantityCounted float NOT NULL DEFAULT(0), Price money NOT NULL DEFAULT(0), Cost money NOT NULL DEFAULT(0),
    BinLocation nvarchar(20) NOT NULL DEFAULT(''), LastUpdated datetime NULL)
-- RMS connector: the register map's columns, and the store's first register (its current batch
-- open, as at a store whose register has been opened) and cashier (the ones a user names in the
-- broker's Order Import Settings).
ALTER TABLE [Register] ADD Number int NOT NULL DEFAULT(0), Description nvarchar(30) NOT NULL DEFAULT('')
INSERT INTO [Register] (Number, Description) VALUES (1, 'Register 1')
INSERT INTO [Batch] (RegisterID, OpeningTime) VALUES (1, GETDATE())
UPDATE [Register] SET CurrentBatchNumber = 1 WHERE ID = 1
INSERT INTO [Cashier] (Number, Password) VALUES ('1', '')
