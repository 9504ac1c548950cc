#!/usr/bin/env bash
# Stand-in for the database catalog that Integrity reads (InfoSchema.TABLES and
# InfoSchema.COLUMNS with TABLE_SCHEMA IS NULL, as a server without schemas lists its tables).
# It starts the MariaDB server of this machine, creates the database and user that
# TATTVA_DB_CONNECTION names by default (tattva/tattva on localhost, database tattva), and the
# database InfoSchema whose views TABLES and COLUMNS show the tables and columns of the
# connected database (DATABASE()) with TABLE_SCHEMA NULL, and whose view SCHEMATA lists the
# databases the user can see (a schema is a database of that name).
set -euo pipefail

if ! mariadb-admin ping >/dev/null 2>&1; then
   service mariadb start >/dev/null
fi
for i in $(seq 1 30); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done

mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS tattva;
CREATE USER IF NOT EXISTS 'tattva'@'localhost' IDENTIFIED BY 'tattva';
CREATE USER IF NOT EXISTS 'tattva'@'127.0.0.1' IDENTIFIED BY 'tattva';
GRANT ALL ON tattva.* TO 'tattva'@'localhost';
GRANT ALL ON tattva.* TO 'tattva'@'127.0.0.1';
CREATE DATABASE IF NOT EXISTS InfoSchema;
CREATE OR REPLACE SQL SECURITY INVOKER VIEW InfoSchema.TABLES AS
   SELECT NULL AS TABLE_SCHEMA, TABLE_NAME
   FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE();
CREATE OR REPLACE SQL SECURITY INVOKER VIEW InfoSchema.COLUMNS AS
   SELECT NULL AS TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, ORDINAL_POSITION, COLUMN_DEFAULT,
      IS_NULLABLE, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE
   FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE();
CREATE OR REPLACE SQL SECURITY INVOKER VIEW InfoSchema.SCHEMATA AS
   SELECT SCHEMA_NAME FROM information_schema.SCHEMATA;
GRANT SELECT ON InfoSchema.* TO 'tattva'@'localhost';
GRANT SELECT ON InfoSchema.* TO 'tattva'@'127.0.0.1';
SQL
