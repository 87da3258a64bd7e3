# Stand-in for rooted Android phones: the part the adb and fastboot stand-ins share (sourced, not run).
# Each phone is a folder $DM_DEVICE_ROOT/<serial>: fs/ is its file system (made on first use from
# skeleton/), state is device|recovery|bootloader, address/tcpip/connected hold its Wi-Fi adb mode.
# DM_DEVICES lists the phones that are plugged in (space separated serials; unset: one phone).
# Shell commands run in fs/ through chroot, with Debian's busybox-static as /system/bin/sh, inside
# new user/mount/pid/net namespaces so nothing a phone runs reaches the machine (needs root).
# With Debian's sqlite3 on the machine, the phone has it too, and an empty contacts database.
PATH="$PATH:/usr/sbin:/sbin:/usr/bin:/bin"
DM_STUB_DIR=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
: "${DM_DEVICE_ROOT:=${TMPDIR:-/tmp}/dm-device}"
DM_DEVICES=${DM_DEVICES-STANDIN0001}
DM_BUSYBOX=${DM_BUSYBOX:-/bin/busybox}
mkdir -p "$DM_DEVICE_ROOT"

phone_dir() { echo "$DM_DEVICE_ROOT/$1"; }
phone_state() { ensure_phone "$1"; cat "$(phone_dir "$1")/state"; }
set_state() { echo "$2" > "$(phone_dir "$1")/state.$$" && mv -f "$(phone_dir "$1")/state.$$" "$(phone_dir "$1")/state"; }

# in_phone SERIAL SCRIPT [ARGS...]: runs SCRIPT with the phone's sh (stdin and stdout pass through).
in_phone() { local fs; fs="$(phone_dir "$1")/fs"; shift; in_fs "$fs" "$@"; }
in_fs() {
    local fs=$1; shift
    unshare -U -m -p -f -u -i -n -- bash -c '
        n=0; until read -r _ < /proc/self/uid_map 2>/dev/null; do
            n=$((n + 1)); [ $n -gt 2500 ] && { echo "phone stand-in: no user namespace (needs root)" >&2; exit 1; }; sleep 0.002; done
        fs=$1; shift
        mount --bind "$fs/system" "$fs/system" || exit 1
        if grep -q "^[^ ]* /system [^ ]* ro[, ]" "$fs/proc/mounts"; then mount -o remount,bind,ro "$fs/system"; fi
        exec env -i PATH=/sbin:/vendor/bin:/system/sbin:/system/bin:/system/xbin HOME=/data TERM=dumb \
            ANDROID_ROOT=/system ANDROID_DATA=/data EXTERNAL_STORAGE=/mnt/sdcard \
            chroot "$fs" /system/bin/sh -c "$@"' in_phone "$fs" "$@" <&0 &
    local pid=$! self; self=$(readlink /proc/self/ns/user)
    while kill -0 "$pid" 2>/dev/null && [ "$(readlink "/proc/$pid/ns/user" 2>/dev/null)" = "$self" ]; do sleep 0.002; done
    echo "0 0 65536" > "/proc/$pid/uid_map" 2>/dev/null; echo "0 0 65536" > "/proc/$pid/gid_map" 2>/dev/null
    wait "$pid"
}

# Boot: /system comes up read-only, kernel modules, logs, adbd root and Wi-Fi mode start afresh;
# as Android's init does, a normal boot runs /system/etc/install-recovery.sh when it is executable.
boot_phone() {
    set_state "$1" "$2"
    rm -f "$(phone_dir "$1")/root" "$(phone_dir "$1")/tcpip" "$(phone_dir "$1")/connected"
    boot_fs "$(phone_dir "$1")/fs" "$2"
}
boot_fs() {
    in_fs "$1" 'awk '\''$2=="/system"{sub(/^r[ow]/,"ro",$4)}1'\'' /proc/mounts > /proc/mounts.new && mv /proc/mounts.new /proc/mounts
        : > /proc/modules; : > /dev/log/main; date +%s > /dev/.boot_time
        echo "[    0.000000] Booting Linux on physical CPU 0 ($0 mode)" > /dev/kmsg
        [ "$0" = device ] && [ -x /system/etc/install-recovery.sh ] && /system/etc/install-recovery.sh > /dev/null 2>&1
        log -t ActivityManager "Boot completed ($0 mode)"' "$2"
}

