#!/usr/bin/env bash
# 启动示例站点 WebSite2: 构建 PagerComponent, 复制到 WebSite2/Bin,
# 以 Debian 的 mono-fastcgi-server4 运行站点, nginx 在前 (都只监听 127.0.0.1); 停止本脚本即停止两者。
# 用法: 001_GridViewPager/run-site.sh [端口, 默认 8080]
set -euo pipefail
port=${1:-8080}
fcgi=$((port + 1))
here=$(cd "$(dirname "$0")" && pwd)
site=$here/src/WebSite2

dotnet build "$here/src/PagerComponent.csproj" -nologo -v q
mkdir -p "$site/Bin"
cp "$here/src/bin/Debug/net48/PagerComponent.dll" "$site/Bin/"

run=$(mktemp -d)
chmod 755 "$run"
cat > "$run/nginx.conf" <<CONF
daemon off;
worker_processes 1;
pid $run/nginx.pid;
error_log $run/error.log;
events { worker_connections 64; }
http {
    access_log $run/access.log;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            fastcgi_pass 127.0.0.1:$fcgi;
            fastcgi_index Default.aspx;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF

pids=()
stop() { kill "${pids[@]}" 2>/dev/null || true; wait 2>/dev/null || true; rm -rf "$run"; }
trap stop EXIT
trap 'exit 0' INT TERM

fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgi &
pids+=($!)
nginx -c "$run/nginx.conf" -p "$run" &
pids+=($!)

echo "PagerComponent 示例: http://127.0.0.1:$port/Default.aspx"
wait -n "${pids[@]}"
