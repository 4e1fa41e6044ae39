#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PhramaCommon.Models.Role
{
    public class CustomRoleSubSection
    {
        [Key]
        public long Id { get; set; }
    }
}
