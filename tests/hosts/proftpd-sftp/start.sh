#!/usr/bin/env bash
# Starts proftpd with mod_sftp as a second SFTP test host on 127.0.0.1:13023 (idempotent; run as root): the user
# cpsftp of tests/hosts/openssh (password cpsftp-pw, made here too if missing), its host keys made at the first start.
set -e
dir="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/cp-proftpd-sftp
mkdir -p "$run"
if ss -Hltn 'sport = :13023' | grep -q 127.0.0.1; then exit 0; fi
for t in rsa ecdsa; do
  [ -f "$run/ssh_host_${t}_key" ] || ssh-keygen -q -t "$t" -m PEM -N '' -f "$run/ssh_host_${t}_key"
done
chmod 600 "$run"/ssh_host_*_key
id cpsftp >/dev/null 2>&1 || useradd -m -d /home/cpsftp -s /bin/bash cpsftp
echo 'cpsftp:cpsftp-pw' | chpasswd
sed -e "s#@RUN@#$run#g" "$dir/proftpd.conf" > "$run/proftpd.conf"
/usr/sbin/proftpd -c "$run/proftpd.conf"
for i in $(seq 1 50); do
  ss -Hltn 'sport = :13023' | grep -q 127.0.0.1 && exit 0
  sleep 0.2
done
echo "proftpd (mod_sftp) did not start" >&2; cat "$run/proftpd.log" >&2; exit 1
