#!/bin/sh
# Stand-in for GhostscriptDownloader's install: puts the system's Ghostscript (Debian package
# libgs10 / ghostscript) beside a program the way the downloader lays it out:
#   <folder>/gsdll32.dll          the Ghostscript library (libgs.so)
#   <folder>/gslib/Resource       Ghostscript's Resource folder
#   <folder>/gslib/iccprofiles    its ICC profiles
#   <folder>/gslib/kanji          (empty; Debian ships no kanji folder)
# Usage: install-gs.sh <folder of the exe>
set -e
dir="$1"
lib=$(dpkg -L libgs10 | grep '/libgs\.so\.10$' | head -n 1)
share=$(dirname "$(dpkg -L libgs10-common | grep '/Resource/Init$' | head -n 1)")
share=$(dirname "$share")
mkdir -p "$dir/gslib/kanji"
cp -L "$lib" "$dir/gsdll32.dll"
rm -rf "$dir/gslib/Resource" "$dir/gslib/iccprofiles"
cp -rL "$share/Resource" "$dir/gslib/Resource"
cp -rL "$share/iccprofiles" "$dir/gslib/iccprofiles"
