#!/bin/sh
# Compiles the 3D viewer's stand-in shaders (024 src/View3D/Effects/Shaders) into ResView3DEffects.resx: publishes
# tools/BuildShaders for win-x64 and runs it under Wine (its d3dcompiler_47). Needs wine and dotnet.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
out=$root/out/build-shaders
dotnet publish "$root/tools/BuildShaders/BuildShaders.csproj" -c Release -o "$out/bin" -v q -nologo
export WINEPREFIX=${WINEPREFIX:-$out/wine} WINEDEBUG=${WINEDEBUG:--all}
wine "$out/bin/BuildShaders.exe" "Z:$root/QUARONEX.LibViewer/src/View3D/Effects"
