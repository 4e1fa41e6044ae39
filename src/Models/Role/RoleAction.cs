#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PhramaCommon.Models.Role
{
    public class RoleAction
    {
        [Key]
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
