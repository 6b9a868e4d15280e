#!/usr/bin/env bash
# Starts xinetd with its built-in daytime (127.0.0.1:11013) and time (127.0.0.1:11037) services (idempotent).
set -e
dir="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/cp-xinetd-time
mkdir -p "$run"
if [ -f "$run/xinetd.pid" ] && kill -0 "$(cat "$run/xinetd.pid")" 2>/dev/null; then exit 0; fi
/usr/sbin/xinetd -f "$dir/xinetd.conf" -pidfile "$run/xinetd.pid" -filelog "$run/xinetd.log"
for i in $(seq 1 50); do
  [ "$(ss -Hltn '( sport = :11013 or sport = :11037 )' | grep -c 127.0.0.1)" = 2 ] && exit 0
  sleep 0.2
done
echo "xinetd did not start" >&2; cat "$run/xinetd.log" >&2; exit 1
