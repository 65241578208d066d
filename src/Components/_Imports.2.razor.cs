namespace SCADAWEB.Components
{
    /// <summary>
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
