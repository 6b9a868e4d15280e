#!/usr/bin/env bash
# Starts dnsmasq as the DNS test host on 127.0.0.1:10053 with the records of dnsmasq.conf (idempotent).
set -e
dir="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/cp-dnsmasq
mkdir -p "$run"
if [ -f "$run/dnsmasq.pid" ] && kill -0 "$(cat "$run/dnsmasq.pid")" 2>/dev/null; then exit 0; fi
/usr/sbin/dnsmasq --conf-file="$dir/dnsmasq.conf" --pid-file="$run/dnsmasq.pid" --user=root \
  --log-facility="$run/dnsmasq.log" --log-queries
for i in $(seq 1 50); do
  ss -Hlun 'sport = :10053' | grep -q 127.0.0.1 && exit 0
  sleep 0.2
done
echo "dnsmasq did not start" >&2; cat "$run/dnsmasq.log" >&2; exit 1
