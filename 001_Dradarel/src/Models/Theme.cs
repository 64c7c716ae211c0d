/*
 * Light or dark theme; the values start at 1, so the default 0 is not a member.
 */
namespace Dradarel.Models
{
    public enum Theme
    {
        Light = 1,
        Dark = 2
    }
}
