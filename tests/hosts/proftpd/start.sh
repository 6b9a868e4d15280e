#!/usr/bin/env bash
# Starts the FTP unit's test hosts: four proftpd servers on loopback (idempotent; run as root).
#   127.0.0.1:12021  plain FTP and explicit TLS (AUTH TLS), passive ports 12100-12199
#   127.0.0.1:12990  implicit TLS, passive ports 12200-12249
#   127.0.0.1:12022  the second server for FXP (server-to-server copy), passive ports 12250-12299
#   127.0.0.1:12023  MODE Z (mod_deflate), passive ports 12300-12349
# User ftptest, password ftptest, home /tmp/cp-ftp/home. The TLS certificate (CN=localhost) is made at the first start.
# (Debian's FTP servers conflict with each other as packages, so proftpd serves every role.)
set -e
dir="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/cp-proftpd
mkdir -p "$run" /tmp/cp-ftp/home
id ftptest >/dev/null 2>&1 || useradd -M -d /tmp/cp-ftp/home -s /bin/bash ftptest
echo ftptest:ftptest | chpasswd
chown ftptest /tmp/cp-ftp/home
if [ ! -f "$run/cert.pem" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost" \
    -keyout "$run/key.pem" -out "$run/cert.pem" 2>/dev/null
  chmod 600 "$run/key.pem"
fi
start() { # name port passive-from passive-to extra-config
  local name=$1 port=$2
  if ss -Hltn "sport = :$port" | grep -q 127.0.0.1; then return 0; fi
  sed -e "s#@RUN@#$run#g" -e "s#@NAME@#$name#g" -e "s#@PORT@#$port#g" -e "s#@PASV@#$3 $4#g" "$dir/proftpd.conf" > "$run/$name.conf"
  printf '%b\n' "$5" >> "$run/$name.conf"
  /usr/sbin/proftpd -c "$run/$name.conf"
  for i in $(seq 1 50); do
    ss -Hltn "sport = :$port" | grep -q 127.0.0.1 && return 0
    sleep 0.2
  done
  echo "proftpd $name did not start" >&2; cat "$run/$name.log" >&2; exit 1
}
start main 12021 12100 12199 "LoadModule mod_digest.c"
start implicit 12990 12200 12249 "<IfModule mod_tls.c>\n  TLSOptions UseImplicitSSL NoSessionReuseRequired\n</IfModule>"
start fxp 12022 12250 12299 ""
start deflate 12023 12300 12349 "LoadModule mod_deflate.c\n<IfModule mod_deflate.c>\n  DeflateEngine on\n  DeflateLog $run/deflate.log\n</IfModule>"
