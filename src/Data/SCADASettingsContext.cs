/*
 * An EF Core context for the modem port settings table. It sets SQL Server defaults for baud rate,
 * the SMS and call switches and the modification time. It uses the same trigger-adding convention
 * as SCADAContext.
 */
using System;
using Microsoft.EntityFrameworkCore;
using SCADAWEB.Models.SCADASettings;

namespace SCADAWEB.Data;

public partial class SCADASettingsContext : DbContext
{
    public SCADASettingsContext()
    {
    }

    public SCADASettingsContext(DbContextOptions<SCADASettingsContext> options)
        : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);

        // EF sends no value when the property holds its CLR default, so a BaudRate of 0 is stored
        // as 115200. The same applies to false for the two switches, which are then stored as 1.
        builder.Entity<PortSetting>().Property(p => p.BaudRate).HasDefaultValueSql("((115200))");
        builder.Entity<PortSetting>().Property(p => p.SmsEnabled).HasDefaultValueSql("((1))");
        builder.Entity<PortSetting>().Property(p => p.CallEnabled).HasDefaultValueSql("((1))");
        builder.Entity<PortSetting>().Property(p => p.ModifiedOn).HasDefaultValueSql("(getdate())");
        builder.Entity<PortSetting>().Property<DateTime>(p => p.ModifiedOn).HasColumnType("datetime");//column datetime type

    }

     public DbSet<PortSetting> PortSettings { get; set; }

    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
	    => configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
    }
