#!/usr/bin/env bash
# Sets the machine up, builds the library and its tests, and runs them under Mono.
# The exit status is the test run's; the runner's result is left in tests/bin/results.xml.
set -eu
cd "$(dirname "$0")"
./setup.sh
rm -f tests/bin/results.xml
dotnet build tests/LorveRel.Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
MONO_IOMAP=all mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
  tests/bin/Debug/net48/LorveRel.Tests.dll -noshadow -xml tests/bin/results.xml
