#!/usr/bin/env bash
# Builds every project of the solution and runs every test project under mono, inside Xvfb
# (WinForms tests need a display). Exits non-zero when the build or any test fails.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build WeatherInfo.sln -nologo -v q || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# The tests write settings, the emulated registry and user files: keep them out of the real home.
export HOME=$(mktemp -d)
status=0
for dll in tests/*/bin/Debug/net48/*.Tests.dll; do
  xvfb-run -a -s "-screen 0 1024x768x24" mono "$runner" "$dll" -noshadow | tee -a "$HOME/results.txt" || status=1
done
awk -F'[:,]' '/Total: /{t+=$2; f+=$4+$6; s+=$8} END{printf "tests: %d passed, %d failed, %d skipped\n", t-f-s, f, s}' "$HOME/results.txt"
exit $status
