#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PhramaCommon.Models.Role
{
    public class CustomRole
    {
        [Key]
        public long Id { get; set; }
    }
}
