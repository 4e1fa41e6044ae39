/*
 * Describes one rule of an alert: a parameter, a comparison symbol, a value to compare against,
 * and the message and action to use. It has foreign keys to the owning alert and to one of two
 * parameter kinds, a device parameter or a device custom parameter. Its validator requires exactly
 * one of those two and limits the symbol to six operators.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using FluentValidation;

namespace PharmaCommon.Models.Setting;

public class AlertAction
{
  [Key] public long Id { get; set; }
  public long AlertId { get; set; }
  public long? DeviceParameterId { get; set; }
  public long? DeviceCustomParameterId { get; set; }
  public string? ComparisonSymbol { get; set; } // (<, >, ==, <=, >=, !=)
  public string? Value { get; set; }
  public string? Message { get; set; }
  public string? Action { get; set; }

  [ForeignKey("AlertId")]
  public virtual Alert? Alerts { get; set; }

  [ForeignKey("DeviceParameterId")]
  public virtual DeviceParameter? DeviceParameters { get; set; }

  [ForeignKey("DeviceCustomParameterId")]
  public virtual DeviceCustomParameter? DeviceCustomParameters { get; set; }

  public class AlertActionValidator : AbstractValidator<AlertAction>
  {
    public AlertActionValidator()
    {
      // AlertId is a non-nullable long, so NotEmpty fails here only when it is 0, the default.
      RuleFor(x => x.AlertId).NotEmpty().WithMessage("Alert Is Required");
      // Together with the next rule this makes an exclusive-or: this rule needs at least one of
      // the two parameter ids to be set.
      RuleFor(x => x)
        .Must(x => x.DeviceParameterId != null || x.DeviceCustomParameterId != null)
        .WithMessage("Device Parameter Or Device Custom Parameter Must Have A Value.");

      // Rejects the case where both ids are set, so a row never points at two parameters; when
      // both are null only the previous rule fails.
      RuleFor(x => x)
        .Must(x => x.DeviceParameterId == null || x.DeviceCustomParameterId == null)
        .WithMessage("Only One Of Device Parameter Or Device Custom Parameter Can Have A Value.");

      RuleFor(x => x.ComparisonSymbol).NotEmpty().WithMessage("Comparison Symbol Is Required");
      // Skipped for null so that a missing symbol reports only the required message; a set value
      // such as "=" or "=<" fails here.
      RuleFor(x => x.ComparisonSymbol)
        .Must(symbol => symbol == "<" || symbol == ">" || symbol == "==" || symbol == "<=" || symbol == ">=" || symbol == "!=")
        .WithMessage("Comparison Symbol Must Be One Of The Following: <, >, ==, <=, >=, !=")
        .When(x => x.ComparisonSymbol != null);

      RuleFor(x => x.Value).NotEmpty().WithMessage("Value Is Required");
      RuleFor(x => x.Message).NotEmpty().WithMessage("Message Is Required");
      RuleFor(x => x.Action).NotEmpty().WithMessage("Action Is Required");
    }
  }
  
}
