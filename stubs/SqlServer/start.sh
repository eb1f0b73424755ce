# Starts the SQL Server stand-in on this machine for a run of the tests or the example.
# Usage, from the repository's top folder:  . stubs/SqlServer/start.sh PORT DATABASE PASSWORD
# It builds the stand-in, gives it a new data folder, runs data/SQL_CreateDB.sql into DATABASE
# (login sa with PASSWORD), waits until it listens, and stops it when the calling shell exits.
dotnet build stubs/SqlServer/SqlServerStandIn.csproj -nologo -v q > /dev/null
standin_data=$(mktemp -d)
mono stubs/SqlServer/bin/Debug/net48/SqlServerStandIn.exe --port "$1" --user sa --password "$3" \
    --data "$standin_data" --database "$2" --script data/SQL_CreateDB.sql > "$standin_data/log" 2>&1 &
standin_pid=$!
trap 'kill $standin_pid 2> /dev/null; rm -rf "$standin_data"' EXIT
for attempt in $(seq 1 300); do
    if grep -q "listening" "$standin_data/log"; then break; fi
    if ! kill -0 $standin_pid 2> /dev/null || [ "$attempt" = 300 ]; then
        cat "$standin_data/log"; echo "The SQL Server stand-in did not start." >&2; exit 1
    fi
    sleep 0.2
done
