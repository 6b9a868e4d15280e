#!/usr/bin/env bash
# Starts dante-server (danted) as the SOCKS4/4a/5 test host on 127.0.0.1:11080 (idempotent).
set -e
dir="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/cp-dante
mkdir -p "$run"
if [ -f "$run/danted.pid" ] && kill -0 "$(head -1 "$run/danted.pid")" 2>/dev/null; then exit 0; fi
/usr/sbin/danted -D -f "$dir/danted.conf" -p "$run/danted.pid"
for i in $(seq 1 50); do
  ss -Hltn 'sport = :11080' | grep -q 127.0.0.1 && exit 0
  sleep 0.2
done
echo "danted did not start" >&2; cat "$run/danted.log" >&2; exit 1
