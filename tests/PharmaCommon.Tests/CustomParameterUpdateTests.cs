using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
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
            // {1}*2+{2}: hourly 1*2+2 = 4, daily 2*2+1 = 5, monthly 3*2+0 = 6, yearly 3*2+1 = 7, current 4*2+1 = 9.
            mongo.GetCollection<Hourly>("Hourly").InsertMany([new() { DeviceParameterId = 1, Avg = 1 }, new() { DeviceParameterId = 2, Avg = 2 }]);
            mongo.GetCollection<Daily>("Daily").InsertMany([new() { DeviceParameterId = 1, Avg = 2 }, new() { DeviceParameterId = 2, Avg = 1 }]);
            mongo.GetCollection<Monthly>("Monthly").InsertMany([new() { DeviceParameterId = 1, Avg = 3 }, new() { DeviceParameterId = 2, Avg = 0 }]);
            mongo.GetCollection<Yearly>("Yearly").InsertMany([new() { DeviceParameterId = 1, Avg = 3 }, new() { DeviceParameterId = 2, Avg = 1 }]);
            mongo.GetCollection<CurrentValue>("CurrentValue").InsertMany([new() { DeviceParameterId = 1, Value = "4" }, new() { DeviceParameterId = 2, Value = "1" }]);
            mongo.GetCollection<CustomParameterCurrent>("CustomParameterCurrent").InsertOne(new() { DeviceCustomParameterId = device.Id, Value = "old" });
            mongo.GetCollection<CustomParameterHourly>("CustomParameterHourly").InsertOne(new() { DeviceCustomParameterId = device.Id, Year = 2000, Avg = 100 });

            using (var scope = host.Services.CreateScope())
                await scope.ServiceProvider.GetRequiredService<CalculateDeviceCustomParameterUpdateService>().Calculate(device.CustomParameterId!.Value, created);

            var hourly = TestHost.All(mongo, "CustomParameterHourly");
            Assert.True(hourly.Count >= 2);
            Assert.All(hourly, h => Assert.Equal((4.0, created.Year), (h["Avg"].ToDouble(), h["Year"].ToInt32())));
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
