#!/usr/bin/env bash
# Builds every part and runs the tests under Mono; ends with a line "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build ConverteIVACaixa2026.slnx -nologo -v q -clp:ErrorsOnly || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
out=$(mktemp)
# -noappdomain: unloading the tests' AppDomain under Mono can deadlock against a pooled connection's timer.
mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
    tests/bin/Debug/ConverteIVACaixa2026.Tests.dll -noshadow -noappdomain -parallel none "$@" | tee "$out"
rc=${PIPESTATUS[0]}
total=$(grep -oP 'Total: \K[0-9]+' "$out" | tail -1)
failed=$(grep -oP 'Failed: \K[0-9]+' "$out" | tail -1)
errors=$(grep -oP 'Errors: \K[0-9]+' "$out" | tail -1)
skipped=$(grep -oP 'Skipped: \K[0-9]+' "$out" | tail -1)
rm -f "$out"
failed=$(( ${failed:-0} + ${errors:-0} ))
echo "$(( ${total:-0} - ${failed} - ${skipped:-0} )) passed, ${failed} failed"
[ -n "$total" ] && [ "$total" -gt 0 ] && [ "$rc" -eq 0 ]
