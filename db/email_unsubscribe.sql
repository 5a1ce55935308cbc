-- The table that Unsubscribe reads as SolviVelWeb1_Commerce.dbo.email_unsubscribe.
CREATE SCHEMA IF NOT EXISTS dbo;

CREATE TABLE IF NOT EXISTS dbo.email_unsubscribe (
    service_name varchar(100),
    user_email varchar(255),
    fldDateTime timestamp
);
