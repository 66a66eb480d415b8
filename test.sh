#!/usr/bin/env bash
# Builds the library, the example and the tests, then runs the tests under Mono on a virtual screen.
# -noappdomain keeps xunit.console as the entry assembly, so the tests run as a program, not a designer.
set -e
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj
dotnet build example/Example.csproj
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
xvfb-run -a mono --debug "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll -noappdomain
