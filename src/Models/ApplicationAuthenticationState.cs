/*
 * A plain holder for a sign-in state: a flag, a name and claims given as type/value pairs.
 */
using System.Collections.Generic;

namespace SCADAWEB.Models
{
    public class ApplicationAuthenticationState
    {
        public bool IsAuthenticated { get; set; }

        public string? Name { get; set; }

        public IEnumerable<ApplicationClaim>? Claims { get; set; }
    }
}
