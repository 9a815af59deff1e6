#!/usr/bin/env bash
# Builds everything and runs the xunit tests under mono (one at a time: the engine stand-in is global).
set -uo pipefail
cd "$(dirname "$0")/.."
out="${BuildRoot:-.}"
dotnet build tests/Tests.csproj -nologo -v q || exit 1
mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" "$out/bin/Tests.dll" -parallel none -noshadow | tee "$out/xunit.out"
rc=${PIPESTATUS[0]}
sed -nE 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/p' "$out/xunit.out" | while read t e f s; do echo "$((t - e - f - s)) passed, $((e + f)) failed"; done
exit $rc
