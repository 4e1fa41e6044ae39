/*
 * Entity naming a prediction model and tying it to the single device parameter it concerns, with
 * both required.
 */
#nullable disable
using FluentValidation;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PharmaCommon.Models.Setting
{
    public class PredictionModel
    {
        [Key]
        public long Id { get; set; }
        public string Name { get; set; }
        public long? DeviceParameterId { get; set; }

        /// <summary>
        /// Loads the DeviceParameter whose Id matches DeviceParameterId; a null id leaves it empty.
        /// </summary>
        [ForeignKey(nameof(DeviceParameterId))]
        public virtual DeviceParameter DeviceParameters { get; set; }
        public class PredictionModelValidator : AbstractValidator<PredictionModel>
        {
            public PredictionModelValidator()
            {
                RuleFor(x => x.Name).NotEmpty().WithMessage("Name Is Required");
                // An id of 0 fails the same as null.
                RuleFor(x => x.DeviceParameterId).NotEmpty().WithMessage("Device Parameter Is Required");
            }
        }
    }
}
