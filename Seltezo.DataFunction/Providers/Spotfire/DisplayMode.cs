/*
 * Display choice for paths, with explicit values 0 and 1.
 */
namespace Seltezo.DataFunction.Providers.Spotfire
{
    public enum DisplayMode
    {
        ByLibraryPath =0,
        ByProviderPath =1
    }
}
