-- Stand-in for the host platform's database: the synchronisation tables, the sync manager's profile
-- tables, the cash profiles and two pumped tables, with seed rows. Rerunnable: it drops what it makes.
-- Names are unquoted (PostgreSQL folds them to lower case), flags are smallint.
drop table if exists DataPumpDirs, DataSyncDirs, SAMgrAction, SAMgrActionFields, CashProfile, Goods, Clients;

create table DataPumpDirs (DirName varchar(64) primary key, PumpDir smallint not null default 0, SourceType smallint not null default 0);
create table DataSyncDirs (DirName varchar(64) primary key, UpdateNum integer);
create table SAMgrAction (ActionID integer primary key, ActionName varchar(255) not null, IsActive smallint not null default 1,
	DelFlag smallint not null default 0, UpdateNum integer not null default 0);
create table SAMgrActionFields (ActionID integer not null, DirName varchar(64) not null, FieldName varchar(64) not null,
	DelFlag smallint not null default 0, UpdateNum integer not null default 0, primary key (ActionID, DirName, FieldName));
create table CashProfile (CashProfileId integer primary key, CashProfileName varchar(100) not null,
	DelFlag smallint not null default 0, UpdateNum integer not null default 0);

-- Pumped tables: each has UpdateNum.
create table Goods (GoodsID integer primary key, GoodsName varchar(100), BarCode varchar(32), Price numeric(12,2),
	DelFlag smallint not null default 0, UpdateNum integer not null default 0);
create table Clients (ClientID integer primary key, ClientName varchar(100), CardNum varchar(32),
	DelFlag smallint not null default 0, UpdateNum integer not null default 0);

insert into DataPumpDirs values ('Clients', 1, 1), ('Goods', 1, 1), ('CashProfile', 0, 1);
insert into DataSyncDirs values ('SAMgrAction', null), ('SAMgrActionFields', null);
insert into CashProfile (CashProfileId, CashProfileName) values (1, 'Касса 1');
