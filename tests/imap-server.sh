#!/usr/bin/env bash
# Starts (or stops) a local Dovecot IMAP server for the tests and for trying the program:
# 127.0.0.1, plain port 10143, SSL port 10993, user "tester", password "secret".
# Usage: tests/imap-server.sh [start|stop]   (the folder is $IMAP_TEST_DIR, default /tmp/beldevia-imap)
set -euo pipefail
dir=${IMAP_TEST_DIR:-/tmp/beldevia-imap}

stop() {
  if [ -f "$dir/run/master.pid" ]; then
    kill "$(cat "$dir/run/master.pid")" 2>/dev/null || true
    for _ in $(seq 50); do [ -f "$dir/run/master.pid" ] || break; sleep 0.1; done
  fi
}

if [ "${1:-start}" = stop ]; then stop; exit 0; fi
stop
rm -rf "$dir"
mkdir -p "$dir/mail"
chmod 755 "$dir"
chown dovecot:dovecot "$dir/mail"

# A self-signed certificate for 127.0.0.1 and localhost, trusted by the machine and by Mono.
openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj "/CN=127.0.0.1" \
  -addext "subjectAltName=IP:127.0.0.1,DNS:127.0.0.1,DNS:localhost" \
  -keyout "$dir/key.pem" -out "$dir/cert.pem" 2>/dev/null
cp "$dir/cert.pem" /usr/local/share/ca-certificates/beldevia-test-imap.crt
update-ca-certificates >/dev/null 2>&1
cert-sync --quiet /etc/ssl/certs/ca-certificates.crt >/dev/null 2>&1 || cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null

echo 'tester:{PLAIN}secret' > "$dir/users"
cat > "$dir/dovecot.conf" <<CONF
base_dir = $dir/run
state_dir = $dir/state
log_path = $dir/dovecot.log
protocols = imap
listen = 127.0.0.1
default_login_user = dovenull
default_internal_user = dovecot
first_valid_uid = $(id -u dovecot)
disable_plaintext_auth = no
auth_mechanisms = plain login cram-md5
auth_failure_delay = 0
ssl = yes
ssl_cert = <$dir/cert.pem
ssl_key = <$dir/key.pem
ssl_dh = </usr/share/dovecot/dh.pem
mail_location = maildir:$dir/mail/%u
namespace inbox {
  inbox = yes
  separator = /
}
passdb {
  driver = passwd-file
  args = $dir/users
}
userdb {
  driver = static
  args = uid=dovecot gid=dovecot home=$dir/mail/%u
}
protocol imap {
  mail_max_userip_connections = 500
}
service imap-login {
  inet_listener imap {
    address = 127.0.0.1
    port = 10143
  }
  inet_listener imaps {
    address = 127.0.0.1
    port = 10993
    ssl = yes
  }
}
CONF
dovecot -c "$dir/dovecot.conf"
for _ in $(seq 50); do
  (exec 3<>/dev/tcp/127.0.0.1/10143) 2>/dev/null && exit 0
  sleep 0.1
done
echo "Dovecot did not start; see $dir/dovecot.log" >&2
exit 1
