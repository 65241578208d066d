/*
 * An EF Core context for the user notification contact table. CreatedAt is filled on the server,
 * and the context uses the shared trigger-adding convention.
 */
using System;
using Microsoft.EntityFrameworkCore;
using SCADAWEB.Models.UserNotifications;

namespace SCADAWEB.Data;

public partial class UserNotificationsContext : DbContext
{
    public UserNotificationsContext()
    {
    }

    public UserNotificationsContext(DbContextOptions<UserNotificationsContext> options)
        : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);

        // sysutcdatetime() stamps UTC time at full datetime2 precision, while the other contexts
        // use getdate() with local server time. An unset CreatedAt (DateTime.MinValue) takes this
        // default.
        builder.Entity<UserNotification>().Property(p => p.CreatedAt).HasDefaultValueSql("(sysutcdatetime())");
        builder.Entity<UserNotification>().Property<DateTime>(p => p.CreatedAt).HasColumnType("datetime2");//column datetime type

    }

     public DbSet<UserNotification> UserNotifications { get; set; }

    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
	    => configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
    }
