/*
 * Entity pairing a parameter with one target unit of measure, both required by its validator.
 */
#nullable disable
using FluentValidation;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PharmaCommon.Models.Setting
{
    public class ParameterUom
    {
        [Key]
        public long Id { get; set; }
        public long? ParameterId { get; set; }
        /// <summary>
        /// Target unit; the source unit is held on Parameter as FromUomId.
        /// </summary>
        public long? ToUomId { get; set; }

        [ForeignKey(nameof(ParameterId))]
        public virtual Parameter Parameters { get; set; }

        [ForeignKey(nameof(ToUomId))]
        public virtual Uom Uoms { get; set; }
        public class ParameterUomValidator : AbstractValidator<ParameterUom>
        {
            public ParameterUomValidator()
            {
                // NotEmpty fails on null and on 0, so both ids must be set to non-zero values.
                RuleFor(x => x.ParameterId).NotEmpty().WithMessage("Parameter Is Required");
                RuleFor(x => x.ToUomId).NotEmpty().WithMessage("To Uom Is Required");
            }
        }
    }
}
