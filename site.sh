#!/bin/bash
# Starts the site (src/Output/Web) on http://127.0.0.1:PORT/: fastcgi-mono-server4 behind nginx, or stops it.
#   ./site.sh start [PORT]   (default 8080; the database: $MEDIWARE_DB, by default src/Output/Web/App_Data/Mediware.db,
#                             made from the schema src/Output/Web/App_Data/Mediware.sql when it is missing)
#   ./site.sh stop [PORT]
set -e
ROOT=$(cd "$(dirname "$0")" && pwd)
SITE=$ROOT/src/Output/Web
PORT=${2:-8080}
RUN=/tmp/mediware-site-$PORT
export MEDIWARE_DB=$(realpath -m "${MEDIWARE_DB:-$SITE/App_Data/Mediware.db}")

if [ "$1" = stop ]; then
  for Pid in "$RUN"/*.pid; do [ -f "$Pid" ] && kill "$(cat "$Pid")" 2>/dev/null || true; done
  rm -rf "$RUN"
  exit 0
fi

[ "$1" = start ] || { echo "usage: $0 start|stop [PORT]"; exit 2; }
[ -f "$MEDIWARE_DB" ] || sqlite3 "$MEDIWARE_DB" < "$SITE/App_Data/Mediware.sql"
mkdir -p "$RUN"
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { }
http {
  access_log off;
  client_body_temp_path $RUN;
  fastcgi_temp_path $RUN;
  server {
    listen 127.0.0.1:$PORT;
    root $SITE;
    location / {
      fastcgi_pass 127.0.0.1:$((PORT + 1000));
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$((PORT + 1000)) > "$RUN/mono.log" 2>&1 &
echo $! > "$RUN/mono.pid"
nohup nginx -c "$RUN/nginx.conf" > "$RUN/nginx.log" 2>&1 &
echo $! > "$RUN/nginx.pid"
echo "site: http://127.0.0.1:$PORT/ (database $MEDIWARE_DB)"
