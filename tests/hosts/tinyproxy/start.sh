#!/usr/bin/env bash
# Starts tinyproxy as the HTTP CONNECT test host on 127.0.0.1:18888 (idempotent).
set -e
dir="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/cp-tinyproxy
mkdir -p "$run"
chmod 777 "$run"
if [ -f "$run/tinyproxy.pid" ] && kill -0 "$(cat "$run/tinyproxy.pid")" 2>/dev/null; then exit 0; fi
/usr/bin/tinyproxy -c "$dir/tinyproxy.conf"
for i in $(seq 1 50); do
  ss -Hltn 'sport = :18888' | grep -q 127.0.0.1 && exit 0
  sleep 0.2
done
echo "tinyproxy did not start" >&2; cat "$run/tinyproxy.log" >&2; exit 1
