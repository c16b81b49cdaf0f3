#!/usr/bin/env bash
# Builds the program, its tests and the stand-ins, starts the stand-in server and runs the tests
# under Xvfb, in a home folder of their own (flights folder and registry).
set -euo pipefail
cd "$(dirname "$0")"
rm -rf build
export FLIGHTSERVER_CONFIG="$PWD/build/galvitec.xml"
mkdir -p build && cp stubs/galvitec.xml "$FLIGHTSERVER_CONFIG"
source stubs/serve.sh "$FLIGHTSERVER_CONFIG"
dotnet build tests/Security.Tests.csproj -nologo -v q
DOTNET_CLI_HOME="$HOME" HOME="$(mktemp -d)" xvfb-run -a dotnet test tests/Security.Tests.csproj --no-build
