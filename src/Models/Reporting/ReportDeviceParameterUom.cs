#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PharmaCommon.Models.Reporting
{
    public class ReportDeviceParameterUom
    {
        [Key]
        public long Id { get; set; }
    }
}
