/*
 * A serializable type/value pair that stands for one claim.
 */
namespace SCADAWEB.Models
{
    public class ApplicationClaim
    {
        public string Type { get; set; }

        public string Value { get; set; }
    }
}
