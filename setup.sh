#!/usr/bin/env bash
# Installs what a clean Debian machine lacks (Mono, unixODBC with the SQLite3 ODBC driver, gcc for
# the kernel32 stand-in, CUPS with cups-pdf as the stand-in printer) and starts the printer.
set -eu
missing=()
for package in mono-complete unixodbc libsqliteodbc gcc cups printer-driver-cups-pdf; do
  dpkg-query -W -f='${Status}' "$package" 2>/dev/null | grep -q "ok installed" || missing+=("$package")
done
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
fi
running() { lpstat -r 2>/dev/null | grep -q "scheduler is running"; }
running || cupsd
for _ in $(seq 20); do running && break; sleep 0.5; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
