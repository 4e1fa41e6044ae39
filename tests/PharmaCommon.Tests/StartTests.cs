/*
 * Two tests run the program on fresh settings from TestHost and check what its start leaves
 * behind. The first counts the seeded rows table by table and checks the single admin user and its
 * role link. The second runs ApplicationUser.ApplicationUserValidator against that seeded
 * database, so the admin's email already counts as taken.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using PharmaCommon.Data;
using PharmaCommon.Models.User;

namespace PharmaCommon.Tests;

public class StartTests
{
    [Fact]
    public void StartCreatesTheDatabaseWithTheSeed()
    {
        // Each test gets its own SQLite file from Settings, so the counts below see only this
        // start's seed.
        using var program = TestHost.Program(TestHost.Settings());
        using var scope = program.Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();

        Assert.Equal(3, context.ApplicationRoles.Count());
        var admin = context.Users.Single();
        Assert.Equal("admin.user@mail.example", admin.Email);
        var link = context.ApplicationUserRoles.Single();
        // The role's name is found by looking up the link's RoleId through Roles.Find. Single on
        // the lines above already fails if more than one user or link was seeded.
        Assert.Equal((admin.Id, "SuperAdmin"), (link.UserId, context.Roles.Find(link.RoleId)!.Name));
        Assert.Equal(7, context.RoleMainSections.Count());
        Assert.Equal(23, context.RoleSubSections.Count());
        Assert.Equal(11, context.RoleActions.Count());
        Assert.Equal(103, context.RoleSubSectionActions.Count());
        Assert.Equal(3, context.ParameterTypes.Count());
        Assert.Equal(3, context.TopicTypes.Count());
    }

    [Fact]
    public void ApplicationUserValidatorChecksTakenEmailPasswordAndNumbers()
    {
        using var program = TestHost.Program(TestHost.Settings());
        using var scope = program.Services.CreateScope();
        var validator = new ApplicationUser.ApplicationUserValidator(scope.ServiceProvider.GetRequiredService<ApplicationDbContext>());
        // Only the email, the password and the two numbers vary. ConfirmPassword copies the
        // password, so the two fields always agree.
        ApplicationUser User(string email, string password, long phone, long mobile) => new()
        {
            Name = "Operator", RoleName = "Monitoring System", Email = email, Password = password, ConfirmPassword = password,
            Country = "Pakistan", State = "Sindh", Address = "Karachi", PhoneNumberCode = "+92", PhoneNumber = phone,
            MobileNumberCode = "+92", MobileNumber = mobile
        };
        List<string> Errors(ApplicationUser user) => validator.Validate(user).Errors.Select(e => e.ErrorMessage).ToList();

        Assert.Empty(Errors(User("operator@mail.example", "Secret1!", 1234567, 7654321)));
        Assert.Equal(["Email already exists"], Errors(User("admin.user@mail.example", "Secret1!", 1234567, 7654321)));
        // The password secretpass has ten lowercase letters, so it passes the length rule and
        // fails the case, digit and special-character rules, which are reported in that order.
        Assert.Equal(["Password must contain both upper and lowercase characters", "Password must contain at least one numeric character",
            "Password must contain at least one special character"], Errors(User("operator@mail.example", "secretpass", 1234567, 7654321)));
        Assert.Equal(["Password must be at least 6 characters long"], Errors(User("operator@mail.example", "Se1!", 1234567, 7654321)));
        // The six-digit numbers fail while the seven-digit ones above pass, so the limit sits at
        // seven digits.
        Assert.Equal(["Phone Number Must Be Atleast 7 Digits Long.", "Mobile Number Must Be Atleast 7 Digits Long."],
            Errors(User("operator@mail.example", "Secret1!", 123456, 654321)));
    }
}
