#!/bin/bash
# Builds the site and runs every test under Mono (the site tests start the site themselves, on port 8091).
set -e
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj
Packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
mono "$Packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Tests.dll -noshadow
