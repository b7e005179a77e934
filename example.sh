#!/usr/bin/env bash
# Sets the machine up, builds the example and runs it under Mono in its output folder.
set -eu
cd "$(dirname "$0")"
./setup.sh
dotnet build example/Example.csproj -nologo -v q
cd example/bin/Debug/net48
MONO_IOMAP=all mono Example.exe
