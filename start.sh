#!/usr/bin/env bash
# Builds both programs, puts the data where BoardPrg4 reads it and the comm server where BoardPrg4
# starts it from, then starts BoardPrg4 under Mono (arguments are passed on: /TYPE=..., a .par
# file, ...). Writes under /usr/share (Mono's CommonApplicationData) and /Priveno, so it needs root.
# Needs an X display: xvfb-run -a ./start.sh
set -euo pipefail
shopt -s nullglob
cd "$(dirname "$0")"
dotnet build BoardPrg4.slnx -v q -nologo
# program texts: CommonApplicationData\PRIVENO\BoardPrg4\BoardPrg4.lang.xml
mkdir -p /usr/share/PRIVENO/BoardPrg4
cp BoardPrg4/data/BoardPrg4.lang.xml /usr/share/PRIVENO/BoardPrg4/
# device definitions and the other data: CommonApplicationData\Priveno\BoardPrg3
mkdir -p /usr/share/Priveno/BoardPrg3
for folder in BoardPrg4/data/*/; do
    cp -r "$folder" /usr/share/Priveno/BoardPrg3/
done
# the comm server: ProgramFilesX86\Priveno\Shared\FenreMex\1.0\FenreMex.exe (ProgramFilesX86 is "" under Mono)
mkdir -p /Priveno/Shared/FenreMex/1.0
cp FenreMex/bin/Debug/net48/*.exe FenreMex/bin/Debug/net48/*.dll FenreMex/bin/Debug/net48/*.config /Priveno/Shared/FenreMex/1.0/
# the update check's site (UpdateSite setting): this machine only
pref=/usr/share/PRIVENO/BoardPrg4/BoardPrg4.pref.xml
[ -f "$pref" ] || printf '<?xml version="1.0" encoding="UTF-8"?>\n<Settings>\n  <Configuration>\n  </Configuration>\n</Settings>\n' > "$pref"
if grep -q '<UpdateSite>' "$pref"; then sed -i 's|<UpdateSite>.*</UpdateSite>|<UpdateSite>127.0.0.1</UpdateSite>|' "$pref"
else sed -i 's|<Configuration>|&\n    <UpdateSite>127.0.0.1</UpdateSite>|' "$pref"; fi
# backslashes in the program's paths; the server is started by that path, so its folder is given to Mono too
export MONO_IOMAP=all MONO_PATH=/Priveno/Shared/FenreMex/1.0
exec mono BoardPrg4/bin/Debug/net48/BoardPrg4.exe "$@"
