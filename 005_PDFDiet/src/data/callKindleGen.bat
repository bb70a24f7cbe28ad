@echo off
rem callKindleGen.bat opf mobiname tempmobipath outputpath (as MobiMaker.Make passes them)
rem Runs kindlegen.exe, kept beside this file, on the OPF. kindlegen writes the mobi name beside
rem the OPF, which is the temp mobi path; MobiMaker moves it to the output path.
"%~dp0kindlegen.exe" %1 -o %2
