/*
 * Lookup entity naming a parameter type and listing the parameters assigned to it.
 */
#nullable disable
using System.ComponentModel.DataAnnotations;

namespace PharmaCommon.Models.Setting
{
    public class ParameterType
    {
        [Key]
        public long Id { get; set; }
        public string Name { get; set; }

        public virtual List<Parameter> Parameters { get; set; }
    }
}
