#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PharmaCommon.Models.Reporting
{
    public class ReportDeviceCustomParameter
    {
        [Key]
        public long Id { get; set; }
    }
}
