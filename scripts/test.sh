#!/usr/bin/env bash
# Builds the solution and runs its tests. Installs what the tests need where it is missing
# (Debian's postgresql and fonts-dejavu-core), starts PostgreSQL and creates the elletra role.
set -euo pipefail
cd "$(dirname "$0")/.."

source scripts/postgres.sh

dotnet test ElleTra.sln
