/*
 * Rebuilds the stored history of a formula-based custom parameter from the aggregates of the
 * device parameters its expression references, then checks alerts against the recomputed live
 * value. For one custom parameter it reads the expression from the relational context, and for
 * each linked device custom parameter it deletes every existing current, hourly, daily, monthly
 * and yearly document in MongoDB. It then walks from the given start time to now in hour, day,
 * month and year steps, substituting each referenced parameter's stored average into the
 * expression, evaluating it with DataTable.Compute and writing one statistics bucket per step.
 * Finally it evaluates the expression against live values, stores that result and tests each alert
 * action, recording a notification and sending an email when the comparison holds.
 */
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using MongoDB.Driver;
using PharmaCommon.Data;
using PharmaCommon.Models.MongoDb;
using PharmaCommon.Models.MongoDb.DeviceCustomParamter;
using PharmaCommon.Models.MongoDb.DeviceParamter;

namespace PharmaCommon.Services.CustomParameterServices;

/// <summary>
/// Holds no per-call state besides its injected dependencies, so each Calculate call works only
/// from what it reads from the two stores.
/// </summary>
public class CalculateDeviceCustomParameterUpdateService
{
    /// <summary>
    /// Relational context that supplies the custom parameter expressions, the device custom
    /// parameter links and the alert actions.
    /// </summary>
    private readonly ApplicationDbContext context;

    /// <summary>
    /// Used only on the alert path, after a notification document has been inserted.
    /// </summary>
    private readonly EmailService EmailService;

    /// <summary>
    /// Receives one document for each alert action whose comparison holds against the recomputed
    /// current value.
    /// </summary>
    private readonly IMongoCollection<AlertNotification> AlertNotificationCollection;
    /// <summary>
    /// Source collections of raw device parameter aggregates, keyed by DeviceParameterId and time
    /// parts; their values are substituted into the expression.
    /// </summary>
    private readonly IMongoCollection<CurrentValue> CurrentCollection;
    private readonly IMongoCollection<Hourly> HourlyCollection;
    private readonly IMongoCollection<Daily> DailyCollection;
    private readonly IMongoCollection<Monthly> MonthlyCollection;
    private readonly IMongoCollection<Yearly> YearlyCollection;


    /// <summary>
    /// Target collections for the custom parameter's results, keyed by DeviceCustomParameterId and
    /// the same time parts as the matching source collection.
    /// </summary>
    private readonly IMongoCollection<CustomParameterCurrent> CustomParameterCurrentCollection;
    private readonly IMongoCollection<CustomParameterHourly> CustomParameterHourlyCollection;
    private readonly IMongoCollection<CustomParameterDaily> CustomParameterDailyCollection;
    private readonly IMongoCollection<CustomParameterMonthly> CustomParameterMonthlyCollection;
    private readonly IMongoCollection<CustomParameterYearly> CustomParameterYearlyCollection;


    /// <summary>
    /// Resolves all eleven collection handles once, so every Calculate call reads and writes
    /// through the same handles.
    /// </summary>
    public CalculateDeviceCustomParameterUpdateService(IMongoDatabase database, ApplicationDbContext context,
        EmailService EmailService)
    {
        this.context = context;
        this.EmailService = EmailService;

        // The collection names must match the ones the rest of the program writes to, or the
        // lookups below find nothing and every substituted value becomes 0.
        AlertNotificationCollection = database.GetCollection<AlertNotification>("AlertNotification");
        CurrentCollection = database.GetCollection<CurrentValue>("CurrentValue");
        HourlyCollection = database.GetCollection<Hourly>("Hourly");
        DailyCollection = database.GetCollection<Daily>("Daily");
        MonthlyCollection = database.GetCollection<Monthly>("Monthly");
        YearlyCollection = database.GetCollection<Yearly>("Yearly");


        CustomParameterCurrentCollection = database.GetCollection<CustomParameterCurrent>("CustomParameterCurrent");
        CustomParameterHourlyCollection = database.GetCollection<CustomParameterHourly>("CustomParameterHourly");
        CustomParameterDailyCollection = database.GetCollection<CustomParameterDaily>("CustomParameterDaily");
        CustomParameterMonthlyCollection = database.GetCollection<CustomParameterMonthly>("CustomParameterMonthly");
        CustomParameterYearlyCollection = database.GetCollection<CustomParameterYearly>("CustomParameterYearly");
    }

