/*
 * Stores a name in PlayerPrefs, saving on each write, and sets a flag recording that the
 * personalisation option was chosen.
 */
using UnityEngine;

public class Personalization
{
    protected static readonly string GiftGiversNameKey = "GiftGiversName";
    public static string GiftGiversName
    {
        get
        {
            // Returns an empty string when nothing is stored.
            string name = PlayerPrefs.GetString( GiftGiversNameKey, string.Empty );
            return name;
        }
        set
        {
            // An empty name deletes the key, so HasGiftGiversName reports false again instead of
            // true with a blank value.
            if( value == string.Empty ){
                PlayerPrefs.DeleteKey( GiftGiversNameKey );
            } else {
                PlayerPrefs.SetString( GiftGiversNameKey, value );
            }
            PlayerPrefs.Save();
        }
    }

    public static bool HasGiftGiversName{
        get
        {
            return PlayerPrefs.HasKey(GiftGiversNameKey);
        }
    }

    public static void SetHasChosenPersonalizeOption(){
        // Stores 1 under the shared key and saves at once.
        PlayerPrefs.SetInt(SceneManager.hasChosenGiftOptionString, 1);
        PlayerPrefs.Save();
    }
}
