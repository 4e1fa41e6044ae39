#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PhramaCommon.Models.Role
{
    public class RoleSubSection
    {
        [Key]
        public long Id { get; set; }
        public string Name { get; set; }
        public long? RoleMainSectionId { get; set; }
    }
}
