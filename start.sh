#!/usr/bin/env bash
# Starts the web service stand-in on 127.0.0.1, then the app on the Android stand-in pointed at it.
set -euo pipefail
cd "$(dirname "$0")"
export SAFETYSCAN_SERVER="${SAFETYSCAN_SERVER:-http://127.0.0.1:5080}"
export SAFETYSCAN_SIGNIN="${SAFETYSCAN_SIGNIN:-$SAFETYSCAN_SERVER}"
dotnet build stubs/AndroidLauncher/AndroidLauncher.csproj -v q -nologo -clp:ErrorsOnly
dotnet build stubs/SafetyScanServer/SafetyScanServer.csproj -v q -nologo -clp:ErrorsOnly
dotnet run --no-build --project stubs/SafetyScanServer -- --urls "$SAFETYSCAN_SERVER" > /tmp/safetyscan-server.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until curl -s -o /dev/null "$SAFETYSCAN_SERVER/"; do sleep 0.5; done
dotnet run --no-build --project stubs/AndroidLauncher
