#!/bin/sh
# Starts the gateway from its output folder (build it first), with the stand-ins of stubs/bin on
# PATH and MONO_IOMAP=all; under xvfb-run when there is no display.
top=$(cd "$(dirname "$0")" && pwd)
cd "$top/src/bin/Debug/net48" || exit 1
export PATH="$top/stubs/bin:$PATH" MONO_IOMAP=all
if [ -n "$DISPLAY" ]; then exec mono DCOM.exe; else exec xvfb-run -a mono DCOM.exe; fi
