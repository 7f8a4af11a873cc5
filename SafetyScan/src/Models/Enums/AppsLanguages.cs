/*
 * Language codes start at 1, so the default value 0 names neither language.
 */
namespace SafetyScan.Models.Enums
{
    public enum AppsLanguages
    {
        en = 1,
        es = 2
    }
}