    /// <summary>
    /// CreatedDateTime is the start of the rebuild window; each of the four period loops begins
    /// there and stops once its cursor reaches the time captured for that device custom parameter.
    /// If CreatedDateTime is null, every lifted comparison with it is false, so no period loop runs
    /// and only the current value and alerts are computed.
    /// </summary>
    public async Task Calculate(long CustomParameterId, DateTime? CreatedDateTime)
    {
        // Yields null both when no custom parameter has this id and when its expression is null;
        // in either case the method returns without touching any data.
        var CustomParameterExpression = context.CustomParameters.Where(x => x.Id == CustomParameterId)
            .Select(x => x.Expression).FirstOrDefault();
        if (CustomParameterExpression is not null)
        {
            // Materialized into a list so the loop below iterates a fixed set of ids while it
            // awaits MongoDB calls.
            var DeviceCustomParameterIds = context.DeviceCustomParameters.Where(x => x.CustomParameterId == CustomParameterId)
                .Select(x => x.Id).ToList();
            // Each device custom parameter is rebuilt in full, period loops first, then current
            // value, then alerts, before the next one starts.
            foreach (var item in DeviceCustomParameterIds)
            {
                // Taken once per device custom parameter, so all four period loops share the same
                // upper bound even if the rebuild takes a while.
                var CurrentDate = DateTime.UtcNow;
                // Each period gets its own cursor copy, so advancing the hourly cursor does not
                // shift the start of the daily, monthly or yearly loops.
                var HourlyCreatedDateTime = CreatedDateTime;
                var DailyCreatedDateTime = CreatedDateTime;
                var MonthlyCreatedDateTime = CreatedDateTime;
                var YearlyCreatedDateTime = CreatedDateTime;
                // All five result collections for this device custom parameter are emptied before
                // recomputing, so the rebuild starts from nothing rather than adding onto old
                // buckets.
                var CustomParameterCurrentFilter =
                    Builders<CustomParameterCurrent>.Filter.Eq(c => c.DeviceCustomParameterId, item);
                // These deletes and the later writes are separate operations, so an exception
                // further on leaves this parameter with only the buckets written up to that point.
                await CustomParameterCurrentCollection.DeleteManyAsync(CustomParameterCurrentFilter);

                var CustomParameterHourlyFilter =
                    Builders<CustomParameterHourly>.Filter.Eq(c => c.DeviceCustomParameterId, item);
                await CustomParameterHourlyCollection.DeleteManyAsync(CustomParameterHourlyFilter);

                var CustomParameterDailyFilter =
                    Builders<CustomParameterDaily>.Filter.Eq(c => c.DeviceCustomParameterId, item);
                await CustomParameterDailyCollection.DeleteManyAsync(CustomParameterDailyFilter);

                var CustomParameterMonthlyFilter =
                    Builders<CustomParameterMonthly>.Filter.Eq(c => c.DeviceCustomParameterId, item);
                await CustomParameterMonthlyCollection.DeleteManyAsync(CustomParameterMonthlyFilter);

                var CustomParameterYearlyFilter =
                    Builders<CustomParameterYearly>.Filter.Eq(c => c.DeviceCustomParameterId, item);
                await CustomParameterYearlyCollection.DeleteManyAsync(CustomParameterYearlyFilter);
                // Steps one hour at a time from the start. Example: start 10:30, now 13:05 visits
                // 10:30, 11:30 and 12:30, producing buckets for hours 10, 11 and 12; the minutes
                // of the start carry through every step.
                while (HourlyCreatedDateTime < CurrentDate)
                {
                    // Placeholders are braces around a decimal id, such as {12}; the capture group
                    // holds only the digits.
                    var pattern = @"\{(\d+)\}";
                    var matches = Regex.Matches(CustomParameterExpression, pattern);
                    // The ids keep expression order and may repeat; int.Parse throws
                    // OverflowException for a digit run too large for an int.
                    var Ids = matches.Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();
                    var values = new List<double>();
                    // One value is collected per id, in the same order, so values[i] always pairs
                    // with Ids[i] in the substitution loop.
                    foreach (var id in Ids)
                    {
                        // Matches the source hourly document on parameter id and year, month, day
                        // and hour of the cursor; if several match, the first returned is used,
                        // with no sort order applied.
                        var hourly = await HourlyCollection.Find(x => x.DeviceParameterId == id &&
                                x.Year == HourlyCreatedDateTime.Value.Year && x.Month == HourlyCreatedDateTime.Value.Month &&
                                x.Day == HourlyCreatedDateTime.Value.Day && x.Hour == HourlyCreatedDateTime.Value.Hour)
                            .FirstOrDefaultAsync();
                        // A missing source hour is treated as 0, so the expression is still
                        // evaluated for that hour rather than skipped.
                        if (hourly is not null)
                            values.Add(Convert.ToDouble(hourly.Avg));
                        else
                            values.Add(0);
                    }

                    // Replace {1} and {2} with actual numbers
                    var finalExpression = CustomParameterExpression;
                    // Because the search string includes the braces, replacing {1} never touches
                    // {12}. A repeated id is replaced everywhere on its first pass, so later
                    // passes for the same id find nothing to change.
                    for (int i = 0; i < Ids.Count; i++)
                    {
                        // Invariant culture guarantees a dot as the decimal separator, which the
                        // DataTable expression parser expects. The parentheses keep signs intact:
                        // "{1}-{2}" with 5 and -3 becomes "(5)-(-3)".
                        finalExpression = finalExpression.Replace($"{{{Ids[i]}}}", $"({values[i].ToString(CultureInfo.InvariantCulture)})"); // Adding parentheses for safety
                    }
                    // Remove spaces to avoid syntax issues
                    finalExpression = finalExpression.Replace(" ", "");

                    // Use a DataTable to evaluate the expression
                    var table = new DataTable();
                    // DataTable.Compute parses the text as a DataTable expression and returns an
                    // object, converted here to double; a malformed expression makes Compute
                    // throw, which ends the whole call.
                    var result = new double?(Convert.ToDouble(table.Compute(finalExpression, string.Empty)));
                    // Looks for a bucket already stored for this device custom parameter and hour
                    // in the target collection.
                    var ExistingHourly = await CustomParameterHourlyCollection
                        .Find(x => x.Year == HourlyCreatedDateTime.Value.Year &&
                                   x.Month == HourlyCreatedDateTime.Value.Month &&
                                   x.Day == HourlyCreatedDateTime.Value.Day &&
                                   x.Hour == HourlyCreatedDateTime.Value.Hour && x.DeviceCustomParameterId == item)
                        .FirstOrDefaultAsync();

                    var CurrentHourlyValue = result;
                    // First sample in a bucket: count 1, and sum, average, min and max all equal
                    // the value, with zero variance.
                    if (ExistingHourly is null)
                    {
                        var CustomParameterHourly = new CustomParameterHourly
                        {
                            DeviceCustomParameterId = item,
                            Year = HourlyCreatedDateTime.Value.Year,
                            Month = HourlyCreatedDateTime.Value.Month,
                            Day = HourlyCreatedDateTime.Value.Day,
                            Hour = HourlyCreatedDateTime.Value.Hour,
                            Count = 1,
                            Sum = CurrentHourlyValue,
                            Avg = CurrentHourlyValue,
                            Min = CurrentHourlyValue,
                            Max = CurrentHourlyValue,
                            Variance = 0,
                            StandardDeviation = 0
                        };
                        await CustomParameterHourlyCollection.InsertOneAsync(CustomParameterHourly);
                    }
                    else
                    {
                        // Merges one more sample into the bucket's running statistics without
                        // needing the earlier samples.
                        var NewCount = ExistingHourly.Count + 1;
                        var Sum = ExistingHourly.Sum + CurrentHourlyValue;
                        var Avg = Sum / (double)NewCount;
                        // Variance is stored as population variance (sum of squared deviations
                        // divided by count), so multiplying by the old count recovers that sum of
                        // squared deviations.
                        var MeanSquaredDifference = ExistingHourly.Variance * (double)(ExistingHourly.Count);
                        // Uses the old average on one side and the new average on the other, which
                        // updates the sum of squared deviations in one step. Example: old count 1,
                        // avg 4, variance 0, new value 6 gives sum 10, avg 5, product
                        // (6-4)*(6-5)=2.
                        var DifferenceSquared = (CurrentHourlyValue - ExistingHourly.Avg) * (CurrentHourlyValue - Avg);
                        var Sigma = MeanSquaredDifference + DifferenceSquared;
                        // Continuing the example: 0 + 2 divided by new count 2 gives variance 1
                        // and standard deviation 1, the population values for 4 and 6.
                        var Variance = Sigma / (double)(NewCount);
                        var StandardDeviation = Math.Sqrt(Convert.ToDouble(Variance));

                        // Min and max keep the stored value unless the new sample is strictly
                        // lower or higher; all fields are written in one update on the bucket's
                        // id.
                        await CustomParameterHourlyCollection.UpdateOneAsync(x => x.Id == ExistingHourly.Id,
                            Builders<CustomParameterHourly>.Update.Set(x => x.Count, NewCount)
                                .Set(x => x.Sum, Sum)
                                .Set(x => x.Avg, Avg)
                                .Set(x => x.Min,
                                    CurrentHourlyValue < ExistingHourly.Min
                                        ? result
                                        : ExistingHourly.Min)
                                .Set(x => x.Max,
                                    CurrentHourlyValue > ExistingHourly.Max
                                        ? result
                                        : ExistingHourly.Max)
                                .Set(x => x.Variance, Variance)
                                .Set(x => x.StandardDeviation, StandardDeviation));
                    }

                    // Adding 60 minutes moves to the next hour bucket while keeping the cursor's
                    // minutes and seconds.
                    HourlyCreatedDateTime = HourlyCreatedDateTime.Value.AddMinutes(60);
                }


                // Same evaluation as the hourly loop, but keyed by calendar day and fed from the
                // daily averages. Example: start 10:30, now 09:00 the next day visits only the
                // start day, because start plus one day is already past now.
                while (DailyCreatedDateTime < CurrentDate)
                {
                    var pattern = @"\{(\d+)\}";
                    var matches = Regex.Matches(CustomParameterExpression, pattern);
                    var Ids = matches.Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();
                    var values = new List<double>();
                    foreach (var id in Ids)
                    {
                        // Matches the source daily document on parameter id and the cursor's year,
                        // month and day, taking the first match.
                        var daily = await DailyCollection.Find(x => x.DeviceParameterId == id &&
                                x.Year == DailyCreatedDateTime.Value.Year && x.Month == DailyCreatedDateTime.Value.Month &&
                                x.Day == DailyCreatedDateTime.Value.Day)
                            .FirstOrDefaultAsync();
                        if (daily is not null)
                            values.Add(Convert.ToDouble(daily.Avg));
                        else
                            values.Add(0);
                    }

                    // Replace {1} and {2} with actual numbers
                    var finalExpression = CustomParameterExpression;
                    for (int i = 0; i < Ids.Count; i++)
                    {
                        finalExpression = finalExpression.Replace($"{{{Ids[i]}}}", $"({values[i].ToString(CultureInfo.InvariantCulture)})"); // Adding parentheses for safety
                    }
                    // Remove spaces to avoid syntax issues
                    finalExpression = finalExpression.Replace(" ", "");

                    // Use a DataTable to evaluate the expression
                    var table = new DataTable();
                    // Evaluated per day exactly as per hour; an expression error here ends the
                    // call after the hourly buckets are already written.
                    var result = new double?(Convert.ToDouble(table.Compute(finalExpression, string.Empty)));
                    var ExistingDaily = await CustomParameterDailyCollection
                        .Find(x => x.Year == DailyCreatedDateTime.Value.Year &&
                                   x.Month == DailyCreatedDateTime.Value.Month &&
                                   x.Day == DailyCreatedDateTime.Value.Day &&
                                   x.DeviceCustomParameterId == item)
                        .FirstOrDefaultAsync();

                    var CurrentDailyValue = result;
                    // A bucket missing for this day is created with a single sample; otherwise the
                    // running statistics are merged as in the hourly case.
                    if (ExistingDaily is null)
                    {
                        var CustomParameterDaily = new CustomParameterDaily
                        {
                            DeviceCustomParameterId = item,
                            Year = DailyCreatedDateTime.Value.Year,
                            Month = DailyCreatedDateTime.Value.Month,
                            Day = DailyCreatedDateTime.Value.Day,
                            Count = 1,
                            Sum = CurrentDailyValue,
                            Avg = CurrentDailyValue,
                            Min = CurrentDailyValue,
                            Max = CurrentDailyValue,
                            Variance = 0,
                            StandardDeviation = 0
                        };
                        await CustomParameterDailyCollection.InsertOneAsync(CustomParameterDaily);
                    }
                    else
                    {
                        var NewCount = ExistingDaily.Count + 1;
                        var Sum = ExistingDaily.Sum + CurrentDailyValue;
                        var Avg = Sum / (double)NewCount;
                        var MeanSquaredDifference = ExistingDaily.Variance * (double)(ExistingDaily.Count);
                        // Same running-variance step as the hourly bucket: old-mean difference
                        // times new-mean difference added to the stored squared deviations.
                        var DifferenceSquared = (CurrentDailyValue - ExistingDaily.Avg) * (CurrentDailyValue - Avg);
                        var Sigma = MeanSquaredDifference + DifferenceSquared;
                        var Variance = Sigma / (double)(NewCount);
                        var StandardDeviation = Math.Sqrt(Convert.ToDouble(Variance));

                        await CustomParameterDailyCollection.UpdateOneAsync(x => x.Id == ExistingDaily.Id,
                            Builders<CustomParameterDaily>.Update.Set(x => x.Count, NewCount)
                                .Set(x => x.Sum, Sum)
                                .Set(x => x.Avg, Avg)
                                .Set(x => x.Min,
                                    CurrentDailyValue < ExistingDaily.Min
                                        ? result
                                        : ExistingDaily.Min)
                                .Set(x => x.Max,
                                    CurrentDailyValue > ExistingDaily.Max
                                        ? result
                                        : ExistingDaily.Max)
                                .Set(x => x.Variance, Variance)
                                .Set(x => x.StandardDeviation, StandardDeviation));
                    }

                    // Advances one calendar day, keeping the time of day of the original start.
                    DailyCreatedDateTime = DailyCreatedDateTime.Value.AddDays(1);
                }

                // Monthly pass over the same window, fed from the monthly averages and keyed by
                // year and month.
                while (MonthlyCreatedDateTime < CurrentDate)
                {
                    var pattern = @"\{(\d+)\}";
                    var matches = Regex.Matches(CustomParameterExpression, pattern);
                    var Ids = matches.Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();
                    var values = new List<double>();
                    foreach (var id in Ids)
                    {
                        // Matches the source monthly document on parameter id, year and month
                        // only.
                        var monthly = await MonthlyCollection.Find(x => x.DeviceParameterId == id &&
                                x.Year == MonthlyCreatedDateTime.Value.Year && x.Month == MonthlyCreatedDateTime.Value.Month)
                            .FirstOrDefaultAsync();
                        if (monthly is not null)
                            values.Add(Convert.ToDouble(monthly.Avg));
                        else
                            values.Add(0);
                    }

                    // Replace {1} and {2} with actual numbers
                    var finalExpression = CustomParameterExpression;
                    for (int i = 0; i < Ids.Count; i++)
                    {
                        finalExpression = finalExpression.Replace($"{{{Ids[i]}}}", $"({values[i].ToString(CultureInfo.InvariantCulture)})"); // Adding parentheses for safety
                    }
                    // Remove spaces to avoid syntax issues
                    finalExpression = finalExpression.Replace(" ", "");

                    // Use a DataTable to evaluate the expression
                    var table = new DataTable();
                    var result = new double?(Convert.ToDouble(table.Compute(finalExpression, string.Empty)));
                    var ExistingMonthly = await CustomParameterMonthlyCollection
                        .Find(x => x.Year == MonthlyCreatedDateTime.Value.Year &&
                                   x.Month == MonthlyCreatedDateTime.Value.Month && x.DeviceCustomParameterId == item)
                        .FirstOrDefaultAsync();

                    var currentMonthlyValue = result;
                    // As in the other periods, the first write for a month inserts a single-sample
                    // bucket with zero variance.
                    if (ExistingMonthly is null)
                    {
                        var CustomParameterMonthly = new CustomParameterMonthly
                        {
                            DeviceCustomParameterId = item,
                            Year = MonthlyCreatedDateTime.Value.Year,
                            Month = MonthlyCreatedDateTime.Value.Month,
                            Count = 1,
                            Sum = currentMonthlyValue,
                            Avg = currentMonthlyValue,
                            Min = currentMonthlyValue,
                            Max = currentMonthlyValue,
                            Variance = 0,
                            StandardDeviation = 0
                        };
                        await CustomParameterMonthlyCollection.InsertOneAsync(CustomParameterMonthly);
                    }
                    else
                    {
                        var NewCount = ExistingMonthly.Count + 1;
                        var Sum = ExistingMonthly.Sum + currentMonthlyValue;
                        var Avg = Sum / (double)NewCount;
                        var MeanSquaredDifference = ExistingMonthly.Variance * (double)(ExistingMonthly.Count);
                        var DifferenceSquared =
                            (currentMonthlyValue - ExistingMonthly.Avg) * (currentMonthlyValue - Avg);
                        var Sigma = MeanSquaredDifference + DifferenceSquared;
                        var Variance = Sigma / (double)(NewCount);
                        var StandardDeviation = Math.Sqrt(Convert.ToDouble(Variance));

                        await CustomParameterMonthlyCollection.UpdateOneAsync(x => x.Id == ExistingMonthly.Id,
                            Builders<CustomParameterMonthly>.Update.Set(x => x.Count, NewCount)
                                .Set(x => x.Sum, Sum)
                                .Set(x => x.Avg, Avg)
                                .Set(x => x.Min,
                                    currentMonthlyValue < ExistingMonthly.Min
                                        ? result
                                        : ExistingMonthly.Min)
                                .Set(x => x.Max,
                                    currentMonthlyValue > ExistingMonthly.Max
                                        ? result
                                        : ExistingMonthly.Max)
                                .Set(x => x.Variance, Variance)
                                .Set(x => x.StandardDeviation, StandardDeviation));
                    }

                    // AddMonths clamps to the last valid day: a start on day 31 moves to day 30 or
                    // earlier in a shorter month, and later steps keep that smaller day, which
                    // does not change the year and month keys used here.
                    MonthlyCreatedDateTime = MonthlyCreatedDateTime.Value.AddMonths(1);
                }

                // Yearly pass, fed from the yearly averages and keyed by year alone; it runs last,
                // after the hourly, daily and monthly buckets are written.
                while (YearlyCreatedDateTime < CurrentDate)
                {
                    var pattern = @"\{(\d+)\}";
                    var matches = Regex.Matches(CustomParameterExpression, pattern);
                    var Ids = matches.Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();
                    var values = new List<double>();
                    foreach (var id in Ids)
                    {
                        // Matches the source yearly document on parameter id and year, taking the
                        // first match.
                        var yearly = await YearlyCollection
                            .Find(x => x.DeviceParameterId == id &&
                                       x.Year == YearlyCreatedDateTime.Value.Year).FirstOrDefaultAsync();
                        if (yearly is not null)
                            values.Add(Convert.ToDouble(yearly.Avg));
                        else
                            values.Add(0);
                    }

                    // Replace {1} and {2} with actual numbers
                    var finalExpression = CustomParameterExpression;
                    for (int i = 0; i < Ids.Count; i++)
                    {
                        finalExpression = finalExpression.Replace($"{{{Ids[i]}}}", $"({values[i].ToString(CultureInfo.InvariantCulture)})"); // Adding parentheses for safety
                    }
                    // Remove spaces to avoid syntax issues
                    finalExpression = finalExpression.Replace(" ", "");

                    // Use a DataTable to evaluate the expression
                    var table = new DataTable();
                    var result = new double?(Convert.ToDouble(table.Compute(finalExpression, string.Empty)));
                    var ExistingYearly = await CustomParameterYearlyCollection
                        .Find(x => x.Year == YearlyCreatedDateTime.Value.Year &&
                                   x.DeviceCustomParameterId == item)
                        .FirstOrDefaultAsync();

                    var currentYearlyValue = result;
                    // The first write for a year inserts a single-sample bucket; otherwise the
                    // merge mirrors the other periods.
                    if (ExistingYearly is null)
                    {
                        var CustomParameterYearly = new CustomParameterYearly
                        {
                            DeviceCustomParameterId = item,
                            Year = YearlyCreatedDateTime.Value.Year,
                            Count = 1,
                            Sum = currentYearlyValue,
                            Avg = currentYearlyValue,
                            Min = currentYearlyValue,
                            Max = currentYearlyValue,
                            Variance = 0,
                            StandardDeviation = 0
                        };
                        await CustomParameterYearlyCollection.InsertOneAsync(CustomParameterYearly);
                    }
                    else
                    {
                        var NewCount = ExistingYearly.Count + 1;
                        var Sum = ExistingYearly.Sum + currentYearlyValue;
                        var Avg = Sum / (double)NewCount;
                        var MeanSquaredDifference = ExistingYearly.Variance * (double)(ExistingYearly.Count);
                        var DifferenceSquared =
                            (currentYearlyValue - ExistingYearly.Avg) * (currentYearlyValue - Avg);
                        var Sigma = MeanSquaredDifference + DifferenceSquared;
                        var Variance = Sigma / (double)(NewCount);
                        var StandardDeviation = Math.Sqrt(Convert.ToDouble(Variance));

                        await CustomParameterYearlyCollection.UpdateOneAsync(x => x.Id == ExistingYearly.Id,
                            Builders<CustomParameterYearly>.Update.Set(x => x.Count, NewCount)
                                .Set(x => x.Sum, Sum)
                                .Set(x => x.Avg, Avg)
                                .Set(x => x.Min,
                                    currentYearlyValue < ExistingYearly.Min
                                        ? result
                                        : ExistingYearly.Min)
                                .Set(x => x.Max,
                                    currentYearlyValue > ExistingYearly.Max
                                        ? result
                                        : ExistingYearly.Max)
                                .Set(x => x.Variance, Variance)
                                .Set(x => x.StandardDeviation, StandardDeviation));
                    }

                    // Advances one year; the loop ends once the cursor passes the time captured at
                    // the start of this device custom parameter.
                    YearlyCreatedDateTime = YearlyCreatedDateTime.Value.AddYears(1);
                }

                // Handle Current

                var CurrentPattern = @"\{(\d+)\}";
                // The live value is computed once per device custom parameter, independent of
                // CreatedDateTime, using the same placeholder pattern.
                var CurrentMatches = Regex.Matches(CustomParameterExpression, CurrentPattern);
                var CurrentIds = CurrentMatches.Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();
                var Currentvalues = new List<double>();
                foreach (var id in CurrentIds)
                {
                    // Reads the live value of each referenced parameter by id alone, taking the
                    // first matching document; a missing one counts as 0.
                    var current = await CurrentCollection.Find(x => x.DeviceParameterId == id)
                        .FirstOrDefaultAsync();
                    if (current is not null)
                        Currentvalues.Add(Convert.ToDouble(current.Value));
                    else
                        Currentvalues.Add(0);
                }

                // Replace {1} and {2} with actual numbers
                var currentFinalExpression = CustomParameterExpression;
                // Same substitution as the period loops, with invariant formatting and parentheses
                // around each value.
                for (int i = 0; i < CurrentIds.Count; i++)
                {
                    currentFinalExpression =
                        currentFinalExpression.Replace($"{{{CurrentIds[i]}}}",
                            $"({Currentvalues[i].ToString(CultureInfo.InvariantCulture)})"); // Adding parentheses for safety
                }

                // Remove spaces to avoid syntax issues
                currentFinalExpression = currentFinalExpression.Replace(" ", "");

                // Use a DataTable to evaluate the expression
                var currentTable = new DataTable();
                // Wrapped in a nullable only to match the types used elsewhere; it always holds a
                // value once Compute succeeds.
                var currentResult = new double?(Convert.ToDouble(currentTable.Compute(currentFinalExpression,
                    string.Empty)));
                // Looks for the single live-value document of this device custom parameter.
                var ExistingCurrent = await CustomParameterCurrentCollection
                    .Find(x => x.DeviceCustomParameterId == item)
                    .FirstOrDefaultAsync();
                
                var CurrentValue = currentResult;
                // The live value is stored as text, formatted by double?.ToString() with the
                // current culture rather than the invariant culture used to build the expression.
                if (ExistingCurrent is null)
                {
                    var CustomParameterCurrent = new CustomParameterCurrent
                    {
                        DeviceCustomParameterId = item ,
                        Value = CurrentValue.ToString()
                    };
                    await CustomParameterCurrentCollection.InsertOneAsync(CustomParameterCurrent);
                }
                else
                {
                    var UpdateDefinition = Builders<CustomParameterCurrent>.Update
                        .Set(x => x.Value, CurrentValue.ToString());
                    await CustomParameterCurrentCollection.UpdateOneAsync(x => x.Id == ExistingCurrent.Id,
                        UpdateDefinition);
                }

                // Alert actions are read after the live value is saved and compared against that
                // same recomputed value.
                var AlertActions = context.AlertActions.Where(x => x.DeviceCustomParameterId == item)
                    .ToList();
                foreach (var alertAction in AlertActions)
                {
                    string ComparisonSymbol = alertAction.ComparisonSymbol;
                    // The threshold is converted to double so it can be compared against the
                    // numeric live value.
                    double Value = Convert.ToDouble(alertAction.Value);
                    double currentV = Convert.ToDouble(CurrentValue);
                    bool comparisonResult = false;
                    // The comparison is symbol-driven: the stored string selects the operator
                    // applied as live value op threshold. Example: symbol ">" with threshold 50
                    // and live value 62.5 evaluates 62.5 > 50, which is true.
                    switch (ComparisonSymbol)
                    {
                        case "==":
                            comparisonResult = currentV == Value;
                            break;
                        case "!=":
                            comparisonResult = currentV != Value;
                            break;
                        case ">":
                            comparisonResult = currentV > Value;
                            break;
                        case "<":
                            comparisonResult = currentV < Value;
                            break;
                        case ">=":
                            comparisonResult = currentV >= Value;
                            break;
                        case "<=":
                            comparisonResult = currentV <= Value;
                            break;
                        default:
                            // Any other symbol throws, which also stops processing of the
                            // remaining alert actions and of any later device custom parameters in
                            // this call.
                            throw new InvalidOperationException("Unsupported comparison operator");
                    }

                    // Only a true comparison produces a notification and an email; nothing is
                    // recorded when it is false.
                    if (comparisonResult)
                    {
                        // The notification records the live value as text, in the same
                        // culture-dependent format as the stored current value.
                        var AlertNotificationData = new AlertNotification
                        {
                            AlertActionId = alertAction.Id,
                            ThresholdValue = currentResult.ToString(),
                        };

                        // The notification is inserted before any email attempt, so it is stored
                        // even if both sends report failure.
                        await AlertNotificationCollection.InsertOneAsync(AlertNotificationData);
                        // The alert's message serves as both subject and body, falling back to an
                        // empty string when it is null.
                        var Subject = alertAction.Message ?? "";
                        var Message = alertAction.Message ?? "";
                        // SendEmail returns a success flag; a second attempt is made once when the
                        // first returns false.
                        var Status = EmailService.SendEmail("alerts@mail.example", Subject, Message);
                        if (!Status)
                        {
                            EmailService.SendEmail("alerts@mail.example", Subject, Message);
                        }
                    }
                }
            }
        }
    }
}
