/*
 * Holds the child UI images of one background and crossfades them out while another background's
 * images fade in.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundImage : MonoBehaviour
{
	public Image[] images;
	[MaybeNull] public BackgroundImage fadeTo;
	[MaybeNull] public BackgroundImage fadeFrom;
	public float fadeDuration;

	private void Awake()
	{
		images = GetComponentsInChildren<Image>();
	}

	//Warning can be ignored as instances are always provided
	public BackgroundImage Crossfade(BackgroundImage from, BackgroundImage to)
	{
		var toI = to.images;
		var fromI = from.images;
		// Both loops use to's image count, so from must have at least that many images; the fade
		// uses this instance's duration and ignores timeScale.
		for (var i = 0; i < toI.Length; i++)
		{
			fromI[i].CrossFadeAlpha(0, fadeDuration, true);
		}

		for (var i = 0; i < toI.Length; i++)
		{
			toI[i].CrossFadeAlpha(1, fadeDuration, true);
		}

		return to;
	}
}
