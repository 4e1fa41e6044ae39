#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PhramaCommon.Models.Role
{
    public class CustomRoleMainSection
    {
        [Key]
        public long Id { get; set; }
    }
}
