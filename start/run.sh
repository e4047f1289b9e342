#!/usr/bin/env bash
# Starts the game: the server stand-in in the background, then the start (first scene "Check", or the
# scene named as the first argument, e.g. `start/run.sh Test`). Commands are read from standard input.
set -euo pipefail
cd "$(dirname "$0")/.."
# The game names game-server.example and assets.example: point them at this machine.
if ! grep -q 'game-server.example' /etc/hosts; then
    echo '127.0.0.1 game-server.example assets.example' >> /etc/hosts
fi
OUT="${START_BUILD:-/tmp/build-start-run}"
mkdir -p "$OUT"
for p in start/Start.csproj stubs/Server/Server.csproj; do
    dotnet build "$p" --artifacts-path "$OUT" -v q -nologo > "$OUT.log" 2>&1 || { cat "$OUT.log" >&2; exit 1; }
done
mkdir -p data/server data/player
: > "$OUT.server"
dotnet "$OUT/bin/Server/debug/Server.dll" --port 8988 --data data/server --res res > >(tee "$OUT.server" >&2) &
SERVER=$!
trap 'kill $SERVER 2>/dev/null || true' EXIT
# Ready once the server says it listens: a connection while its HttpListener starts kills it.
for _ in $(seq 100); do
    grep -q listening "$OUT.server" && break
    sleep 0.1
done
GAME_DATA_PATH=data/player dotnet "$OUT/bin/Start/debug/Start.dll" "$@"
