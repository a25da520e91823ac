#!/usr/bin/env bash
# 构建并启动站点：nginx 监听 127.0.0.1:$PORT（默认 8080），经 FastCGI（127.0.0.1:$FASTCGI_PORT，默认 9000）
# 交给 fastcgi-mono-server4 运行 src/。Ctrl-C 停止两者。
set -euo pipefail
cd "$(dirname "$0")"
PORT="${PORT:-8080}"
FASTCGI_PORT="${FASTCGI_PORT:-9000}"
dotnet build src -nologo -v q
run="$(mktemp -d)"
sed -e "s|__PORT__|$PORT|g" -e "s|__FASTCGI_PORT__|$FASTCGI_PORT|g" -e "s|__RUN__|$run|g" -e "s|__SITE__|$PWD/src|g" \
    deploy/nginx.conf > "$run/nginx.conf"
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" &
nginx -c "$run/nginx.conf" &
trap 'kill $(jobs -p) 2>/dev/null; wait' INT TERM EXIT
echo "站点：http://127.0.0.1:$PORT/api/{controller}/{action}（日志：src/log/qrpay.log）"
wait
