#!/usr/bin/env bash
# Desktop tests: publishes tests/QUARONEX.Desktop.Tests (xunit.v3, net10.0-windows) self-contained for Windows and
# runs it under Wine on a virtual display. Needs the .NET 10 SDK and Debian's wine wine64 xvfb xauth.
# Everything the run makes (published tests, Wine prefix) stays in out/desktop-tests (ignored by git).
# Prints "N passed, N failed" and exits non-zero when anything fails.
set -uo pipefail
cd "$(dirname "$0")/.."
root=$PWD
out=$root/out/desktop-tests
case "$(uname -m)" in
  aarch64|arm64) rid=win-arm64 ;;
  *) rid=win-x64 ;;
esac

export WINEPREFIX=$out/wine WINEDEBUG=-all WINEDLLPATH=$root/out/gdal-wine
mkdir -p "$out"
# GDAL and GEOS under Wine: the bridge to Debian's libgdal/libgeos_c (stubs/gdal-wine; x86-64 only)
stubs/gdal-wine/build.sh "$WINEDLLPATH" >/dev/null || { echo "desktop tests: GDAL bridge build failed"; echo "0 passed, 1 failed"; exit 1; }

passed=0 failed=0
# Runs a Windows program under Wine and Xvfb; stops Wine's leftover processes of the prefix afterwards.
run_wine() {
  timeout 900 xvfb-run -a wine "$@"
  local rc=$?
  wineserver -k 2>/dev/null
  return $rc
}

if ! dotnet publish tests/QUARONEX.Desktop.Tests/QUARONEX.Desktop.Tests.csproj -c Debug -r "$rid" --self-contained \
    -o "$out/bin" -v q -nologo; then
  echo "desktop tests: publish failed"
  echo "0 passed, 1 failed"
  exit 1
fi

# A new prefix gets Wine's own TrueType fonts (Tahoma ...): Debian's Wine does not load them from its data folder,
# and GDI+ (FontFamily.GenericSansSerif) looks for Microsoft Sans Serif, then Tahoma. First start: about a minute.
if [[ ! -f $WINEPREFIX/system.reg ]]; then
  run_wine wineboot --init >/dev/null 2>&1
  cp -n /usr/share/wine/fonts/*.ttf "$WINEPREFIX/drive_c/windows/Fonts/" 2>/dev/null
fi
# Wine looks for a builtin DLL in WINEDLLPATH only once a copy of it stands in system32
cp "$WINEDLLPATH"/x86_64-windows/*.dll "$WINEPREFIX/drive_c/windows/system32/" 2>/dev/null

run_wine "$out/bin/QUARONEX.Desktop.Tests.exe" 2>&1 | grep -v '^X connection to .* broken' | tee "$out/tests.log"
rc=${PIPESTATUS[0]}
# xunit.v3's summary: "<assembly>  Total: 3, Errors: 0, Failed: 0, Skipped: 0, Not Run: 0, Time: 1.2s"
summary=$(grep -E 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$out/tests.log" | tail -1)
if [[ $summary =~ Total:\ ([0-9]+),\ Errors:\ ([0-9]+),\ Failed:\ ([0-9]+),\ Skipped:\ ([0-9]+)(,\ Not\ Run:\ ([0-9]+))? ]]; then
  total=${BASH_REMATCH[1]} errors=${BASH_REMATCH[2]} fails=${BASH_REMATCH[3]} skipped=${BASH_REMATCH[4]}
  notrun=${BASH_REMATCH[6]:-0}
  passed=$((passed + total - fails - skipped - notrun))
  failed=$((failed + fails + errors))
  if [[ $rc -ne 0 && $((fails + errors)) -eq 0 ]]; then failed=$((failed + 1)); fi
else
  echo "desktop tests: no summary (exit code $rc)"
  failed=$((failed + 1))
fi

# --- Desktop programs -------------------------------------------------------------------------------------------
# Place for the programs' own start check once they publish (program-start issue): publish CyraVel and IxneFen
# into $out, run each with `run_wine <exe> -TestConsistencyOnly`, and count a non-zero exit code as one failure
# (passed=$((passed + 1)) or failed=$((failed + 1)) per program).

echo "$passed passed, $failed failed"
[[ $failed -eq 0 ]]
