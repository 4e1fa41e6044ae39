#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PharmaCommon.Models.Dashboard
{
    public class RealDashboard
    {
        [Key]
        public long Id { get; set; }
    }
}
