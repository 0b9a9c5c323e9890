#!/usr/bin/env bash
# The one command: installs what is missing (Debian packages, NuGet restore), builds everything,
# starts what the tests need (MariaDB with LanleDex's database) and runs the tests under Xvfb. Prints "N passed, N failed".
set -u
cd "$(dirname "$0")"
SUDO=""; [ "$(id -u)" -eq 0 ] || SUDO="sudo"

pkgs="mono-complete mono-4.0-service xvfb xauth mariadb-server python3-aiosmtpd gcc openssl"
missing=""
for p in $pkgs; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
if [ -n "$missing" ]; then
  $SUDO apt-get update -q >/dev/null
  $SUDO env DEBIAN_FRONTEND=noninteractive apt-get install -y -q --no-install-recommends $missing >/dev/null || exit 1
fi

# MariaDB for LanleDex: the database, its user and the machines table (001_LanleDex/machines.sql).
$SUDO service mariadb status >/dev/null 2>&1 || $SUDO service mariadb start >/dev/null || exit 1
$SUDO mysql -e "CREATE DATABASE IF NOT EXISTS lanledex;
  CREATE USER IF NOT EXISTS 'lanledex'@'localhost' IDENTIFIED BY 'tajne';
  CREATE USER IF NOT EXISTS 'lanledex'@'127.0.0.1' IDENTIFIED BY 'tajne';
  GRANT ALL ON lanledex.* TO 'lanledex'@'localhost'; GRANT ALL ON lanledex.* TO 'lanledex'@'127.0.0.1';" || exit 1
$SUDO mysql lanledex < 001_LanleDex/machines.sql || exit 1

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
