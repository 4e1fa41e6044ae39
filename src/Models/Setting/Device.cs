/*
 * Describes a device tied to a broker and an optional group. Its parameters, custom parameters,
 * report links and map entries are navigation collections. The validator requires a name and a
 * broker.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using FluentValidation;
using PharmaCommon.Models.Reporting;

namespace PharmaCommon.Models.Setting;

public class Device
{
  [Key]
  public long Id { get; set; }
  public string? Name { get; set; }
  public long? BrokerId { get; set; }
  public long? GroupId { get; set; }
  /// <summary>
  /// Nullable but starts as false, so a new device is unmapped unless this is set.
  /// </summary>
  public bool? IsMap { get; set; } = false;
  
  
  //Navigation Prop
  [ForeignKey("BrokerId")]
  public virtual Broker? Brokers { get; set; }
  
  [ForeignKey("GroupId")]
  public virtual Group? Groups { get; set; }
  public virtual List<DeviceParameter>? DeviceParameters { get; set; }
  public virtual List<DeviceCustomParameter>? DeviceCustomParameters { get; set; }
  public virtual List<ReportDevice>? ReportDevices { get; set; }
  public virtual List<DeviceMap>? DeviceMaps { get; set; }


  public class DeviceValidator : AbstractValidator<Device>
  {
    public DeviceValidator()
    {
      RuleFor(x => x.Name).NotEmpty().WithMessage("Device Name Is Required");
      // Because BrokerId is nullable, both null and 0 fail this check.
      RuleFor(x => x.BrokerId).NotEmpty().WithMessage("Broker Is Required");
    }
  }
  

}
