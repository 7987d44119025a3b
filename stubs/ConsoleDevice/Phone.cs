// Stand-in for the phone (no Android device can be had here): it plays the part Android and
// Xamarin.Forms' Android platform play for the app, and no more. One UI thread runs what the app
// queues; the dialogs of Acr.UserDialogs and of Xamarin.Forms' pages are shown on a text screen; a
// person or a test acts through typed commands: "N" taps element N, "N text" types into field N,
// "b" goes back. While a dialog waits, the next command's number answers it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using App1111;
using App1111.Controllers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ConsoleDevice
{
    public class Phone : IUserDialogs, IDisposable
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly Thread _uiThread;
        private readonly List<string> _notes = new List<string>();
        private readonly Action<string> _print;
        private string _loading;
        private Page _shown;
        private bool _commandDone = true;
        private string _printed;

        /// <summary>
        /// The dialog that waits for an answer: its text, its choices and what answering does.
        /// </summary>
        internal string QuestionText { get; private set; }
        internal List<string> Choices { get; private set; }
        private Action<int> _answer;

        /// <summary>
        /// Starts the app as the phone does: the platform in place, the server's address and the
        /// app's private folder set, then new App() and SendStart(). print, when given, gets the
        /// screen each time it changes.
        /// </summary>
        public Phone(string serverUrl, string dataFolder, Action<string> print = null)
        {
            _print = print;
            Directory.CreateDirectory(dataFolder);
            // Environment.SpecialFolder.Personal is the app's private files folder on Android. Here
            // .NET takes it from the XDG documents folder, which this makes the data folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.GetFullPath(dataFolder));
            File.WriteAllText(Path.Combine(dataFolder, "user-dirs.dirs"), "XDG_DOCUMENTS_DIR=\"" + Path.GetFullPath(dataFolder) + "\"\n");
            DataController.ServerUrl = serverUrl;
            Device.PlatformServices = new PlatformServices(this);
            Device.Info = new PhoneInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            UserDialogs.Instance = this;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, OnActionSheet);
            _uiThread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _uiThread.Start();
            Post(() => new App().SendStart());
        }

        internal bool OnUiThread => Thread.CurrentThread == _uiThread;

        /// <summary>
        /// The screen as text, read on the UI thread.
        /// </summary>
        public string Screen => Invoke(() => ConsoleDevice.Screen.Render(this).Text);

        internal string LoadingText => _loading;

        internal string[] Notes
        {
            get
            {
                lock (_notes)
                {
                    return _notes.ToArray();
                }
            }
        }

        public void Post(Action action)
        {
            if (!_queue.IsAddingCompleted)
            {
                _queue.Add(action);
            }
        }

        public T Invoke<T>(Func<T> func)
        {
            if (OnUiThread)
            {
                return func();
            }

            var done = new TaskCompletionSource<T>();
            Post(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Runs one typed command on the UI thread.
        /// </summary>
        public void Send(string command)
        {
            Post(() => Execute(command.Trim()));
        }

        /// <summary>
        /// Waits until the screen shows text, and returns the screen.
        /// </summary>
        public string WaitFor(string text, int seconds = 20)
        {
            var screen = "";
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(50))
            {
                screen = Screen;
                if (screen.Contains(text))
                {
                    return screen;
                }
            }

            throw new TimeoutException("\"" + text + "\" never showed; the screen:\n" + screen);
        }

        /// <summary>
        /// The page the phone shows: the top of the main navigation, or the main page itself.
        /// </summary>
        public Page CurrentPage
        {
            get
            {
                var main = Application.Current?.MainPage;
                return main is NavigationPage navigation ? navigation.CurrentPage : main;
            }
        }

        internal void Note(string text)
        {
            lock (_notes)
            {
                _notes.Add(text);
            }
        }

        private void Execute(string command)
        {
            _commandDone = true;
            lock (_notes)
            {
                _notes.Clear();
            }

            var space = command.IndexOf(' ');
            var isNumber = int.TryParse(space < 0 ? command : command.Substring(0, space), out var number);
            if (_answer != null)
            {
                if (isNumber && number >= 1 && number <= Choices.Count)
                {
                    var answer = _answer;
                    _answer = null;
                    QuestionText = null;
                    answer(number - 1);
                }
                else
                {
                    Note("[?] Répondez par le numéro d'un choix");
                }
            }
            else if (command == "b")
            {
                var navigation = Application.Current.MainPage.Navigation;
                if (navigation.NavigationStack.Count > 1)
                {
                    navigation.PopAsync();
                }
            }
            else if (!isNumber)
            {
                Note("[?] Commandes : N (toucher), N texte (saisir), b (retour), q (quitter)");
            }
            else
            {
                var elements = ConsoleDevice.Screen.Render(this).Elements;
                if (number < 1 || number > elements.Count)
                {
                    Note("[?] Aucun élément " + number);
                }
                else if (space < 0)
                {
                    elements[number - 1].Tap();
                }
                else if (elements[number - 1].Type == null)
                {
                    Note("[?] L'élément " + number + " n'est pas un champ");
                }
                else
                {
                    elements[number - 1].Type(command.Substring(space + 1));
                }
            }
        }

        private void Ask(string text, List<string> choices, Action<int> answer)
        {
            QuestionText = text;
            Choices = choices;
            _answer = answer;
        }

        private void OnAlert(Page sender, AlertArguments args)
        {
            var choices = new List<string>();
            if (args.Accept != null)
            {
                choices.Add(args.Accept);
            }

            choices.Add(args.Cancel);
            Ask(args.Title + " : " + args.Message, choices, i => args.SetResult(args.Accept != null && i == 0));
        }

        private void OnActionSheet(Page sender, ActionSheetArguments args)
        {
            var choices = new List<string>(args.Buttons);
            if (args.Destruction != null)
            {
                choices.Add(args.Destruction);
            }

            if (args.Cancel != null)
            {
                choices.Add(args.Cancel);
            }

            Ask(args.Title, choices, i => args.SetResult(choices[i]));
        }

        /// <summary>
        /// The UI thread: runs what is queued, with a synchronization context that queues too, so
        /// code after an await on this thread comes back to it. Pages get Appearing and
        /// Disappearing as they come on and off the screen, and the screen is printed once things
        /// settle.
        /// </summary>
        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext(this));
            var busy = false;
            try
            {
                while (true)
                {
                    if (_queue.TryTake(out var action, busy ? 150 : Timeout.Infinite, _stop.Token))
                    {
                        try
                        {
                            action();
                            var page = CurrentPage;
                            if (page != null)
                            {
                                // As the platform's renderers do, so that the page's alerts and action
                                // sheets are sent rather than held back.
                                page.IsPlatformEnabled = true;
                                if (page is TabbedPage tabbed && tabbed.CurrentPage != null)
                                {
                                    tabbed.CurrentPage.IsPlatformEnabled = true;
                                }
                            }

                            if (page != _shown)
                            {
                                var old = _shown;
                                _shown = page;
                                old?.SendDisappearing();
                                page?.SendAppearing();
                            }
                        }
                        catch (Exception e)
                        {
                            Note("[erreur] " + e.Message);
                        }

                        busy = true;
                    }
                    else if (busy)
                    {
                        busy = false;
                        PrintScreen();
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void PrintScreen()
        {
            if (_print == null)
            {
                return;
            }

            var text = ConsoleDevice.Screen.Render(this).Text;
            if (text != _printed || _commandDone)
            {
                _printed = text;
                _commandDone = false;
                _print(text);
            }
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            Note("[alerte] " + (string.IsNullOrEmpty(title) ? "" : title + " : ") + message);
            return new Hide(() => { });
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            _loading = title ?? "";
        }

        public void HideLoading()
        {
            _loading = null;
        }

        public IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
        {
            if (show)
            {
                ShowLoading(title);
            }

            return new Hide(HideLoading);
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config)
        {
            var result = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() => Ask(config.Title + " : " + config.Message, new List<string> { config.OkText, config.CancelText }, i => result.SetResult(i == 0)));
            return result.Task;
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            _queue.CompleteAdding();
            _stop.Cancel();
        }

        private class Hide : IDisposable
        {
            private readonly Action _hide;

            public Hide(Action hide)
            {
                _hide = hide;
            }

            public void Dispose() => _hide();
        }

        private class UiContext : SynchronizationContext
        {
            private readonly Phone _phone;

            public UiContext(Phone phone)
            {
                _phone = phone;
            }

            public override void Post(SendOrPostCallback d, object state) => _phone.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => _phone.Invoke(() =>
            {
                d(state);
                return true;
            });
        }
    }
}
