#!/usr/bin/env bash
# The serial test host: socat makes a pty pair again and again, /tmp/cp-serial/port (the end a program opens as its
# serial port) and a bash (prompt 'serial$ ', as nobody) on the other end, fresh for each program that opens it
# (idempotent; run as root). /tmp/cp-serial/libptylines.so (stubs/PtyModemLines) lets Mono's SerialPort open a pty:
# run the program with LD_PRELOAD=/tmp/cp-serial/libptylines.so.
set -e
dir="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/cp-serial
mkdir -p "$run"
gcc -shared -fPIC -O2 -o "$run/libptylines.so" "$dir/../../../stubs/PtyModemLines/ptylines.c" -ldl
if [ -f "$run/loop.pid" ] && kill -0 "$(cat "$run/loop.pid")" 2>/dev/null; then exit 0; fi
echo "PS1='serial\$ '" > "$run/bashrc"
chmod 644 "$run/bashrc"
nohup bash -c "while true; do socat PTY,link=$run/port,raw,echo=0,wait-slave EXEC:'bash --rcfile $run/bashrc --noprofile -i',pty,stderr,setsid,ctty,sane,su=nobody; sleep 0.2; done" > "$run/socat.log" 2>&1 &
echo $! > "$run/loop.pid"
for i in $(seq 1 50); do
  [ -e "$run/port" ] && exit 0
  sleep 0.2
done
echo "the serial pty did not start" >&2; cat "$run/socat.log" >&2; exit 1
