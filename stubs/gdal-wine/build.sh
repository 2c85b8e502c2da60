#!/bin/sh
# Builds the Wine bridge gdal.dll/geos_c.dll -> Debian's libgdal.so.32/libgeos_c.so.1 into <outdir>.
# usage: stubs/gdal-wine/build.sh <outdir>
# Result: <outdir>/x86_64-windows/{gdal,geos_c}.dll (PE builtins) and <outdir>/x86_64-unix/{gdal,geos_c}.so.
# Use: WINEDLLPATH=<outdir>, and copy <outdir>/x86_64-windows/*.dll once into $WINEPREFIX/drive_c/windows/system32/.
# Needs (installs nothing): wine64-tools libwine-dev gcc-mingw-w64-x86-64 g++-mingw-w64-x86-64 gcc python3 libgdal-dev libgeos-dev.
set -e
[ -n "$1" ] || { echo "usage: $0 <outdir>" >&2; exit 2; }
# x86-64 only: Debian serves no aarch64 mingw compiler for the PE half (GDAL/GEOS stay unavailable under Wine on Arm64).
if [ "$(uname -m)" != x86_64 ]; then echo "gdal-wine: not built on $(uname -m) (x86-64 only)" >&2; exit 0; fi
here=$(cd "$(dirname "$0")" && pwd)
src="$here/../../QUARONEX.LibGo.Data.GDAL/src"
mkdir -p "$1/x86_64-windows" "$1/x86_64-unix"
out=$(cd "$1" && pwd)
gen=$(mktemp -d)
trap 'rm -rf "$gen"' EXIT

printf '#include <gdal.h>\n#include <gdal_alg.h>\n#include <gdal_utils.h>\n#include <ogr_api.h>\n#include <ogr_srs_api.h>\n#include <cpl_conv.h>\n#include <cpl_vsi.h>\n#include <cpl_error.h>\n' > "$gen/h.c"
gcc -E -P -I/usr/include/gdal "$gen/h.c" > "$gen/gdal_pp.h"
gcc -E -P /usr/include/geos_c.h > "$gen/geos_pp.h"
python3 "$here/gen.py" "$src" "$gen" "$gen/gdal_pp.h" "$gen/geos_pp.h"

for lib in gdal geos_c; do
    case $lib in gdal) so=libgdal.so.32 ;; geos_c) so=libgeos_c.so.1 ;; esac
    (cd "$gen" && winegcc -b x86_64-w64-mingw32 -shared -O2 -I"$here" -o $lib.dll $lib.spec ${lib}_pe.c -lntdll -lkernel32)
    winebuild --builtin "$gen/$lib.dll"
    gcc -shared -fPIC -O2 -I"$here" -o "$gen/$lib.so" "$gen/${lib}_unix.c" -Wl,--no-as-needed -l:$so
    cp "$gen/$lib.dll" "$out/x86_64-windows/$lib.dll"
    cp "$gen/$lib.so" "$out/x86_64-unix/$lib.so"
done
echo "gdal-wine bridge built in $out"
