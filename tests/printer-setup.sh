#!/usr/bin/env bash
# Gives this machine a default printer, so that PrinterSettings under Mono finds one:
# Debian's CUPS with its PDF printer, a queue "PDF" made the default. Safe to run again.
set -e
export DEBIAN_FRONTEND=noninteractive
if ! command -v cupsd >/dev/null || [ ! -e /usr/lib/cups/backend/cups-pdf ]; then
    apt-get install -y -q cups printer-driver-cups-pdf
fi
if ! lpstat -r 2>/dev/null | grep -q "is running"; then
    mkdir -p /run/cups
    cupsd
    for i in $(seq 1 20); do
        lpstat -r 2>/dev/null | grep -q "is running" && break
        sleep 0.5
    done
fi
if ! lpstat -p PDF >/dev/null 2>&1; then
    lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd \
        || lpadmin -p PDF -E -v cups-pdf:/ -m everywhere \
        || lpadmin -p PDF -E -v cups-pdf:/
fi
lpadmin -d PDF
lpstat -d
