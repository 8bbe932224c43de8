#!/usr/bin/env bash
# Builds everything and runs the tests on both runtimes: net48 under Mono, net10.0 on .NET.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet test tests/soldevik-power-point-vsto-addin-tst
