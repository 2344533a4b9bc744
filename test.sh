#!/usr/bin/env bash
# Builds everything and runs the tests on a 480x640 screen, then J16's test alone on 640x480.
set -eu
cd "$(dirname "$0")"
dotnet build -nologo -v q -clp:ErrorsOnly MiastoMuzyki.slnx
export LD_LIBRARY_PATH="$PWD/stubs/native/bin"
xvfb-run -a -s "-screen 0 480x640x24" dotnet test --no-build -nologo tests/MiastoMuzyki.Tests.csproj --filter "FullyQualifiedName!~J16_"
xvfb-run -a -s "-screen 0 640x480x24" dotnet test --no-build -nologo tests/MiastoMuzyki.Tests.csproj --filter "FullyQualifiedName~J16_"
