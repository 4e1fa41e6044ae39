/*
 * Entity joining a device, a custom parameter and a unit of measure under a display name, with a
 * nested FluentValidation validator that requires all four to be set.
 */
#nullable disable
using PharmaCommon.Models.Dashboard.ProcessDashboard;
using PharmaCommon.Models.Reporting;
using FluentValidation;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PharmaCommon.Models.Setting
{
    public class DeviceCustomParameter
    {
        [Key]
        public long Id { get; set; }
        public string Name { get; set; }
        public long? DeviceId { get; set; }
        public long? CustomParameterId { get; set; }
        public long? UomId { get; set; }

        /// <summary>
        /// Each ForeignKey attribute ties a navigation to the nullable id above it, so a null id
        /// leaves that navigation empty.
        /// </summary>
        [ForeignKey(nameof(DeviceId))]
        public virtual Device Devices { get; set; }

        [ForeignKey(nameof(CustomParameterId))]
        public virtual CustomParameter CustomParameters { get; set; }
        [ForeignKey(nameof(UomId))]
        public virtual Uom Uoms { get; set; }

        /// <summary>
        /// Collections of rows that point back at this entity from dashboards, reports and alert
        /// actions.
        /// </summary>
        public virtual List<ProcessDashboardDeviceCustomParameter> ProcessDashboardDeviceCustomParameters { get; set; }
        public virtual List<ReportDeviceCustomParameter> ReportDeviceCustomParameters { get; set; }
        public virtual List<AlertAction> AlertActions { get; set; }
        public class DeviceCustomParameterValidator : AbstractValidator<DeviceCustomParameter>
        {
            public DeviceCustomParameterValidator()
            {
                RuleFor(x => x.Name).NotEmpty().WithMessage("Device Parameter Name Is Required");
                // NotEmpty on a long? fails for null and also for 0, so an id of 0 is rejected the
                // same as a missing one.
                RuleFor(x => x.DeviceId).NotEmpty().WithMessage("Device Is Required");
                RuleFor(x => x.CustomParameterId).NotEmpty().WithMessage("Custom Parameter Is Required");
                RuleFor(x => x.UomId).NotEmpty().WithMessage("Uom Is Required"); 
            }
        }
    }
}
