/*
 * Parameter definition with a type and optional source unit, plus links to the device parameters
 * and target units that use it.
 */
#nullable disable
using FluentValidation;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PharmaCommon.Models.Setting
{
    public class Parameter
    {
        [Key]
        public long Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Defaults to 1 for a new instance, and with that value the validator does not require
        /// FromUomId.
        /// </summary>
        public long? ParameterTypeId { get; set; } = 1;
        public long? FromUomId { get; set; }

        [ForeignKey(nameof(ParameterTypeId))]
        public virtual ParameterType ParameterTypes { get; set; }

        [ForeignKey(nameof(FromUomId))]
        public virtual Uom Uoms {  get; set; }

       

        public virtual List<DeviceParameter> DeviceParameters { get; set; }
        public virtual List<ParameterUom> ParameterUoms { get; set; }
        public class ParameterValidator : AbstractValidator<Parameter>
        {
            public ParameterValidator()
            {
                RuleFor(x => x.Name).NotEmpty().WithMessage("Parameter Name Is Required");
                RuleFor(x => x.ParameterTypeId).NotEmpty().WithMessage("Parameter Type Is Required");
                // Any other type, including a null one because null != 1 is true, makes the source
                // unit required; an id of 0 counts as missing.
                RuleFor(x => x.FromUomId).NotEmpty().WithMessage("From Uom Is Required").When(x => x.ParameterTypeId != 1);
            }
        }
    }
}
