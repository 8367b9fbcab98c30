/*
 * Names five purposes: website, shop, promotion, home and business.
 */
namespace AlbeLix.Models
{
    public enum Purpose
    {
        Website,
        Shop,
        Promotion,
        Home,
        Business
    }
}
