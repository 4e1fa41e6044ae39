// Starts the stand-in for a MongoDB server (see WireServer.cs): dotnet run --project stubs/MongoStandIn [port]
using MongoStandIn;

var server = new WireServer(args.Length > 0 ? int.Parse(args[0]) : 27017);
server.Start();
Console.WriteLine($"MongoDB stand-in listening on 127.0.0.1:{server.Port}");
await Task.Delay(Timeout.Infinite);
