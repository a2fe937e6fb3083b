#!/bin/sh
# Starts the server stand-in and the app on the stand-in device; the device reads its events from standard input.
cd "$(dirname "$0")/.."
dotnet build stubs/FwPortal -v q -nologo >/dev/null && dotnet build example -v q -nologo >/dev/null || exit 1
dotnet stubs/FwPortal/bin/Debug/net10.0/FwPortal.dll --port "${PORT:-5080}" &
PORTAL=$!
trap 'kill $PORTAL' EXIT
sleep 1
dotnet example/bin/Debug/net10.0/example.dll --server "http://127.0.0.1:${PORT:-5080}"
