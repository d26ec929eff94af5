#!/usr/bin/env bash
# Builds GARLAVEX.sln and runs the xunit tests under Mono; the last line is "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
export MONO_REGISTRY_PATH=${MONO_REGISTRY_PATH:-$(mktemp -d)}
dotnet build GARLAVEX.sln -v q -nologo || exit 1
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
out=$(mktemp)
mono "$runner" tests/GARLAVEX.Tests/bin/Debug/net48/GARLAVEX.Tests.dll -parallel none -noshadow "$@" 2>&1 | tee "$out"
total=$(grep -oE "Total: [0-9]+" "$out" | awk '{s+=$2} END {print s+0}')
failed=$(grep -oE "(Errors|Failed): [0-9]+" "$out" | awk '{s+=$2} END {print s+0}')
skipped=$(grep -oE "Skipped: [0-9]+" "$out" | awk '{s+=$2} END {print s+0}')
rm -f "$out"
echo "$((total - failed - skipped)) passed, $failed failed"
[ "$total" -gt 0 ] && [ "$failed" -eq 0 ]
