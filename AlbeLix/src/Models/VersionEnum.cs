/*
 * Lists four internal edition kinds: full, promo, test and free.
 */
namespace AlbeLix.Models
{
    internal enum VersionEnum
    {
        fullversion,
        promoversion,
        testversion,
        freeversion
    }
}
