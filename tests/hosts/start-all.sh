#!/usr/bin/env bash
# Starts every test host on loopback: each tests/hosts/<name>/start.sh in turn.
set -e
cd "$(dirname "$0")"
for s in */start.sh; do
  [ -f "$s" ] || continue
  echo "== starting host $(dirname "$s")"
  bash "$s"
done
