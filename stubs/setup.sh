#!/bin/bash
# Installs the Debian packages that the build, the run and the tests need, builds the native stand-ins and sets up the
# printer stand-ins under CUPS. Run as root; safe to run twice.
set -euo pipefail
trap 'echo "stubs/setup.sh failed at line $LINENO" >&2' ERR
cd "$(dirname "$0")"
packages="mono-complete libgdiplus xvfb xauth cups cups-client cups-bsd libcups2-dev gcc socat poppler-utils fonts-dejavu-core python3"
if ! dpkg -s $packages > /dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $packages > /dev/null
fi

mkdir -p native/out
gcc -Wall -shared -fPIC -O2 -o native/out/libwinspool.Drv.so native/winspool.c -lcups
gcc -Wall -shared -fPIC -O2 -o native/out/libtsclib.so native/tsclib.c -lcups
gcc -Wall -shared -fPIC -O2 -o native/out/libptymodem.so native/ptymodem.c -ldl

# The printers: raw CUPS queues whose device is the spoolfile backend, one spool folder each. POS is the default.
install -m 0700 native/spoolfile /usr/lib/cups/backend/spoolfile
running() { lpstat -r 2> /dev/null | grep -qx "scheduler is running"; }
running || /usr/sbin/cupsd || true
for i in $(seq 100); do running && break; sleep 0.2; done
running
for queue in POS TSC_TTP-244_Plus LabelWriter450; do
    mkdir -p /var/spool/myactivex/$queue
    lpadmin -p $queue -E -v spoolfile:/var/spool/myactivex/$queue -m raw 2> /dev/null
done
lpadmin -d POS

# The customer display: a serial port that Mono lists (/dev/ttyUSB9), a pty pair whose far end is the display
# stand-in, recording what it receives in /var/spool/myactivex/VFD/display.bin. /dev/ttyUSB8 has no device behind it.
mkdir -p /run/myactivex /var/spool/myactivex/VFD
touch /var/spool/myactivex/VFD/display.bin
for port in 9 8; do
    pgrep -f "link=/dev/ttyUSB$port " > /dev/null ||
        { setsid socat pty,raw,echo=0,link=/dev/ttyUSB$port pty,raw,echo=0,link=/run/myactivex/peer$port < /dev/null > /dev/null 2>&1 & }
done
for i in $(seq 50); do [ -e /run/myactivex/peer9 ] && [ -e /run/myactivex/peer8 ] && break; sleep 0.1; done
pgrep -f vfd/display.py > /dev/null ||
    { setsid python3 vfd/display.py /run/myactivex/peer9 /var/spool/myactivex/VFD/display.bin < /dev/null > /dev/null 2>&1 & }
