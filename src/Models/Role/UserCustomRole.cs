#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PhramaCommon.Models.Role
{
    public class UserCustomRole
    {
        [Key]
        public long Id { get; set; }
    }
}
