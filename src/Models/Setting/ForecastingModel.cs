/*
 * Entity describing a forecasting model's settings and training status, with a validator requiring
 * every field except Id.
 */
#nullable disable
using FluentValidation;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PharmaCommon.Models.Setting
{
    public class ForecastingModel
    {
        [Key]
        public long Id { get; set; }
        /// <summary>
        /// Nullable, but NotEmpty rejects null and also default(DateTime), so a model without a
        /// training time fails validation.
        /// </summary>
        public DateTime? LastTrainedTime { get; set; }
        public string Name { get; set; }
        public string ModelType { get; set; }
        public string FeatureType { get; set; }
        public string DataDurationType { get; set; }
        /// <summary>
        /// Configuration, Status and the type fields are free strings; the validator checks only
        /// that they are non-blank, not their content or format.
        /// </summary>
        public string Configuration { get; set; }
        public string Status { get; set; }
        public class ForecastingModelValidator : AbstractValidator<ForecastingModel>
        {
            public ForecastingModelValidator()
            {
                RuleFor(x => x.LastTrainedTime).NotEmpty().WithMessage("LastTrainedTime Is Required");
                RuleFor(x => x.Name).NotEmpty().WithMessage("Name Is Required");
                RuleFor(x => x.ModelType).NotEmpty().WithMessage("Model Type Is Required");
                RuleFor(x => x.FeatureType).NotEmpty().WithMessage("Feature Type Is Required");
                RuleFor(x => x.DataDurationType).NotEmpty().WithMessage("Data Duration Type Is Required");
                RuleFor(x => x.Configuration).NotEmpty().WithMessage("Configuration Is Required");
                RuleFor(x => x.Status).NotEmpty().WithMessage("Status Is Required");
            }

        }
    }
}
