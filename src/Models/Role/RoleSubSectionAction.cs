#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PhramaCommon.Models.Role
{
    public class RoleSubSectionAction
    {
        [Key]
        public long Id { get; set; }
        public long? RoleSubSectionId { get; set; }
        public long? RoleActionId { get; set; }
    }
}
