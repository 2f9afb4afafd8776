// Stand-in for Acr.UserDialogs: toasts are shown on the host; confirmations ask like an alert.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum ToastPosition { Bottom, Top }

    public class ToastConfig
    {
        public ToastConfig(string message) => Message = message;

        public string Message { get; }
        public ToastPosition Position { get; set; }
        public TimeSpan Duration { get; set; }
    }

    public interface IUserDialogs
    {
        IDisposable Toast(ToastConfig cfg);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogs();

        public IDisposable Toast(ToastConfig cfg)
        {
            // Position and Duration are ignored, and null comes back instead of Acr.UserDialogs'
            // handle that dismisses the toast.
            Console.WriteLine($"toast: {cfg.Message}");
            return null;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null) =>
            Application.Current.MainPage.DisplayAlert(title, message, okText ?? "Ok", cancelText ?? "Cancel");
    }
}
