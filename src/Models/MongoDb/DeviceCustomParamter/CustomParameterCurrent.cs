#nullable disable
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace PharmaCommon.Models.MongoDb.DeviceCustomParamter
{
    public class CustomParameterCurrent
    {
        [BsonId]
        [BsonRepresentation(BsonType.ObjectId)]
        public string Id { get; set; }
        public long DeviceCustomParameterId { get; set; }
        public string Value { get; set; }
    }
}
