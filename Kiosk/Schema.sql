-- The kiosk's local database: one table for each set of EfDbContext. The program runs this at
-- every start, so each table is created only where the file lacks it.
CREATE TABLE IF NOT EXISTS Advertisements (Id integer PRIMARY KEY NOT NULL, AdvertisementType int NOT NULL, Title nvarchar, Description nvarchar, StartDate datetime, EndDate datetime, ScreenSaver bit NOT NULL, HomeScreen bit NOT NULL, FullScreen bit NOT NULL, ShowTitle bit NOT NULL, DataFileGuid nvarchar, LastUpdatedUtc datetime NOT NULL, ProductId int);
CREATE TABLE IF NOT EXISTS Balances (Hash nvarchar PRIMARY KEY NOT NULL, AccountId nvarchar, Amount decimal NOT NULL, Attributes nvarchar, Created datetime NOT NULL, LastUpdated datetime NOT NULL);
CREATE TABLE IF NOT EXISTS Bills (Id integer PRIMARY KEY AUTOINCREMENT NOT NULL, AcceptedDate datetime NOT NULL, Denomination int NOT NULL, CollectionDate datetime, ProcessedDate datetime);
CREATE TABLE IF NOT EXISTS DataFiles (Id nvarchar PRIMARY KEY NOT NULL, Data blob, Created datetime NOT NULL, LastAccessed datetime NOT NULL);
CREATE TABLE IF NOT EXISTS Languages (Id integer PRIMARY KEY AUTOINCREMENT NOT NULL, Code nvarchar, Key nvarchar, Value nvarchar);
CREATE TABLE IF NOT EXISTS Messages (Id integer PRIMARY KEY AUTOINCREMENT NOT NULL, MessageType int NOT NULL, MessageTime datetime NOT NULL, Recipient nvarchar, Subject nvarchar, Body nvarchar, Attachments nvarchar, Sale nvarchar, ProcessedDate datetime);
CREATE TABLE IF NOT EXISTS Middlewares (Id integer PRIMARY KEY AUTOINCREMENT NOT NULL, ReferenceId nvarchar, Type nvarchar, Request nvarchar, Response nvarchar, Duration int NOT NULL, NumAttempts int NOT NULL, Created datetime NOT NULL);
CREATE TABLE IF NOT EXISTS PlanogramSlots (Id integer PRIMARY KEY AUTOINCREMENT NOT NULL, SlotNum int NOT NULL, Active bit NOT NULL, Par int NOT NULL, FillDate datetime NOT NULL, ProductCode nvarchar, Created datetime NOT NULL, LastUpdated datetime NOT NULL);
CREATE TABLE IF NOT EXISTS Products (Id integer PRIMARY KEY AUTOINCREMENT NOT NULL, Code nvarchar, Cost decimal NOT NULL, Name nvarchar, Price decimal NOT NULL,
    TaxID1 nvarchar, TaxName1 nvarchar, Tax1 decimal NOT NULL, TaxRate1 decimal NOT NULL, TaxID2 nvarchar, TaxName2 nvarchar, Tax2 decimal NOT NULL, TaxRate2 decimal NOT NULL,
    TaxID3 nvarchar, TaxName3 nvarchar, Tax3 decimal NOT NULL, TaxRate3 decimal NOT NULL, TaxID4 nvarchar, TaxName4 nvarchar, Tax4 decimal NOT NULL, TaxRate4 decimal NOT NULL,
    Deposit decimal NOT NULL, Fee decimal NOT NULL, Discount decimal NOT NULL, Area nvarchar, Barcodes nvarchar, HotButton nvarchar, TempLock bit NOT NULL, CategoryCode nvarchar, Category nvarchar);
CREATE TABLE IF NOT EXISTS ProductImages (Id integer PRIMARY KEY AUTOINCREMENT NOT NULL, ProductCode nvarchar, MimeType nvarchar, DataFileId nvarchar, ImageType nvarchar, LastUpdated datetime NOT NULL);
CREATE TABLE IF NOT EXISTS Promotions (Id integer PRIMARY KEY AUTOINCREMENT NOT NULL, PromotionCode int NOT NULL, PromotionTypeId int NOT NULL, Title nvarchar, Adjustment decimal, AdjustmentType nvarchar,
    Days nvarchar, StartTime nvarchar, EndTime nvarchar, StartDate datetime, EndDate datetime, LastUpdated datetime NOT NULL, Categories nvarchar);
