/*
 * Icon entity with a name, color and image, all three required by its validator.
 */
#nullable disable
using FluentValidation;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PharmaCommon.Models.Setting
{
    public class Icon
    {
        [Key]
        public long Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Stored as plain strings; the validator only rejects null, empty or whitespace-only
        /// values and checks no color or image format.
        /// </summary>
        public string Color { get; set; }
        public string Image { get; set; }
        public class IconValidator : AbstractValidator<Icon>
        {
            public IconValidator()
            {
                RuleFor(x => x.Name).NotEmpty().WithMessage("Name Is Required");
                RuleFor(x => x.Color).NotEmpty().WithMessage("Color Is Required");
                RuleFor(x => x.Image).NotEmpty().WithMessage("Image Is Required");
            }
        }
    }
}
