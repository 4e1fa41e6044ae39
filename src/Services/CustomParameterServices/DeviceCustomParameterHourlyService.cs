/*
 * Runs the same running aggregation as the daily statistics, but buckets readings per device
 * custom parameter per local clock hour in the CustomParameterHourly collection. A reading either
 * starts a new hour document with count 1 and zero spread, or updates the current hour's stored
 * totals, extremes and incremental population variance.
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
    public class DeviceCustomParameterHourlyService
    {
        private readonly IMongoCollection<CustomParameterHourly> _collection;
        public DeviceCustomParameterHourlyService(IMongoDatabase database)
        {
            _collection = database.GetCollection<CustomParameterHourly>("CustomParameterHourly");

        }

        public async Task Calculate(
            long DeviceCustomParameterId,
            double? DeviceCustomParameterValue)
        {
            DateTime? CurrentDate=DateTime.Now;
            // The Hour field narrows the bucket to one clock hour within the day, and all four
            // date parts must match.
            var ExistingHourly = _collection.Find(x => x.Year==CurrentDate.Value.Year && x.Month == CurrentDate.Value.Month && x.Day == CurrentDate.Value.Day && x.Hour == CurrentDate.Value.Hour && x.DeviceCustomParameterId == DeviceCustomParameterId).FirstOrDefault();

            var NewValue = Convert.ToDouble(DeviceCustomParameterValue);
            if (ExistingHourly == null)
            {
                CustomParameterHourly p = new CustomParameterHourly();
                p.DeviceCustomParameterId = DeviceCustomParameterId;
                p.DateTime = CurrentDate;
                p.Year = CurrentDate.Value.Year;
                p.Month = CurrentDate.Value.Month;
                p.Day = CurrentDate.Value.Day;
                p.Hour = CurrentDate.Value.Hour;
                p.Count=1;
                p.Sum=NewValue;
                p.Avg=NewValue;
                p.Min=NewValue;
                p.Max=NewValue;
                // With one sample the spread is zero, and later readings build on this.
                p.Variance=0;
                p.StandardDeviation=0;
                _collection.InsertOne(p);
            }
            else
            {
                var NewCount = ExistingHourly.Count + 1;
                var NewSum = ExistingHourly.Sum + NewValue;
                var NewAvg = NewSum / NewCount;

                // This is a Welford-style update: the stored variance times the old count is the
                // old squared-deviation sum. Example: Count 1, Avg 10, Variance 0 and new value 14
                // give NewAvg 12, sum 0 + (14-12)*(14-10) = 8, variance 4 and standard deviation
                // 2.
                var OldVarianceSum = ExistingHourly.Variance * ExistingHourly.Count;
                var NewVarianceSum = OldVarianceSum + ((NewValue - NewAvg) * (NewValue - ExistingHourly.Avg));

                var NewStandardDeviation = Math.Sqrt(Convert.ToDouble(NewVarianceSum / NewCount));
                var CustomParameterHourlyUpdate = Builders<CustomParameterHourly>.Update
                .Set(x => x.Count, NewCount)
                .Set(x => x.Sum, NewSum)
                .Set(x => x.Avg, NewAvg) 
                .Set(x => x.Min,  NewValue < ExistingHourly.Min ? NewValue : ExistingHourly.Min)
                .Set(x => x.Max,  NewValue > ExistingHourly.Max ? NewValue : ExistingHourly.Max)
                .Set(x => x.Variance,  NewVarianceSum / NewCount)
                .Set(x => x.StandardDeviation, NewStandardDeviation);  
                _collection.UpdateOne(x => x.Id == ExistingHourly.Id, CustomParameterHourlyUpdate);
            }

        }


    }
}
