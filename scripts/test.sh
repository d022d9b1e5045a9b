#!/usr/bin/env bash
# Runs the xunit tests of SGU under Mono and Xvfb, on the database sgu_test.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/setup.sh
dotnet build tests/SGU.Tests -c Release
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a mono "$runner" tests/SGU.Tests/bin/Release/net48/SGU.Tests.dll
