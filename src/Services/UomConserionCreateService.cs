/*
 * Fills in missing unit-of-measure conversions between units by deriving a rate from each unit's
 * stored conversions. For each ordered pair of distinct units that has no direct conversion, it
 * takes one stored conversion starting from each unit and combines their rates. The new row is
 * posted as JSON to this same application's UomConversion create-or-update endpoint, addressed
 * through the base URL captured at construction. Database reads use a fresh scope per pair, and
 * HTTP failures are only logged.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using PharmaCommon.Data;
using PharmaCommon.Models.Setting;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace PharmaCommon.Services
{
    public class UomConserionCreateService
    {
        private readonly IServiceScopeFactory ScopeFactory;
        private readonly IHttpClientFactory HttpClientFactory;
        private readonly IHttpContextAccessor HttpContextAccessor;
        /// <summary>
        /// The base URL is built once from the request active when this service is constructed, so
        /// the service must be created during an HTTP request; otherwise HttpContext is null and
        /// the constructor throws.
        /// </summary>
        private readonly string BaseUrl;

        public UomConserionCreateService(IServiceScopeFactory ScopeFactory, IHttpClientFactory HttpClientFactory, IHttpContextAccessor HttpContextAccessor)
        {
            this.ScopeFactory = ScopeFactory;
            this.HttpClientFactory = HttpClientFactory;
            this.HttpContextAccessor = HttpContextAccessor;

            var request = HttpContextAccessor.HttpContext.Request;
            BaseUrl = $"{request.Scheme}://{request.Host}{request.PathBase}";
        }

        public async Task Action(long? FromUomId, long?[] ToUomIds)
        {
            // Nothing happens unless both arguments are set. The nested loops then walk every
            // ordered pair of distinct entries in ToUomIds, so three ids give six pairs.
            if (FromUomId != null && ToUomIds != null)
            {
                foreach (var fromUomId in ToUomIds)
                {
                    foreach (var toUomId in ToUomIds)
                    {
                        if (fromUomId != toUomId)
                        {
                            // A new scope and DbContext are created for each pair and disposed at
                            // the end of that pair's iteration.
                            using var scope = ScopeFactory.CreateScope();
                            var db = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();

                            // An existing direct conversion is left untouched; only missing pairs
                            // are derived.
                            var UomConversion = db.UomConversions.Where(x => x.FromUomId == fromUomId && x.ToUomId == toUomId).FirstOrDefault();

                            if (UomConversion == null)
                            {
                                // The first stored conversion starting from each unit serves as
                                // its reference rate; if either unit has none, the pair cannot be
                                // derived and is skipped.
                                var fromUomConversion = db.UomConversions.Where(x => x.FromUomId == fromUomId).FirstOrDefault();

                                var toUomConversion = db.UomConversions.Where(x => x.FromUomId == toUomId).FirstOrDefault();

                                if (fromUomConversion == null || toUomConversion == null)
                                    continue;

                                long conversionRate = 1;

                                // The derived value is 1 divided by the from unit's rate, times
                                // the to unit's rate; a null rate on either side makes the value
                                // null.
                                double? inverseFromRate = fromUomConversion.ConversionRate == null ? null : conversionRate / fromUomConversion.ConversionRate;

                                double? convertedValue = inverseFromRate * toUomConversion.ConversionRate;

                                // The payload carries a null Id so the endpoint treats it as a new
                                // record, with a ConversionRate of 1 and the derived Value.
                                var model = new
                                {
                                    Id = (long?)null,
                                    FromUomId = fromUomId,
                                    ToUomId = toUomId,
                                    ConversionRate = conversionRate,
                                    Value = convertedValue
                                };

                                var url = BaseUrl + "/api/UomConversion/UomConversionCreateUpdate";

                                using (var httpClient = HttpClientFactory.CreateClient())
                                {
                                    // Transport failures are written to the console and the loops
                                    // continue with the next pair.
                                    try
                                    {
                                        await httpClient.PostAsJsonAsync(url, model);
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("Error occurred: " + ex.Message);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
