#!/usr/bin/env bash
# Starts SGU: "Controle de Acesso", or "Definições de Senhas" with the argument senhas.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/setup.sh
dotnet build src -c Release
cd src/bin/Release/net48
if [ -n "${DISPLAY:-}" ]; then
  exec mono SGU.exe "$@"
else
  exec xvfb-run -a mono SGU.exe "$@"
fi
