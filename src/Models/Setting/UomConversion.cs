#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PharmaCommon.Models.Setting
{
    public class UomConversion
    {
        [Key]
        public long? Id { get; set; }
        public long? FromUomId { get; set; }
        public long? ToUomId { get; set; }
        public double? ConversionRate { get; set; }
        public double? Value { get; set; }
    }
}
