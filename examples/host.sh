#!/bin/bash
# Starts the example host (examples/Host) with the environment the stand-ins need:
#   bash examples/host.sh CLASS [constructor arguments] { Field=value | Method [arguments] | - }
here=$(cd "$(dirname "$0")/.." && pwd)
export MONO_EVENTLOG_TYPE=${MONO_EVENTLOG_TYPE:-local:/tmp/myactivex-eventlog}
export LD_PRELOAD=$here/stubs/native/out/libptymodem.so
exec mono "$here/examples/Host/bin/Debug/net48/Host.exe" "$@"
