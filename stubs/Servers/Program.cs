// Starts the stand-ins that the library's jobs talk to on this machine:
//   SqlServerStandIn       - the ERP's SQL Server (TDS on 127.0.0.1, statements run by SQLite)
//   CollectionServiceStandIn - the collection service's HTTP endpoints
// Usage: Servers --sql-port 14330 --seed seed.sql --http-url http://127.0.0.1:18080/ --token TOKEN --log collection.log
var options = new Dictionary<string, string>();
for (int i = 0; i + 1 < args.Length; i += 2)
    options[args[i].TrimStart('-')] = args[i + 1];

var sqlServer = new SqlServerStandIn(File.ReadAllText(options["seed"]));
sqlServer.Start(int.Parse(options["sql-port"]));
var collectionService = new CollectionServiceStandIn(options["token"], options["log"]);
collectionService.Start(options["http-url"]);
Console.WriteLine("stand-ins ready");
await Task.Delay(Timeout.Infinite);
