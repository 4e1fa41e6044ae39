#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PharmaCommon.Models.Reporting
{
    public class ReportDeviceParameter
    {
        [Key]
        public long Id { get; set; }
    }
}
