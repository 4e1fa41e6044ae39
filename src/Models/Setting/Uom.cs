/*
 * Unit of measure entity with a name and symbol, referenced from parameters, custom parameters,
 * device parameters, unit conversions, reports and process dashboards. Its validator requires both
 * name and symbol to be non-blank.
 */
#nullable disable
using FluentValidation;
using PharmaCommon.Models.Dashboard.ProcessDashboard;
using PharmaCommon.Models.Reporting;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PharmaCommon.Models.Setting
{
    public class Uom
    {
        [Key]
        public long Id { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        /// <summary>
        /// Inverse collections for the entities that reference a unit; Parameter links through
        /// FromUomId and ParameterUom through ToUomId.
        /// </summary>
        public virtual List<Parameter> Parameters { get; set; }
        public virtual List<CustomParameter> CustomParameters { get; set; }
        public virtual List<DeviceParameter> DeviceParameters { get; set; }
        public virtual List<DeviceCustomParameter> DeviceCustomParameters { get; set; }
        public virtual List<ParameterUom> ParameterUoms { get; set; }
        public virtual List<ReportDeviceParameterUom> ReportDeviceParameterUoms { get; set; }
        public virtual List<ProcessDashboardDeviceParameter> ProcessDashboardDeviceParameters { get; set; }
        public class UomValidator : AbstractValidator<Uom>
        {
            public UomValidator()
            {
                RuleFor(x => x.Name).NotEmpty().WithMessage("Uom Name Is Required");
                // The Symbol check reports its failure with the unit message.
                RuleFor(x => x.Symbol).NotEmpty().WithMessage("Uom Unit Is Required");
            }

        }
    }
}
