#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PharmaCommon.Models.AnalyticalReporting
{
    public class AnalyticalReport
    {
        [Key]
        public long Id { get; set; }
    }
}
