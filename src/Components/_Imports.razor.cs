#nullable enable
#pragma warning disable 1591

namespace SCADAWEB.Components
{
    /// <summary>
    /// Placeholder type for the folder's shared using directives; it declares no members that other
    /// code relies on.
    /// Applies MainLayout as the default layout for components in this namespace.
    /// </summary>
    [Microsoft.AspNetCore.Components.Layout(typeof(SCADAWEB.Components.Layout.MainLayout))]
    public class _Imports
    {
        protected void Execute()
        {
            
        }
    }
}
