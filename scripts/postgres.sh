#!/usr/bin/env bash
# Sourced by test.sh and start.sh: installs Debian's postgresql and fonts-dejavu-core where they
# are missing, starts PostgreSQL and creates the elletra role.

SUDO=""
[ "$(id -u)" -eq 0 ] || SUDO="sudo"

missing=""
for pkg in postgresql fonts-dejavu-core; do
    dpkg -s "$pkg" >/dev/null 2>&1 || missing="$missing $pkg"
done
if [ -n "$missing" ]; then
    $SUDO apt-get update
    $SUDO env DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

read -r PG_VER PG_CLUSTER < <(pg_lsclusters -h | awk 'NR==1 {print $1, $2}')
pg_lsclusters -h | awk 'NR==1 {print $4}' | grep -q online || $SUDO pg_ctlcluster "$PG_VER" "$PG_CLUSTER" start
for _ in $(seq 30); do pg_isready -q -h 127.0.0.1 && break; sleep 1; done

psql_pg() { (cd / && $SUDO su postgres -c "psql -qtA -c \"$1\""); }
[ "$(psql_pg "SELECT 1 FROM pg_roles WHERE rolname = 'elletra'")" = "1" ] \
    || psql_pg "CREATE ROLE elletra LOGIN CREATEDB SUPERUSER PASSWORD 'elletra'"
