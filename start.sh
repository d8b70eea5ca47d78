#!/bin/bash
cd "$(dirname "$0")" && dotnet build -nologo -v q Web.csproj || exit 1
P=${1:-8080} D=$(mktemp -d)
cat > "$D/nginx.conf" <<E
pid $D/pid; events {}
http { access_log off; client_max_body_size 8m;
 server { listen 127.0.0.1:$P; root $PWD/site; location / { include /etc/nginx/fastcgi_params;
  fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; fastcgi_param PATH_INFO "";
  fastcgi_pass 127.0.0.1:$((P + 1)); } } }
E
fastcgi-mono-server4 /applications=/:"$PWD/site" /socket=tcp:127.0.0.1:$((P + 1)) & M=$!
nginx -p "$D" -c nginx.conf -e stderr -g 'daemon off;' & N=$!
trap 'kill $M $N; wait; rm -rf "$D"' EXIT
trap exit INT TERM
wait
