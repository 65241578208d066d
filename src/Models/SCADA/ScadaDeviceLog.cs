using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SCADAWEB.Models.SCADA;

[Table("SCADA_Device_Log", Schema = "dbo")]
public partial class ScadaDeviceLog
{
    /// <summary>
    /// One logged reading of a device; LoggedAt gets the getdate() default in SCADAContext.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long LogId { get; set; }

    [Required]
    public string DeviceName { get; set; } = null!;

    [Required]
    public string Location { get; set; } = null!;

    [Required]
    public decimal Value { get; set; }

    public DateTime LoggedAt { get; set; }
}
