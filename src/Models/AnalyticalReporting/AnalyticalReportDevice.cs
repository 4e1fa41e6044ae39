#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PharmaCommon.Models.AnalyticalReporting
{
    public class AnalyticalReportDevice
    {
        [Key]
        public long Id { get; set; }
    }
}
