/*
 * An EF Core context for the SCADA device configuration, device log and alarm log tables.
 * OnModelCreating sets SQL Server column defaults and datetime column types. ConfigureConventions
 * adds BlankTriggerAddingConvention, which runs when the model is finalized and gives each
 * table-mapped entity a trigger name, so EF plans its saves as it would for tables that have
 * triggers.
 */
using System;
using Microsoft.EntityFrameworkCore;
using SCADAWEB.Models.SCADA;

namespace SCADAWEB.Data;

public partial class SCADAContext : DbContext
{
    public SCADAContext()
    {
    }

    public SCADAContext(DbContextOptions<SCADAContext> options)
        : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);

        // EF leaves a column out of an INSERT when the property still holds its CLR default (0,
        // false, DateTime.MinValue), and the SQL default then applies. For example, a Port left at
        // 0 is stored as 502.
        builder.Entity<DeviceAlarmLog>().Property(p => p.LoggedAt).HasDefaultValueSql("(getdate())");
        builder.Entity<ScadaDeviceConfig>().Property(p => p.Port).HasDefaultValueSql("((502))");//default value
        builder.Entity<ScadaDeviceConfig>().Property(p => p.IsActive).HasDefaultValueSql("((1))");
        builder.Entity<ScadaDeviceConfig>().Property(p => p.CreatedAt).HasDefaultValueSql("(getdate())");
        builder.Entity<ScadaDeviceLog>().Property(p => p.LoggedAt).HasDefaultValueSql("(getdate())");
        // The datetime type rounds fractional seconds to steps of about 3 ms, unlike datetime2.
        builder.Entity<DeviceAlarmLog>().Property<DateTime>(p => p.LoggedAt).HasColumnType("datetime");//column datetime type
        builder.Entity<DeviceConfig>().Property<DateTime>(p => p.CreatedAt).HasColumnType("datetime");//column datetime type
        builder.Entity<ScadaDeviceConfig>().Property<DateTime>(p => p.CreatedAt).HasColumnType("datetime");//column datetime type
        builder.Entity<ScadaDeviceLog>().Property<DateTime>(p => p.LoggedAt).HasColumnType("datetime");//column datetime type



    }

     public DbSet<DeviceAlarmLog> DeviceAlarmLogs { get; set; }

    public DbSet<DeviceConfig> DeviceConfigs { get; set; }

    public DbSet<ScadaDeviceConfig> ScadaDeviceConfigs { get; set; }

    public DbSet<ScadaDeviceLog> ScadaDeviceLogs { get; set; }

    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
	    => configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
    }

    /// <summary>
    /// This convention adds triggers only to entities that have none named for their table. Each of
    /// the three contexts registers it.
    /// </summary>
    public class BlankTriggerAddingConvention : Microsoft.EntityFrameworkCore.Metadata.Conventions.IModelFinalizingConvention
    {
        public virtual void ProcessModelFinalizing(
            Microsoft.EntityFrameworkCore.Metadata.Builders.IConventionModelBuilder modelBuilder,
            Microsoft.EntityFrameworkCore.Metadata.Conventions.IConventionContext<Microsoft.EntityFrameworkCore.Metadata.Builders.IConventionModelBuilder> context)
        {
            foreach (var entityType in modelBuilder.Metadata.GetEntityTypes())
            {
                var table = Microsoft.EntityFrameworkCore.Metadata.StoreObjectIdentifier.Create(entityType, Microsoft.EntityFrameworkCore.Metadata.StoreObjectType.Table);
                // table is null for an entity that is not mapped to a table, so such an entity
                // gets no trigger.
                if (table != null
                    && entityType.GetDeclaredTriggers().All(t => t.GetDatabaseName(table.Value) is null))
                {
                    // The trigger name is the table name plus "_Trigger". This code only records
                    // it in the model.
                    entityType.Builder.HasTrigger(table.Value.Name + "_Trigger");
                }

                // With entity splitting, one entity maps to extra tables. Each of those fragment
                // tables gets the same check and trigger name.
                var fragments = entityType.GetMappingFragments(Microsoft.EntityFrameworkCore.Metadata.StoreObjectType.Table);
                foreach (var fragment in fragments)
                {
                    if (entityType.GetDeclaredTriggers().All(t => t.GetDatabaseName(fragment.StoreObject) is null))
                    {
                        entityType.Builder.HasTrigger(fragment.StoreObject.Name! + "_Trigger");
                    }
                }
            }
        }
    }
