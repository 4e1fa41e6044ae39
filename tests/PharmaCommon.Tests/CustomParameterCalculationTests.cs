using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using MongoDB.Bson;
using MongoDB.Driver;
using PharmaCommon.Data;
using PharmaCommon.Models.MongoDb;
using PharmaCommon.Models.MongoDb.DeviceParamter;
using PharmaCommon.Models.Setting;
using PharmaCommon.Services.CustomParameterServices;

namespace PharmaCommon.Tests;

public class CustomParameterCalculationTests
{
    private static readonly string[] Periods =
        ["CustomParameterHourly", "CustomParameterDaily", "CustomParameterMonthly", "CustomParameterYearly"];

    [Fact]
    public async Task HostedServiceComputesCurrentValueAlertsAndPeriods()
    {
        using var host = TestHost.Services(TestHost.Settings());
        using (var scope = host.Services.CreateScope())
        {
            // A typo in an earlier custom parameter stops neither the run nor the ones after it.
            var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            context.Database.EnsureCreated();
            context.DeviceCustomParameters.Add(new() { Name = "Typo", CustomParameters = new() { Name = "Typo", Expression = "{1}*" } });
            context.SaveChanges();
        }
        var (device, holdsId) = TestHost.AddCustomParameter(host, DateTime.Now);
        var mongo = host.Services.GetRequiredService<IMongoDatabase>();
        mongo.GetCollection<CurrentValue>("CurrentValue").InsertMany(
            [new() { DeviceParameterId = 1, Value = "3" }, new() { DeviceParameterId = 2, Value = "4" }]);

        await host.StartAsync();
        var yearly = await TestHost.WaitFor(mongo, "CustomParameterYearly");
        await host.StopAsync();

        var current = await TestHost.WaitFor(mongo, "CustomParameterCurrent");
        Assert.Equal(("10", device.Id), (current[0]["Value"].AsString, current[0]["DeviceCustomParameterId"].ToInt64()));
        var alert = Assert.Single(TestHost.All(mongo, nameof(AlertNotification)));
        Assert.Equal((holdsId, "10"), (alert["AlertActionId"].ToInt64(), alert["ThresholdValue"].AsString));
        foreach (var period in Periods)
        {
            var document = Assert.Single(TestHost.All(mongo, period));
            Assert.Equal((device.Id, 1L, 10.0, 10.0, 10.0, 10.0, 0.0, 0.0),
                (document["DeviceCustomParameterId"].ToInt64(), document["Count"].ToInt64(), document["Sum"].ToDouble(),
                 document["Avg"].ToDouble(), document["Min"].ToDouble(), document["Max"].ToDouble(),
                 document["Variance"].ToDouble(), document["StandardDeviation"].ToDouble()));
        }
    }

    [Fact]
    public async Task PeriodServicesKeepRunningStatistics()
    {
        using var host = TestHost.Services(TestHost.Settings());
        using var scope = host.Services.CreateScope();
        var services = scope.ServiceProvider;
        Func<long, double?, Task>[] calculations =
        [
            services.GetRequiredService<DeviceCustomParameterHourlyService>().Calculate,
            services.GetRequiredService<DeviceCustomParameterDailyService>().Calculate,
            services.GetRequiredService<DeviceCustomParameterMonthlyService>().Calculate,
            services.GetRequiredService<DeviceCustomParameterYearlyService>().Calculate,
        ];
        var mongo = services.GetRequiredService<IMongoDatabase>();

        for (var i = 0; i < Periods.Length; i++)
        {
            await calculations[i](7, 2);
            var first = Assert.Single(TestHost.All(mongo, Periods[i]));
            Assert.Equal((1L, 2.0, 0.0), (first["Count"].ToInt64(), first["Avg"].ToDouble(), first["Variance"].ToDouble()));

            await calculations[i](7, 4);
            var second = Assert.Single(TestHost.All(mongo, Periods[i]));
            Assert.Equal((7L, 2L, 6.0, 3.0, 2.0, 4.0, 1.0, 1.0),
                (second["DeviceCustomParameterId"].ToInt64(), second["Count"].ToInt64(), second["Sum"].ToDouble(),
                 second["Avg"].ToDouble(), second["Min"].ToDouble(), second["Max"].ToDouble(),
                 second["Variance"].ToDouble(), second["StandardDeviation"].ToDouble()));
        }
    }
}
