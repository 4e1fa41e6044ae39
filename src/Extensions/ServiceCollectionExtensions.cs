using Microsoft.EntityFrameworkCore;
using MongoDB.Driver;
using PharmaCommon.Data;
using PharmaCommon.Services;
using PharmaCommon.Services.CustomParameterServices;

namespace PharmaCommon.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddPharmaCommon(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddDbContext<ApplicationDbContext>(options =>
                options.UseSqlite(configuration.GetConnectionString("DefaultConnection")));
            services.AddSingleton<IMongoClient>(_ => new MongoClient(configuration.GetConnectionString("MongoDb")));
            services.AddSingleton(provider =>
                provider.GetRequiredService<IMongoClient>().GetDatabase(configuration["MongoDb:DatabaseName"]));

            services.AddScoped<DeviceCustomParameterHourlyService>();
            services.AddScoped<DeviceCustomParameterDailyService>();
            services.AddScoped<DeviceCustomParameterMonthlyService>();
            services.AddScoped<DeviceCustomParameterYearlyService>();
            services.AddScoped<CalculateDeviceCustomParameterUpdateService>();
            services.AddScoped<EmailService>();
            services.AddScoped<UomConserionCreateService>();

            services.AddHttpClient();
            services.AddHttpContextAccessor();
            services.AddHostedService<CalculateDeviceCustomParameterService>();
            return services;
        }
    }
}
