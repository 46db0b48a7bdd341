#!/usr/bin/env bash
# Starts the web application on this machine: builds it, makes its database on a first start,
# then runs the sign-in stand-in and the web server (xsp4, fixed for Mono 6.8) until Ctrl-C.
# The login pages ask for HTTPS and the others for HTTP, so two xsp4 serve the application:
# http://127.0.0.1 and https://127.0.0.1 (a self-signed certificate). Runtime files go to data/.
# usage: ./start.sh   (HTTP_PORT, HTTPS_PORT: other ports, but the switches between the two then
# lose the port; the sign-in stand-in's port, 5080, is the one Web.config names)
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
DATA=$ROOT/data
APP=$ROOT/004_DaltaLor
HTTP_PORT=${HTTP_PORT:-80}
HTTPS_PORT=${HTTPS_PORT:-443}
mkdir -p "$DATA" "$APP/App_Data" "$APP/Storage/Temp"

dotnet build "$APP/DaltaLor.csproj"
dotnet build stubs/SignInBackend/SignInBackend.csproj

# The database: made from the data model's schema script on a first start, then loaded with the
# data a first start needs.
DB=$APP/App_Data/TopContracts.db
SCHEMA=$ROOT/012_CyleFen/Database/schema.sql
if [ ! -f "$DB" ]; then
  rm -f "$DB.new"
  python3 - "$DB.new" "$SCHEMA" "$APP/App_Data/seed.sql" <<'PY'
import sqlite3, sys
db = sqlite3.connect(sys.argv[1])
for script in sys.argv[2:]:
    db.executescript(open(script).read())
db.commit()
PY
  mv "$DB.new" "$DB"
fi

# The sign-in stand-in, with its own copy of the users file (password changes are written to it).
[ -f "$DATA/signin-users.txt" ] || cp stubs/SignInBackend/users.txt "$DATA/signin-users.txt"
# The fixed xsp4 (made again when its stand-in is newer), and a self-signed certificate for its HTTPS.
XSP=$DATA/xsp4/lib/mono/gac/xsp4/4.2.0.0__0738eb9f132ed756/xsp4.exe
[ "$XSP" -nt stubs/xsp4/MonoXSecurity.cs ] || sh stubs/xsp4/fix-xsp4.sh "$DATA/xsp4"
if [ ! -f "$DATA/https.p12" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=127.0.0.1" -keyout "$DATA/https.key" -out "$DATA/https.crt" 2>/dev/null
  openssl pkcs12 -export -in "$DATA/https.crt" -inkey "$DATA/https.key" -out "$DATA/https.p12" -passout pass:xsp4 \
    -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
fi

pids=()
trap 'kill "${pids[@]}" 2>/dev/null' EXIT
trap 'exit 130' INT TERM
mono stubs/SignInBackend/bin/Debug/net48/SignInBackend.exe "$DATA/signin-users.txt" 5080 en-US "http://127.0.0.1" &
pids+=($!)
cd "$APP"
export MONO_GAC_PREFIX=$DATA/xsp4
mono "$XSP" --address 127.0.0.1 --port "$HTTP_PORT" --nonstop &
pids+=($!)
mono "$XSP" --address 127.0.0.1 --port "$HTTPS_PORT" --https --p12file "$DATA/https.p12" --pkpwd xsp4 --nonstop &
pids+=($!)
echo "Serving http://127.0.0.1:$HTTP_PORT/ and https://127.0.0.1:$HTTPS_PORT/ (sign in as admin@example.org); Ctrl-C stops."
wait
