/*
 * Tells soft currency apart from hard currency.
 */
namespace SplashRoyale
{
    public enum TYPE_CURRENCY
    {
        SOFT,
        HARD
    }
}
