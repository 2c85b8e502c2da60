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
# Direct3D 11 at feature level 12_1 for the 3D viewer: DXVK on lavapipe (.ci/dxvk installs it; x86-64 only)
source .ci/dxvk
# GDAL and GEOS under Wine: the bridge to Debian's libgdal/libgeos_c (stubs/gdal-wine; x86-64 only)
stubs/gdal-wine/build.sh "$WINEDLLPATH" >/dev/null || { echo "desktop tests: GDAL bridge build failed"; echo "0 passed, 1 failed"; exit 1; }

# The programs' GDAL folder, the first of GDALInitializer's PossibleRootFolders (<program folder>\GDAL\): its proj-data,
# the PROJ data folder (proj.db, the geoid grid egm96_15.gtx), is a link to Debian's /usr/share/proj
gdal_folder() { mkdir -p "$1/GDAL" && ln -sfn /usr/share/proj "$1/GDAL/proj-data"; }

passed=0 failed=0
# Runs a Windows program under Wine and Xvfb; stops Wine's leftover processes of the prefix afterwards.
run_wine() {
  timeout "${wine_timeout:-900}" xvfb-run -a wine "$@"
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
gdal_folder "$out/bin"

# A new prefix gets Wine's own TrueType fonts (Tahoma ...): Debian's Wine does not load them from its data folder,
# and GDI+ (FontFamily.GenericSansSerif) looks for Microsoft Sans Serif, then Tahoma. First start: about a minute.
if [[ ! -f $WINEPREFIX/system.reg ]]; then
  run_wine wineboot --init >/dev/null 2>&1
  cp -n /usr/share/wine/fonts/*.ttf "$WINEPREFIX/drive_c/windows/Fonts/" 2>/dev/null
# a prefix made before .ci/printer's CUPS queue was up takes the queue in on a Wine update
elif [[ -n ${QUARONEX_TEST_PRINTER_OUT:-} ]] && ! grep -qF 'Print\\Printers\\CV-PDF]' "$WINEPREFIX/system.reg"; then
  run_wine wineboot -u >/dev/null 2>&1
fi
# Wine looks for a builtin DLL in WINEDLLPATH only once a copy of it stands in system32
cp "$WINEDLLPATH"/x86_64-windows/*.dll "$WINEPREFIX/drive_c/windows/system32/" 2>/dev/null
dxvk_prefix

# One process a test class: the viewer fixture starts the whole program, and a long run of many classes in one
# process under Wine once ended in an internal CLR error while finalizing dynamic methods. Write-xor-execute
# mapping is off for the same reason (.NET's double-mapped code pages under Wine).
export DOTNET_EnableWriteXorExecute=0
# The multi-user test's server: the Linux 027 server on 127.0.0.1 (its session "Test"), stopped at the end
dotnet run --project QUARONEX.Tools.MultiUserServer -v q -- --port 19051 --sessionname Test --disablediscovery \
  </dev/null >"$out/multiuser-server.log" 2>&1 &
server_pid=$!
trap 'kill $server_pid 2>/dev/null' EXIT
export QUARONEX_MULTIUSER_SERVER=127.0.0.1:19051
# ViewerExitTests starts the published CyraVel.exe (the same publish as the start check at the end)
dotnet publish CyraVel/CyraVel.csproj -c Debug -r "$rid" --self-contained -o "$out/CyraVel" -v q -nologo \
  >"$out/CyraVel.log" 2>&1
gdal_folder "$out/CyraVel"
classes=$(grep -l '\[Fact' tests/QUARONEX.Desktop.Tests/*.cs | xargs sed -nE 's/^public (sealed )?class ([A-Za-z0-9_]+).*/\2/p' | sort -u)
: >"$out/tests.log"
# The web modules' stand-in services (stubs/web-services) on 127.0.0.1; the tests take the address from CV_WEB_SERVICES
: >"$out/web-services.port"
python3 stubs/web-services/server.py 0 >"$out/web-services.port" & web_services=$!
for _ in {1..20}; do [[ -s $out/web-services.port ]] && break; sleep 0.5; done
export CV_WEB_SERVICES=http://127.0.0.1:$(head -1 "$out/web-services.port")
# The classes that open the 3D viewer's window run on Wine's own Direct3D 11 (feature level 11_1; the tests hand
# DeviceCreator that device): DXVK presents through a Vulkan surface, and Wine 8's X11 driver makes those for top-level
# windows only ("Application requires child window rendering, which is not implemented yet!"); the 3D view is a child
# window, so DXVK's CreateSwapChainForHwnd fails with E_FAIL.
wined3d_classes=" Viewer3DMultiUserTests Viewer3DMultiUserServerTests Viewer3DVRTests Viewer3DTerrainTests Viewer3DContentTests "
for class in $classes; do
  overrides=${WINEDLLOVERRIDES:-}
  [[ $wined3d_classes == *" $class "* ]] && overrides="d3d11,dxgi=b"
  # A class whose process ends without a summary (the CLR error above) runs once more. A process that prints its
  # summary but does not exit within 20 seconds (a window of the program left open) is stopped: its summary counts,
  # and the README names the class. A class gets 10 minutes in all.
  for try in 1 2; do
    WINEDLLOVERRIDES=$overrides wine_timeout=600 run_wine "$out/bin/QUARONEX.Desktop.Tests.exe" -class "$class" -verbose 2>&1 | grep --line-buffered -v '^X connection to .* broken' >"$out/$class.log" &
    run=$! stopped=
    while kill -0 $run 2>/dev/null; do
      if grep -qE 'Total: [0-9]+, Errors' "$out/$class.log" && ! timeout 20 tail --pid=$run -f /dev/null; then
        wineserver -k 2>/dev/null; stopped=1
      fi
      sleep 2
    done
    wait $run; rc=$?
    grep -qE 'Total: [0-9]+, Errors' "$out/$class.log" && break
  done
  # Wine at times ends a process that has printed its summary with SIGKILL (exit code 137, "Killed"), as the stop does
  if [[ $rc -eq 137 ]] && grep -qE 'Total: [0-9]+, Errors' "$out/$class.log"; then stopped=1; fi
  if [[ -n $stopped ]]; then echo "desktop tests $class: the process did not exit after its summary (stopped)"; rc=0; fi
  cat "$out/$class.log" >>"$out/tests.log"
  grep -E '^\s*\[FAIL\]|Failed |Total:' "$out/$class.log"
  # xunit.v3's summary: "<assembly>  Total: 3, Errors: 0, Failed: 0, Skipped: 0, Not Run: 0, Time: 1.2s"
  summary=$(grep -E 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$out/$class.log" | tail -1)
  if [[ $summary =~ Total:\ ([0-9]+),\ Errors:\ ([0-9]+),\ Failed:\ ([0-9]+),\ Skipped:\ ([0-9]+)(,\ Not\ Run:\ ([0-9]+))? ]]; then
    total=${BASH_REMATCH[1]} errors=${BASH_REMATCH[2]} fails=${BASH_REMATCH[3]} skipped=${BASH_REMATCH[4]}
    notrun=${BASH_REMATCH[6]:-0}
    passed=$((passed + total - fails - skipped - notrun))
    failed=$((failed + fails + errors))
    if [[ $rc -ne 0 && $((fails + errors)) -eq 0 ]]; then failed=$((failed + 1)); fi
  else
    echo "desktop tests $class: no summary (exit code $rc; see $out/$class.log); its last lines (-verbose names each test as it starts), stack frames left out:"
    grep -v '^\s*at ' "$out/$class.log" | tail -20
    failed=$((failed + 1))
  fi
done
kill $web_services

# --- Desktop programs -------------------------------------------------------------------------------------------
# The programs' own start check: each initialises everything without dialogs and exits 0 (-TestConsistencyOnly).
# Debug, as the tests above, so the libraries they built are reused.
for program in CyraVel IxneFen; do
  if dotnet publish $program/$program.csproj -c Debug -r "$rid" --self-contained -o "$out/$program" \
      -v q -nologo >"$out/$program.log" 2>&1 && gdal_folder "$out/$program" && run_wine "$out/$program/$program.exe" -TestConsistencyOnly >>"$out/$program.log" 2>&1; then
    echo "$program -TestConsistencyOnly: exit code 0"
    passed=$((passed + 1))
  else
    echo "$program -TestConsistencyOnly failed (publish or exit code; see $out/$program.log)"
    failed=$((failed + 1))
  fi
done

echo "$passed passed, $failed failed"
[[ $failed -eq 0 ]]
