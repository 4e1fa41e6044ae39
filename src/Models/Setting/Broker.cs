/*
 * Holds connection settings for a broker: name, address, port as text, an owning user, a password
 * and three optional certificate or key files, each stored as a file name plus raw bytes. Devices
 * link back to it. The validator checks only name, address and port, so the credentials and files
 * may be absent.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using FluentValidation;
using PharmaCommon.Models.User;

namespace PharmaCommon.Models.Setting;

public class Broker
{
  [Key]
  public long Id { get; set; }
  public string? Name { get; set; }
  public string? Address { get; set; }
  public string? Port { get; set; }
  public string? ApplicationUserId { get; set; }
  
  public string? Password { get; set; }
  public string? CAFileName { get; set; }
  public byte[]? CAFile { get; set; }
  public string? RootCertificateFileName { get; set; }
  public byte[]? RootCertificateFile { get; set; }
  public string? PrivateKeyFileName { get; set; }
  public byte[]? PrivateKeyFile { get; set; }
  
  [ForeignKey("ApplicationUserId")]
  public virtual ApplicationUser? ApplicationUsers { get; set; }
  public virtual List<Device>? Devices { get; set; }
  

  public class BrokerValidator : AbstractValidator<Broker>
  {
    public BrokerValidator()
    {
      RuleFor(x => x.Name).NotEmpty().WithMessage("Broker Name Is Required");
      RuleFor(x => x.Address).NotEmpty().WithMessage("Broker Address Is Required");
      RuleFor(x => x.Port).NotEmpty().WithMessage("Broker Port Is Required");
    }
  }
}
