using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SCADAWEB.Models.SCADASettings;

[Table("PortSettings", Schema = "dbo")]
public partial class PortSetting
{
    /// <summary>
    /// Serial port of the SIM7600 modem; BaudRate, SmsEnabled, CallEnabled and ModifiedOn get
    /// database defaults in SCADASettingsContext.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    [Required]
    [MaxLength(50)]
    public string Sim7600ComPort { get; set; } = null!;

    public int BaudRate { get; set; }

    public bool SmsEnabled { get; set; }

    public bool CallEnabled { get; set; }

    [MaxLength(20)]
    public string? TestMobileNumber { get; set; }

    public DateTime ModifiedOn { get; set; }
}
