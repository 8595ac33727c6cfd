using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Lie.Client.Properties;
using Lie.Client.ViewModels;
using Lie.Client.ViewModels.Base;
using Talsara.Animations.Controls;
using Talsara.Localization;
using Talsara.Starter.Wpf.ViewModels.Base;
using Xunit;

namespace Lie.Tests.LieClient
{
    /// <summary>
    /// The program's start: App.OnStartup builds MainViewModel.Instance, then the window, and shows
    /// the Home page (reading only: App and MainWindow need PresentationFramework). Under Mono the
    /// About page cannot be built (its constructor reads System.Deployment's ApplicationDeployment,
    /// which Mono lacks), so the main view model's constructor stops there, after restoring the
    /// auto-login and registering Home and Edit.
    /// </summary>
    internal static class Shell
    {
        public static MainViewModel NewMainViewModel()
        {
            ClientTestData.UseClientResources();
            var main = (MainViewModel)FormatterServices.GetUninitializedObject(typeof(MainViewModel));
            try
            {
                typeof(MainViewModel).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(main, null);
            }
            catch (TargetInvocationException exception) when (exception.InnerException is TypeLoadException)
            {
            }
            typeof(MainViewModel).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, main);
            return main;
        }
    }

    [Collection("LocalizationHelper")]
    public class ShellTests
    {
        [Fact]
        public async Task TheHomePageComesFirstPagesAreLeftBackAndEscapeAsksThePage()
        {
            Settings.Default.Reset();
            var main = Shell.NewMainViewModel();
            MainViewModel.NavigateToHome();
            Assert.Same(HomeViewModel.Instance, main.CurrentPage);

            main.NavigateCommand.Execute(EditViewModel.PAGE_NAME);
            Assert.Same(EditViewModel.Instance, main.CurrentPage);
            Assert.Equal(SlideDirection.Up, main.SlideDirection);
            main.NavigateBackCommand.Execute(null);
            Assert.Same(HomeViewModel.Instance, main.CurrentPage);
            Assert.Equal(SlideDirection.Down, main.SlideDirection);

            // The About page goes back on Escape; a page doing the same stands in for it here.
            main.AddFixedPage(AboutViewModel.PAGE_NAME, new EscapingPage());
            main.NavigateCommand.Execute(AboutViewModel.PAGE_NAME);
            main.TryToEscape();
            Assert.Same(HomeViewModel.Instance, main.CurrentPage);

            // Nothing unsaved on the page: the window closes without a question.
            main.DialogRequested += (sender, e) => Assert.True(false, "asked");
            Assert.True(await main.OnWindowClosingWithNoChangeTracking());
        }

        [Fact]
        public void TheLanguageSwitchChangesCultureStringsAndTheSavedSetting()
        {
            Settings.Default.Reset();
            var culture = Thread.CurrentThread.CurrentCulture;
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                var main = Shell.NewMainViewModel();
                Assert.Equal("Cancel", LocalizationHelper.GetLocalizedString("LabelCancel"));

                main.SelectLocalizationCommand.Execute(MainViewModelBase.CULTURE_INFO_NAME_GERMAN);
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
                Assert.Equal("de-DE", LocalizationHelper.CurrentCulture.Name);
                Assert.Equal("Abbrechen", LocalizationHelper.GetLocalizedString("LabelCancel"));
                Settings.Default.Reload();
                Assert.Equal("de-DE", Settings.Default.LastSelectedLocalization);

                // The next start comes up in the saved language.
                Assert.Equal("de-DE", Shell.NewMainViewModel().SelectedLocalization.Name);

                main.SelectLocalizationCommand.Execute(MainViewModelBase.CULTURE_INFO_NAME_ENGLISH);
                Assert.Equal("Cancel", LocalizationHelper.GetLocalizedString("LabelCancel"));
                Settings.Default.Reload();
                Assert.Equal("en-GB", Settings.Default.LastSelectedLocalization);
            }
            finally
            {
                Settings.Default.Reset();
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
                LocalizationHelper.CurrentCulture = new CultureInfo("en-GB");
            }
        }

        private sealed class EscapingPage : PageViewModel
        {
            public override void TryToEscape()
            {
                MainViewModel.NavigateBack();
            }
        }
    }
}
