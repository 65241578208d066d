/*
 * The row shape of dbo.SCADA_Device_Config. It has the same columns as DeviceConfig minus the
 * alarm limits, and here register type, data type, scaling, unit and range are all required.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SCADAWEB.Models.SCADA;

[Table("SCADA_Device_Config", Schema = "dbo")]
public partial class ScadaDeviceConfig
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int ConfigId { get; set; }

    [Required]
    public string DeviceName { get; set; } = null!;

    [Required]
    public string Location { get; set; } = null!;

    [Column("IPAddress")]
    [Required]
    public string Ipaddress { get; set; } = null!;

    /// <summary>
    /// SCADAContext sets a SQL default of 502, so a Port left at 0 is stored as 502.
    /// </summary>
    public int Port { get; set; }

    [Required]
    public byte SlaveId { get; set; }

    [Required]
    public int RegisterAddress { get; set; }

    [Required]
    public string RegisterType { get; set; } = null!;

    [Required]
    public string DataType { get; set; } = null!;

    [Required]
    public decimal ScaleFactor { get; set; }

    [Required]
    public string ParameterName { get; set; } = null!;

    [Required]
    public string Unit { get; set; } = null!;

    [Required]
    public decimal RangeMin { get; set; }

    [Required]
    public decimal RangeMax { get; set; }

    /// <summary>
    /// The SQL default is 1, so false is never sent on insert and a new row comes out active.
    /// </summary>
    public bool IsActive { get; set; }

    /// <summary>
    /// This is filled by getdate() on insert while it still holds DateTime.MinValue.
    /// </summary>
    public DateTime CreatedAt { get; set; }
}
