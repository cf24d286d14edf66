#!/usr/bin/env bash
# Starts MariaDB and the default printer the tests need, builds every project, then runs the xunit
# tests under Mono on a virtual X display.
set -e
cd "$(dirname "$0")/.."
bash tests/db-setup.sh
bash tests/printer-setup.sh >/dev/null
dotnet build ProofsAndAlgorithms.sln -nologo -v q
export MONO_IOMAP=all
export PATH="$PWD/stubs:$PATH"
xvfb-run -a mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll -parallel none "$@"
