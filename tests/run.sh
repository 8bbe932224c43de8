#!/usr/bin/env bash
# Builds everything and runs the tests on both runtimes: net48 under Mono, net10.0 on .NET.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
# One node: both test targets reference the WPF project, whose markup build must not run twice at once.
dotnet build -m:1 tests/soldevik-power-point-vsto-addin-tst
dotnet test --no-build tests/soldevik-power-point-vsto-addin-tst
