#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PhramaCommon.Models.Role
{
    public class RoleMainSection
    {
        [Key]
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
