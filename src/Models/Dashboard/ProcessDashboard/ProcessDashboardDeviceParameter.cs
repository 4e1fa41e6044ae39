#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PharmaCommon.Models.Dashboard.ProcessDashboard
{
    public class ProcessDashboardDeviceParameter
    {
        [Key]
        public long Id { get; set; }
    }
}
