using App1111.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace App1111.Helpers
{
    /// <summary>
    /// The saved sign-in (Auth.txt) and the sign-in page's texts.
    /// </summary>
    public static class Helpers
    {
        public const string LoginValidation = "Veuillez saisir votre nom d'utilisateur et votre mot de passe";
        public const string NoConStringTitle = "Champs obligatoires";

        /// <summary>
        /// The user saved at sign-in, or a new empty user when Auth.txt is missing or empty.
        /// </summary>
        public static MobUser GetMobUser()
        {
            var text = DependencyService.Get<ISaveAndLoad>().LoadText("Auth.txt");
            return string.IsNullOrEmpty(text) ? new MobUser() : JsonConvert.DeserializeObject<MobUser>(text);
        }

        public static string GetAuthString()
        {
            return GetMobUser().AuthString ?? "";
        }
    }
}
