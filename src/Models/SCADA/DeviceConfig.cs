/*
 * The row shape of dbo.Device_Config: one Modbus-style register reading per row, with its network
 * address, slave id, scaling, range and alarm limits. The limit fields are all optional here.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SCADAWEB.Models.SCADA;

[Table("Device_Config", Schema = "dbo")]
public partial class DeviceConfig
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int ConfigId { get; set; }

    [Required]
    public string DeviceName { get; set; } = null!;

    [Required]
    public string Location { get; set; } = null!;

    /// <summary>
    /// The database column is named IPAddress, while the property is named Ipaddress.
    /// </summary>
    [Column("IPAddress")]
    [Required]
    public string Ipaddress { get; set; } = null!;

    [Required]
    public int Port { get; set; }

    /// <summary>
    /// A byte limits SlaveId to the range 0–255.
    /// </summary>
    [Required]
    public byte SlaveId { get; set; }

    [Required]
    public int RegisterAddress { get; set; }

    public string? RegisterType { get; set; }

    public string? DataType { get; set; }

    public decimal? ScaleFactor { get; set; }

    public string? ParameterName { get; set; }

    public string? Unit { get; set; }

    public decimal? RangeMin { get; set; }

    public decimal? RangeMax { get; set; }

    public decimal? LowAlarm { get; set; }

    public decimal? HighAlarm { get; set; }

    /// <summary>
    /// SCADAContext sets no SQL default for this flag, so a new row stores whatever value the
    /// property holds.
    /// </summary>
    public bool IsActive { get; set; }

    [Required]
    public DateTime CreatedAt { get; set; }
}
