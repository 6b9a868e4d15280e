#!/usr/bin/env bash
# Starts inetutils telnetd behind socat (one telnetd per connection, handed the accepted socket) as the Telnet test host
# on 127.0.0.1:13523 (idempotent; run as root), with the test user termuser (password term-pw, shell /bin/bash).
set -e
run=/tmp/cp-telnetd
mkdir -p "$run"
if [ -f "$run/socat.pid" ] && kill -0 "$(cat "$run/socat.pid")" 2>/dev/null; then exit 0; fi
id termuser >/dev/null 2>&1 || useradd -m -d /home/termuser -s /bin/bash termuser
echo 'termuser:term-pw' | chpasswd
# a plain prompt the tests and the example wait for
echo 'PS1="termuser$ "' > /home/termuser/.bashrc
chown termuser: /home/termuser/.bashrc
nohup socat TCP-LISTEN:13523,bind=127.0.0.1,reuseaddr,fork EXEC:"/usr/sbin/telnetd -h",nofork > "$run/socat.log" 2>&1 &
echo $! > "$run/socat.pid"
for i in $(seq 1 50); do
  ss -Hltn 'sport = :13523' | grep -q 127.0.0.1 && exit 0
  sleep 0.2
done
echo "telnetd did not start" >&2; cat "$run/socat.log" >&2; exit 1
