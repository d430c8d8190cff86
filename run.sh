#!/usr/bin/env bash
# bash run.sh test  : installs what is missing, builds everything and runs the tests.
# bash run.sh start : installs, builds, starts the stand-ins, then the program on http://127.0.0.1:8080/
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
WEB=$ROOT/002_PrisaLio/src
RUN=$ROOT/run
export MONO_IOMAP=all

install() {
  local need=""
  for p in mono-complete mono-fastcgi-server4 nginx-light sqlite3 gcc; do
    dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
  done
  if [ -n "$need" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $need
  fi
  [ -f node_modules/layui/dist/layui.js ] || npm install --no-audit --no-fund
}

build() {
  dotnet build PrisaLio.sln -nologo -v q
  mkdir -p "$WEB/lib"
  rm -rf "$WEB/lib/layui" && cp -r node_modules/layui/dist "$WEB/lib/layui"
}

# Starts stubs/<name>/bin/<name>.exe in the background and waits for its "listening" line.
standin() {
  local name=$1; shift
  pkill -f "stubs/$name/bin/$name.exe" || true
  nohup mono "stubs/$name/bin/$name.exe" "$@" >"$RUN/$name.log" 2>&1 &
  for _ in $(seq 100); do grep -q listening "$RUN/$name.log" && return 0; sleep 0.2; done
  cat "$RUN/$name.log"; return 1
}

start() {
  mkdir -p "$RUN" "$WEB/Img/EmpPhoto" "$WEB/App_Data/EmpImg"
  local fresh=0
  [ -f "$RUN/acs.db" ] || fresh=1
  standin SqlServer --port 1433 --db "$RUN/acs.db"
  [ $fresh = 0 ] || mono stubs/SqlServer/bin/SqlServer.exe --script "$WEB/App_Data/schema.sql" --port 1433
  standin Platform --port 8019 --data "$RUN/platform.log"
  pkill -f fastcgi-mono-server4.exe || true
  # The host runs from a copy whose config keeps the legacy unhandled-exception policy: Mono's OleDb
  # is not implemented, and its finalizer would otherwise end the process after an Excel import.
  cp /usr/lib/mono/4.5/fastcgi-mono-server4.exe "$RUN/"
  printf '<configuration><dllmap dll="fpm_helper" target="libfpm_helper.so"/><runtime><legacyUnhandledExceptionPolicy enabled="1"/></runtime></configuration>\n' >"$RUN/fastcgi-mono-server4.exe.config"
  (cd "$WEB" && nohup mono "$RUN/fastcgi-mono-server4.exe" /applications=/:"$WEB"/ /socket=tcp:127.0.0.1:9000 >"$RUN/fastcgi.log" 2>&1 &)
  cat >"$RUN/nginx.conf" <<EOF
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
  access_log $RUN/nginx-access.log;
  server {
    listen 127.0.0.1:8080;
    location / {
      root $WEB;
      fastcgi_pass 127.0.0.1:9000;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
EOF
  [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null && sleep 0.5 || true
  nginx -c "$RUN/nginx.conf"
  for _ in $(seq 120); do curl -sf -o /dev/null http://127.0.0.1:8080/ && break; sleep 1; done
  echo "PrisaLio: http://127.0.0.1:8080/ (logs in $RUN)"
}

runtests() {
  local runner
  runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
  (cd tests/bin && mono "$runner" PrisaLio.Tests.dll -noshadow -xml "$ROOT/tests/bin/results.xml") || true
  python3 - "$ROOT/tests/bin/results.xml" <<'EOF'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
total, failed, errors = int(a.get('total')), int(a.get('failed')), int(a.get('errors'))
print("%d passed, %d failed" % (total - failed - int(a.get('skipped')), failed + errors))
sys.exit(1 if failed or errors or total == 0 else 0)
EOF
}

install
build
case "${1:-test}" in
  test) runtests ;;
  start) start ;;
  *) echo "usage: bash run.sh test|start"; exit 2 ;;
esac
