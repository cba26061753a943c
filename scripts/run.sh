#!/usr/bin/env bash
# Starts the wizard (or, with "example", the connector example) on the stand-ins: the SQL Server
# stand-in over the seeded databases in ./data, the registry keys of the installed product, then the program.
set -uo pipefail
cd "$(dirname "$0")/.."
port=${SQLSTANDIN_PORT:-14330}
mkdir -p data
mono stubs/SqlServer/bin/Debug/SqlServerStandIn.exe --data data --port "$port" &
sql=$!
trap 'kill $sql 2>/dev/null' EXIT
for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/"$port") 2>/dev/null && break; sleep 0.2; done
mono stubs/Erp10/bin/Debug/Erp10StandIn.exe setup --server "127.0.0.1,$port" || exit 1
if [ "${1:-}" = example ]; then
    mono examples/ConnectorExample/bin/Debug/ConnectorExample.exe "${@:2}"
elif [ -n "${DISPLAY:-}" ]; then
    mono ConverteIVACaixa2026/bin/Debug/ConverteIVACaixa2026.exe
else
    xvfb-run -a -s "-screen 0 1400x1000x24" mono ConverteIVACaixa2026/bin/Debug/ConverteIVACaixa2026.exe
fi
