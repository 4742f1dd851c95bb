#!/usr/bin/env bash
# Builds the solution, reloads the sample databases on 127.0.0.1 and runs every NUnit test under a
# virtual display. The database user is the one .ci/run creates (dratanor/dratanor).
set -e
cd "$(dirname "$0")"
dotnet build Backend.sln -nologo -v quiet
for sql in Dratanor.DataMapper.UnitTest/sample.sql ZenbeVel.SPGen.UnitTest/spgen_sample.sql; do
  mysql -h 127.0.0.1 -u dratanor -pdratanor < "$sql"
done
export MONO_IOMAP=all
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/nunit.consolerunner/3.16.3/tools/nunit3-console.exe" \
  Dratanor.DataMapper.UnitTest/bin/Debug/net48/Dratanor.DataMapper.UnitTest.dll \
  ZenbeVel.SPGen.UnitTest/bin/Debug/net48/ZenbeVel.SPGen.UnitTest.dll \
  --result=TestResult.xml "$@"
