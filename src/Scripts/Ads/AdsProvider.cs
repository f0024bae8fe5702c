/** The ad networks AdsManager can show videos and banners from */
public enum AdsProvider
{
    UnityAds,
    GoogleAdMob
}
