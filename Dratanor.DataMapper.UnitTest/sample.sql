-- Sample database for the DataMapper tests (MariaDB / MySQL), loaded by test.sh.
DROP DATABASE IF EXISTS dratanor_sample;
CREATE DATABASE dratanor_sample;
USE dratanor_sample;

CREATE TABLE customers (
  CustomerID CHAR(5) NOT NULL PRIMARY KEY,
  CompanyName VARCHAR(40) NOT NULL
);
CREATE TABLE products (
  ProductID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ProductName VARCHAR(40) NOT NULL,
  UnitPrice DECIMAL(10,2) NULL
);
CREATE TABLE orders (
  OrderID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  CustomerID CHAR(5) NULL,
  EmployeeID INT NULL,
  OrderDate DATETIME NULL,
  FOREIGN KEY (CustomerID) REFERENCES customers (CustomerID)
);
CREATE TABLE `order details` (
  OrderID INT NOT NULL,
  ProductID INT NOT NULL,
  UnitPrice DECIMAL(10,2) NOT NULL,
  Quantity SMALLINT NOT NULL,
  PRIMARY KEY (OrderID, ProductID),
  FOREIGN KEY (OrderID) REFERENCES orders (OrderID),
  FOREIGN KEY (ProductID) REFERENCES products (ProductID)
);

INSERT INTO customers VALUES ('ALFKI', 'Alfreds Futterkiste'), ('ANATR', 'Ana Trujillo Emparedados y helados');
INSERT INTO products VALUES (28, 'Roessle Sauerkraut', 45.60), (39, 'Chartreuse verte', 18.00), (46, 'Spegesild', 12.00);
INSERT INTO orders VALUES (10643, 'ALFKI', 6, '1997-08-25'), (10692, 'ALFKI', 4, '1997-10-03'), (10308, 'ANATR', 7, '1996-09-18');
INSERT INTO `order details` VALUES (10643, 28, 45.60, 15), (10643, 39, 18.00, 21), (10643, 46, 12.00, 2),
  (10692, 39, 18.00, 20), (10308, 46, 12.00, 1);

DELIMITER //
-- A customer with its orders, their lines and products: one row per line.
CREATE VIEW customer_orders AS
  SELECT c.CustomerID, c.CompanyName, o.OrderID, o.EmployeeID, o.OrderDate,
         d.ProductID, d.Quantity, p.ProductName, p.UnitPrice
  FROM customers c
  LEFT JOIN (orders o JOIN `order details` d ON d.OrderID = o.OrderID JOIN products p ON p.ProductID = d.ProductID)
    ON o.CustomerID = c.CustomerID //
-- Ordered for grouping by customer and order.
CREATE PROCEDURE Customers_GetAll()
BEGIN
  SELECT * FROM customer_orders ORDER BY CustomerID, OrderID, ProductID;
END //
CREATE PROCEDURE Customers_GetSingle(IN CustomerID CHAR(5))
BEGIN
  SELECT * FROM customer_orders v WHERE v.CustomerID = CustomerID ORDER BY v.OrderID, v.ProductID;
END //
CREATE PROCEDURE Customers_Insert(IN CustomerID CHAR(5), IN CompanyName VARCHAR(40))
BEGIN
  INSERT INTO customers (CustomerID, CompanyName) VALUES (CustomerID, CompanyName);
END //
CREATE PROCEDURE Customers_Update(IN CustomerID CHAR(5), IN CompanyName VARCHAR(40))
BEGIN
  UPDATE customers SET customers.CompanyName = CompanyName WHERE customers.CustomerID = CustomerID;
END //
CREATE PROCEDURE Customers_Delete(IN CustomerID CHAR(5))
BEGIN
  DELETE FROM customers WHERE customers.CustomerID = CustomerID;
END //
CREATE PROCEDURE Orders_Insert(OUT OrderID INT, IN CustomerID CHAR(5), IN EmployeeID INT, IN OrderDate DATETIME)
BEGIN
  INSERT INTO orders (CustomerID, EmployeeID, OrderDate) VALUES (CustomerID, EmployeeID, OrderDate);
  SET OrderID = LAST_INSERT_ID();
END //
DELIMITER ;
