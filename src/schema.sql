-- The trivia database's tables, in the column order that the program reads and adds rows in.
CREATE TABLE IF NOT EXISTS Users (
  customers_id INT NOT NULL PRIMARY KEY,
  customers_email_address VARCHAR(255),
  customers_password VARCHAR(255),
  customers_firstname VARCHAR(255),
  customers_lastname VARCHAR(255),
  customers_company_name VARCHAR(255),
  customers_city VARCHAR(255),
  customers_state VARCHAR(255),
  customers_zip VARCHAR(255),
  customers_country VARCHAR(255),
  customers_telephone VARCHAR(255),
  customers_fax VARCHAR(255),
  customers_package INT,
  customers_status INT
);
CREATE TABLE IF NOT EXISTS Topics (
  TriviaID INT NOT NULL PRIMARY KEY,
  TriviaTopic VARCHAR(255),
  TopicDesc VARCHAR(255),
  TopicRoundCount INT,
  TopicCost DECIMAL(10,2)
);
CREATE TABLE IF NOT EXISTS TopicSets (
  TriviaSetID INT NOT NULL,
  TriviaID INT NOT NULL,
  PRIMARY KEY (TriviaSetID, TriviaID)
);
CREATE TABLE IF NOT EXISTS TopicPurchases (
  TriviaSetID INT NOT NULL,
  CustomerID INT NOT NULL,
  TransactionID INT UNSIGNED NOT NULL,
  PRIMARY KEY (TriviaSetID, CustomerID, TransactionID)
);
CREATE TABLE IF NOT EXISTS Transactions (
  id INT UNSIGNED NOT NULL PRIMARY KEY,
  customers_id INT UNSIGNED,
  auth_code VARCHAR(255),
  trx_id VARCHAR(255),
  invoice_num VARCHAR(255),
  description VARCHAR(255),
  amount VARCHAR(255),
  last_four VARCHAR(255),
  date DATETIME
);
