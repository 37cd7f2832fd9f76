#!/usr/bin/env bash
# The USAT stand-in's certificate (stubs/Servers/UsatServer.cs): makes a self-signed certificate for
# 127.0.0.1 and localhost, once, into stubs/Servers/bin/usat-cert/ (git-ignored), and adds it to
# this machine's trust store, which .NET on Linux honours. Needs root and openssl; .ci/run and the
# tests run it.
set -euo pipefail
dir="$(cd "$(dirname "$0")" && pwd)/bin/usat-cert"
trusted=/usr/local/share/ca-certificates/kiosk-usat-standin.crt

mkdir -p "$dir"
if [ ! -s "$dir/usat.crt" ] || [ ! -s "$dir/usat.key" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Kiosk USAT stand-in" \
        -addext "subjectAltName=IP:127.0.0.1,DNS:localhost" -addext "extendedKeyUsage=serverAuth" \
        -keyout "$dir/usat.key" -out "$dir/usat.crt" 2>/dev/null
fi
if ! cmp -s "$dir/usat.crt" "$trusted"; then
    cp "$dir/usat.crt" "$trusted"
    update-ca-certificates >/dev/null 2>&1
fi
