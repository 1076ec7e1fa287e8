#!/usr/bin/env bash
# The web start: builds the module if needed and serves src/ (the .aspx pages) through mono-fastcgi-server4 behind
# nginx on localhost:8080, with the DAM picker stand-in (stubs/picker) at /picker/. Runs until stopped.
set -eu
top=$(cd "$(dirname "$0")" && pwd)
[ -f "$top/src/bin/Alteza.Connectors.Dam.Talleren.SitecoreXp.dll" ] || dotnet build "$top/src/Alteza.Connectors.Dam.Talleren.SitecoreXp.csproj"
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    include /etc/nginx/mime.types;
    access_log off;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    proxy_temp_path $run/proxy;
    uwsgi_temp_path $run/uwsgi;
    scgi_temp_path $run/scgi;
    server {
        listen localhost:8080;
        root $top/src;
        location /picker/ { alias $top/stubs/picker/; }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9080;
        }
    }
}
CONF
fastcgi-mono-server4 /applications=/:"$top/src/" /socket=tcp:127.0.0.1:9080 &
fastcgi=$!
nginx -c "$run/nginx.conf" &
trap 'kill $fastcgi $! 2>/dev/null; rm -rf "$run"' EXIT
trap 'exit 0' TERM INT
wait
