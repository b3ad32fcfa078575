#!/usr/bin/env bash
# Builds DorleRen, lays out the web site in 001_DorleRen/bin/site (site/, bin/ with DorleRen.dll and
# what it needs, and the example compiled to bin/DorleRenExample.dll) and serves it on
# 127.0.0.1:PORT: mono-fastcgi-server4 on 127.0.0.1:PORT+1, working in the site folder, behind nginx.
#   bash 001_DorleRen/site.sh [PORT]    (re)start, PORT 8080 by default
#   bash 001_DorleRen/site.sh stop
set -euo pipefail
cd "$(dirname "$0")"
DIR=$PWD/bin/site
for p in "$DIR"/run/*.pid; do [ -f "$p" ] && { kill "$(cat "$p")" 2>/dev/null || true; rm -f "$p"; sleep 1; }; done
[ "${1:-}" = stop ] && exit 0
PORT=${1:-8080}
dotnet build DorleRen.csproj -nologo -v q >/dev/null
rm -rf "$DIR" && mkdir -p "$DIR" && cp -r site/. "$DIR" && rm -r "$DIR/example" && mkdir "$DIR/run"
cp -r bin/Debug/net48 "$DIR/bin"
mcs -nologo -target:library -out:"$DIR/bin/DorleRenExample.dll" -r:"$DIR/bin/DorleRen.dll" -r:System.Web -r:System.Data site/example/*.cs
touch "$DIR/App_Data/error.log"
cat >"$DIR/run/nginx.conf" <<CONF
pid $DIR/run/nginx.pid;
events {}
http {
	access_log off; client_body_temp_path $DIR/run/body; fastcgi_temp_path $DIR/run/fastcgi;
	server {
		listen 127.0.0.1:$PORT; root $DIR;
		location / {
			fastcgi_pass 127.0.0.1:$((PORT + 1)); include /etc/nginx/fastcgi_params;
			fastcgi_param PATH_INFO ""; fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
		}
	}
}
CONF
(cd "$DIR" && exec nohup fastcgi-mono-server4 /applications=/:. /socket=tcp:127.0.0.1:$((PORT + 1)) >run/fastcgi.log 2>&1 & echo $! >"$DIR/run/fastcgi.pid")
nginx -c "$DIR/run/nginx.conf" -e "$DIR/run/nginx.log"
for i in $(seq 30); do (echo >/dev/tcp/127.0.0.1/$((PORT + 1))) 2>/dev/null && break; sleep 1; done
echo "DorleRen site on http://127.0.0.1:$PORT/ (folder $DIR; log App_Data/error.log)"
