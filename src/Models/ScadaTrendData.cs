/*
 * One timestamped decimal reading, used as a single point of a trend series.
 */
using System;

namespace SCADAWEB.Models
{
    public class ScadaTrendData
    {
        public DateTime LogDateTime { get; set; }
        public decimal TagValue { get; set; }
    }
}
