/*
 * Names the two file browser modes, Load and Save, which have the int values 0 and 1.
 */
namespace CFPlugins
{
    public enum FileBrowserMode: int {Load, Save};
}
