#!/bin/bash
# Stand-in for a printer: Debian's CUPS with a PDF queue (cups-pdf) as the default printer, so
# that PrintDocument.Print() works under Mono (see README.md, "Stand-ins"). Idempotent; run as root.
# Printed jobs land in $HOME/PDF/ of the printing user, named like Untitled..._job_N.pdf.
set -e
[ "$(id -u)" = 0 ] || { echo "setup.sh: run as root" >&2; exit 1; }

missing=""
for p in cups printer-driver-cups-pdf poppler-utils; do
    dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q "install ok installed" || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

running() { LC_ALL=C lpstat -r 2>/dev/null | grep -q "scheduler is running"; }
if ! running && ! pidof cupsd >/dev/null; then
    setsid /usr/sbin/cupsd -f </dev/null >/dev/null 2>&1 &
fi
for i in $(seq 1 100); do
    running && break
    sleep 0.1
done
running || { echo "setup.sh: cupsd does not answer" >&2; exit 1; }

if ! lpstat -p PDF >/dev/null 2>&1; then
    lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
    lpadmin -d PDF
fi
LC_ALL=C lpstat -d | grep -q ': PDF$' || lpadmin -d PDF
