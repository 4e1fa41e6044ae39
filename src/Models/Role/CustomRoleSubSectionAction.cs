#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PhramaCommon.Models.Role
{
    public class CustomRoleSubSectionAction
    {
        [Key]
        public long Id { get; set; }
    }
}
