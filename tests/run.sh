#!/usr/bin/env bash
# Builds everything and runs all tests under Mono, with the web start serving the pages for the J2 and J3 tests.
set -u
top=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$top/Alteza.Connectors.Dam.Talleren.SitecoreXp.slnx" || exit 1
"$top/start-web.sh" > "$top/tests/bin/web.log" 2>&1 &
trap 'kill $!' EXIT
for _ in $(seq 60); do curl -s -o /dev/null http://localhost:8080/picker/index.html && break; sleep 1; done
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" "$top/tests/bin/Alteza.Connectors.Dam.Talleren.SitecoreXp.Tests.dll" -noshadow | tee "$top/tests/bin/results.txt"
status=${PIPESTATUS[0]}
sed -nE 's/.*Total: ([0-9]+), Errors: [0-9]+, Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3/p' "$top/tests/bin/results.txt" |
    while read -r total failed skipped; do echo "$((total - failed - skipped)) passed, $failed failed, $skipped skipped"; done
exit "$status"
