/*
 * Entity binding a device to a parameter and unit, plus publish and subscribe topic names whose
 * requirement depends on TopicTypeId. The nested validator always requires name, device,
 * parameter, unit and topic type, then adds topic rules keyed on the type id: 1 needs a publish
 * topic, 2 a subscribe topic, and 3 needs both, which must differ.
 */
#nullable disable
using PharmaCommon.Models.Dashboard.ProcessDashboard;
using PharmaCommon.Models.Reporting;
using FluentValidation;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PharmaCommon.Models.Setting
{
    public class DeviceParameter
    {
        [Key]
        public long Id { get; set; }
        public string? Name { get; set; }
        public long? DeviceId { get; set; }
        public long? ParameterId { get; set; }
        public long? UomId { get; set; }
        public string? PublishTopicName { get; set; }
        public string? SubscribeTopicName { get; set; }
       
        /// <summary>
        /// Decides which topic names are required; ids other than 1, 2 and 3 require neither.
        /// </summary>
        public long? TopicTypeId { get; set; }

        [ForeignKey(nameof(DeviceId))]
        public virtual Device Devices { get; set; }

        [ForeignKey(nameof(ParameterId))]
        public virtual Parameter Parameters { get; set; }

        [ForeignKey(nameof(UomId))]
        public virtual Uom Uoms { get; set; }

        [ForeignKey(nameof(TopicTypeId))]
        public virtual TopicType TopicTypes { get; set; }
        /// <summary>
        /// Rows in dashboards, reports and alert actions that refer to this device parameter.
        /// </summary>
        public virtual List<ProcessDashboardDeviceParameter> ProcessDashboardDeviceParameters { get; set; }
        public virtual List<ReportDeviceParameter> ReportDeviceParameters { get; set; }
        public virtual List<AlertAction> AlertActions { get; set; }

        public class DeviceParameterValidator : AbstractValidator<DeviceParameter>
        {
            public DeviceParameterValidator()
            {
                RuleFor(x => x.Name).NotEmpty().WithMessage("Device Parameter Name Is Required");
                RuleFor(x => x.DeviceId).NotEmpty().WithMessage("Device Is Required");
                RuleFor(x => x.ParameterId).NotEmpty().WithMessage("Parameter Is Required");
                RuleFor(x => x.UomId).NotEmpty().WithMessage("Uom Is Required");
                RuleFor(x => x.TopicTypeId).NotEmpty().WithMessage("Topic Type Is Required");
                // Skipped entirely unless the type is 1 or 3; whitespace-only names fail NotEmpty
                // too.
                RuleFor(x => x.PublishTopicName)
                    .NotEmpty()
                    .WithMessage("Publish Topic Name Is Required")
                    .When(x => x.TopicTypeId == 1 || x.TopicTypeId == 3); 
                RuleFor(x => x.SubscribeTopicName)
                .NotEmpty()
                .WithMessage("Subscribe Topic Name Is Required")
                .When(x => x.TopicTypeId == 2 || x.TopicTypeId == 3);
                // Compares with ordinary string equality, so it is case-sensitive: "Line/A" and
                // "line/a" pass. A null publish name also passes here and is caught by the
                // NotEmpty rule above, since FluentValidation evaluates each rule independently by
                // default.
                RuleFor(x => x.PublishTopicName)
                    .Must((dto, publish) => publish != dto.SubscribeTopicName)
                    .WithMessage("Publish And Subscribe Topic Name Must Be Different")
                    .When(x => x.TopicTypeId == 3 && !string.IsNullOrEmpty(x.SubscribeTopicName));
                
            }
        }
    }
}
