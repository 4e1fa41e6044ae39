/*
 * Defines a named expression with a unit of measure, linked to devices through
 * DeviceCustomParameter rows; the validator requires the name, the expression and the unit.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using FluentValidation;

namespace PharmaCommon.Models.Setting;

public class CustomParameter
{
  [Key]
  public long Id { get; set; }
  public string? Name { get; set; }
  public string? Expression { get; set; }
  public long? UomId { get; set; }
  /// <summary>
  /// Defaults to local time at the moment the object is constructed, not when it is saved.
  /// </summary>
  public DateTime? CreatedDatetime { get; set; } = DateTime.Now;
  
  //Navigation Prop
  [ForeignKey("UomId")]
  public virtual Uom? Uoms { get; set; }
  public virtual List<DeviceCustomParameter>? DeviceCustomParameters { get; set; }

  public class CustomParameterValidator : AbstractValidator<CustomParameter>
  {
    public CustomParameterValidator()
    {
      RuleFor(x => x.Name).NotEmpty().WithMessage("Parameter Name Is Required");
      RuleFor(x => x.Expression).NotEmpty().WithMessage("Expression Is Required");
      // UomId is nullable, so NotEmpty fails both on null and on 0.
      RuleFor(x => x.UomId).NotEmpty().WithMessage("Uom Is Required");
    }
  }
}
