#!/bin/sh
# Stand-in for the maker's helper tools of the common bin folder, one copy under each tool's name: BRARENIASysReport.exe
# (the report tool) writes the arguments it got and the maker's log files into BRARENIASysReport.txt beside their Logs
# folder; SettingsHelper.exe (/install "<installer>" /silent) runs the installer and gives its exit code; insthpr.exe
# (the install helper) has nothing to install.
case "$(basename "$0")" in
BRARENIASysReport.exe)
    dir="${XDG_CONFIG_HOME:-$HOME/.config}/Brarenia"
    { echo "$*"; for log in "$dir"/Logs/*; do echo "== $log"; cat "$log"; done; } > "$dir/BRARENIASysReport.txt" ;;
SettingsHelper.exe)
    [ "$1" = /install ] && exec "$2" ;;
esac
