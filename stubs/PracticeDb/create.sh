#!/bin/sh
# Stand-in for installing the Vega practice software: builds its database (vega.sql) as DIR/vega.db and prints
# the ODBC connection string the desktop program finds it by:  export LANNOTIX_VEGA_DB="$(sh create.sh DIR)"
set -e
mkdir -p "$1"
rm -f "$1/vega.db"
sqlite3 "$1/vega.db" < "$(dirname "$0")/vega.sql"
echo "Driver=SQLite3;Database=$(cd "$1" && pwd)/vega.db"
