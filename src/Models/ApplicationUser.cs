/*
 * An Identity user that carries its roles. PasswordHash is hidden from JSON and data-contract
 * serialization. Password and ConfirmPassword are unstored form fields, and Name is an unstored
 * alias that reads and writes UserName.
 */
using Microsoft.AspNetCore.Identity;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace SCADAWEB.Models
{
    public class ApplicationUser : IdentityUser
    {
        [JsonIgnore]
        [IgnoreDataMember]
        public override string? PasswordHash { get; set; }
        [NotMapped]
        public string Password { get; set; }
        [NotMapped]
        public string ConfirmPassword { get; set; }

        [JsonIgnore]
        [IgnoreDataMember]
        [NotMapped]
        public string? Name
        {
            get { return UserName; }
            set { UserName = value; }
        }

        public ICollection<ApplicationRole> Roles { get; set; }
    }
}
