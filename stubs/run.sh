#!/usr/bin/env bash
# Starts the program here, on 127.0.0.1, against the stand-ins in this folder: the SQLite
# database made from schema.sqlite.sql when it is not there yet.
set -e
cd "$(dirname "$0")/.."
mkdir -p run
[ -f run/scada.db ] || python3 -c "import sqlite3; sqlite3.connect('run/scada.db').executescript(open('stubs/schema.sqlite.sql').read())"

export DatabaseProvider=Sqlite
export ConnectionStrings__SCADAConnection="Data Source=$PWD/run/scada.db"
export ASPNETCORE_ENVIRONMENT=Development
cd src
exec dotnet run --no-launch-profile --urls "http://127.0.0.1:${PORT:-5000}"
