/*
 * Lets entries of different model types expose a shared, settable default-suggestion flag.
 */
namespace Solrezo.Tools.ArchitectStarter.MetaData.Models
{
    public interface ISuggestDefault
    {
        bool SuggestDefault { get; set; }
    }
}
