#!/usr/bin/env bash
# Starts the game server stand-in (background, log in .run/server.log) and the app stand-in (foreground).
# Type the app's commands on stdin: screen, click PATH, input PATH TEXT, toggle PATH, drag PATH DX DY, back, wait SECONDS, quit.
# Pushes from the server: in another terminal, echo "push chips" > .run/server.in (files in stubs/GameServer/data/push/).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Modules.sln -nologo -v q
mkdir -p .run
rm -f .run/server.in && mkfifo .run/server.in
exec 3<>.run/server.in
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --data stubs/GameServer/data < .run/server.in > .run/server.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
sleep 1
dotnet stubs/Host/App/bin/Debug/net10.0/Host.dll "$@"
