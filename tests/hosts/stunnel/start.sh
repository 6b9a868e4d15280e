#!/usr/bin/env bash
# Starts stunnel4 in front of the Telnet test host (tests/hosts/telnetd) for Telnet over TLS in implicit mode on
# 127.0.0.1:13524 (idempotent; run as root). TLS 1.0 and 1.1 are allowed (what the Network unit's TLS speaks); the
# self-signed certificate for CN=localhost is made at the first start, /tmp/cp-stunnel/cert.pem.
set -e
dir="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/cp-stunnel
mkdir -p "$run"
bash "$dir/../telnetd/start.sh"
if [ -f "$run/stunnel.pid" ] && kill -0 "$(cat "$run/stunnel.pid")" 2>/dev/null; then exit 0; fi
if [ ! -f "$run/cert.pem" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost" \
    -keyout "$run/key.pem" -out "$run/cert.pem" 2>/dev/null
  chmod 600 "$run/key.pem"
  chmod 644 "$run/cert.pem"
fi
cat > "$run/stunnel.conf" <<CONF
pid = $run/stunnel.pid
output = $run/stunnel.log
foreground = no
[telnets]
accept = 127.0.0.1:13524
connect = 127.0.0.1:13523
cert = $run/cert.pem
key = $run/key.pem
sslVersionMin = TLSv1
ciphers = DEFAULT:@SECLEVEL=0
CONF
/usr/bin/stunnel4 "$run/stunnel.conf" 2>/dev/null || /usr/bin/stunnel "$run/stunnel.conf"
for i in $(seq 1 50); do
  ss -Hltn 'sport = :13524' | grep -q 127.0.0.1 && exit 0
  sleep 0.2
done
echo "stunnel did not start" >&2; cat "$run/stunnel.log" >&2; exit 1
