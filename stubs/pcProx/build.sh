#!/bin/sh
# Builds the stand-in for the pcProx reader library into bin/libpcProxAPI.so beside this script,
# and copies it as libpcProxAPI.dll.so (a name .NET probes for DllImport("pcProxAPI.dll") on
# Linux) into each folder given: the program's or the tests' output folder.
set -e
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$here/bin"
gcc -shared -fPIC -O2 -Wall -o "$here/bin/libpcProxAPI.so" "$here/pcProxAPI.c"
for folder in "$@"
do
    mkdir -p "$folder"
    cp "$here/bin/libpcProxAPI.so" "$folder/libpcProxAPI.dll.so"
done
