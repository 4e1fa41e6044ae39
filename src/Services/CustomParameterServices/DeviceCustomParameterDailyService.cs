/*
 * Keeps one running-statistics document per device custom parameter per local calendar day in
 * MongoDB. Each call finds today's document, then either inserts a one-sample record or folds the
 * new reading into the stored count, sum, average, min, max, population variance and standard
 * deviation, so past readings are never stored.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PharmaCommon.Models.MongoDb.DeviceCustomParamter;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using MongoDB.Driver;
namespace PharmaCommon.Services.CustomParameterServices
{
    public class DeviceCustomParameterDailyService
    {
        private readonly IMongoCollection<CustomParameterDaily> _collection;
        public DeviceCustomParameterDailyService(IMongoDatabase database)
        {
            _collection = database.GetCollection<CustomParameterDaily>("CustomParameterDaily");

        }

        public async Task Calculate(
            long DeviceCustomParameterId,
            double? DeviceCustomParameterValue)
        {
            DateTime? CurrentDate=DateTime.Now;
            // The day bucket comes from the local clock, so it rolls over at local midnight.
            var ExistingDaily = _collection.Find(x => x.Year==CurrentDate.Value.Year && x.Month == CurrentDate.Value.Month && x.Day == CurrentDate.Value.Day  && x.DeviceCustomParameterId == DeviceCustomParameterId).FirstOrDefault();

            // A null reading converts to 0 and is still counted as a sample.
            var NewValue = Convert.ToDouble(DeviceCustomParameterValue);
            if (ExistingDaily == null)
            {
                CustomParameterDaily p = new CustomParameterDaily();
                p.DeviceCustomParameterId = DeviceCustomParameterId;
                p.DateTime = CurrentDate;
                p.Year = CurrentDate.Value.Year;
                p.Month = CurrentDate.Value.Month;
                p.Day = CurrentDate.Value.Day;
                p.Count=1;
                p.Sum=NewValue;
                p.Avg=NewValue;
                p.Min=NewValue;
                p.Max=NewValue;
                p.Variance=0;
                p.StandardDeviation=0;
                _collection.InsertOne(p);
            }
            else
            {
                var NewCount = ExistingDaily.Count + 1;
                var NewSum = ExistingDaily.Sum + NewValue;
                var NewAvg = NewSum / NewCount;

                // Multiplying the stored population variance by the old count recovers the sum of
                // squared deviations, which the next line extends by the product of the new
                // value's distance from the new and old means. Example: stored Count 2, Avg 5,
                // Variance 1 and new value 8 give NewAvg 6, old sum 2, new sum 2 + 2*3 = 8,
                // variance 8/3 ≈ 2.67.
                var OldVarianceSum = ExistingDaily.Variance * ExistingDaily.Count;
                var NewVarianceSum = OldVarianceSum + ((NewValue - NewAvg) * (NewValue - ExistingDaily.Avg));

                var NewStandardDeviation = Math.Sqrt(Convert.ToDouble(NewVarianceSum / NewCount));
                var CustomParameterDailyUpdate = Builders<CustomParameterDaily>.Update
                .Set(x => x.Count, NewCount)
                .Set(x => x.Sum, NewSum)
                .Set(x => x.Avg, NewAvg) 
                .Set(x => x.Min,  NewValue < ExistingDaily.Min ? NewValue : ExistingDaily.Min)
                .Set(x => x.Max,  NewValue > ExistingDaily.Max ? NewValue : ExistingDaily.Max)
                .Set(x => x.Variance,  NewVarianceSum / NewCount)
                .Set(x => x.StandardDeviation, NewStandardDeviation);  
                // Only the matched document is changed, addressed by its Id.
                _collection.UpdateOne(x => x.Id == ExistingDaily.Id, CustomParameterDailyUpdate);
            }

        }


    }
}
