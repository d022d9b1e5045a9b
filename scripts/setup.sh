#!/usr/bin/env bash
# Installs what SGU needs from Debian, starts MariaDB and makes the databases sgu (program) and sgu_test (tests).
set -euo pipefail
cd "$(dirname "$0")/.."

need=""
for p in mono-runtime mono-devel libmono-system-windows-forms4.0-cil libmono-system-data4.0-cil xvfb xauth mariadb-server; do
  dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q $need
fi

if ! mysqladmin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mysqld_safe >/dev/null 2>&1 &)
  for i in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi

for db in sgu sgu_test; do
  mysql -uroot -e "CREATE DATABASE IF NOT EXISTS $db CHARACTER SET utf8mb4;
    CREATE USER IF NOT EXISTS 'sgu'@'localhost' IDENTIFIED BY 'sgu';
    CREATE USER IF NOT EXISTS 'sgu'@'127.0.0.1' IDENTIFIED BY 'sgu';
    GRANT ALL ON $db.* TO 'sgu'@'localhost';
    GRANT ALL ON $db.* TO 'sgu'@'127.0.0.1';"
  mysql -uroot --default-character-set=utf8mb4 "$db" < db/schema.sql
done
