// Stand-in for the publisher's NPA account SDK (sign-in, saved session, web pages): a plain stand-in that lets the code run.
using System.Globalization;
using UnityEngine;

namespace NPA
{
    public enum CheckInType
    {
        Manual
    }

    public enum NPLoginType
    {
        Guest,
        Google,
        NX_Google,
        Facebook
    }

    public class NPAccount
    {
        private static NPAccount instance;

        public static NPAccount Instance
        {
            get { return instance ?? (instance = new NPAccount()); }
        }

        // The sign-in session kept on the device.
        public static SavedSession Saved { get; } = new SavedSession();

        // Name of the object that the SDK keeps in the scene for its callbacks.
        public readonly string GAMEOBJECT_NAME = "NPAccount";

        // The device locale, as language_COUNTRY.
        public string getLocale()
        {
            string name = CultureInfo.CurrentCulture.Name;
            return string.IsNullOrEmpty(name) ? "en_US" : name.Replace('-', '_');
        }

        // How the player signed in: here always as a guest.
        public NPLoginType LoginType
        {
            get { return NPLoginType.Guest; }
        }

        // Opens a web page in the SDK's browser; with no browser here it is only logged.
        public void ShowWeb(string title, string url)
        {
            Debug.Log("[NPA] ShowWeb " + title + " " + url);
        }

        public class SavedSession
        {
            public string AccessToken = string.Empty;
            public CheckInType CheckInType;
            public string AutoAuthUid = string.Empty;

            public void Save()
            {
            }
        }
    }
}
