#!/usr/bin/env bash
# ./run.sh test                      installs what is needed, builds, and runs the tests
# ./run.sh ORDER-UNIQUE-AMOUNT-TYPE  starts the program as the till does, against the payment
#                                    stand-in (STANDIN_FEE=percent, STANDIN_DECLINE=1 to decline)
set -euo pipefail
cd "$(dirname "$0")"
app="run/C:/SmartPay App"
export MONO_IOMAP=all
if [ "${1:-}" = test ]; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q mono-complete xvfb xauth xdotool
  dotnet build tests -c Release -o "$app"
  rm -rf run/test-registry
  cd run
  MONO_REGISTRY_PATH="$PWD/test-registry" xvfb-run -a -s "-screen 0 1024x768x24" \
    mono "C:/SmartPay App/xunit.console.exe" "C:/SmartPay App/SmartPay.Tests.dll" -parallel none -appdomains denied
  exit
fi
dotnet build src -c Release -o "$app" -nologo -v q -clp:ErrorsOnly
rm -rf run/registry && cp -r stubs/registry run/registry
export MONO_REGISTRY_PATH="$PWD/run/registry"
python3 stubs/payment_standin.py --fee "${STANDIN_FEE:-1.5}" ${STANDIN_DECLINE:+--decline} & pids=$!
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :99 -screen 0 1024x768x24 & pids="$pids $!"
  export DISPLAY=:99
fi
trap 'kill $pids' EXIT
sleep 1
cd run && mono "C:/SmartPay App/SmartPay.exe" "$@"
