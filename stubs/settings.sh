#!/usr/bin/env bash
# Points this machine's settings at the stand-ins through the framework's own save methods:
# HKLM\SOFTWARE\BeldaVex\Settings (Folder, ConnectorName), the database keys DatabaseConfig reads
# (the SQL Server stand-in) and MachineConfig.xml (the central stand-in).
# The root key is made first, as the suite's setup program would.
# Usage: bash stubs/settings.sh [folder] [connector]    (defaults: /tmp/garlavex RMS)
set -eu
here=$(cd "$(dirname "$0")" && pwd)
folder=${1:-/tmp/garlavex}
connector=${2:-RMS}
mkdir -p "$folder/Machine/Config"
csharp -r:"$here/../GARLAVEX.RetailFramework/bin/Debug/net48/GARLAVEX.RetailFramework.dll" -e "
Microsoft.Win32.Registry.LocalMachine.CreateSubKey(\"SOFTWARE\\\\BeldaVex\\\\Settings\");
GARLAVEX.RetailFramework.Registry.SetStringKey(\"SOFTWARE\\\\BeldaVex\", \"Settings\", \"Folder\", \"$folder\");
GARLAVEX.RetailFramework.Registry.SetStringKey(\"SOFTWARE\\\\BeldaVex\", \"Settings\", \"ConnectorName\", \"$connector\");
var db = new GARLAVEX.RetailFramework.DatabaseConfig { Server = \"127.0.0.1,14330\", Database = \"GarlavexStore\", Username = \"sa\", Password = \"Garlavex1!\" };
db.SaveDatabaseKeys(\"SOFTWARE\\\\BeldaVex\");
var config = GARLAVEX.RetailFramework.MachineConfig.Current;
config.CentralServer = \"127.0.0.1:8080\";
config.CentralProtocol = GARLAVEX.RetailFramework.CentralProtocol.http;
config.ProxyType = GARLAVEX.RetailFramework.ProxyType.None;
config.SaveSettings();
"
# The broker's profile as central would hand it out, unless one is there already.
[ -f "$folder/Machine/Config/BrokerProfile.xml" ] || cp "$here/../GARLAVEX.StoreConnector/Config/BrokerProfile.xml" "$folder/Machine/Config/"
echo "Folder=$folder ConnectorName=$connector"
