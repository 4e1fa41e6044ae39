using PharmaCommon.Data;
using PharmaCommon.Extensions;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddPharmaCommon(builder.Configuration);
builder.Services.AddControllers();

var app = builder.Build();
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().Database.EnsureCreated();
}

app.MapControllers();
app.Run();
