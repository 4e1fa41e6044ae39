#nullable disable
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace PharmaCommon.Models.MongoDb
{
    public class AlertNotification
    {
        [BsonId]
        [BsonRepresentation(BsonType.ObjectId)]
        public string Id { get; set; }
        public long AlertActionId { get; set; }
        public string ThresholdValue { get; set; }
    }
}
