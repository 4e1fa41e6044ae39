#nullable disable
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace PharmaCommon.Models.MongoDb.DeviceParamter
{
    public class Yearly
    {
        [BsonId]
        [BsonRepresentation(BsonType.ObjectId)]
        public string Id { get; set; }
        public long? DeviceParameterId { get; set; }
        public int? Year { get; set; }
        public double? Avg { get; set; }
    }
}
