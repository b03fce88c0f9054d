// Stand-in for Microsoft.Identity.Client.Desktop's WithWindowsEmbeddedBrowserSupport, written from
// the calls of 001_RalreLiaWpf: a plain stand-in that adds no browser and returns the builder as
// it is, so sign-in goes on with what Microsoft.Identity.Client itself offers.
using Microsoft.Identity.Client;

namespace Microsoft.Identity.Client.Desktop
{
    public static class DesktopExtensions
    {
        public static PublicClientApplicationBuilder WithWindowsEmbeddedBrowserSupport(this PublicClientApplicationBuilder builder) => builder;
    }
}
