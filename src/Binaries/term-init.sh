#!/system/bin/sh
# Adds init.d support to a ROM whose kernel does not run /system/etc/init.d: Android's init runs
# /system/etc/install-recovery.sh once at every boot, so that script is made to run each file in
# /system/etc/init.d. Run as root: sh /sdcard/term-init.sh
mount -o remount,rw /system
mkdir -p /system/etc/init.d
chmod 755 /system/etc/init.d
hook=/system/etc/install-recovery.sh
[ -f $hook ] || echo '#!/system/bin/sh' > $hook
if busybox grep -q 'etc/init.d' $hook; then
    echo "init.d support is already there"
else
    echo 'for script in /system/etc/init.d/*; do [ -f "$script" ] && /system/bin/sh "$script"; done' >> $hook
    echo "init.d support added: the scripts in /system/etc/init.d run at the next boot"
fi
chmod 755 $hook
mount -o remount,ro /system
