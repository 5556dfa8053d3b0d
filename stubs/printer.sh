#!/usr/bin/env bash
# Stand-in for the office's printers: starts CUPS when it is not running and gives it a
# cups-pdf queue "PDF" (the default printer), which writes each print job as a PDF into ~/PDF.
set -eu
if ! lpstat -r 2>/dev/null | grep -q "is running"; then
  cupsd
  for i in $(seq 50); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.1; done
fi
if ! lpstat -p PDF >/dev/null 2>&1; then
  lpadmin -p PDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null
fi
lpoptions -d PDF >/dev/null
