#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PharmaCommon.Models.AnalyticalReporting
{
    public class AnalyticalReportDeviceCustomParameter
    {
        [Key]
        public long Id { get; set; }
    }
}
