using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoStandIn;
using PharmaCommon.Data;
using PharmaCommon.Extensions;
using PharmaCommon.Models.Setting;

namespace PharmaCommon.Tests;

// Starts the MongoDB stand-in once for all tests, and gives each test settings of its own: a new
// SQLite file, a new database in the stand-in, and the SMTP port that it asks for.
public static class TestHost
{
    private static readonly Lazy<int> MongoPort = new(() =>
    {
        var server = new WireServer(0);
        server.Start();
        return server.Port;
    });

    public static Dictionary<string, string?> Settings(int smtpPort = 2525) => new()
    {
        ["ConnectionStrings:DefaultConnection"] = $"Data Source={Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db")}",
        ["ConnectionStrings:MongoDb"] = $"mongodb://127.0.0.1:{MongoPort.Value}",
        ["MongoDb:DatabaseName"] = Guid.NewGuid().ToString("N"),
        ["Email:Port"] = smtpPort.ToString(),
    };

    // The program as Program.cs starts it.
    public static WebApplicationFactory<Program> Program(Dictionary<string, string?> settings) =>
        new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
        {
            foreach (var setting in settings)
                builder.UseSetting(setting.Key, setting.Value);
        });

    // A plain host with the program's registration, for the services without a web server.
    public static IHost Services(Dictionary<string, string?> settings)
    {
        var builder = Host.CreateApplicationBuilder();
        builder.Configuration.AddInMemoryCollection(settings);
        builder.Services.AddPharmaCommon(builder.Configuration);
        return builder.Build();
    }

    // Creates the database and a custom parameter "{1}*2+{2}" on one device, with one alert action
    // that holds above 8 and one that holds below 8.
    public static (DeviceCustomParameter Device, long HoldsId) AddCustomParameter(IHost host, DateTime created)
    {
        using var scope = host.Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
        context.Database.EnsureCreated();
        var device = new DeviceCustomParameter
        {
            Name = "Line 1 output",
            CustomParameters = new CustomParameter { Name = "Output", Expression = "{1}*2+{2}", CreatedDatetime = created }
        };
        var alert = new Alert { Name = "High", Color = "Red" };
        AlertAction Action(string symbol) => new()
        {
            Alerts = alert, DeviceCustomParameters = device, ComparisonSymbol = symbol, Value = "8",
            Message = "Output above 8", Action = "Mail"
        };
        var holds = Action(">");
        context.AlertActions.AddRange(holds, Action("<"));
        context.SaveChanges();
        return (device, holds.Id);
    }

    public static List<BsonDocument> All(IMongoDatabase mongo, string collection) =>
        mongo.GetCollection<BsonDocument>(collection).Find(FilterDefinition<BsonDocument>.Empty).ToList();

    public static async Task<List<BsonDocument>> WaitFor(IMongoDatabase mongo, string collection)
    {
        for (var tries = 0; tries < 100 && All(mongo, collection).Count == 0; tries++)
            await Task.Delay(100);
        return All(mongo, collection);
    }
}
