#!/usr/bin/env bash
# Starts FensatroServer on 127.0.0.1, then the example (the Android head's part), then stops the server.
set -euo pipefail
cd "$(dirname "$0")/.."
port=${1:-9123}
dotnet build -v q -nologo stubs/FensatroServer/FensatroServer.csproj
dotnet build -v q -nologo example/WelveRex.Mobile.Fensatro.Example.csproj
dotnet run --no-build --project stubs/FensatroServer -- "$port" &
server=$!
trap 'kill $server' EXIT
until (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.5; done
dotnet run --no-build --project example -- "$port"
