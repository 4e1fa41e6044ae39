#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PharmaCommon.Models.Reporting
{
    public class ReportDevice
    {
        [Key]
        public long Id { get; set; }
    }
}
