#!/usr/bin/env bash
# The one command: installs what is missing (Debian packages, NuGet restore), builds everything,
# starts what the tests need (MariaDB) and runs the tests under Xvfb. Prints "N passed, N failed".
set -u
cd "$(dirname "$0")"
SUDO=""; [ "$(id -u)" -eq 0 ] || SUDO="sudo"

pkgs="mono-complete mono-4.0-service xvfb xauth mariadb-server python3-aiosmtpd gcc"
missing=""
for p in $pkgs; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
if [ -n "$missing" ]; then
  $SUDO apt-get update -q >/dev/null
  $SUDO env DEBIAN_FRONTEND=noninteractive apt-get install -y -q --no-install-recommends $missing >/dev/null || exit 1
fi

dotnet build BRIDETOR.sln -nologo -v q || { echo "build failed"; exit 1; }

rm -rf tests/TestResults
MONO_IOMAP=all xvfb-run -a dotnet test tests/Tests.csproj --no-build -nologo \
  --logger "trx;LogFileName=results.trx" --results-directory tests/TestResults
trx=tests/TestResults/results.trx
[ -f "$trx" ] || { echo "no test results"; exit 1; }
passed=$(grep -o '<Counters [^>]*' "$trx" | grep -o ' passed="[0-9]*"' | grep -o '[0-9]*')
failed=$(grep -o '<Counters [^>]*' "$trx" | grep -o ' failed="[0-9]*"' | grep -o '[0-9]*')
echo "${passed:-0} passed, ${failed:-0} failed"
[ "${failed:-1}" -eq 0 ] && [ "${passed:-0}" -gt 0 ]
