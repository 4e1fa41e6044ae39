/*
 * Keeps one running-statistics record in MongoDB for each device custom parameter and calendar
 * month. Calculate takes one sample and looks up the record for the current year, month and
 * parameter id. If there is none, it inserts a record seeded from that sample. Otherwise it folds
 * the sample into the stored count, sum, mean, min, max, population variance and standard
 * deviation.
 */
using MongoDB.Driver;
using PharmaCommon.Models.MongoDb.DeviceCustomParamter;
using System.Linq.Expressions;

namespace PharmaCommon.Services.CustomParameterServices;

public class DeviceCustomParameterMonthlyService
{
    /// <summary>
    /// The collection is named after the model type, so it is called CustomParameterMonthly.
    /// </summary>
    private readonly IMongoCollection<CustomParameterMonthly> _collection;

    public DeviceCustomParameterMonthlyService(IMongoDatabase database)
    {
        _collection =
            database.GetCollection<CustomParameterMonthly>(nameof(CustomParameterMonthly));
    }

    public async Task Calculate(long DeviceCustomParameterId, double? DeviceCustomParameterValue)
    {
        // Local server time picks the bucket, so the month boundary follows the server's local
        // clock.
        DateTime? CurrentDate = DateTime.Now;

        var ExistingMonthly = _collection.Find(x => x.Year == CurrentDate.Value.Year && x.Month == CurrentDate.Value.Month && x.DeviceCustomParameterId == DeviceCustomParameterId).FirstOrDefault();

        double DeviceCustomParameterValueAsDouble = Convert.ToDouble(DeviceCustomParameterValue);

        if (ExistingMonthly == null)
        {
            // With one sample, the mean, min and max all equal that sample and the spread is 0.
            var NewMonthly = new CustomParameterMonthly()
            {
                DeviceCustomParameterId = DeviceCustomParameterId,
                DateTime = CurrentDate,
                Year = CurrentDate.Value.Year,
                Month = CurrentDate.Value.Month,
                Count = 1,
                Sum = DeviceCustomParameterValueAsDouble,
                Avg = DeviceCustomParameterValueAsDouble,
                Min = DeviceCustomParameterValueAsDouble,
                Max = DeviceCustomParameterValueAsDouble,
                Variance = 0,
                StandardDeviation = 0
            };

            _collection.InsertOne(NewMonthly);
        }
        else
        {
            long? UpdatedMonthlyCount = ExistingMonthly.Count + 1;
            double? UpdatedMonthlySum = ExistingMonthly.Sum + DeviceCustomParameterValueAsDouble;
            double? OldMean = ExistingMonthly.Avg;
            double? NumberOfSamples = UpdatedMonthlyCount;
            double? NewMean = (UpdatedMonthlySum / NumberOfSamples);
            double? OldVariance = ExistingMonthly.Variance;
            double? OldSampleSize = ExistingMonthly.Count;
            // Stored variance times the old count recovers the sum of squared deviations from the
            // mean, which is the quantity actually updated.
            double? OldVarianceSum = OldVariance * OldSampleSize;
            double? NewCurrentValueDifferenceFromOldMean = DeviceCustomParameterValueAsDouble - OldMean;
            double? NewCurrentValueDifferenceFromNewMean = DeviceCustomParameterValueAsDouble - NewMean;
            // Welford's step grows that sum by (x − old mean)(x − new mean). For example, count 1,
            // mean 2 and variance 0 plus a new value of 4 gives mean 3, product 2·1 = 2, variance
            // 2/2 = 1 and deviation 1.
            double? ProductNewCurrentValueDifferenceFromOldAndNewMean = NewCurrentValueDifferenceFromOldMean * NewCurrentValueDifferenceFromNewMean;
            double? UpdatedVarianceSum = OldVarianceSum + ProductNewCurrentValueDifferenceFromOldAndNewMean;
            // Dividing by the full new count gives the population variance, not the sample
            // variance.
            double? UpdatedVariance = UpdatedVarianceSum / UpdatedMonthlyCount;
            double UpdatedStandardDeviation = Math.Sqrt(Convert.ToDouble(UpdatedVariance));

            var UpdatedMonthly = Builders<CustomParameterMonthly>.Update
                .Set(x => x.Count, UpdatedMonthlyCount)
                .Set(x => x.Sum, UpdatedMonthlySum)
                .Set(x => x.Avg, NewMean)
                .Set(x => x.Min, DeviceCustomParameterValueAsDouble < ExistingMonthly.Min ? DeviceCustomParameterValueAsDouble : ExistingMonthly.Min)
                .Set(x => x.Max, DeviceCustomParameterValueAsDouble > ExistingMonthly.Max ? DeviceCustomParameterValueAsDouble : ExistingMonthly.Max)
                .Set(x => x.Variance, UpdatedVariance)
                .Set(x => x.StandardDeviation, UpdatedStandardDeviation);

            // The filter targets the exact document found above by its Id.
            Expression<Func<CustomParameterMonthly, bool>> filter = x => x.Id == ExistingMonthly.Id;

            _collection.UpdateOne(filter, UpdatedMonthly);
        }
    }
}
