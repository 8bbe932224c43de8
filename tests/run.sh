#!/usr/bin/env bash
# Builds everything, starts the voice studio stand-in on a free loopback port, points the add-in at
# it (SOLDEVIK_SERVICE_URL) and runs the tests on both runtimes: net48 under Mono, net10.0 on .NET.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
# One node: both test targets reference the WPF project, whose markup build must not run twice at once.
dotnet build -m:1 tests/soldevik-power-point-vsto-addin-tst

port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
python3 stubs/service/server.py "$port" &
server=$!
trap 'kill $server' EXIT
for _ in $(seq 50); do
    python3 -c "import socket; socket.create_connection(('127.0.0.1', $port))" 2>/dev/null && break
    sleep 0.1
done
export SOLDEVIK_SERVICE_URL="http://127.0.0.1:$port/"
dotnet test --no-build tests/soldevik-power-point-vsto-addin-tst
