/*
 * Activates the objects registered for the current locale and deactivates the others, at wake and
 * again on each locale_change event.
 */
using System;
using UnityEngine;

public class UIObjectLocalizer : MonoBehaviour
{
	[Serializable]
	public struct LocalizedObjectData
	{
		public string Locale;

		public GameObject ObjectForLocale;
	}

	public GameObject DefaultObject;

	public LocalizedObjectData[] Data;

	private void Awake()
	{
		localizeObject();
		GlobalEvents.Listen("locale_change", this, onLocaleChanged);
	}

	private void onLocaleChanged(EventNotifier.Event e)
	{
		localizeObject();
	}

	private void localizeObject()
	{
		string text = LocalizationManager.GetLocale();
		// If several entries share the locale, all of them are activated.
		bool flag = false;
		for (int i = 0; i < Data.Length; i++)
		{
			if (Data[i].Locale == text)
			{
				Data[i].ObjectForLocale.SetActive(true);
				flag = true;
			}
			else
			{
				Data[i].ObjectForLocale.SetActive(false);
			}
		}
		// The default object shows only when no entry matched the locale.
		if (DefaultObject != null)
		{
			DefaultObject.SetActive(!flag);
		}
	}
}