CREATE TABLE IF NOT EXISTS PromotionProducts (Id integer PRIMARY KEY AUTOINCREMENT NOT NULL, PromotionId int NOT NULL, ProductCode nvarchar, Adjust bit NOT NULL);
CREATE TABLE IF NOT EXISTS Reloads (Id integer PRIMARY KEY AUTOINCREMENT NOT NULL, TransactionId nvarchar, TransactionDate datetime NOT NULL, ReloadAmount decimal NOT NULL, PaymentTypeId int NOT NULL, PaymentTransactionId nvarchar, ProcessedDate datetime);
CREATE TABLE IF NOT EXISTS Sales (Id integer PRIMARY KEY AUTOINCREMENT NOT NULL, TransactionId nvarchar, TransactionDate datetime NOT NULL, TaxTotal decimal NOT NULL, DiscountTotal decimal NOT NULL, FeeTotal decimal NOT NULL,
    DepositTotal decimal NOT NULL, ProductTotal decimal NOT NULL, GrandTotal decimal NOT NULL, TieredPricing bit NOT NULL, PaymentTypeId int NOT NULL, ProcessedDate datetime, BadgeNum nvarchar);
CREATE TABLE IF NOT EXISTS SaleItems (Id integer PRIMARY KEY AUTOINCREMENT NOT NULL, SaleId int NOT NULL REFERENCES Sales (Id) ON DELETE CASCADE, ProductCode nvarchar, ProductName nvarchar, Quantity int NOT NULL, Price decimal NOT NULL, Cost decimal NOT NULL,
    Tax1 decimal NOT NULL, TaxRate1 decimal NOT NULL, TaxId1 nvarchar, TaxName1 nvarchar, Tax2 decimal NOT NULL, TaxRate2 decimal NOT NULL, TaxId2 nvarchar, TaxName2 nvarchar,
    Tax3 decimal NOT NULL, TaxRate3 decimal NOT NULL, TaxId3 nvarchar, TaxName3 nvarchar, Tax4 decimal NOT NULL, TaxRate4 decimal NOT NULL, TaxId4 nvarchar, TaxName4 nvarchar,
    Fee decimal NOT NULL, Deposit decimal NOT NULL, Discount decimal NOT NULL, ScannedBarcode nvarchar, PromotionId int NOT NULL);
CREATE TABLE IF NOT EXISTS Settings (Name nvarchar PRIMARY KEY NOT NULL, Value nvarchar, LocalOnly bit NOT NULL, LastModified datetime NOT NULL);
CREATE TABLE IF NOT EXISTS Stats (Id integer PRIMARY KEY AUTOINCREMENT NOT NULL, Key nvarchar, Value nvarchar, Timeframe int NOT NULL, Created datetime);
CREATE TABLE IF NOT EXISTS Tokens (Id integer PRIMARY KEY AUTOINCREMENT NOT NULL, Value nvarchar, Key nvarchar, ExteralData nvarchar, KeyType nvarchar, Created datetime NOT NULL, LastAccessed datetime NOT NULL);
CREATE TABLE IF NOT EXISTS Transactions (Id integer PRIMARY KEY AUTOINCREMENT NOT NULL, Duration int NOT NULL, NumberOfAttempts int NOT NULL, ReloadTransactionId int NOT NULL, AuthAmount decimal NOT NULL,
    TransactionId nvarchar, TransactionId2 nvarchar, TransactionType nvarchar, TransactionMethod nvarchar, CardSwipeData nvarchar, TransactionData nvarchar, TransactionResult nvarchar, SaleData nvarchar,
    StoredValueInfo nvarchar, ReloadAmount decimal NOT NULL, Barcode nvarchar, Token nvarchar, BadgeNum nvarchar, Status nvarchar, Offline bit NOT NULL, InsufficientFunds bit NOT NULL,
    LastAttempt datetime NOT NULL, TransactionDate datetime NOT NULL);
