#!/bin/bash
# Sets up the local PostgreSQL that stands in for the SQL Server host: as root on Debian, it
# installs PostgreSQL, unixODBC and psqlODBC if missing, starts the cluster, creates the login
# role and the database solvivelweb1_commerce and loads the schema. It can be run again.
set -e
cd "$(dirname "$0")"

if ! dpkg -s postgresql unixodbc odbc-postgresql > /dev/null 2>&1
then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql unixodbc odbc-postgresql
fi
service postgresql start

psql_admin()
{
    runuser -u postgres -- psql -v ON_ERROR_STOP=1 -tAc "$1"
}
[ -n "$(psql_admin "SELECT 1 FROM pg_roles WHERE rolname = 'unsubscribe'")" ] ||
    psql_admin "CREATE ROLE unsubscribe LOGIN PASSWORD 'unsubscribe'"
[ -n "$(psql_admin "SELECT 1 FROM pg_database WHERE datname = 'solvivelweb1_commerce'")" ] ||
    psql_admin "CREATE DATABASE solvivelweb1_commerce OWNER unsubscribe"

PGPASSWORD=unsubscribe PGOPTIONS="-c client_min_messages=warning" psql -v ON_ERROR_STOP=1 -q -h 127.0.0.1 -U unsubscribe -d solvivelweb1_commerce -f email_unsubscribe.sql
