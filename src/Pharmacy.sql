-- The pharmacy database that the reports read: every table and column that their queries use.
-- Price, money, count and discount columns are DOUBLE; dates are DATETIME, kept as
-- 'yyyy-MM-dd HH:mm:ss'.

-- Codes and names of categories (FL), units (DW), manufacturers (SC), suppliers (GY), dosage
-- forms (JX), origins (CD), contact shops (WL), pay ways (JS), stores (CK) and price types (JG),
-- for Western (MdsType X) and Chinese (Z) medicine and for both (C).
CREATE TABLE BaseInfo (Code TEXT, Name TEXT, MdsType TEXT, NodeType TEXT);

CREATE TABLE Consumption (ID TEXT PRIMARY KEY, PayDate DATETIME, Cost DOUBLE, RealPay DOUBLE, Worker TEXT);
CREATE TABLE ConsumptionPay (ConsumptionID TEXT, PayWay TEXT, Pay DOUBLE);

CREATE TABLE Retail (ConsumptionID TEXT, BarCode TEXT, InStorageDate DATETIME, UnitCode TEXT, PriceCode TEXT,
  [Count] DOUBLE, InPrice DOUBLE, OutPrice DOUBLE, Discount DOUBLE, RetailDate DATETIME);
CREATE TABLE RetailChs (ConsumptionID TEXT, ChsMdcID TEXT, InStorageDate DATETIME, UnitCode TEXT, PriceCode TEXT,
  [Count] DOUBLE, InPrice DOUBLE, OutPrice DOUBLE, Discount DOUBLE, RetailDate DATETIME);

CREATE TABLE MdcRoom (BarCode TEXT PRIMARY KEY, Name TEXT, TypeCode TEXT, ChsCode TEXT, UnitCode TEXT, LicenseTitle TEXT,
  Standards TEXT, ProductionFactoryCode TEXT, DrugFormCode TEXT, WorkMoney DOUBLE, IsUnSell INTEGER);
CREATE TABLE MdcBatch (BarCode TEXT, BatchNumber TEXT, SupplyFactoryCode TEXT, [Count] DOUBLE,
  ProductionDate DATETIME, EffectiveDate DATETIME, InStorageDate DATETIME);
CREATE TABLE MdcChsRoom (ID TEXT PRIMARY KEY, Name TEXT, TypeCode TEXT, ChsCode TEXT, UnitCode TEXT, Standards TEXT,
  ProductionAreaCode TEXT, MinStorage DOUBLE, MaxStorage DOUBLE, IsUnSell INTEGER);
CREATE TABLE MdcChsBatch (ID TEXT, SupplyFactoryCode TEXT, PriceCode TEXT, [Count] DOUBLE, InPrice DOUBLE,
  OutPrice DOUBLE, InStorageDate DATETIME);

-- Purchases; a code ending in * is a split package, dated by InDate.
CREATE TABLE InStorageHistory (BarCode TEXT, Name TEXT, TypeCode TEXT, UnitCode TEXT, LicenseTitle TEXT, Standards TEXT,
  ProductionFactoryCode TEXT, SupplyFactoryCode TEXT, DrugFormCode TEXT, BatchNumber TEXT, [Count] DOUBLE,
  ProductionDate DATETIME, EffectiveDate DATETIME, InStorageDate DATETIME, InDate DATETIME, Worker TEXT);
CREATE TABLE InChsStorageHistory (ChsMdcID TEXT, Name TEXT, TypeCode TEXT, UnitCode TEXT, Standards TEXT,
  ProductionAreaCode TEXT, SupplyFactoryCode TEXT, [Count] DOUBLE, InStorageDate DATETIME, InDate DATETIME, Worker TEXT);

CREATE TABLE MdcMaintenance (BarCode TEXT, BatchNumber TEXT, InStorageDate DATETIME, MaintenanceDate DATETIME,
  MaintenancePerson TEXT, MaintenanceCount DOUBLE, MaintenanceInfo TEXT, [Memo] TEXT);
CREATE TABLE MdcChsMaintenance (ChsMdcID TEXT, InStorageDate DATETIME, MaintenanceDate DATETIME,
  MaintenancePerson TEXT, MaintenanceCount DOUBLE, MaintenanceInfo TEXT, [Memo] TEXT);

CREATE TABLE OutContactShop (ConsumptionID TEXT, ContactShopCode TEXT);
CREATE TABLE GuideRecord (ConsumptionID TEXT, Guider TEXT);
CREATE TABLE UserInfo (ID TEXT PRIMARY KEY, Name TEXT);
CREATE TABLE ReturnedMedicine (ConsumptionID TEXT, BarCode TEXT, UnitCode TEXT, [Count] DOUBLE, OutPrice DOUBLE,
  Discount DOUBLE, PayWay TEXT, RetailDate DATETIME, RetailWorker TEXT, ReturnDate DATETIME, ReturnWorker TEXT, Reason TEXT);
CREATE TABLE RegisterPrescribe (ConsumptionID TEXT, Sex INTEGER);
