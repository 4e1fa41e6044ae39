using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using MongoDB.Bson;
using MongoDB.Driver;
using PharmaCommon.Models.MongoDb;
using PharmaCommon.Models.MongoDb.DeviceCustomParamter;
using PharmaCommon.Models.MongoDb.DeviceParamter;
using PharmaCommon.Services.CustomParameterServices;

namespace PharmaCommon.Tests;

public class CustomParameterUpdateTests
{
    [Fact]
    public async Task CalculateRebuildsHistoryFromDeviceParametersAndMailsTheAlert()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var smtpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var mail = new StringBuilder();
        using var smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-u -m aiosmtpd -n -l 127.0.0.1:{smtpPort}")
            { RedirectStandardOutput = true })!;
        smtp.OutputDataReceived += (_, line) => { lock (mail) mail.AppendLine(line.Data); };
        smtp.BeginOutputReadLine();
        for (var tries = 0; tries < 50 && !Listening(smtpPort); tries++)
            await Task.Delay(100);

        try
        {
            using var host = TestHost.Services(TestHost.Settings(smtpPort));
            var created = DateTime.UtcNow.AddHours(-2);
            var (device, holdsId) = TestHost.AddCustomParameter(host, created);
            var mongo = host.Services.GetRequiredService<IMongoDatabase>();
            // Averages of device parameters 1 and 2 in the period that holds `at`, which the collection
            // keys by the first `parts` of Year, Month, Day and Hour.
            void Averages(string collection, int parts, DateTime at, double first, double second)
            {
                int[] period = [at.Year, at.Month, at.Day, at.Hour];
                mongo.GetCollection<BsonDocument>(collection).InsertMany(new[] { (1L, first), (2L, second) }.Select(v =>
                    new BsonDocument { { "DeviceParameterId", v.Item1 }, { "Avg", v.Item2 } }
                        .AddRange(new[] { "Year", "Month", "Day", "Hour" }.Take(parts).Select((name, i) => new BsonElement(name, period[i])))));
            }
            // {1}*2+{2}: hourly 1*2+2 = 4 then 2*2+2 = 6, daily 2*2+1 = 5, monthly 3*2+0 = 6, yearly 3*2+1 = 7,
            // current 4*2+1 = 9; last year's averages are not read.
            var lastYear = created.AddYears(-1);
            Averages("Hourly", 4, created, 1, 2);
            Averages("Hourly", 4, created.AddHours(1), 2, 2);
            Averages("Daily", 3, lastYear, 9, 9);
            Averages("Daily", 3, created, 2, 1);
            Averages("Monthly", 2, lastYear, 9, 9);
            Averages("Monthly", 2, created, 3, 0);
            Averages("Yearly", 1, lastYear, 9, 9);
            Averages("Yearly", 1, created, 3, 1);
            mongo.GetCollection<CurrentValue>("CurrentValue").InsertMany([new() { DeviceParameterId = 1, Value = "4" }, new() { DeviceParameterId = 2, Value = "1" }]);
            mongo.GetCollection<CustomParameterCurrent>("CustomParameterCurrent").InsertOne(new() { DeviceCustomParameterId = device.Id, Value = "old" });
            mongo.GetCollection<CustomParameterHourly>("CustomParameterHourly").InsertOne(new() { DeviceCustomParameterId = device.Id, Year = 2000, Avg = 100 });

            using (var scope = host.Services.CreateScope())
                await scope.ServiceProvider.GetRequiredService<CalculateDeviceCustomParameterUpdateService>().Calculate(device.CustomParameterId!.Value, created);

            var hourly = TestHost.All(mongo, "CustomParameterHourly");
            Assert.Equal([4.0, 6.0], hourly.Take(2).Select(h => h["Avg"].ToDouble()));
            Assert.All(hourly, h => Assert.Equal(created.Year, h["Year"].ToInt32()));
            Assert.Equal(5.0, Assert.Single(TestHost.All(mongo, "CustomParameterDaily"))["Avg"].ToDouble());
            Assert.Equal(6.0, Assert.Single(TestHost.All(mongo, "CustomParameterMonthly"))["Avg"].ToDouble());
            Assert.Equal(7.0, Assert.Single(TestHost.All(mongo, "CustomParameterYearly"))["Avg"].ToDouble());
            Assert.Equal("9", Assert.Single(TestHost.All(mongo, "CustomParameterCurrent"))["Value"].AsString);
            var alert = Assert.Single(TestHost.All(mongo, nameof(AlertNotification)));
            Assert.Equal((holdsId, "9"), (alert["AlertActionId"].ToInt64(), alert["ThresholdValue"].AsString));
            for (var tries = 0; tries < 50 && !mail.ToString().Contains("Output above 8"); tries++)
                await Task.Delay(100);
            Assert.Contains("Subject: Output above 8", mail.ToString());
        }
        finally
        {
            smtp.Kill();
        }
    }

    private static bool Listening(int port)
    {
        try
        {
            using var client = new TcpClient("127.0.0.1", port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }
}
