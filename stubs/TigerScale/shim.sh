#!/bin/bash
# Builds the pty shim (ptyshim.c, test-only) when it is missing or older than its source and prints its
# path, for LD_PRELOAD: LD_PRELOAD=$(bash stubs/TigerScale/shim.sh) mono ...
cd "$(dirname "$0")" || exit 1
mkdir -p bin
if [ ! bin/ptyshim.so -nt ptyshim.c ]; then
    gcc -shared -fPIC -O2 -Wall -o bin/ptyshim.so ptyshim.c -ldl || exit 1
fi
echo "$PWD/bin/ptyshim.so"
