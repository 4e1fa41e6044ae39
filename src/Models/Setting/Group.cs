/*
 * Group entity that can nest under a parent group and hold devices, validated only on its name.
 */
#nullable disable
using FluentValidation;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PharmaCommon.Models.Setting
{
    public class Group
    {
        [Key]
        public long Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Id of the parent group in the same table; null leaves ParentGroups unset, making the
        /// group a top-level one.
        /// </summary>
        public long? GroupId { get; set; }

        [ForeignKey(nameof(GroupId))]
        public virtual Group? ParentGroups { get; set; }

        public virtual List<Group> ChildGroups { get; set; }
        public virtual List<Device> Devices { get; set; }
		
        public class GroupValidator : AbstractValidator<Group>
        {
            public GroupValidator()
            {
                RuleFor(x => x.Name).NotEmpty().WithMessage("Group Name Is Required");
               
            }
        }
    }
}