# png W H R G B: a real PNG (stored deflate blocks) of the phone's screen, a plain colour with a bar.
png() {
    local w=$1 h=$2 raw="" x y row crc c n k i a=1 b=0 bytes out=""
    local -a T
    for ((n = 0; n < 256; n++)); do c=$n; for ((k = 0; k < 8; k++)); do
        if ((c & 1)); then c=$((0xEDB88320 ^ (c >> 1))); else c=$((c >> 1)); fi; done; T[n]=$c; done
    hex() { printf '%02x' "$@"; }
    be32() { printf '%08x' "$1"; }
    chunk() { # type-hex data-hex
        local d="$1$2" c=$((0xFFFFFFFF)) j
        for ((j = 0; j < ${#d}; j += 2)); do c=$((T[(c ^ 0x${d:j:2}) & 0xFF] ^ (c >> 8))); done
        out+=$(be32 $((${#2} / 2)))$d$(be32 $((c ^ 0xFFFFFFFF)))
    }
    for ((y = 0; y < h; y++)); do
        row=00; for ((x = 0; x < w; x++)); do
            if ((y < h / 10)); then row+=202020; else row+=$(hex "$3" "$4" "$5"); fi; done
        raw+=$row
    done
    for ((i = 0; i < ${#raw}; i += 2)); do a=$(((a + 0x${raw:i:2}) % 65521)); b=$(((b + a) % 65521)); done
    bytes=$((${#raw} / 2))
    out=89504e470d0a1a0a
    chunk 49484452 "$(be32 "$w")$(be32 "$h")0802000000"
    chunk 49444154 "7801$(hex 1 $((bytes & 255)) $((bytes >> 8)) $((~bytes & 255)) $(((~bytes >> 8) & 255)))$raw$(be32 $(((b << 16) | a)))"
    chunk 49454e44 ""
    printf "$(echo "$out" | sed 's/../\\x&/g')"
}

# ensure_phone SERIAL: makes the phone's folder from the skeleton the first time it is used.
ensure_phone() {
    local dir; dir=$(phone_dir "$1")
    [ -f "$dir/state" ] && return 0
    local t="$DM_DEVICE_ROOT/.new.$1.$$" fs
    fs="$t/fs"
    rm -rf "$t"; mkdir -p "$t"
    cp -R "$DM_STUB_DIR/skeleton" "$fs"
    mkdir -p "$fs"/system/{xbin,app,lib,framework,etc/init.d} "$fs"/system/media/audio/{alarms,notifications,ringtones,ui} \
        "$fs"/data/{app,data,app-private,local/tmp,system} "$fs"/mnt/{sdcard,asec} "$fs"/cache/recovery \
        "$fs"/dev/{log,graphics,block/by-name} "$fs"/storage "$fs"/sbin
    local b="$fs/sys/class/power_supply"
    mkdir -p "$fs/proc" "$b/battery" "$b/usb" "$b/ac"
    printf '%s\n' "rootfs / rootfs ro,relatime 0 0" "/dev/block/mtdblock3 /system ext4 rw,relatime 0 0" \
        "/dev/block/mtdblock5 /data ext4 rw,nosuid,nodev,noatime 0 0" \
        "/dev/block/mtdblock4 /cache ext4 rw,nosuid,nodev,noatime 0 0" \
        "/dev/block/mmcblk1p1 /mnt/sdcard vfat rw,nosuid,nodev,noexec,relatime 0 0" > "$fs/proc/mounts"
    echo 85 > "$b/battery/capacity"; echo Charging > "$b/battery/status"; echo Good > "$b/battery/health"
    echo 1 > "$b/battery/present"; echo Li-ion > "$b/battery/technology"; echo 4012000 > "$b/battery/voltage_now"
    echo 285 > "$b/battery/temp"; echo 1 > "$b/usb/online"; echo 0 > "$b/ac/online"
    ln -s mnt/sdcard "$fs/sdcard"; ln -s system/etc "$fs/etc"; ln -s ../mnt/sdcard "$fs/storage/sdcard0"
    cp "$DM_BUSYBOX" "$fs/system/bin/sh"; cp "$DM_BUSYBOX" "$fs/system/xbin/busybox"
    cp "$DM_STUB_DIR/tools/su" "$fs/system/xbin/su"; chmod 6755 "$fs/system/xbin/su"
    chmod 755 "$fs"/system/bin/*
    local n; n=$(ls -d "$DM_DEVICE_ROOT"/*/fs 2>/dev/null | wc -l)
    echo "127.0.1.$((n + 1))" > "$t/address"
    printf 'ro.serialno=%s\nro.secure=0\nro.debuggable=1\ndhcp.wlan0.ipaddress=%s\n' "$1" "$(cat "$t/address")" > "$fs/default.prop"
    png 18 32 $((n * 90 % 256)) 120 200 > "$fs/dev/graphics/fb0"
    if command -v aapt >/dev/null; then
        "$DM_STUB_DIR/mkapk" com.android.settings Settings 17 4.2.2 "$fs/system/app/Settings.apk" >/dev/null 2>&1
        "$DM_STUB_DIR/mkapk" com.android.phone Phone 17 4.2.2 "$fs/system/app/Phone.apk" android.permission.CALL_PHONE >/dev/null 2>&1
    fi
    # Debian's sqlite3 (with the libraries ldd names, at their own paths) makes an empty contacts database.
    if command -v sqlite3 >/dev/null; then
        cp "$(command -v sqlite3)" "$fs/system/xbin/sqlite3"
        ldd "$(command -v sqlite3)" | grep -o '/[^ ]*' | while read -r l; do mkdir -p "$fs$(dirname "$l")" && cp -L "$l" "$fs$l"; done
        mkdir -p "$fs/data/data/com.android.providers.contacts/databases"
        in_fs "$fs" 'sqlite3 /data/data/com.android.providers.contacts/databases/contacts2.db \
            "CREATE TABLE raw_contacts (_id INTEGER PRIMARY KEY AUTOINCREMENT, contact_id INTEGER, display_name TEXT);
            CREATE TABLE phone_lookup (raw_contact_id INTEGER, normalized_number TEXT);"'
    fi
    # The phone's own busybox wrapper installs the applet links, as on a real rooted phone.
    in_fs "$fs" 'busybox --install -s /system/xbin' && boot_fs "$fs" device && echo device > "$t/state"
    mv -T "$t" "$dir" 2>/dev/null || rm -rf "$t"
}
