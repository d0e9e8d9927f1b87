#!/usr/bin/env bash
# Stands in for Android starting the app: runs the stand-in server (stubs/Server) on 127.0.0.1 and the app (stubs/Host) against it.
# Usage: stubs/Host/start.sh [data folder] [port]   (then type `tap <id>`, `type <id> <text>`, `back`, `screen`, `quit`)
set -euo pipefail
cd "$(dirname "$0")/../.."
data=${1:-$(mktemp -d)}
port=${2:-5080}
dotnet build stubs/Server -v q -nologo >&2
dotnet build stubs/Host -v q -nologo >&2
dotnet stubs/Server/bin/Debug/net10.0/Veltenex.StubServer.dll "$port" >&2 &
server=$!
trap 'kill $server' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do kill -0 $server; sleep 0.2; done
export VELTENEX_BASE_URL="http://127.0.0.1:$port/" VELTENEX_CBM_URL="http://127.0.0.1:$port" VELTENEX_FTNI_URL="http://127.0.0.1:$port"
dotnet stubs/Host/bin/Debug/net10.0/Veltenex.Host.dll "$data"
