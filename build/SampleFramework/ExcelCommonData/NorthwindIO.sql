-- The Northwind data samples 133 and 058 query, in its plainest form: only the tables and columns their
-- queries name, a few rows each (Order Subtotals and Invoices, views in the full database, are tables here).
-- NorthwindIO.sdf is this script run by sqlite3: sqlite3 NorthwindIO.sdf < NorthwindIO.sql
CREATE TABLE Orders (OrderID int PRIMARY KEY, CustomerID nvarchar(5), OrderDate datetime, ShippedDate datetime);
CREATE TABLE [Order Subtotals] (OrderID int PRIMARY KEY, Subtotal money);
CREATE TABLE Invoices (ShipName nvarchar(40), ShipAddress nvarchar(60), ShipCity nvarchar(15), ShipRegion nvarchar(15),
  ShipPostalCode nvarchar(10), ShipCountry nvarchar(15), CustomerID nvarchar(5), [Customers.CompanyName] nvarchar(40),
  Address nvarchar(60), City nvarchar(15), Region nvarchar(15), PostalCode nvarchar(10), Country nvarchar(15),
  OrderID int, OrderDate datetime, ProductName nvarchar(40), Quantity smallint, UnitPrice money, Discount real,
  ExtendedPrice money);
INSERT INTO Orders VALUES (10248, 'VINET', '1996-07-04 00:00:00', '1996-07-16 00:00:00');
INSERT INTO Invoices VALUES ('Vins et alcools Chevalier', '59 rue de lAbbaye', 'Reims', NULL, '51100', 'France', 'VINET', 'Vins et alcools Chevalier', '59 rue de lAbbaye', 'Reims', NULL, '51100', 'France', 10248, '1996-07-04 00:00:00', 'Queso Cabrales', 12, 14.0, 0.0, 168.0);
INSERT INTO Invoices VALUES ('Vins et alcools Chevalier', '59 rue de lAbbaye', 'Reims', NULL, '51100', 'France', 'VINET', 'Vins et alcools Chevalier', '59 rue de lAbbaye', 'Reims', NULL, '51100', 'France', 10248, '1996-07-04 00:00:00', 'Singaporean Hokkien Fried Mee', 10, 9.8, 0.0, 98.0);
INSERT INTO [Order Subtotals] VALUES (10248, 266.0);
INSERT INTO Orders VALUES (10249, 'TOMSP', '1996-07-05 00:00:00', '1996-07-10 00:00:00');
INSERT INTO Invoices VALUES ('Toms Spezialitaeten', 'Luisenstr. 48', 'Muenster', NULL, '44087', 'Germany', 'TOMSP', 'Toms Spezialitaeten', 'Luisenstr. 48', 'Muenster', NULL, '44087', 'Germany', 10249, '1996-07-05 00:00:00', 'Tofu', 9, 18.6, 0.0, 167.4);
INSERT INTO Invoices VALUES ('Toms Spezialitaeten', 'Luisenstr. 48', 'Muenster', NULL, '44087', 'Germany', 'TOMSP', 'Toms Spezialitaeten', 'Luisenstr. 48', 'Muenster', NULL, '44087', 'Germany', 10249, '1996-07-05 00:00:00', 'Manjimup Dried Apples', 40, 42.4, 0.0, 1696.0);
INSERT INTO [Order Subtotals] VALUES (10249, 1863.4);
INSERT INTO Orders VALUES (10250, 'HANAR', '1996-10-08 00:00:00', '1996-10-12 00:00:00');
INSERT INTO Invoices VALUES ('Hanari Carnes', 'Rua do Paco, 67', 'Rio de Janeiro', 'RJ', '05454-876', 'Brazil', 'HANAR', 'Hanari Carnes', 'Rua do Paco, 67', 'Rio de Janeiro', 'RJ', '05454-876', 'Brazil', 10250, '1996-10-08 00:00:00', 'Jacks New England Clam Chowder', 10, 7.7, 0.0, 77.0);
INSERT INTO Invoices VALUES ('Hanari Carnes', 'Rua do Paco, 67', 'Rio de Janeiro', 'RJ', '05454-876', 'Brazil', 'HANAR', 'Hanari Carnes', 'Rua do Paco, 67', 'Rio de Janeiro', 'RJ', '05454-876', 'Brazil', 10250, '1996-10-08 00:00:00', 'Louisiana Fiery Hot Pepper Sauce', 15, 16.8, 0.15, 214.2);
INSERT INTO [Order Subtotals] VALUES (10250, 291.2);
INSERT INTO Orders VALUES (10251, 'VICTE', '1997-02-10 00:00:00', '1997-02-18 00:00:00');
INSERT INTO Invoices VALUES ('Victuailles en stock', '2, rue du Commerce', 'Lyon', NULL, '69004', 'France', 'VICTE', 'Victuailles en stock', '2, rue du Commerce', 'Lyon', NULL, '69004', 'France', 10251, '1997-02-10 00:00:00', 'Gustafs Knaeckebroed', 6, 16.8, 0.05, 95.76);
INSERT INTO Invoices VALUES ('Victuailles en stock', '2, rue du Commerce', 'Lyon', NULL, '69004', 'France', 'VICTE', 'Victuailles en stock', '2, rue du Commerce', 'Lyon', NULL, '69004', 'France', 10251, '1997-02-10 00:00:00', 'Ravioli Angelo', 15, 15.6, 0.05, 222.3);
INSERT INTO [Order Subtotals] VALUES (10251, 318.06);
INSERT INTO Orders VALUES (10252, 'SUPRD', '1997-05-09 00:00:00', '1997-06-11 00:00:00');
INSERT INTO Invoices VALUES ('Supremes delices', 'Boulevard Tirou, 255', 'Charleroi', NULL, 'B-6000', 'Belgium', 'SUPRD', 'Supremes delices', 'Boulevard Tirou, 255', 'Charleroi', NULL, 'B-6000', 'Belgium', 10252, '1997-05-09 00:00:00', 'Sir Rodneys Marmalade', 40, 64.8, 0.05, 2462.4);
INSERT INTO Invoices VALUES ('Supremes delices', 'Boulevard Tirou, 255', 'Charleroi', NULL, 'B-6000', 'Belgium', 'SUPRD', 'Supremes delices', 'Boulevard Tirou, 255', 'Charleroi', NULL, 'B-6000', 'Belgium', 10252, '1997-05-09 00:00:00', 'Geitost', 25, 2.0, 0.05, 47.5);
INSERT INTO [Order Subtotals] VALUES (10252, 2509.9);
INSERT INTO Orders VALUES (10253, 'HANAR', '1998-05-06 00:00:00', NULL);
INSERT INTO Invoices VALUES ('Hanari Carnes', 'Rua do Paco, 67', 'Rio de Janeiro', 'RJ', '05454-876', 'Brazil', 'HANAR', 'Hanari Carnes', 'Rua do Paco, 67', 'Rio de Janeiro', 'RJ', '05454-876', 'Brazil', 10253, '1998-05-06 00:00:00', 'Gorgonzola Telino', 20, 10.0, 0.0, 200.0);
INSERT INTO [Order Subtotals] VALUES (10253, 200.0);
