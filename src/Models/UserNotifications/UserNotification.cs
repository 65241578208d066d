/*
 * The row shape of dbo.UserNotification: contact details for one employee, each field optional and
 * capped at 200 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SCADAWEB.Models.UserNotifications
{
    [Table("UserNotification", Schema = "dbo")]
    public class UserNotification
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// The database column is named EmpID.
        /// </summary>
        [Column("EmpID")]
        [MaxLength(200)]
        public string? EmpId { get; set; }

        [MaxLength(200)]
        public string? EmpName { get; set; }

        [MaxLength(200)]
        public string? MobilePhone { get; set; }

        [MaxLength(200)]
        public string? Email { get; set; }

        [MaxLength(200)]
        public string? UserRole { get; set; }

        [MaxLength(200)]
        public string? Department { get; set; }

        /// <summary>
        /// The column type repeats the context's datetime2 mapping. The server fills the value with
        /// sysutcdatetime() when it is left unset.
        /// </summary>
        [Column(TypeName = "datetime2")]
        public DateTime CreatedAt { get; set; }
    }
}
