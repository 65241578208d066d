#!/usr/bin/env bash
# Starts the program here, on 127.0.0.1, against the stand-ins in this folder: the SQLite
# database made from schema.sqlite.sql when it is not there yet, and Debian's aiosmtpd as the
# mail server, which prints each mail it receives.
set -e
cd "$(dirname "$0")/.."
mkdir -p run
[ -f run/scada.db ] || python3 -c "import sqlite3; sqlite3.connect('run/scada.db').executescript(open('stubs/schema.sqlite.sql').read())"

/usr/bin/python3 -c "import aiosmtpd" 2>/dev/null || apt-get install -y python3-aiosmtpd
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 &
trap 'kill $(jobs -p) 2>/dev/null' EXIT

export DatabaseProvider=Sqlite
export ConnectionStrings__SCADAConnection="Data Source=$PWD/run/scada.db"
export Smtp__Host=127.0.0.1 Smtp__Port=2525
export ASPNETCORE_ENVIRONMENT=Development
cd src
dotnet run --no-launch-profile --urls "http://127.0.0.1:${PORT:-5000}"
