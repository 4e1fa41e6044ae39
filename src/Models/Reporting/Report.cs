#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PharmaCommon.Models.Reporting
{
    public class Report
    {
        [Key]
        public long Id { get; set; }
    }
}
