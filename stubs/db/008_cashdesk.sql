-- Stand-in for the cash desk's tables that the domain stand-in reads (CashDeskDomainService, Cashier):
-- cashiers, goods (piece or weight, price in roubles) and discount cards, with seed rows. Rerunnable.
drop table if exists Cashier, Article, DiscountCard;

create table Cashier (CashierID integer primary key, CashierName varchar(100) not null, Password varchar(50) not null,
	SareaID integer not null, DelFlag smallint not null default 0);
create table Article (ArticleID integer primary key, ArticleName varchar(100) not null, BarCode varchar(32) not null unique,
	Price numeric(12,2) not null, IsWeight smallint not null default 0, RestrictedAge integer not null default 0,
	AdditionCount integer not null default 0, DelFlag smallint not null default 0);
create table DiscountCard (CardCode varchar(32) primary key, ClientID integer not null, ClientName varchar(100) not null,
	BonusSum numeric(12,2) not null default 0, DiscountPercent numeric(5,2) not null default 0, DelFlag smallint not null default 0);

insert into Cashier values (1, 'Иванова А.А.', '1234', 1, 0);
insert into Article (ArticleID, ArticleName, BarCode, Price, IsWeight, RestrictedAge) values
	(1, 'Молоко 1л', '4601234567890', 89.90, 0, 0),
	(2, 'Хлеб пшеничный', '4600000000011', 45.50, 0, 0),
	(3, 'Яблоки', '2100000000019', 129.00, 1, 0),
	(4, 'Пиво светлое', '4600000000028', 99.00, 0, 18);
insert into DiscountCard values ('7770001', 1, 'Петров П.П.', 150.00, 5.00, 0);
