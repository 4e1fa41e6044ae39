/*
 * Every minute, this recomputes each device custom parameter from its formula and stores the
 * result in MongoDB. The formula's numeric placeholders are filled with the latest CurrentValue
 * documents, and DataTable.Compute evaluates the text. The result is upserted into
 * CustomParameterCurrent, checked against the parameter's alert actions, and handed to the hourly,
 * daily, monthly and yearly services in that order. Each timer run opens its own DI scope for the
 * SQL context, the Mongo database and those four services. Errors are written to the console,
 * either per parameter or for the whole run, and are never rethrown.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PharmaCommon.Data;
using Microsoft.EntityFrameworkCore;
using PharmaCommon.Extensions;
using MongoDB.Driver;
using PharmaCommon.Models.MongoDb.DeviceCustomParamter;
using PharmaCommon.Models.MongoDb;
using System.Text.RegularExpressions;
using System.Data;
using System.Globalization;
using System.Collections.Generic;
using PharmaCommon.Models.MongoDb.DeviceParamter;
using PharmaCommon.Models.Setting;


namespace PharmaCommon.Services.CustomParameterServices
{
    public class CalculateDeviceCustomParameterService : IHostedService, IDisposable
    {
        private Timer _timer;
        /// <summary>
        /// A hosted service cannot hold scoped services directly, so each run builds a fresh scope
        /// from this factory and disposes it when the run ends.
        /// </summary>
        private readonly IServiceScopeFactory _scopeFactory;

        public CalculateDeviceCustomParameterService(IServiceScopeFactory scopeFactory)
        {
            _scopeFactory = scopeFactory;
        }

        /// <summary>
        /// A zero due time makes the first run start immediately; after that the timer fires every
        /// minute on a thread-pool thread.
        /// </summary>
        public Task StartAsync(CancellationToken cancellationToken)
        {
            // Run the task every minute (you can adjust the interval)
            _timer = new Timer(DoWork, null, TimeSpan.Zero, TimeSpan.FromMinutes(1));
            return Task.CompletedTask;
        }

        private void DoWork(object state)
        {
            // The outer catch covers failures outside the per-parameter loop, such as resolving
            // services or reading the id list; they are logged and the timer keeps firing.
            try
            {
                using (var scope = _scopeFactory.CreateScope())
                {
                    var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();

                    var mongoDatabase = scope.ServiceProvider.GetRequiredService<IMongoDatabase>();

                    var deviceCustomParameterHourlyService = scope.ServiceProvider.GetRequiredService<DeviceCustomParameterHourlyService>();
                    var deviceCustomParameterDailyService = scope.ServiceProvider.GetRequiredService<DeviceCustomParameterDailyService>();
                    var deviceCustomParameterMonthlyService = scope.ServiceProvider.GetRequiredService<DeviceCustomParameterMonthlyService>();
                    var deviceCustomParameterYearlyService = scope.ServiceProvider.GetRequiredService<DeviceCustomParameterYearlyService>();

                    // Only the ids are loaded here; each row's custom parameter id and expression
                    // are looked up again inside the loop.
                    List<long> Ids = context.DeviceCustomParameters.Select(x => x.Id).ToList();

                    var alertNotifications = mongoDatabase.GetCollection<AlertNotification>("AlertNotification");
                    var customParameterCurrents = mongoDatabase.GetCollection<CustomParameterCurrent>("CustomParameterCurrent");
                    var currentValues = mongoDatabase.GetCollection<CurrentValue>("CurrentValue");

                    foreach (var item in Ids)
                    {
                        // If one device custom parameter fails (bad expression, bad threshold,
                        // unknown operator, database error), its id is logged and the loop moves
                        // on to the next.
                        try
                        {
                            var CustomParameterId = context.DeviceCustomParameters.Where(x => x.Id == item).Select(x => x.CustomParameterId).FirstOrDefault();
                            if (CustomParameterId != null)
                            {
                                var Expression = context.CustomParameters.Where(x => x.Id == CustomParameterId).Select(x => x.Expression).FirstOrDefault();

                                if (Expression != null)
                                {

                                    // Placeholders are digits in braces, each naming a
                                    // DeviceParameterId whose CurrentValue supplies the number;
                                    // "{3}*2+{5}" yields ids 3 and 5.
                                    MatchCollection matches = Regex.Matches(Expression, @"\{(\d+)\}");

                                    // Create a list of integers to store the extracted values
                                    List<int> extractedValues = matches.Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();

                                    // answer[i] lines up with extractedValues[i]; a parameter with
                                    // no CurrentValue document counts as 0, so the expression can
                                    // still be evaluated.
                                    List<double> answer = new List<double>();

                                    foreach (var Id in extractedValues)
                                    {
                                        var currentValue = currentValues.Find(x => x.DeviceParameterId == Id).FirstOrDefault();

                                        if (currentValue != null)
                                        {
                                            answer.Add(Convert.ToDouble(currentValue.Value));
                                        }
                                        else
                                        {
                                            answer.Add(0);
                                        }
                                    }


                                    var temp = Expression;

                                    // Each placeholder becomes its value in parentheses, in
                                    // invariant culture so decimals use a dot and negatives stay
                                    // grouped; with values 1.5 and 4 the example becomes
                                    // "(1.5)*2+(4)". Replace swaps every occurrence, so a repeated
                                    // placeholder is fully substituted on its first pass, and the
                                    // closing brace keeps "{1}" from matching inside "{12}".
                                    for (int i = 0; i < extractedValues.Count; i++)
                                    {
                                        temp = temp.Replace("{" + extractedValues[i] + "}", "(" + answer[i].ToString(CultureInfo.InvariantCulture) + ")");
                                    }

                                    temp = temp.Replace(" ", "");


                                    DataTable dt = new DataTable();

                                    // DataTable.Compute evaluates the text as a data-column
                                    // expression with no filter, so the example gives 7; text it
                                    // cannot parse throws into the per-item catch.
                                    double? result = Convert.ToDouble(dt.Compute(temp, string.Empty));

                                    // This is an upsert keyed on DeviceCustomParameterId: the
                                    // first run inserts a document, and later runs overwrite only
                                    // its Value field.
                                    var customParameterCurrent = customParameterCurrents.Find(x => x.DeviceCustomParameterId == item).FirstOrDefault();
                                    if (customParameterCurrent == null)
                                    {

                                        CustomParameterCurrent newCustomParameter =
                                            new()
                                            {
                                                DeviceCustomParameterId = item,
                                                Value = result.HasValue ? result.ToString() : null,
                                            };

                                        customParameterCurrents.InsertOne(newCustomParameter);
                                    }
                                    else
                                    {
                                        var filter = Builders<CustomParameterCurrent>.Filter.Eq(r => r.Id, customParameterCurrent.Id);
                                        var update = Builders<CustomParameterCurrent>.Update.Set(r => r.Value, result.HasValue ? result.ToString() : null);

                                        customParameterCurrents.UpdateOne(filter, update);
                                    }


                                    // alert notification process ================
                                    var alertActions = context.AlertActions.Where(x => x.DeviceCustomParameterId == item).ToList();

                                    // Each alert action compares the computed result with its
                                    // stored threshold; symbol ">" with Value "50" fires for a
                                    // result of 62 but not for 50.
                                    foreach (var aa in alertActions)
                                    {
                                        string @operator = aa.ComparisonSymbol; 

                                        // A threshold that cannot be converted throws, which
                                        // abandons the remaining alert actions and the period
                                        // calculations for this item on this run.
                                        double operand1 = Convert.ToDouble(aa.Value);
                                        double operand2 = result ?? 0;

                                        bool comparisonResult = false;

                                        // Perform the comparison based on the operator
                                        switch (@operator)
                                        {
                                            case "==":
                                                comparisonResult = operand2 == operand1;
                                                break;
                                            case "!=":
                                                comparisonResult = operand2 != operand1;
                                                break;
                                            case ">":
                                                comparisonResult = operand2 > operand1;
                                                break;
                                            case "<":
                                                comparisonResult = operand2 < operand1;
                                                break;
                                            case ">=":
                                                comparisonResult = operand2 >= operand1;
                                                break;
                                            case "<=":
                                                comparisonResult = operand2 <= operand1;
                                                break;
                                            // An unknown symbol also ends this item's processing
                                            // for the run: later alert actions and the four
                                            // Calculate calls below are skipped.
                                            default:
                                                throw new InvalidOperationException("Unsupported comparison operator");
                                        }

                                        // A notification is inserted on every run where the
                                        // condition holds, so a value that stays past its
                                        // threshold adds one document per minute.
                                        if (comparisonResult)
                                        {
                                            AlertNotification alertNotification = new()
                                            {
                                                AlertActionId = aa.Id,
                                                ThresholdValue = result.ToString(),
                                            };

                                            alertNotifications.InsertOne(alertNotification);
                                        }
                                    }
                                    // alert notification process ends ===========


                                    deviceCustomParameterHourlyService.Calculate(item, result);
                                    // The period services receive the result only after the
                                    // current value and alerts have been written, so an exception
                                    // above means none of them see this run's value.
                                    deviceCustomParameterDailyService.Calculate(item, result);
                                    deviceCustomParameterMonthlyService.Calculate(item, result);
                                    deviceCustomParameterYearlyService.Calculate(item, result);

                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"Device custom parameter {item} not calculated: " + ex.Message);
                        }


                    }
                }
            }

            catch (Exception ex)
            {
                Console.WriteLine("Error occurred: " + ex.Message);
            }
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            // Setting the due time to infinite stops further callbacks but does not wait for a run
            // already in progress.
            _timer?.Change(Timeout.Infinite, 0);
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            // The null-conditional guards the case where Dispose runs without StartAsync ever
            // having created the timer.
            _timer?.Dispose();
        }
    }
}
