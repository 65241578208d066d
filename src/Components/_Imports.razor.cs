#nullable enable
#pragma warning disable 1591

namespace SCADAWEB.Components
{
    /// <summary>
    /// Placeholder type for the folder's shared using directives; it declares no members that other
    /// code relies on.
    /// </summary>
    public class _Imports
    {
        protected void Execute()
        {
            
        }
    }
}
