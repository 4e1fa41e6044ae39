/*
 * Extends the ASP.NET Core Identity user with profile, contact and role-name fields. It also
 * defines two join entities that link users to process and real dashboards, and an empty user-role
 * subclass. Password and ConfirmPassword are not mapped to the database and are checked only by
 * the validator. The user validator takes the database context and queries the Users set to reject
 * an email already in use, so it needs a live context each time it runs.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using FluentValidation;
using Microsoft.AspNetCore.Identity;
using PharmaCommon.Data;
using PharmaCommon.Models.Setting;

namespace PharmaCommon.Models.User;

public class ApplicationUser : IdentityUser
{
  public string? Name { get; set; }
  public string? RoleName { get; set; }
  [NotMapped]
  public string? Password { get; set; }
  [NotMapped]
  public string? ConfirmPassword { get; set; }
  public string? Country { get; set; }
  public string? State { get; set; }
  public string? Address { get; set; }
  public string? PhoneNumberCode { get; set; }
  public long? PhoneNumber { get; set; }
  public string? MobileNumberCode { get; set; }
  public long? MobileNumber { get; set; }
  public string? HardwareSetting { get; set; }

  //Navigation Props
  public virtual List<Broker>? Brokers { get; set; }
  public virtual List<ApplicationUserProcessDashboard>? ApplicationUserProcessDashboards { get; set; }
  public virtual List<ApplicationUserRealDashboard>? ApplicationUserDashboards { get; set; }
  
  
  /// <summary>
  /// Rules on a property run in chain order, and FluentValidation's default cascade keeps running
  /// later checks after one fails, so one bad password can report several messages.
  /// </summary>
  public class ApplicationUserValidator : AbstractValidator<ApplicationUser>
  {
    private readonly ApplicationDbContext _context;

    public ApplicationUserValidator(ApplicationDbContext context)
    {
      _context = context;

      RuleFor(x => x.Name)
        .NotEmpty().WithMessage("User Name is required");

      RuleFor(x => x.RoleName)
        .NotEmpty().WithMessage("Role Name is required");

      // The AspNetCoreCompatible mode only checks for a single @ that is neither the first nor the
      // last character.
      RuleFor(x => x.Email)
        .NotEmpty().WithMessage("Email Is Required")
        .EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible)
        .WithMessage("Email Is Not Valid")
        .Must(EmailNotExists)
        .WithMessage("Email already exists");

      RuleFor(x => x.Password)
        .NotEmpty().WithMessage("Password is required");

      // The When guard makes null or empty passwords skip these checks, leaving only the required
      // message. It also lets ContainNumber and ContainSpecialCharacter call Any without a null
      // check. Example: "abc12" fails the upper-and-lower, special character and length checks.
      RuleFor(x => x.Password)
        .Must(ContainUpperAndLower).WithMessage("Password must contain both upper and lowercase characters")
        .Must(ContainNumber).WithMessage("Password must contain at least one numeric character")
        .Must(ContainSpecialCharacter).WithMessage("Password must contain at least one special character")
        .MinimumLength(6).WithMessage("Password must be at least 6 characters long")
        .When(x => !string.IsNullOrEmpty(x.Password));


      // Equal compares against the current Password, so both null or both empty passes, since
      // ConfirmPassword has no NotEmpty rule.
      RuleFor(x => x.ConfirmPassword)
        .Equal(x => x.Password)
        .WithMessage("Password and Confirm Password must match");

      RuleFor(x => x.Country)
        .NotEmpty().WithMessage("Country is required");
      RuleFor(x => x.State)
        .NotEmpty().WithMessage("State is required");
      RuleFor(x => x.Address)
        .NotEmpty().WithMessage("Address is required");
      RuleFor(x => x.PhoneNumberCode)
        .NotEmpty().WithMessage("Phone Number Code is required");
      RuleFor(x => x.PhoneNumber)
        .NotEmpty().WithMessage("Phone Number is required");
      // Counts the digits of the stored long, e.g. 1234567 has 7 and passes while 123456 fails;
      // the null test inside is already covered by the When guard.
      RuleFor(x => x.PhoneNumber).Must(num => num != null && num.Value.ToString().Length >= 7)
        .When(x => x.PhoneNumber.HasValue).WithMessage("Phone Number Must Be Atleast 7 Digits Long.");
      RuleFor(x => x.MobileNumberCode)
        .NotEmpty().WithMessage("Mobile Number Code is required");
      RuleFor(x => x.MobileNumber)
        .NotEmpty().WithMessage("Mobile Number is required");
      RuleFor(x => x.MobileNumber).Must(num => num != null && num.Value.ToString().Length >= 7)
        .When(x => x.MobileNumber.HasValue).WithMessage("Mobile Number Must Be Atleast 7 Digits Long.");
    }
    
    /// <summary>
    /// Returns false for null or empty; otherwise it needs at least one char.IsUpper and one
    /// char.IsLower character anywhere, e.g. "aB" passes.
    /// </summary>
    private bool ContainUpperAndLower(string password)
    {
      return !string.IsNullOrEmpty(password) && password.Any(char.IsUpper) && password.Any(char.IsLower);
    }
    /// <summary>
    /// Runs a synchronous query against the Users set on each validation and matches Email as the
    /// database provider compares strings.
    /// </summary>
    private bool EmailNotExists(string email)
    {
      return !_context.Users.Any(u => u.Email == email);
    }

    private bool ContainNumber(string password)
    {
      return password.Any(char.IsDigit);
    }

    /// <summary>
    /// Any character that is not a letter or digit counts, so a space or a punctuation mark
    /// satisfies the rule.
    /// </summary>
    private bool ContainSpecialCharacter(string password)
    {
      return password.Any(ch => !char.IsLetterOrDigit(ch));
    }
  }
  

}


/// <summary>
/// Join row between a user and a process dashboard; the Identity user key is a string, so
/// ApplicationUserId is a string while the dashboard id is a long.
/// </summary>
public class ApplicationUserProcessDashboard
{
  
  [Key]
  public long Id { get; set; }
  public string? ApplicationUserId { get; set; }
  public long? ProcessDashboardId { get; set; }

  [ForeignKey("ApplicationUserId")]
  public virtual ApplicationUser? ApplicationUsers { get; set; }
  
  [ForeignKey("ProcessDashboardId")]
  public virtual Dashboard.ProcessDashboard.ProcessDashboard? ProcessDashboards { get; set; }
  
  public class ApplicationUserProcessDashboardValidator : AbstractValidator<ApplicationUserProcessDashboard>
  {
    public ApplicationUserProcessDashboardValidator()
    {
      RuleFor(x => x.ApplicationUserId)
        .NotEmpty().WithMessage("Application User Is Required");
      // NotEmpty on a nullable long fails both for null and for 0.
      RuleFor(x => x.ProcessDashboardId)
        .NotEmpty().WithMessage("Process Dashboard Is Required");
    }
  }
  
}

/// <summary>
/// Same shape as the process dashboard link, but it points at a real dashboard.
/// </summary>
public class ApplicationUserRealDashboard
{
  
  [Key]
  public long Id { get; set; }
  public string? ApplicationUserId { get; set; }
  public long? RealDashboardId { get; set; }

  [ForeignKey("ApplicationUserId")]
  public virtual ApplicationUser? ApplicationUsers { get; set; }
  
  [ForeignKey("RealDashboardId")]
  public virtual Dashboard.RealDashboard? RealDashboards { get; set; }
  
  public class ApplicationUserRealDashboardValidator : AbstractValidator<ApplicationUserRealDashboard>
  {
    public ApplicationUserRealDashboardValidator()
    {
      RuleFor(x => x.ApplicationUserId)
        .NotEmpty().WithMessage("Application User Is Required");
      RuleFor(x => x.RealDashboardId)
        .NotEmpty().WithMessage("Dashboard Is Required");
    }
  }
}

/// <summary>
/// Adds nothing to the Identity user-role link keyed by string ids.
/// </summary>
public class ApplicationUserRole : IdentityUserRole<string>
{
  
}
