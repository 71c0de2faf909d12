#!/usr/bin/env bash
# Starts the game: the server stand-in on a free loopback port and the player pointed at it. Typed commands come from standard input.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Dog.sln -nologo -v q >&2
coproc SERVER { exec dotnet stubs/DogServer/bin/Debug/net10.0/DogServer.dll 0; }
trap 'kill $SERVER_PID 2>/dev/null' EXIT
read -r line <&"${SERVER[0]}"
dotnet player/bin/Debug/net10.0/player.dll --site "${line##* }" --data "${DOG_DATA:-$HOME/.dogplayer}"
