#!/usr/bin/env bash
# Starts the program here, on 127.0.0.1, against the stand-ins: the SQLite database made from
# schema.sqlite.sql when it is not there yet, Debian's aiosmtpd as the mail server (port 2525),
# the SIM7600 modem stand-in on /tmp/sim7600 and a Modbus TCP device stand-in on port 5020 whose
# holding registers 0 and 1 hold 215 and 400 and input register 0 holds 1234. Each prints what it
# receives.
set -e
cd "$(dirname "$0")/.."
mkdir -p run
[ -f run/scada.db ] || python3 -c "import sqlite3; sqlite3.connect('run/scada.db').executescript(open('stubs/schema.sqlite.sql').read())"

/usr/bin/python3 -c "import aiosmtpd, pymodbus" 2>/dev/null || { apt-get update -qq && apt-get install -y python3-aiosmtpd python3-pymodbus; }
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 &
/usr/bin/python3 stubs/sim7600.py /tmp/sim7600 &
/usr/bin/python3 stubs/modbus_device.py 5020 --holding 215 400 --input 1234 &
trap 'kill $(jobs -p) 2>/dev/null' EXIT

export DatabaseProvider=Sqlite
export ConnectionStrings__SCADAConnection="Data Source=$PWD/run/scada.db"
export Smtp__Host=127.0.0.1 Smtp__Port=2525
export ASPNETCORE_ENVIRONMENT=Development
cd src
dotnet run --no-launch-profile --urls "http://127.0.0.1:${PORT:-5000}"
