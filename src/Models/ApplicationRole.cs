/*
 * An Identity role that carries its users. JsonIgnore keeps that list, and the role-user cycle,
 * out of JSON output.
 */
using Microsoft.AspNetCore.Identity;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace SCADAWEB.Models
{
    public class ApplicationRole : IdentityRole
    {
        [JsonIgnore]
        public ICollection<ApplicationUser> Users { get; set; }
    }
}
