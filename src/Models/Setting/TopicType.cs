/*
 * Lookup entity for the topic type ids that DeviceParameter's validator branches on, with their
 * device parameters.
 */
#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PharmaCommon.Models.Setting
{
    public class TopicType
    {
        [Key]
        public long Id { get; set; }
        public string Name { get; set; }

        public virtual List<DeviceParameter> DeviceParameters { get; set; }
    }
}
