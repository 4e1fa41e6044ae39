#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PharmaCommon.Models.AnalyticalReporting
{
    public class AnalyticalReportDeviceParameter
    {
        [Key]
        public long Id { get; set; }
    }
}
