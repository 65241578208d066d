using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SCADAWEB.Models.SCADA;

[Table("Device_Alarm_Log", Schema = "dbo")]
public partial class DeviceAlarmLog
{
    /// <summary>
    /// One alarm raised for a device; LoggedAt gets the getdate() default in SCADAContext.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long LogId { get; set; }

    [Required]
    public string DeviceName { get; set; } = null!;

    [Required]
    public string Location { get; set; } = null!;

    public decimal? Value { get; set; }

    [Required]
    public string AlarmType { get; set; } = null!;

    public DateTime LoggedAt { get; set; }
}
