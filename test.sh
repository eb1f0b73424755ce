#!/usr/bin/env bash
# Builds the data layer and its tests, starts the SQL Server stand-in the tests use (port and login as
# tests/App.config names them), and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build tests/BRISATIX.ECAD.DAL.Tests.csproj -nologo -v q
. stubs/SqlServer/start.sh 14331 ECADProjects StandIn-1
# the login tests put the certificate they make in the current user's store of this run's own folder
export XDG_CONFIG_HOME=$(mktemp -d)
runner=$(find ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48 -name xunit.console.exe)
rm -rf tests/bin/Debug/net48/UserData
status=0
xvfb-run -a mono "$runner" tests/bin/Debug/net48/BRISATIX.ECAD.DAL.Tests.dll -noshadow -xml tests/bin/results.xml || status=$?
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse("tests/bin/results.xml").getroot().find("assembly")
print(f"{a.get('passed')} passed, {int(a.get('failed')) + int(a.get('errors'))} failed, {a.get('skipped')} skipped")
PY
exit $status
