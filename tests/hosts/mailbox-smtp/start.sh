#!/usr/bin/env bash
# Starts the EmailValidator's mail exchanger (idempotent): python3-aiosmtpd on 127.0.0.1:16425, accepting RCPT TO for
# good@ev.zz and refusing (550) every other mailbox. dnsmasq (tests/hosts/dnsmasq) gives ev.zz the MX localhost.
set -e
dir="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/cp-mailbox-smtp
mkdir -p "$run"
if [ -f "$run/mailboxd.pid" ] && kill -0 "$(cat "$run/mailboxd.pid")" 2>/dev/null && ss -Hltn "sport = :16425" | grep -q 127.0.0.1; then exit 0; fi
nohup /usr/bin/python3 "$dir/mailboxd.py" "$run" > "$run/mailboxd.log" 2>&1 &
for i in $(seq 1 50); do
  ss -Hltn 'sport = :16425' | grep -q 127.0.0.1 && exit 0
  sleep 0.2
done
echo "mailboxd did not start" >&2; cat "$run/mailboxd.log" >&2; exit 1
