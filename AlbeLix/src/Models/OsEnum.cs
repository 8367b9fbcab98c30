/*
 * Lists four Windows releases as lowercase members, from Windows 10 down to Vista.
 */
namespace AlbeLix.Models
{
    internal enum OsEnum
    {
        windows10,
        windows8,
        windows7,
        windowsvista
    }
}
