/*
 * An MVC authorization filter that applies its policy to every request except paths under /Account
 * or /Login. Those paths pass through unchecked, so sign-in pages stay reachable.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;

namespace SCADAWEB.Filters
{
    public class ApplicationAuthorizeFilter : AuthorizeFilter
    {
        public ApplicationAuthorizeFilter(AuthorizationPolicy policy) : base(policy)
        {
        }

        public override Task OnAuthorizationAsync(AuthorizationFilterContext context)
        {
            // StartsWithSegments matches whole path segments, ignoring case. For example,
            // "/account/login" passes, while "/AccountList" is still checked.
            if (context.HttpContext.Request.Path.StartsWithSegments("/Account", StringComparison.OrdinalIgnoreCase) ||
                context.HttpContext.Request.Path.StartsWithSegments("/Login", StringComparison.OrdinalIgnoreCase))
            {
                return Task.CompletedTask;
            }

            return base.OnAuthorizationAsync(context);
        }
    }
}
