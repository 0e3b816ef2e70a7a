#!/usr/bin/env bash
# Starts the gateway stand-in (three gateways on 127.0.0.2-4) and the program beside it under Xvfb.
# On the first start for this build folder it writes the program's user settings so that it points at
# this machine (computer IP 127.0.0.1, search range 127.0.0.2-4, announcements to 127.0.0.1); later
# starts keep what the Settings screen saved.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build src >/dev/null
dotnet build stubs/GatewaySim >/dev/null
exe="$PWD/src/bin/Debug/net48/BelbeZo.exe"
cfg="$HOME/.local/share/BelbeZo/BelbeZo.exe_Url_$(printf 'file://%s' "$exe" | sha1sum | cut -c1-40)/user.config"
if [ ! -f "$cfg" ]; then
  mkdir -p "$(dirname "$cfg")"
  setting() { printf '      <setting name="%s" serializeAs="String"><value>%s</value></setting>\n' "$1" "$2"; }
  {
    echo '<?xml version="1.0" encoding="utf-8"?>'
    echo '<configuration>'
    echo '  <userSettings>'
    echo '    <BelbeZo.Properties.Settings>'
    setting ControlServerMulticastIPAddress 127.0.0.1
    setting SettingsDefaultIPAddress 127.0.0.2-4
    setting MulticastTargetAddress 127.0.0.1
    setting BroadcastTargetAddress 127.0.0.1
    echo '    </BelbeZo.Properties.Settings>'
    echo '  </userSettings>'
    echo '</configuration>'
  } > "$cfg"
fi
mono stubs/GatewaySim/bin/Debug/net48/GatewaySim.exe 3 &
sim=$!
trap 'kill $sim' EXIT
MONO_IOMAP=all xvfb-run -a mono "$exe"
