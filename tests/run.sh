#!/bin/bash
# Builds, loads a fresh PIMS stand-in database, starts PimsRemoteServer and drives PimsRemoteTester through its menu.
cd "$(dirname "$0")/.." || exit 1
dotnet build src/Adapters/PIMS/PimsRemoteTester.csproj -nologo -v q || exit 1
work=$(mktemp -d)
db="Driver=SQLite3;Database=$work/pims.db"
sqlite3 "$work/pims.db" < stubs/pims.sql || exit 1
export MONO_EVENTLOG_TYPE=local:$work/log
cd src/Adapters/PIMS/bin || exit 1
exec 3> >(exec mono PimsRemoteServer.exe > "$work/server.log")
server=$!
trap 'exec 3>&-; wait $server' EXIT
for i in $(seq 100); do grep -q running "$work/server.log" && break; sleep 0.2; done
passed=0; failed=0

tester()
{
    printf '%s\n' "$@" 9 | timeout 60 mono PimsRemoteTester.exe
}

# check NAME OUTPUT EXPECTED [LOGGED]: OUTPUT holds EXPECTED and, if given, a new event-log entry holds LOGGED.
check()
{
    newest=$(ls -v "$work"/log/Application/*.log | tail -1)
    if grep -qF -- "$3" <<< "$2" && { [ -z "$4" ] || { [ "$newest" != "$logged" ] && grep -qF -- "$4" "$newest"; }; }; then
        passed=$((passed + 1))
    else
        failed=$((failed + 1)); echo "FAILED: $1"
    fi
    logged=$newest
}

pinv()
{
    sqlite3 "$work/pims.db" "SELECT group_concat(MATERIAL || '=' || OPEN, ' ') FROM PINV WHERE LOCATION = '$1'"
}

check "import before Init" "$(tester 2 REFINERY HOUSTON 06/01/2026)" "Failed to Import Inventories" "ImportOpeningInventories: Init has not succeeded"
check "Init with a database that can't be opened" "$(tester 1 "Driver=SQLite3;Database=$work/none/pims.db")" "Initialization Failed" "Init: "
check "Init" "$(tester 1 "$db")" "Initialized the PIMS Adapter"
check "GetLocations" "$(tester 3)" "<?xml version='1.0'?> <Variables><LOCATION>BAYTOWN</LOCATION><LOCATION>HOUSTON</LOCATION></Variables>"
check "import HOUSTON" "$(tester 2 REFINERY HOUSTON 06/01/2026)" "Imported Inventories into PIMSEE"
check "HOUSTON opening inventories" "$(pinv HOUSTON)" "CRUDE=1500.0 GASOLINE=820.5"
check "import BAYTOWN, ASPHALT not in the model" "$(tester 2 REFINERY BAYTOWN 06/01/2026)" "Imported with Warnings" "material ASPHALT has no place in model REFINERY"
check "BAYTOWN opening inventories" "$(pinv BAYTOWN)" "CRUDE=900.0"
check "unreadable date" "$(tester 2 REFINERY BAYTOWN 13/01/2026)" "Failed to Import Inventories" "ImportOpeningInventories: "
check "no inventory on that date" "$(tester 2 REFINERY BAYTOWN 06/02/2026)" "Failed to Import Inventories" "no inventory for location BAYTOWN on 2026-06-02"
check "invalid command" "$(tester 7)" "Invalid command"
check "9 ends the tester" "$(tester && echo ended)" "ended"
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
