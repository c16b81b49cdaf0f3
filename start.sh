#!/usr/bin/env bash
# Builds what is missing, starts the stand-in server and starts the program under Mono.
# Where there is no display: xvfb-run -a ./start.sh
set -euo pipefail
cd "$(dirname "$0")"
source stubs/serve.sh
dotnet build Security.csproj -v q -nologo
mono bin/Debug/net48/Security.exe
