#!/usr/bin/env bash
# Starts the web image server for the Excel explorer's Inserting_Web_Image page on 127.0.0.1:16301 (idempotent).
set -e
dir="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/cp-webimage
mkdir -p "$run"
if [ -f "$run/pid" ] && kill -0 "$(cat "$run/pid")" 2>/dev/null; then exit 0; fi
nohup python3 "$dir/serve.py" 16301 >"$run/log" 2>&1 &
echo $! > "$run/pid"
for i in $(seq 1 50); do
  ss -Hltn 'sport = :16301' | grep -q 127.0.0.1 && exit 0
  sleep 0.2
done
echo "the web image server did not start" >&2; cat "$run/log" >&2; exit 1
