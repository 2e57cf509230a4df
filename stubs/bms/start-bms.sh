#!/usr/bin/env bash
# Starts the BMS stand-in (stands in for the battery management system, a device) at the path
# given first, e.g. stubs/bms/start-bms.sh /tmp/ttyBMS --type 77, and builds ptyfix.so, the
# LD_PRELOAD library that lets Mono's SerialPort open the stand-in's pseudo-terminal.
set -e
here=$(cd "$(dirname "$0")" && pwd)
gcc -shared -fPIC -O2 -o "$here/ptyfix.so" "$here/ptyfix.c" -ldl
exec python3 "$here/bms_standin.py" "$@"
