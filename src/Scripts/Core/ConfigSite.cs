/*
 * Unity asset holding project-wide settings: gateway and image URLs, a site id, support mail,
 * default language, store app ids and version strings, plus helpers to compare versions and
 * resolve the language.
 */
using System;
using UnityEngine;

/**
 * Site config
 */
// // ASSET // - EVERY PROJECT MUST HAVE ONE
[CreateAssetMenu]
public class ConfigSite : ScriptableObject 
{
	[Header("Gateway")]
    public string url_root;

	[Header("Banque")]
    public int banque_site_id = 0;

    [Header("Images")]
    public string url_root_image;

    public string supportMail;

    [Header("Game Master Language")]
    public TextManager.Language.GameSupportedLanguage gameMasterLanguage = TextManager.Language.GameSupportedLanguage.ENGLISH;

    //rater
    [Header("Rater configuration")]
    public string androidAppId = "com.yourcompany.yourapp";
    public string iosAppId = string.Empty;

    [Header("App Version")]
	public string devVersionID = "1.0.0";
    public string devVersionDate = "03_10_2018";
    public string androidProdVersion = "1.0.0";
    public string iosProdVersion = "1.0.0";



    // Get version in format 01.13.02 and return by example 1013002
    public int getIntegerVersion(string version)
    {
        int result = 0;
        var arrayVersion = version.Split('.');
        for(int i = 0; i < arrayVersion.Length; i ++)
        {
            // Each dotted part fills three decimal digits, highest part first. For "2.5.7" the
            // loop adds 2*10^6, 5*10^3 and 7, giving 2005007. A part above 999 spills into the
            // next slot, and a non-numeric part makes int.Parse throw.
            result += int.Parse(arrayVersion[i]) * (int)(Mathf.Pow(10,(arrayVersion.Length - 1 - i) * 3));
        }
        return result;
    }

    public TextManager.Language GetGameMasterLanguage()
    {
        return TextManager.Language.GetLanguageByIndex((int)gameMasterLanguage);
    }
}
