// Stand-in for the Acr.UserDialogs library, which no registry here serves: only the members the app
// calls. The dialogs themselves are the phone's UI, so whoever plays the phone implements
// IUserDialogs and sets UserDialogs.Instance, as the real library's Init does on Android.
using System;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        None,
        Black
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        /// <summary>
        /// Shows the loading text; disposing the result hides it.
        /// </summary>
        IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true);
        Task<bool> ConfirmAsync(ConfirmConfig config);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; }
    }
}
