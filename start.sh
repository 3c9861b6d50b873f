#!/usr/bin/env bash
# Starts melsavio: the SQL Server stand-in (stubs/SqlServer) with the schema, fastcgi-mono-server4
# for the site root 001_melsavio/src, and nginx on 127.0.0.1:MELSAVIO_PORT (default 8080).
# Runs until stopped (Ctrl-C); MELSAVIO_STATE (default .run) holds the database file and the logs.
set -e
here=$(cd "$(dirname "$0")" && pwd)
port=${MELSAVIO_PORT:-8080}
fastcgi_port=${MELSAVIO_FASTCGI_PORT:-9000}
db_port=14330 # the port of the "db" setting in 001_melsavio/src/Web.config
state=$(mkdir -p "${MELSAVIO_STATE:-$here/.run}" && cd "${MELSAVIO_STATE:-$here/.run}" && pwd)
site=$here/001_melsavio/src

# objNews.add asks for the Windows zone id "Iran Standard Time": an alias of Asia/Tehran here.
[ -e "/usr/share/zoneinfo/Iran Standard Time" ] || ln -s Asia/Tehran "/usr/share/zoneinfo/Iran Standard Time"

dotnet build "$here/melsavio.slnx" -v q -nologo
trap 'kill $(jobs -p) 2>/dev/null' EXIT INT TERM
dotnet "$here/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" $db_port "$site/App_Data/melsavio.sql" "$state/melsavio.db" > "$state/sqlserver.log" 2>&1 &
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fastcgi_port > "$state/fastcgi.log" 2>&1 &
cat > "$state/nginx.conf" <<CONF
daemon off;
pid $state/nginx.pid;
error_log $state/nginx-error.log;
events {}
http {
    access_log off;
    client_body_temp_path $state/nginx-body;
    fastcgi_temp_path $state/nginx-fastcgi;
    server {
        listen 127.0.0.1:$port;
        root $site;
        index news.aspx;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$fastcgi_port;
        }
    }
}
CONF
nginx -c "$state/nginx.conf" &
echo "melsavio: http://127.0.0.1:$port/news.aspx and http://127.0.0.1:$port/get_news.aspx"
wait
