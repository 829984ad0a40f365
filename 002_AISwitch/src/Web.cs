/*
 * Plain records used by the web provider. WebService is one built-in site entry. BrowserProfile is
 * one profile read from a browser's Local State; its Key, "browser:dir", is what saved entries
 * store.
 */
namespace AISwitch {
    /// <summary>Tayyor veb xizmat.</summary>
    class WebService {
        public string Id;
        public string Title;
        public string Url;
        public int Color;
    }

    /// <summary>Brauzer profili — Local State json'idan o'qilgan yozuv.</summary>
    class BrowserProfile {
        public string Browser;          // chrome / edge / brave / vivaldi / yandex
        public string BrowserTitle;
        public string Exe;
        public string Dir;              // "Default", "Profile 3" ...
        public string Name;             // gaia_name: Google akkauntidagi to'liq ism
        public string Email;            // user_name
        public string Key { get { return Browser + ":" + Dir; } }
        /// <summary>
        /// The email is appended in parentheses only when it is non-empty and differs from Name.
        /// </summary>
        public string Display { get { return BrowserTitle + " · " + Name + (string.IsNullOrEmpty(Email) || Email == Name ? "" : " (" + Email + ")"); } }
    }
}
