#!/usr/bin/env bash
# Starts the SQL Server stand-in with data/SQL_CreateDB.sql (port and login as
# examples/StartUp/App.config names them) and runs the start-up example against it.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build examples/StartUp/StartUp.csproj -nologo -v q > /dev/null
. stubs/SqlServer/start.sh 14331 ECADProjects StandIn-1
mono examples/StartUp/bin/Debug/net48/StartUp.exe
