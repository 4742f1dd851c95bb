-- Sample schema for the SPGen tests (MariaDB / MySQL), loaded by test.sh.
DROP DATABASE IF EXISTS spgen_sample;
CREATE DATABASE spgen_sample;
USE spgen_sample;
CREATE TABLE category (id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, title VARCHAR(40) NOT NULL);
CREATE TABLE customer (id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, name VARCHAR(40) NOT NULL);
CREATE TABLE product (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  category_id INT NOT NULL,
  name VARCHAR(40) NOT NULL,
  price DECIMAL(10,2) NULL,
  added DATETIME NULL,
  FOREIGN KEY (category_id) REFERENCES category (id)
);
CREATE TABLE supplier (id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, name VARCHAR(40) NOT NULL);
CREATE VIEW product_list AS SELECT p.name, c.title FROM product p JOIN category c ON c.id = p.category_id;
INSERT INTO category (title) VALUES ('Beverages'), ('Condiments');
-- A same-named table in another database; Step4 reads none of its columns or keys.
DROP DATABASE IF EXISTS spgen_other;
CREATE DATABASE spgen_other;
CREATE TABLE spgen_other.product (name VARCHAR(40) NOT NULL PRIMARY KEY, note VARCHAR(40) NOT NULL);
