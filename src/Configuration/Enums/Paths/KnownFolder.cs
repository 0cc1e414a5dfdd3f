/*
 * Lists the folders that Confman places under the program's folder, each named by its enum value.
 */
namespace Kiwi.Platform.Configuration.Enums.Paths
{
    public enum KnownFolder
    {
        Config,
        Logs
    }
}
