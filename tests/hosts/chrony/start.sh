#!/usr/bin/env bash
# Starts chronyd as an NTP server of its local clock on 127.0.0.1:11123 (idempotent).
set -e
dir="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/cp-chrony
mkdir -p "$run"
if [ -f "$run/chronyd.pid" ] && kill -0 "$(cat "$run/chronyd.pid")" 2>/dev/null; then exit 0; fi
sed "s|^cmdport 0|cmdport 0\npidfile $run/chronyd.pid\ndriftfile $run/drift|" "$dir/chrony.conf" > "$run/chrony.conf"
/usr/sbin/chronyd -x -u root -f "$run/chrony.conf" -l "$run/chronyd.log"
for i in $(seq 1 50); do
  ss -Hlun 'sport = :11123' | grep -q 127.0.0.1 && exit 0
  sleep 0.2
done
echo "chronyd did not start" >&2; cat "$run/chronyd.log" >&2; exit 1
