/*
 * An Entity Framework Core Identity store that uses the app's own user and role types with string
 * keys. Besides the base Identity model, it exposes the user-role link as navigations on both
 * sides.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using SCADAWEB.Models;

namespace SCADAWEB.Data
{
    public class ApplicationIdentityDbContext : IdentityDbContext<ApplicationUser, ApplicationRole, string>
    {
        public ApplicationIdentityDbContext(DbContextOptions<ApplicationIdentityDbContext> options)
            : base(options)
        {
        }

        public ApplicationIdentityDbContext() : base()
        {
        }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            base.OnModelCreating(builder);

            // This runs after the base call, which has already configured the standard user-role
            // join entity. It reuses that join entity so that User.Roles and Role.Users share one
            // many-to-many table.
            builder.Entity<ApplicationUser>()
                .HasMany(u => u.Roles)
                .WithMany(r => r.Users)
                .UsingEntity<IdentityUserRole<string>>();
        }
    }
}
