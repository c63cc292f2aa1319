#!/usr/bin/env bash
# Starts the system on this machine: PostgreSQL (as scripts/test.sh does), the bank stand-in on
# http://127.0.0.1:5081 in the background, and the server on http://127.0.0.1:5080, which creates
# the database and seeds it on its first start. Ctrl+C stops the server and the stand-in.
set -euo pipefail
cd "$(dirname "$0")/.."

SUDO=""
[ "$(id -u)" -eq 0 ] || SUDO="sudo"

missing=""
for pkg in postgresql fonts-dejavu-core; do
    dpkg -s "$pkg" >/dev/null 2>&1 || missing="$missing $pkg"
done
if [ -n "$missing" ]; then
    $SUDO apt-get update
    DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y $missing
fi

read -r PG_VER PG_CLUSTER < <(pg_lsclusters -h | awk 'NR==1 {print $1, $2}')
pg_lsclusters -h | awk 'NR==1 {print $4}' | grep -q online || $SUDO pg_ctlcluster "$PG_VER" "$PG_CLUSTER" start
for _ in $(seq 30); do pg_isready -q -h 127.0.0.1 && break; sleep 1; done

psql_pg() { (cd / && $SUDO su postgres -c "psql -qtA -c \"$1\""); }
[ "$(psql_pg "SELECT 1 FROM pg_roles WHERE rolname = 'elletra'")" = "1" ] \
    || psql_pg "CREATE ROLE elletra LOGIN CREATEDB SUPERUSER PASSWORD 'elletra'"

dotnet build ElleTraServer/ElleTra.Server.csproj
dotnet build stubs/BancoStub

dotnet run --no-build --project stubs/BancoStub &
STUB_PID=$!
trap 'kill $STUB_PID 2>/dev/null || true' EXIT

dotnet run --no-build --project ElleTraServer/ElleTra.Server.csproj
