#!/usr/bin/env bash
# Starts the system on this machine: PostgreSQL (as scripts/test.sh does), the bank stand-in on
# http://127.0.0.1:5081 in the background, keeping its slips in stubs/BancoStub/estado.json, and
# the server on http://127.0.0.1:5080, which creates the database and seeds it on its first start.
# Ctrl+C stops the server and the stand-in.
set -euo pipefail
cd "$(dirname "$0")/.."

source scripts/postgres.sh

dotnet build ElleTraServer/ElleTra.Server.csproj
dotnet build stubs/BancoStub

dotnet run --no-build --project stubs/BancoStub -- --estado "$PWD/stubs/BancoStub/estado.json" &
STUB_PID=$!
trap 'kill $STUB_PID 2>/dev/null || true' EXIT

dotnet run --no-build --project ElleTraServer/ElleTra.Server.csproj
