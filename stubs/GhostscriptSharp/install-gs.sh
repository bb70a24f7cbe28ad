#!/bin/sh
# Stand-in for GhostscriptDownloader's install, for the tests' build: makes the Ghostscript archive
# (stubs/DownloadSite/make-gs-zip.sh) and copies it beside a program as ExtractGS does:
# gs9.04/bin/gsdll32.dll to <folder>/gsdll32.dll, gs9.04/kanji, Resource and iccprofiles to <folder>/gslib/.
# Usage: install-gs.sh <folder of the exe>
set -e
dir="$1"
work=$(mktemp -d)
sh "$(dirname "$0")/../DownloadSite/make-gs-zip.sh" "$work"
unzip -q "$work/gs904w32full-gpl.zip" -d "$work"
mkdir -p "$dir/gslib"
cp "$work/gs9.04/bin/gsdll32.dll" "$dir/gsdll32.dll"
for d in kanji Resource iccprofiles; do
  rm -rf "$dir/gslib/$d"
  cp -r "$work/gs9.04/$d" "$dir/gslib/$d"
done
rm -rf "$work"
