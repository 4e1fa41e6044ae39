#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PharmaCommon.Models.Dashboard.ProcessDashboard
{
    public class ProcessDashboard
    {
        [Key]
        public long Id { get; set; }
    }
}
