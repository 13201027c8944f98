#!/usr/bin/env bash
# Installs what is missing (Debian's mono-devel, xvfb and xauth), builds everything and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
missing=""
command -v mono >/dev/null || missing="mono-devel"
command -v xvfb-run >/dev/null || missing="$missing xvfb xauth"
if [ -n "$missing" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
dotnet build GLS.sln
MONO_IOMAP=all xvfb-run -a mono tests/bin/Debug/xunit.console.exe tests/bin/Debug/Tests.dll -noshadow -noappdomain
