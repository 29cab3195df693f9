#!/bin/bash
# Installs what is needed (as root), builds everything and runs the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
bash stubs/setup.sh
dotnet build MyActiveX.sln -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
export MONO_EVENTLOG_TYPE=local:/tmp/myactivex-eventlog LD_PRELOAD=$PWD/stubs/native/out/libptymodem.so
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll -noshadow "$@"
