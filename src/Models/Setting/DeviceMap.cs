/*
 * Entity holding one device's map position and heading, validated so that the device id and all
 * three coordinates are present.
 */
#nullable disable
using FluentValidation;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PharmaCommon.Models.Setting
{
    public class DeviceMap
    {
        /// <summary>
        /// The key is nullable here, unlike the other setting entities, and the validator does not
        /// check it.
        /// </summary>
        [Key]
        public long? Id { get; set; }
        public DateTime? LastUpdatedDateTime { get; set; }
        public long? DeviceId { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public double? Degree { get; set; }

        [ForeignKey(nameof(DeviceId))]
        public virtual Device Devices { get; set; }
        public class DeviceMapValidator : AbstractValidator<DeviceMap>
        {
            public DeviceMapValidator()
            {
                RuleFor(x => x.DeviceId).NotEmpty().WithMessage("Device Is Required");
                // NotEmpty treats 0 as empty for these doubles, so a latitude, longitude or degree
                // of exactly 0 fails validation.
                RuleFor(x => x.Latitude).NotEmpty().WithMessage("Latitude Is Required");
                RuleFor(x => x.Longitude).NotEmpty().WithMessage("Longitude Is Required");
                RuleFor(x => x.Degree).NotEmpty().WithMessage("Degree Is Required");
            }
        }
    }
}
