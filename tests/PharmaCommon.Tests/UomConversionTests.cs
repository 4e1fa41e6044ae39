/*
 * Tests of UomConserionCreateService.Action and the UomConversionCreateUpdate endpoint, both run
 * inside the real program. The first test seeds units and two conversions to kilogram, then runs
 * Action twice against a live Kestrel server. It checks the derived pairs and that the second call
 * adds nothing, and then that an error from a database that was never created reaches the caller.
 * The second test posts one conversion twice, expecting an add and then an update.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using PharmaCommon.Data;
using PharmaCommon.Models.Setting;
using PharmaCommon.Services;

namespace PharmaCommon.Tests;

public class UomConversionTests
{
    [Fact]
    public async Task ActionDerivesMissingConversionsThroughTheEndpoint()
    {
        using var program = TestHost.Program(TestHost.Settings());
        // Port 0 lets the system pick a free port, and the bound address is then read back from
        // the server's address feature.
        program.UseKestrel(0);
        program.StartServer();
        var address = new Uri(program.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First());
        using var scope = program.Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
        Uom kg = new() { Name = "Kilogram", Symbol = "kg" }, g = new() { Name = "Gram", Symbol = "g" }, lb = new() { Name = "Pound", Symbol = "lb" };
        Uom oz = new() { Name = "Ounce", Symbol = "oz" }; // no conversion yet: its pairs are left out
        context.Uoms.AddRange(kg, g, lb, oz);
        context.SaveChanges();
        context.UomConversions.AddRange(
            new UomConversion { FromUomId = g.Id, ToUomId = kg.Id, ConversionRate = 1000, Value = 1 },
            new UomConversion { FromUomId = lb.Id, ToUomId = kg.Id, ConversionRate = 2.2046, Value = 1 });
        context.SaveChanges();
        // The scope's HttpContext carries the running server's scheme and host, which is how
        // Action, called outside any request, is pointed at the endpoint.
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext =
            new DefaultHttpContext { Request = { Scheme = address.Scheme, Host = new HostString(address.Authority) } };

        // The count must stay at 4 on both calls: the two seeded rows plus g to lb and lb to g,
        // with no row for oz and no repeats on the second call.
        for (var call = 0; call < 2; call++)
        {
            await scope.ServiceProvider.GetRequiredService<UomConserionCreateService>().Action(kg.Id, [oz.Id, g.Id, lb.Id]);

            var conversions = context.UomConversions.AsNoTracking().ToList();
            Assert.Equal(4, conversions.Count);
            var gToLb = conversions.Single(c => c.FromUomId == g.Id && c.ToUomId == lb.Id);
            var lbToG = conversions.Single(c => c.FromUomId == lb.Id && c.ToUomId == g.Id);
            Assert.Equal((1.0, 1.0), (gToLb.ConversionRate, lbToG.ConversionRate));
            // Both pairs are derived through kg: g to lb gets 2.2046 / 1000 = 0.0022046, and lb to
            // g gets 1000 / 2.2046, about 453.59, each compared to nine decimals.
            Assert.Equal(2.2046 / 1000, gToLb.Value!.Value, 9);
            Assert.Equal(1000 / 2.2046, lbToG.Value!.Value, 9);
        }

        // A database error reaches the caller: here, a database that was never created.
        using var bare = TestHost.Services(TestHost.Settings());
        using var bareScope = bare.Services.CreateScope();
        // TestHost.Services builds a host without a web server and never creates its SQLite
        // database, so the first server's address is reused here.
        bareScope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext =
            new DefaultHttpContext { Request = { Scheme = address.Scheme, Host = new HostString(address.Authority) } };
        await Assert.ThrowsAsync<SqliteException>(() =>
            bareScope.ServiceProvider.GetRequiredService<UomConserionCreateService>().Action(kg.Id, [g.Id, lb.Id]));
    }

    [Fact]
    public async Task EndpointAddsARowWithoutIdAndUpdatesOneWithId()
    {
        using var program = TestHost.Program(TestHost.Settings());
        var client = program.CreateClient();

        // The first post has no Id, so it is added. The returned row, now with its new Id and with
        // Value changed to 2, is posted back and must update that same row.
        var added = await (await client.PostAsJsonAsync("/api/UomConversion/UomConversionCreateUpdate",
            new UomConversion { FromUomId = 1, ToUomId = 2, ConversionRate = 1000, Value = 1 })).Content.ReadFromJsonAsync<UomConversion>();
        added!.Value = 2;
        var updated = await (await client.PostAsJsonAsync("/api/UomConversion/UomConversionCreateUpdate", added)).Content.ReadFromJsonAsync<UomConversion>();

        using var scope = program.Services.CreateScope();
        var row = Assert.Single(scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().UomConversions);
        Assert.Equal((added.Id, added.Id, 2.0), (row.Id, updated!.Id, row.Value));
    }
}
