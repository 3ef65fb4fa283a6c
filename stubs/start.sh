#!/bin/sh
# Starts the program with its stand-ins: builds, runs the update server (stubs/UpdateServer) in the background
# and the player (stubs/Player) in the foreground, and stops the server when the player ends.
# Usage: stubs/start.sh [server folder] [player options]; the server folder defaults to the app's own data.
# Type an object's name (Button, Btn_Confirm, Btn_Cancel) and Enter to tap it; Ctrl+C stops.
set -e
cd "$(dirname "$0")/.."
dotnet build stubs/Player/Player.csproj -v q -nologo -clp:NoSummary
dotnet build stubs/UpdateServer/UpdateServer.csproj -v q -nologo -clp:NoSummary
folder=src/StreamingAssets
case "$1" in
    ""|--*) ;;
    *) folder="$1"; shift ;;
esac
dotnet stubs/UpdateServer/bin/Debug/net10.0/UpdateServer.dll "$folder" 8765 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
trap 'exit 130' INT TERM
sleep 1
dotnet stubs/Player/bin/Debug/net10.0/Player.dll "$@"
