/*
 * Keeps one running-statistics record in MongoDB for each device custom parameter and calendar
 * year. It uses the same insert-or-update path as the monthly service but matches only on year and
 * parameter id. Each Calculate call adds one sample to the count, sum, mean, min, max, population
 * variance and standard deviation.
 */
using MongoDB.Driver;
using PharmaCommon.Models.MongoDb.DeviceCustomParamter;
using System.Linq.Expressions;

namespace PharmaCommon.Services.CustomParameterServices;

public class DeviceCustomParameterYearlyService
{
    /// <summary>
    /// The collection is named CustomParameterYearly, after the model type.
    /// </summary>
    private readonly IMongoCollection<CustomParameterYearly> _collection;

    public DeviceCustomParameterYearlyService(IMongoDatabase database)
    {
        _collection =
            database.GetCollection<CustomParameterYearly>(nameof(CustomParameterYearly));
    }

    public async Task Calculate(long DeviceCustomParameterId, double? DeviceCustomParameterValue)
    {
        // The year comes from local server time.
        DateTime? CurrentDate = DateTime.Now;

        var ExistingYearly = _collection.Find(x => x.Year == CurrentDate.Value.Year && x.DeviceCustomParameterId == DeviceCustomParameterId).FirstOrDefault();

        // A null value becomes 0 here and still raises the count.
        double DeviceCustomParameterValueAsDouble = Convert.ToDouble(DeviceCustomParameterValue);

        if (ExistingYearly == null)
        {
            // The first sample for a year seeds the record with count 1, mean, min and max equal
            // to the value, and variance and deviation 0.
            var NewYearly = new CustomParameterYearly()
            {
                DeviceCustomParameterId = DeviceCustomParameterId,
                DateTime = CurrentDate,
                Year = CurrentDate.Value.Year,
                Count = 1,
                Sum = DeviceCustomParameterValueAsDouble,
                Avg = DeviceCustomParameterValueAsDouble,
                Min = DeviceCustomParameterValueAsDouble,
                Max = DeviceCustomParameterValueAsDouble,
                Variance = 0,
                StandardDeviation = 0,
            };

            _collection.InsertOne(NewYearly);
        }
        else
        {
            long? UpdatedYearlyCount = ExistingYearly.Count + 1;
            double? UpdatedYearlySum = ExistingYearly.Sum + DeviceCustomParameterValueAsDouble;
            double? OldMean = ExistingYearly.Avg;
            double? NumberOfSamples = UpdatedYearlyCount;
            double? NewMean = (UpdatedYearlySum / NumberOfSamples);
            double? OldVariance = ExistingYearly.Variance;
            double? OldSampleSize = ExistingYearly.Count;
            // Rebuilds the running sum of squared deviations from the stored population variance
            // and old count.
            double? OldVarianceSum = OldVariance * OldSampleSize;
            double? NewCurrentValueDifferenceFromOldMean = DeviceCustomParameterValueAsDouble - OldMean;
            double? NewCurrentValueDifferenceFromNewMean = DeviceCustomParameterValueAsDouble - NewMean;
            double? ProductNewCurrentValueDifferenceFromOldAndNewMean = NewCurrentValueDifferenceFromOldMean * NewCurrentValueDifferenceFromNewMean;
            // Adds (x − old mean)(x − new mean). For example, with 10 and 20 stored (count 2, mean
            // 15, variance 25), adding 30 gives 50 + 15·10 = 200 and variance 200/3 ≈ 66.67.
            double? UpdatedVarianceSum = OldVarianceSum + ProductNewCurrentValueDifferenceFromOldAndNewMean;
            double? UpdatedVariance = UpdatedVarianceSum / UpdatedYearlyCount;
            double UpdatedStandardDeviation = Math.Sqrt(Convert.ToDouble(UpdatedVariance));

            var UpdatedYearly = Builders<CustomParameterYearly>.Update
                .Set(x => x.Count, UpdatedYearlyCount)
                .Set(x => x.Sum, UpdatedYearlySum)
                .Set(x => x.Avg, NewMean)
                .Set(x => x.Min, DeviceCustomParameterValueAsDouble < ExistingYearly.Min ? DeviceCustomParameterValueAsDouble : ExistingYearly.Min)
                .Set(x => x.Max, DeviceCustomParameterValueAsDouble > ExistingYearly.Max ? DeviceCustomParameterValueAsDouble : ExistingYearly.Max)
                .Set(x => x.Variance, UpdatedVariance)
                .Set(x => x.StandardDeviation, UpdatedStandardDeviation);

            // Updates the document located above by its Id.
            Expression<Func<CustomParameterYearly, bool>> filter = x => x.Id == ExistingYearly.Id;

            _collection.UpdateOne(filter, UpdatedYearly);
        }
    }
}
