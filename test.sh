#!/usr/bin/env bash
# Builds the program and runs its tests under Mono, with a virtual display for the forms.
set -euo pipefail
cd "$(dirname "$0")"
xvfb-run -a dotnet test tests/Wallbox_Verwaltungs_Tool.Tests.csproj "$@"
