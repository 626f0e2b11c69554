// Stand-in for the advert services: no advert is fetched or shown; they keep what the game asked for.
using UnityEngine;

public static class AdHandler
{
	public static bool bannerShown, bannerAtTop, preloaded;

	public static void showAdvert(bool top, bool show)
	{
		bannerAtTop = top;
		bannerShown = show;
	}

	public static void hideAdvert() { bannerShown = false; }
	public static void doPreload() { preloaded = true; }
}

public class IAS_Handler : MonoBehaviour
{
	public bool hasAdvert = true;
	public void unset() { hasAdvert = false; }
}
