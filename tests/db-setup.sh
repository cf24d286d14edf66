#!/usr/bin/env bash
# Installs and starts a local MariaDB server for the database tests (Db/DbAdapter), and creates
# their database and user, reachable on 127.0.0.1. Idempotent; runs as root on Debian.
# The tests read MELMEVAN_DB_HOST/PORT/USER/PASSWORD/NAME (defaults below).
set -e
DB_NAME="${MELMEVAN_DB_NAME:-melmevan_test}"
DB_USER="${MELMEVAN_DB_USER:-melmevan}"
DB_PASSWORD="${MELMEVAN_DB_PASSWORD:-melmevan}"

if ! command -v mariadbd >/dev/null 2>&1 && ! command -v mysqld >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi

if ! mysqladmin ping --silent >/dev/null 2>&1; then
  mkdir -p /run/mysqld
  chown mysql:mysql /run/mysqld 2>/dev/null || true
  (mysqld_safe --bind-address=127.0.0.1 >/dev/null 2>&1 &)
  for i in $(seq 1 60); do
    mysqladmin ping --silent >/dev/null 2>&1 && break
    sleep 1
  done
fi
mysqladmin ping --silent >/dev/null

mysql -u root <<SQL
CREATE DATABASE IF NOT EXISTS \`${DB_NAME}\`;
CREATE USER IF NOT EXISTS '${DB_USER}'@'127.0.0.1' IDENTIFIED BY '${DB_PASSWORD}';
CREATE USER IF NOT EXISTS '${DB_USER}'@'localhost' IDENTIFIED BY '${DB_PASSWORD}';
GRANT ALL PRIVILEGES ON \`${DB_NAME}\`.* TO '${DB_USER}'@'127.0.0.1';
GRANT ALL PRIVILEGES ON \`${DB_NAME}\`.* TO '${DB_USER}'@'localhost';
FLUSH PRIVILEGES;
SQL
echo "MariaDB ready: ${DB_NAME} on 127.0.0.1"
