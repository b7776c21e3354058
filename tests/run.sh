#!/usr/bin/env bash
# Builds the library, the program and the tests, starts the local Dovecot (tests/imap-server.sh),
# runs the tests under Mono and stops the server.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/Tests.csproj -nologo -v q
bash tests/imap-server.sh start
trap 'bash tests/imap-server.sh stop' EXIT
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll "$@"
