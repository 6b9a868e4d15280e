#!/usr/bin/env bash
# Starts dovecot as the IMAP/POP3 test host (idempotent): IMAP 127.0.0.1:15143, IMAPS :15993, POP3 :15110,
# POP3S :15995; user tester, password secret. Its certificate, passwd file and maildirs are made under /tmp/cp-dovecot.
set -e
dir="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/cp-dovecot
mkdir -p "$run/mail" "$run/state"
if [ -f "$run/base/master.pid" ] && kill -0 "$(cat "$run/base/master.pid")" 2>/dev/null && ss -Hltn "sport = :15995" | grep -q 127.0.0.1; then exit 0; fi
id cpmail >/dev/null 2>&1 || useradd --system --no-create-home --shell /usr/sbin/nologin cpmail
getent passwd dovenull >/dev/null || useradd --system --no-create-home --shell /usr/sbin/nologin dovenull
getent passwd dovecot >/dev/null || useradd --system --no-create-home --shell /usr/sbin/nologin dovecot
if [ ! -f "$run/server.crt" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=localhost" \
    -keyout "$run/server.key" -out "$run/server.crt" 2>/dev/null
fi
[ -f "$run/dh.pem" ] || openssl genpkey -genparam -algorithm DH -pkeyopt group:ffdhe2048 -out "$run/dh.pem"
printf "tester:{PLAIN}secret\nbouncetest:{PLAIN}secret\npacktest:{PLAIN}secret\n" > "$run/passwd"
chown -R cpmail:cpmail "$run/mail"
sed -e "s|@RUN@|$run|g" -e "s|@USER@|cpmail|g" "$dir/dovecot.conf.in" > "$run/dovecot.conf"
/usr/sbin/dovecot -c "$run/dovecot.conf"
for i in $(seq 1 50); do
  ss -Hltn 'sport = :15995' | grep -q 127.0.0.1 && exit 0
  sleep 0.2
done
echo "dovecot did not start" >&2; cat "$run/dovecot.log" >&2; exit 1
