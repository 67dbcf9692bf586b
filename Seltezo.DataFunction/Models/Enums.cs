/*
 * Message severity levels and the kinds of catalog entries.
 */
namespace Seltezo.DataFunction.Models
{
    public enum LogMessageType
    {
        Info,
        Warning,
        Error
    }

    public enum CatalogElementType
    {
        Folder,
        ProviderFunction
    }
}
