// Stand-in for the maker's framework (GALREVAN.Framework.ApiUtils.Utils), which can't be had here.
using System;
using Microsoft.AspNetCore.Http;

namespace GALREVAN.Framework.ApiUtils.Utils
{
    public static class RequestExtensions
    {
        public const string ApplicationIdHeader = "X-Application-Id";

        /// <summary>
        /// The application id that the request carries in its header, or null where it is absent or no Guid.
        /// </summary>
        public static Guid? GetApplicationId(this HttpRequest request)
            => Guid.TryParse(request.Headers[ApplicationIdHeader].ToString(), out var applicationId) ? applicationId : null;
    }
}
