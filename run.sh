#!/usr/bin/env bash
# Starts the server stand-in (stubs/server) and the example beside it, the example reaching the server through
# HTTP_PROXY. Options go to the example; its commands come on standard input.
set -e
cd "$(dirname "$0")"
dotnet build Velik.slnx -nologo -v q >&2
PORT=${PORT:-5080}
dotnet stubs/server/bin/Debug/net10.0/Server.dll "http://127.0.0.1:$PORT" &
SERVER=$!
trap 'kill $SERVER' EXIT
until (echo > "/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; do sleep 0.2; done
HTTP_PROXY="http://127.0.0.1:$PORT" dotnet example/bin/Debug/net10.0/Example.dll "$@"
