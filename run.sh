#!/bin/bash
# bash run.sh        starts the program with its stand-ins (SQL Server, SMTP), on $DISPLAY
# bash run.sh test   installs what is missing, builds, and runs the tests under Xvfb
set -e
cd "$(dirname "$0")"
missing=$(for p in mono-complete xvfb libgdiplus sqlite3; do dpkg -s $p >/dev/null 2>&1 || echo $p; done)
if [ -n "$missing" ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi
mkdir -p data
database=data/traceability.db
if [ "$1" = test ]; then database=data/test.db; rm -f $database; fi
export SMTP_OUTPUT=$PWD/data/smtp.txt MONO_IOMAP=all PERCURSOSGP100=$PWD/stubs/Erp/bin/Debug/net48
python3 stubs/sqlserver.py 14330 $database > data/sqlserver.txt 2>&1 &
python3 -u -m smtpd -n -c DebuggingServer 127.0.0.1:2525 > "$SMTP_OUTPUT" 2>&1 &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
if [ "$1" = test ]; then
    dotnet build tests -v q -nologo
    xvfb-run -a dotnet test tests --no-build
else
    [ -f src/bin/Debug/net48/zenbeno.exe ] || dotnet build src -v q -nologo
    mono src/bin/Debug/net48/zenbeno.exe
fi
