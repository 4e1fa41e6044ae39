/*
 * Defines an alert with a name, a color and its list of comparison actions, plus a
 * FluentValidation validator that rejects a null or empty name or color.
 */
using System.ComponentModel.DataAnnotations;
using FluentValidation;

namespace PharmaCommon.Models.Setting;

public class Alert
{
  [Key] public long Id { get; set; }
  public string? Name { get; set; }
  public string? Color { get; set; }
  public virtual List<AlertAction>? AlertActions { get; set; }

  public class AlertValidator : AbstractValidator<Alert>
  {
    public AlertValidator()
    {
      RuleFor(x => x.Name)
        .NotEmpty().WithMessage("Alert Name Is Required");
      RuleFor(x => x.Color)
        .NotEmpty().WithMessage("Alert Color Is Required");
    }
  }

}
