/*
 * Reads the "languages" JSON resource and stores, in the static language field, the entry named
 * after the device language, using English for any language other than the five listed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LanguageHandler
{
	public static LanguageWrapper.Language language;

	public static void InitializeLanguage()
	{
		LanguageWrapper lw = new LanguageWrapper();
		lw = JsonUtility.FromJson<LanguageWrapper>((Resources.Load("languages") as TextAsset).text); //get languages from resources
		SystemLanguage systemLanguage = Application.systemLanguage;

		//limit supported languages
		switch (systemLanguage)
		{
		case SystemLanguage.English:
		case SystemLanguage.French:
		case SystemLanguage.Turkish:
		case SystemLanguage.Russian:
		case SystemLanguage.Spanish:
			systemLanguage = Application.systemLanguage;
			break;
		default:
			systemLanguage = SystemLanguage.English;
			break;
		}

		//set the current language as the current system's language
		foreach (LanguageWrapper.Language l in lw.languages)
		{
			// Names must equal the enum text, such as "French"; with no match, language keeps its
			// previous value.
			if (l.name.Equals(systemLanguage.ToString()))
			{
				language = l;
			}
		}
	}
}
