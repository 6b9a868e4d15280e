#!/usr/bin/env bash
# Starts the SMTP test host (idempotent): python3-aiosmtpd on 127.0.0.1:15025 (STARTTLS, AUTH PLAIN/LOGIN/CRAM-MD5)
# and :15465 (implicit TLS); :15026 (AUTH PLAIN/LOGIN) and :15027 (AUTH LOGIN) without TLS, for a client that picks its
# mechanism itself; user tester, password secret; received messages go to /tmp/cp-smtp/mail.
set -e
dir="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/cp-smtp
mkdir -p "$run/mail"
if [ -f "$run/smtpd.pid" ] && kill -0 "$(cat "$run/smtpd.pid")" 2>/dev/null && ss -Hltn "sport = :15465" | grep -q 127.0.0.1; then exit 0; fi
if [ ! -f "$run/server.crt" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=localhost" \
    -keyout "$run/server.key" -out "$run/server.crt" 2>/dev/null
fi
nohup /usr/bin/python3 "$dir/smtpd.py" "$run" "$run/server.crt" "$run/server.key" "$run/mail" > "$run/smtpd.log" 2>&1 &
for i in $(seq 1 50); do
  ss -Hltn 'sport = :15465' | grep -q 127.0.0.1 && ss -Hltn 'sport = :15025' | grep -q 127.0.0.1 && exit 0
  sleep 0.2
done
echo "smtpd did not start" >&2; cat "$run/smtpd.log" >&2; exit 1
