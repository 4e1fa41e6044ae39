/*
 * Defines the Entity Framework Core context for the application and fills a fixed set of reference
 * rows. The class extends the ASP.NET Core Identity context, so it carries the Identity user,
 * role, claim, login and token tables along with its own sets for users, roles, custom roles, a
 * permission catalogue, devices and parameters, units of measure, alerts, dashboards, reports,
 * analytical reports and prediction and forecasting models. OnModelCreating first lets the
 * Identity base configure its entities, then calls SeedInitialData to attach rows through HasData.
 * The seeded rows refer to one another only through literal key values, such as user and role
 * string Ids and numeric section and action Ids, so those literals must stay consistent across the
 * seed blocks.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using PharmaCommon.Models.AnalyticalReporting;
using PharmaCommon.Models.Dashboard;
using PharmaCommon.Models.Dashboard.ProcessDashboard;
using PharmaCommon.Models.Reporting;
using PharmaCommon.Models.Setting;
using PharmaCommon.Models.User;
using PhramaCommon.Models.Role;

namespace PharmaCommon.Data
{
    /// <summary>
    /// Passing only the user type to IdentityDbContext gives the Identity tables string keys, which
    /// is why the seeded users and roles below use string Ids. The class holds no state of its own
    /// beyond the DbSet properties and the model built in OnModelCreating.
    /// </summary>
    public class ApplicationDbContext : IdentityDbContext<ApplicationUser>
    {
        /// <summary>
        /// The options carry the database provider and connection settings chosen by whoever builds
        /// the context, and they pass unchanged to the Identity base, which needs them to open
        /// connections.
        /// </summary>
        public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options)
            : base(options)
        {

        }
        /// <summary>
        /// ApplicationUsers has the same entity type as the Users set inherited from the Identity
        /// base, so both properties query and track the same table. The `= default!` initialisers
        /// on these properties only quiet nullable warnings; EF Core assigns real sets when the
        /// context is constructed.
        /// </summary>
        public DbSet<ApplicationUser> ApplicationUsers { get; set; } = default!;
        /// <summary>
        /// Link sets between users and the two dashboard kinds. They are not seeded here, so they
        /// start empty.
        /// </summary>
        public DbSet<ApplicationUserProcessDashboard> ApplicationUserProcessDashboards { get; set; } = default!;
        public DbSet<ApplicationUserRealDashboard> ApplicationUserRealDashboards { get; set; } = default!;

        /// <summary>
        /// ApplicationRoles receives the three seeded roles, and ApplicationUserRoles receives the
        /// single row that links the seeded user to one of them.
        /// </summary>
        public DbSet<ApplicationRole> ApplicationRoles { get; set; } = default!;
        public DbSet<ApplicationUserRole> ApplicationUserRoles { get; set; } = default!;

        /// <summary>
        /// Custom roles and their user assignments get no seed rows, so any custom role exists only
        /// after it is added at run time.
        /// </summary>
        public DbSet<CustomRole> CustomRoles { get; set; } = default!;
        public DbSet<UserCustomRole> UserCustomRoles { get; set; } = default!;

        /// <summary>
        /// These four sets form the permission catalogue seeded below. Main sections group sub
        /// sections, and actions are a flat list. RoleSubSectionActions records which actions each
        /// sub section offers, with only the pairs listed there available.
        /// </summary>
        public DbSet<RoleMainSection> RoleMainSections { get; set; } = default!;
        public DbSet<RoleSubSection> RoleSubSections { get; set; } = default!;
        public DbSet<RoleAction> RoleActions { get; set; } = default!;
        public DbSet<RoleSubSectionAction> RoleSubSectionActions { get; set; } = default!;
        /// <summary>
        /// The custom-role counterparts of the catalogue sets are not seeded and start empty.
        /// </summary>
        public DbSet<CustomRoleSubSectionAction> CustomRoleSubSectionActions { get; set; } = default!;
        public DbSet<CustomRoleSubSection> CustomRoleSubSections { get; set; } = default!;
        public DbSet<CustomRoleMainSection> CustomRoleMainSections { get; set; } = default!;

        /// <summary>
        /// Device and messaging sets. Only TopicTypes has seed rows (Publish, Subscribe, Both); the
        /// others start empty.
        /// </summary>
        public DbSet<Group> Groups { get; set; } = default!;
        public DbSet<TopicType> TopicTypes { get; set; } = default!;
        public DbSet<Device> Devices { get; set; } = default!;
        public DbSet<DeviceMap> DeviceMaps { get; set; } = default!;
        public DbSet<DeviceCustomParameter> DeviceCustomParameters { get; set; } = default!;
        public DbSet<DeviceParameter> DeviceParameters { get; set; } = default!;
        public DbSet<Broker> Brokers { get; set; } = default!;
        /// <summary>
        /// Units of measure and their conversions. Neither set is seeded.
        /// </summary>
        public DbSet<Uom> Uoms { get; set; } = default!;
        public DbSet<UomConversion> UomConversions { get; set; } = default!;
        /// <summary>
        /// ParameterTypes is seeded below with three fixed rows with Ids 1 to 3. The other
        /// parameter sets start empty.
        /// </summary>
        public DbSet<ParameterType> ParameterTypes { get; set; } = default!;
        public DbSet<CustomParameter> CustomParameters { get; set; } = default!;
        public DbSet<Parameter> Parameters { get; set; } = default!;
        public DbSet<ParameterUom> ParameterUoms { get; set; } = default!;
        /// <summary>
        /// Alert, icon and alert-action sets, none of which is seeded.
        /// </summary>
        public DbSet<Alert> Alerts { get; set; } = default!;
        public DbSet<Icon> Icons { get; set; } = default!;
        public DbSet<AlertAction> AlertActions { get; set; } = default!;
        /// <summary>
        /// Prediction models. This set gets no seed rows.
        /// </summary>
        public DbSet<PredictionModel> PredictionModels { get; set; } = default!;

        /// <summary>
        /// Process dashboards and the device parameters and custom parameters attached to them.
        /// None of these is seeded.
        /// </summary>
        public DbSet<ProcessDashboard> ProcessDashboards { get; set; } = default!;
        public DbSet<ProcessDashboardDeviceParameter> ProcessDashboardDeviceParameters { get; set; } = default!;
        public DbSet<ProcessDashboardDeviceCustomParameter> ProcessDashboardDeviceCustomParameters { get; set; } = default!;


        /// <summary>
        /// Real dashboards. This set is not seeded.
        /// </summary>
        public DbSet<RealDashboard> RealDashboards { get; set; } = default!;

        /// <summary>
        /// Report sets nest from a report to its devices, then to their parameters, custom
        /// parameters and parameter units. None of them is seeded.
        /// </summary>
        public DbSet<Report> Reports { get; set; } = default!;
        public DbSet<ReportDevice> ReportDevices { get; set; } = default!;
        public DbSet<ReportDeviceParameter> ReportDeviceParameters { get; set; } = default!;
        public DbSet<ReportDeviceCustomParameter> ReportDeviceCustomParameters { get; set; } = default!;
        public DbSet<ReportDeviceParameterUom> ReportDeviceParameterUoms { get; set; } = default!;

        /// <summary>
        /// Analytical reports follow the same report, device and parameter layering without a unit
        /// set. They are not seeded.
        /// </summary>
        public DbSet<AnalyticalReport> AnalyticalReports { get; set; } = default!;
        public DbSet<AnalyticalReportDevice> AnalyticalReportDevices { get; set; } = default!;
        public DbSet<AnalyticalReportDeviceParameter> AnalyticalReportDeviceParameters { get; set; } = default!;
        public DbSet<AnalyticalReportDeviceCustomParameter> AnalyticalReportDeviceCustomParameters { get; set; } = default!;

        /// <summary>
        /// Forecasting models. This set gets no seed rows.
        /// </summary>
        public DbSet<ForecastingModel> ForecastingModels { get; set; } = default!;

        /// <summary>
        /// EF Core calls this once per context type while it builds the model and caches the
        /// result, so the seed rows are read once per process and not once per context instance.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The Identity base configures keys, indexes and relationships for its tables. If this
            // call is left out, the model fails to build because entities such as user logins and
            // user roles have no primary key. Calling it first means the seeding below works on
            // entities already configured by Identity.
            base.OnModelCreating(modelBuilder);

            // Seed rows become part of the model and reach the database when the program creates
            // it at start (EnsureCreated). Nothing in this method runs against the database.
            SeedInitialData(modelBuilder);
        }

        /// <summary>
        /// HasData needs a key value on every seeded row, even where the database would generate
        /// one, and it takes foreign-key values rather than navigation objects, which is why rows
        /// name RoleMainSectionId or RoleId directly. Two seed rows of one type with the same key
        /// make model building throw. When migrations are used, changing a seeded key becomes a
        /// delete plus an insert, and changing other values becomes an update. When the schema
        /// comes from EnsureCreated, seed changes reach only a newly created database, because
        /// EnsureCreated does nothing once the database exists.
        /// </summary>
        private void SeedInitialData(ModelBuilder modelBuilder)
        {
            // Three roles are seeded with literal Ids and concurrency stamps. The values are
            // literals rather than freshly generated GUIDs because HasData compares seed values
            // between model builds, and new values each time would register as changed data. The
            // first role's Id is referenced again by the user-role row below.
            modelBuilder.Entity<ApplicationRole>().HasData(
                new List<ApplicationRole>()
                {
                    new ApplicationRole()
                    {
                        // The concurrency stamp is fixed for the same reason as the Id, so the
                        // seeded row is identical on each model build.
                        ConcurrencyStamp = "29b705bc-f203-4401-bb9b-b052456a3449",
                        Id = "2c98e431-4a03-4999-807d-d7ac6ebedac9",
                        Name = "SuperAdmin",
                        NormalizedName = "SuperAdmin",
                    },
                   new ApplicationRole()
                    {
                     ConcurrencyStamp = "738ede22-b7d9-475a-bb28-5a5058350a37",
                     Id = "ad98681d-5abb-4df9-9a9d-4797888220ac",
                     Name = "Digital Monitoring And Analytics",
                     NormalizedName = "Digital Monitoring And Analytics",
                    },
                   new ApplicationRole()
                    {
                      ConcurrencyStamp = "cdfbb1eb-c26c-4662-897a-649775ef8bd3",
                      Id = "de8dc073-416f-4716-89be-b1c48c9f9de1",
                      Name = "Monitoring System",
                      NormalizedName = "Monitoring System",
                    },
                }
                );

            // One user is seeded with a literal Id that the user-role row below repeats. HasData
            // writes columns as given and bypasses UserManager, so PasswordHash is stored exactly
            // as written and is what a password sign-in checks. The normalized user name and email
            // are given in upper case because Identity looks users up by those columns. If
            // UserName or Email changes, the normalized pair has to change with it, or lookups by
            // name or email will not find the row.
            modelBuilder.Entity<ApplicationUser>().HasData(
             new ApplicationUser()
             {
                 Id = "b9055214-c3b3-4f05-b383-b6e601042b35",
                 Name = "SuperAdmin",
                 RoleName = "SuperAdmin",
                 Password = "<admin-password>",
                 ConfirmPassword = "<admin-password>",
                 Country = "Pakistan",
                 State = "Sindh",
                 Address = "Karachi",
                 PhoneNumber = 123456789,
                 MobileNumber = 123456789,
                 UserName = "admin.user@mail.example",
                 NormalizedUserName = "ADMIN.USER@MAIL.EXAMPLE",
                 Email = "admin.user@mail.example",
                 NormalizedEmail = "ADMIN.USER@MAIL.EXAMPLE",
                 EmailConfirmed = true,
                 PasswordHash = "<admin-password-hash>",
                 SecurityStamp = "5f175fb0-7da8-42b7-ad22-fdc734ada25a",
                 ConcurrencyStamp = "6947db82-43e2-4974-8820-275aa5302715",
                 PhoneNumberConfirmed = true,
                 TwoFactorEnabled = false,
                 LockoutEnd = null,
                 LockoutEnabled = true,
                 AccessFailedCount = 0,
                 MobileNumberCode = "+92",
                 PhoneNumberCode = "+92"
             }
            );

            // A single user-role row assigns the seeded user to the SuperAdmin role. Identity keys
            // this table on the pair of UserId and RoleId, so the row needs no Id of its own.
            modelBuilder.Entity<ApplicationUserRole>().HasData(
            new List<ApplicationUserRole>()
            {
                new ApplicationUserRole()
                {
                    // Both strings must equal the seeded user Id and the first seeded role Id
                    // above. If either literal changes in only one place, the row points to a user
                    // or role that is not seeded.
                    UserId = "b9055214-c3b3-4f05-b383-b6e601042b35",
                    RoleId = "2c98e431-4a03-4999-807d-d7ac6ebedac9",
                }
            }
            );

            // Seven main sections with Ids 1 to 7. Sub sections point at these Ids, so renumbering
            // a main section means editing every sub section that refers to it.
            modelBuilder.Entity<RoleMainSection>().HasData(
            new List<RoleMainSection>()
            {
                new RoleMainSection()
                {
                    // Ids are explicit because HasData requires keys. A new main section would
                    // take the next free Id, 8.
                    Id = 1,
                    Name = "User Dashboard"
                },
                new RoleMainSection()
                {
                    Id = 2,
                    Name = "Process Dashboard"
                },
                 new RoleMainSection()
                {
                    Id = 3,
                    Name = "Report"
                },
                  new RoleMainSection()
                {
                    Id = 4,
                    Name = "Analytical Report"
                },
                   new RoleMainSection()
                {
                    Id = 5,
                    Name = "Setiings"
                },
                    new RoleMainSection()
                {
                    Id = 6,
                    Name = "Device Locations"
                },
                     new RoleMainSection()
                {
                    Id = 7,
                    Name = "User Information"
                }
            }
            );

            // Twenty-three sub sections, each attached to one main section through
            // RoleMainSectionId. Main sections 1 to 4 each get one sub section with the same Id.
            // Main section 5 holds Ids 5 to 21, which is 17 entries. Main sections 6 and 7 hold
            // Ids 22 and 23. The subsection-to-action table below refers to these Ids.
            modelBuilder.Entity<RoleSubSection>().HasData(
            new List<RoleSubSection>()
            {
                new RoleSubSection()
                {
                    // A RoleMainSectionId must match a seeded main-section Id (1 to 7). For
                    // example, sub section 12 carries 5 and so sits under the fifth main section.
                    Id = 1,
                    Name = "User Dashboards",
                    RoleMainSectionId = 1
                },
                new RoleSubSection()
                {
                    Id = 2,
                    Name = "Process Dashboards",
                    RoleMainSectionId = 2
                },
                 new RoleSubSection()
                {
                    Id = 3,
                    Name = "Reports",
                    RoleMainSectionId = 3
                },
                  new RoleSubSection()
                {
                    Id = 4,
                    Name = "Analytical Reports",
                    RoleMainSectionId = 4
                },
                   new RoleSubSection()
                {
                    Id = 5,
                    Name = "Unit Of Measurement",
                    RoleMainSectionId = 5
                },
                    new RoleSubSection()
                {
                    Id = 6,
                    Name = "UOM Conversion",
                    RoleMainSectionId = 5
                },
                     new RoleSubSection()
                {
                    Id = 7,
                    Name = "Parameter",
                    RoleMainSectionId = 5
                },
                      new RoleSubSection()
                {
                    Id = 8,
                    Name = "Custom Parameter",
                    RoleMainSectionId = 5
                },
                       new RoleSubSection()
                {
                    Id = 9,
                    Name = "Broker",
                    RoleMainSectionId = 5
                },
                        new RoleSubSection()
                {
                    Id = 10,
                    Name = "Device",
                    RoleMainSectionId = 5
                },
                         new RoleSubSection()
                {
                    Id = 11,
                    Name = "Group",
                    RoleMainSectionId = 5
                },
                          new RoleSubSection()
                {
                    Id = 12,
                    Name = "Alert",
                    RoleMainSectionId = 5
                },
                           new RoleSubSection()
                {
                    Id = 13,
                    Name = "Alert Action",
                    RoleMainSectionId = 5
                },
                            new RoleSubSection()
                {
                    Id = 14,
                    Name = "Icon",
                    RoleMainSectionId = 5
                },
                             new RoleSubSection()
                {
                    Id = 15,
                    Name = "Report",
                    RoleMainSectionId = 5
                },
                              new RoleSubSection()
                {
                    Id = 16,
                    Name = "Analytical Report",
                    RoleMainSectionId = 5
                },
                               new RoleSubSection()
                {
                    Id = 17,
                    Name = "Process Dashbboard",
                    RoleMainSectionId = 5
                },
                                new RoleSubSection()
                {
                    Id = 18,
                    Name = "User Dashbboard",
                    RoleMainSectionId = 5
                },
                                 new RoleSubSection()
                {
                    Id = 19,
                    Name = "Custom Roles",
                    RoleMainSectionId = 5
                },
                                  new RoleSubSection()
                {
                    Id = 20,
                    Name = "Users",
                    RoleMainSectionId = 5
                },
                                   new RoleSubSection()
                {
                    Id = 21,
                    Name = "Predictions",
                    RoleMainSectionId = 5
                },
                                     new RoleSubSection()
                {
                    Id = 22,
                    Name = "Device Locations",
                    RoleMainSectionId = 6
                },
                                     new RoleSubSection()
                {
                    Id = 23,
                    Name = "Profile",
                    RoleMainSectionId = 7
                }
            }
            );

            // Eleven actions with Ids 1 to 11. Ids 1 to 5 are the general list, create, edit,
            // delete and view set that most sub sections under main section 5 use. Ids 6 to 11
            // appear only on the particular sub sections that list them below.
            modelBuilder.Entity<RoleAction>().HasData(
            new List<RoleAction>()
            {
                new RoleAction()
                {
                    // Action Ids are referenced by number in the table below. Changing one means
                    // updating each pair that uses it.
                    Id = 1,
                    Name = "List"
                },
                new RoleAction()
                {
                    Id = 2,
                    Name = "Add/Create"
                },
                 new RoleAction()
                {
                    Id = 3,
                    Name = "Edit/Update"
                },
                  new RoleAction()
                {
                   Id =   4,
                   Name = "Delete"
                },
                   new RoleAction()
                {
                    Id = 5,
                    Name = "View"
                },
                    new RoleAction()
                {
                    Id = 6,
                    Name = "Configuration"
                },
                     new RoleAction()
                {
                    Id = 7,
                    Name = "Alert Actions"
                },
                      new RoleAction()
                {
                    Id = 8,
                    Name = "Data"
                },
                       new RoleAction()
                {
                    Id = 9,
                    Name ="Live Generate"
                },
                        new RoleAction()
                {
                    Id = 10,
                    Name ="Signal Send"
                },
                         new RoleAction()
                {
                    Id = 11,
                    Name ="Logout"
                },
            }
            );

            // Lists which actions each sub section offers, 103 rows with Ids 1 to 103 grouped by
            // sub section. Sub section 1 gets actions 1, 7 and 8, and sub section 2 gets 1, 8 and
            // 10. Sub sections 3 and 4 get 1, 9 and 8. Sub sections 5 to 9, 11 to 14, 17 to 19 and
            // 22 get actions 1 to 5. Sub sections 10, 15, 16 and 20 also get action 6. Sub section
            // 21 gets only action 1, and sub section 23 gets only action 11.
            modelBuilder.Entity<RoleSubSectionAction>().HasData(
            new List<RoleSubSectionAction>()
            {
                new RoleSubSectionAction()
                {
                    // Each pair carries its own Id alongside the two foreign keys, and a new pair
                    // needs the next free Id, 104. Reusing an Id makes model building throw,
                    // because two seed rows of one type share a key.
                    Id = 1,
                    RoleSubSectionId = 1,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                    Id = 2,
                    RoleSubSectionId = 1,
                    RoleActionId = 7
                },
                new RoleSubSectionAction()
                {
                    Id = 3,
                    RoleSubSectionId = 1,
                    RoleActionId = 8
                },


                new RoleSubSectionAction()
                {
                     Id =  4,
                     RoleSubSectionId = 2,
                     RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                    Id = 5,
                    RoleSubSectionId = 2,
                    RoleActionId = 8
                },
                new RoleSubSectionAction()
                {
                    Id =  6,
                    RoleSubSectionId = 2,
                    RoleActionId = 10
                },

                new RoleSubSectionAction()
                {
                    Id = 7,
                    RoleSubSectionId = 3,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                    Id = 8,
                    RoleSubSectionId = 3,
                    RoleActionId = 9
                },
                new RoleSubSectionAction()
                {
                    Id = 9,
                    RoleSubSectionId = 3,
                    RoleActionId = 8
                },

                new RoleSubSectionAction()
                {
                    Id = 10,
                    RoleSubSectionId = 4,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                    Id = 11,
                    RoleSubSectionId = 4,
                    RoleActionId = 9
                },
                 new RoleSubSectionAction()
                {
                    Id = 12,
                    RoleSubSectionId = 4,
                    RoleActionId = 8
                },


                 new RoleSubSectionAction()
                {
                     Id = 13,
                    RoleSubSectionId = 5,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 14,
                    RoleSubSectionId = 5,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id = 15,
                    RoleSubSectionId = 5,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                     Id = 16,
                    RoleSubSectionId = 5,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                     Id = 17,
                    RoleSubSectionId = 5,
                    RoleActionId =5
                },

                new RoleSubSectionAction()
                {
                     Id = 18,
                    RoleSubSectionId = 6,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 19,
                    RoleSubSectionId = 6,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id = 20,
                    RoleSubSectionId = 6,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                     Id = 21,
                    RoleSubSectionId = 6,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                     Id = 22,
                    RoleSubSectionId = 6,
                    RoleActionId =5
                },

                new RoleSubSectionAction()
                {
                    Id = 23,
                    RoleSubSectionId = 7,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 24,
                    RoleSubSectionId = 7,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id = 25,
                    RoleSubSectionId = 7,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                     Id = 26,
                    RoleSubSectionId = 7,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                     Id = 27,
                    RoleSubSectionId = 7,
                    RoleActionId =5
                },

                  new RoleSubSectionAction()
                {
                    Id = 28,
                    RoleSubSectionId = 8,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 29,
                    RoleSubSectionId = 8,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id = 30,
                    RoleSubSectionId = 8,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                     Id = 31,
                    RoleSubSectionId = 8,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                     Id = 32,
                    RoleSubSectionId = 8,
                    RoleActionId =5
                },

                new RoleSubSectionAction()
                {
                    Id = 33,
                    RoleSubSectionId = 9,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 34,
                    RoleSubSectionId = 9,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id = 35,
                    RoleSubSectionId = 9,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                     Id = 36,
                    RoleSubSectionId = 9,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                     Id = 37,
                    RoleSubSectionId = 9,
                    RoleActionId =5
                },

                new RoleSubSectionAction()
                {
                    Id = 38,
                    RoleSubSectionId = 10,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 39,
                    RoleSubSectionId = 10,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id = 40,
                    RoleSubSectionId = 10,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                     Id = 41,
                    RoleSubSectionId = 10,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                     Id = 42,
                    RoleSubSectionId = 10,
                    RoleActionId =5
                },
                 new RoleSubSectionAction()
                {
                     Id = 43,
                    RoleSubSectionId = 10,
                    RoleActionId =6
                },

                 new RoleSubSectionAction()
                {
                    Id = 44,
                    RoleSubSectionId = 11,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 45,
                    RoleSubSectionId = 11,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id = 46,
                    RoleSubSectionId = 11,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                     Id = 47,
                    RoleSubSectionId = 11,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                     Id = 48,
                    RoleSubSectionId = 11,
                    RoleActionId =5
                },

                 new RoleSubSectionAction()
                {
                    Id = 49,
                    RoleSubSectionId = 12,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 50,
                    RoleSubSectionId = 12,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id = 51,
                    RoleSubSectionId = 12,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                     Id = 52,
                    RoleSubSectionId = 12,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                     Id = 53,
                    RoleSubSectionId = 12,
                    RoleActionId =5
                },

                 new RoleSubSectionAction()
                {
                    Id = 54,
                    RoleSubSectionId = 13,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 55,
                    RoleSubSectionId = 13,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id = 56,
                    RoleSubSectionId = 13,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                     Id = 57,
                    RoleSubSectionId = 13,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                     Id = 58,
                    RoleSubSectionId = 13,
                    RoleActionId =5
                },

                  new RoleSubSectionAction()
                {
                    Id = 59,
                    RoleSubSectionId = 14,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 60,
                    RoleSubSectionId = 14,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id = 61,
                    RoleSubSectionId = 14,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                     Id = 62,
                    RoleSubSectionId = 14,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                     Id = 63,
                    RoleSubSectionId = 14,
                    RoleActionId =5
                },

                    new RoleSubSectionAction()
                {
                    Id =  64,
                    RoleSubSectionId = 15,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 65,
                    RoleSubSectionId = 15,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id =  66,
                    RoleSubSectionId = 15,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                    Id =  67,
                    RoleSubSectionId = 15,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                    Id =  68,
                    RoleSubSectionId = 15,
                    RoleActionId =5
                },
                 new RoleSubSectionAction()
                {
                     Id = 69,
                    RoleSubSectionId = 15,
                    RoleActionId =6
                },
                 new RoleSubSectionAction()
                {
                    Id =  70,
                    RoleSubSectionId = 16,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 71,
                    RoleSubSectionId = 16,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id = 72,
                    RoleSubSectionId = 16,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                     Id = 73,
                    RoleSubSectionId = 16,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                     Id = 74,
                    RoleSubSectionId = 16,
                    RoleActionId =5
                },
                 new RoleSubSectionAction()
                {
                     Id = 75,
                    RoleSubSectionId = 16,
                    RoleActionId =6
                },
                 new RoleSubSectionAction()
                {
                     Id = 76,
                    RoleSubSectionId = 17,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 77,
                    RoleSubSectionId = 17,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id = 78,
                    RoleSubSectionId = 17,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                     Id = 79,
                    RoleSubSectionId = 17,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                     Id = 80,
                    RoleSubSectionId = 17,
                    RoleActionId =5
                },
                new RoleSubSectionAction()
                {
                     Id = 81,
                    RoleSubSectionId = 18,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 82,
                    RoleSubSectionId = 18,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id = 83,
                    RoleSubSectionId = 18,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                     Id = 84,
                    RoleSubSectionId = 18,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                     Id = 85,
                    RoleSubSectionId = 18,
                    RoleActionId =5
                },
                 new RoleSubSectionAction()
                {
                     Id = 86,
                    RoleSubSectionId = 19,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 87,
                    RoleSubSectionId = 19,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id = 88,
                    RoleSubSectionId = 19,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                     Id = 89,
                    RoleSubSectionId = 19,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                     Id = 90,
                    RoleSubSectionId = 19,
                    RoleActionId =5
                },
                 new RoleSubSectionAction()
                {
                     Id = 91,
                    RoleSubSectionId = 20,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 92,
                    RoleSubSectionId = 20,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id = 93,
                    RoleSubSectionId = 20,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                     Id = 94,
                    RoleSubSectionId = 20,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                     Id = 95,
                    RoleSubSectionId = 20,
                    RoleActionId =5
                },
                new RoleSubSectionAction()
                {
                     Id = 96,
                    RoleSubSectionId = 20,
                    RoleActionId =6
                },
                new RoleSubSectionAction()
                {
                     Id = 97,
                    RoleSubSectionId = 21,
                    RoleActionId = 1
                },
                 new RoleSubSectionAction()
                {
                     Id = 98,
                    RoleSubSectionId = 22,
                    RoleActionId = 1
                },
                new RoleSubSectionAction()
                {
                     Id = 99,
                    RoleSubSectionId = 22,
                    RoleActionId = 2
                },
                 new RoleSubSectionAction()
                {
                     Id = 100,
                    RoleSubSectionId = 22,
                    RoleActionId =3
                },
                 new RoleSubSectionAction()
                {
                     Id = 101,
                    RoleSubSectionId = 22,
                    RoleActionId = 4
                },
                new RoleSubSectionAction()
                {
                     Id = 102,
                    RoleSubSectionId = 22,
                    RoleActionId =5
                },
                 new RoleSubSectionAction()
                {
                    Id = 103,
                    RoleSubSectionId = 23,
                    RoleActionId = 11
                },
            }
            );

            // Three parameter types with Ids 1 to 3: one digital and two analog variants. Rows
            // elsewhere that point at a parameter type by Id depend on these numbers staying
            // fixed.
            modelBuilder.Entity<ParameterType>().HasData(
            new List<ParameterType>()
            {
                new ParameterType()
                {
                    // Explicit Id as HasData requires. A fourth type would take Id 4.
                    Id = 1,
                    Name = "Digital"
                },
                new ParameterType()
                {
                    Id = 2,
                    Name = "Analog (Average)"
                },
                 new ParameterType()
                {
                     Id = 3,
                    Name = "Analog (Min/Max)"
                },
            }
            );

            // Three topic types with Ids 1 to 3: publish, subscribe, and a third entry named for
            // both directions. They are seeded last, and since each HasData block stands alone,
            // their position in the method does not matter.
            modelBuilder.Entity<TopicType>().HasData(
            new List<TopicType>()
            {
                new TopicType()
                {
                    // Explicit Id as HasData requires. Changing it alters the key that other rows
                    // referring to a topic type by number would have to match.
                    Id =1,
                    Name = "Publish"
                },
                new TopicType()
                {
                    Id = 2,
                    Name = "Subscribe"
                },
                 new TopicType()
                {
                     Id = 3,
                    Name = "Both"
                },
            }
            );
        }
    }
}
