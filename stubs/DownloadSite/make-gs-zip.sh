#!/bin/sh
# Stand-in for the Ghostscript archive GhostscriptDownloader downloads (gs904w32full-gpl.zip): writes
# <folder>/gs904w32full-gpl.zip from Debian's Ghostscript (packages libgs10, libgs10-common) in the
# layout GhostscriptDownloader.ExtractGS reads:
#   gs9.04/bin/gsdll32.dll   the Ghostscript library (libgs.so)
#   gs9.04/Resource          Ghostscript's Resource folder
#   gs9.04/iccprofiles       its ICC profiles
#   gs9.04/kanji             (empty; Debian ships no kanji folder)
# Usage: make-gs-zip.sh <folder>
set -e
out=$(cd "$1" && pwd)/gs904w32full-gpl.zip
lib=$(dpkg -L libgs10 | grep '/libgs\.so\.10$' | head -n 1)
share=$(dirname "$(dpkg -L libgs10-common | grep '/Resource/Init$' | head -n 1)")
share=$(dirname "$share")
work=$(mktemp -d)
mkdir -p "$work/gs9.04/bin" "$work/gs9.04/kanji"
cp -L "$lib" "$work/gs9.04/bin/gsdll32.dll"
cp -rL "$share/Resource" "$work/gs9.04/Resource"
cp -rL "$share/iccprofiles" "$work/gs9.04/iccprofiles"
rm -f "$out"
(cd "$work" && zip -qr "$out" gs9.04)
rm -rf "$work"
