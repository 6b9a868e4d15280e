#!/usr/bin/env bash
# Starts OpenSSH's sshd as the SFTP/SCP test host on 127.0.0.1:13022 (idempotent; run as root). It makes its host keys,
# the test user cpsftp (password cpsftp-pw, home /home/cpsftp) and two client keys that the user may log in with:
# /tmp/cp-openssh/client_rsa.pem (PEM, RSA) and /tmp/cp-openssh/client_ed25519 (OpenSSH format), no passphrase, and
# /tmp/cp-openssh/client_ecdsa_enc.pem (PEM, ECDSA P-256, passphrase key-pass).
set -e
dir="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/cp-openssh
mkdir -p "$run" /run/sshd
chmod 755 "$run"
if [ -f "$run/sshd.pid" ] && kill -0 "$(cat "$run/sshd.pid")" 2>/dev/null; then exit 0; fi
for t in ed25519 ecdsa rsa; do
  [ -f "$run/ssh_host_${t}_key" ] || ssh-keygen -q -t "$t" -N '' -f "$run/ssh_host_${t}_key"
done
[ -f "$run/client_rsa.pem" ] || ssh-keygen -q -t rsa -b 2048 -m PEM -N '' -f "$run/client_rsa.pem"
[ -f "$run/client_ecdsa_enc.pem" ] || ssh-keygen -q -t ecdsa -b 256 -m PEM -N 'key-pass' -f "$run/client_ecdsa_enc.pem"
[ -f "$run/client_ed25519" ] || ssh-keygen -q -t ed25519 -N '' -f "$run/client_ed25519"
chmod 644 "$run"/client_*
cat "$run/client_rsa.pem.pub" "$run/client_ecdsa_enc.pem.pub" "$run/client_ed25519.pub" > "$run/authorized_keys"
id cpsftp >/dev/null 2>&1 || useradd -m -d /home/cpsftp -s /bin/bash cpsftp
echo 'cpsftp:cpsftp-pw' | chpasswd
/usr/sbin/sshd -f "$dir/sshd_config" -E "$run/sshd.log"
for i in $(seq 1 50); do
  ss -Hltn 'sport = :13022' | grep -q 127.0.0.1 && exit 0
  sleep 0.2
done
echo "sshd did not start" >&2; cat "$run/sshd.log" >&2; exit 1
