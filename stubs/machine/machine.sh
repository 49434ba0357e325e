# Stand-in PELRAVEL machine for SelnoRa under Mono. Source it in the output folder with a folder of
# its own: the first time, it lays out there the registry (Mono's, under MONO_REGISTRY_PATH), a
# logged-on user with Firefox and a Chrome shortcut, the RAM drive (a folder), AdvanceDB and the
# device's state (Devices.txt, running); every time, it exports the variables the programs read.
#   cd bin && . ../stubs/machine/machine.sh /tmp/pelravel && mono ServiceControl.exe install SelnoRa autostart
M=$(realpath -m "${1:-/tmp/pelravel}")
export MONO_IOMAP=all MONO_REGISTRY_PATH="$M/registry" SCM_STATE_DIR="$M/services"
export WMI_REPOSITORY="${WMI_REPOSITORY:-$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)/wmi.txt}"
export SystemDrive="$M/C" PUBLIC="$M/Users/Public" ALLUSERSPROFILE="$M/ProgramData"
if [ ! -d "$M" ]; then
    SID=S-1-5-21-1004336348-1177238915-682003330-1001
    USERPATH="$M/Users/alice"
    # key 'HIVE\Path' [name type value]...: one registry key with its values, as Mono stores them.
    key() {
        local hive="${1%%\\*}" path="${1#*\\}"; path="${path//\\//}"; local d="$MONO_REGISTRY_PATH/$hive/${path,,}"
        mkdir -p "$d"; shift
        [ $# -eq 0 ] || printf '<values>\n%s\n</values>\n' "$(printf '<value name="%s" type="%s">%s</value>\n' "$@")" > "$d/values.xml"
    }
    key 'LocalMachine\SYSTEM\ControlSet001\services\RAMDriv\Parameters' DriveLetter string "$M/R" \
        DiskSize bytearray AAAAIAAAAAA= ImageFile string "\\??\\$M/C\\RAMDiskImage.img"
    key 'LocalMachine\SYSTEM\ControlSet001\services\RAMDriv\ImageFileProcessing' ProgramPath string "$PWD/RAMDiskImage.exe" \
        IntervalBackupTime bytearray WAIAAA==
    key 'LocalMachine\SOFTWARE\PELRAVEL\RAMDisk' Cache_IE string True Cache_Chrome string True Cache_Firefox string True \
        RestoreOnBoot string True AutoBackup string True
    key 'LocalMachine\SOFTWARE\Google\Update\ClientState'
    key 'LocalMachine\SOFTWARE\Mozilla\Mozilla Firefox'
    key "LocalMachine\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList\\$SID" ProfileImagePath string "$USERPATH"
    key "Users\\$SID\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\User Shell Folders" \
        Cache expand '%USERPROFILE%\AppData\Local\Microsoft\Windows\INetCache'

    FIREFOX="$USERPATH/AppData/Roaming/Mozilla/Firefox"
    mkdir -p "$M/R" "$M/C/PELRAVEL/RAMDisk" "$M/ProgramData" "$PUBLIC/Desktop" "$FIREFOX/Profiles/abc.default" "$M/Data/Game/save"
    printf '[Profile0]\nName=default\nIsRelative=1\nPath=Profiles/abc.default\n' > "$FIREFOX/profiles.ini"
    printf 'user_pref("browser.startup.homepage", "about:blank");\nuser_pref("browser.cache.disk.capacity", 1024);\n' > "$FIREFOX/Profiles/abc.default/prefs.js"
    cp "$(dirname "${BASH_SOURCE[0]}")/Google Chrome.lnk" "$PUBLIC/Desktop/"
    echo notes > "$M/Data/notes.txt"; echo slot1 > "$M/Data/Game/save/slot1.dat"
    sqlite3 "$M/C/PELRAVEL/RAMDisk/AdvanceDB.db" < AdvanceDB.sql
    printf 'File,notes.txt,%s\nFolder,Game,%s\n' "$M/Data/notes.txt" "$M/Data/Game" | sqlite3 -csv "$M/C/PELRAVEL/RAMDisk/AdvanceDB.db" '.import /dev/stdin Advance'
    echo 'PELRAVEL RAMDrive=Running' > Devices.txt
fi
