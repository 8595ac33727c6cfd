namespace Lie.Client.ViewModels
{
    using System;
    using System.IO;
    using System.Windows.Documents;
    using System.Windows.Media;
    using Talsara.EventArgs;
    using Talsara.Localization;
    using Talsara.Starter.Wpf.ViewModels.Base;
    using Lie.Client.Properties;

    /// <summary>
    /// Model for a dialog which shows version, copyright and support information about LIE.
    /// </summary>
    public class AboutViewModel : PageViewModel
    {
        public const string PAGE_NAME = "About";

        public AboutViewModel()
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();

            var assemblyFile = new FileInfo(assembly.Location);

            // When the assembly file is absent, LastUpdated keeps its default DateTime value.
            if (assemblyFile.Exists)
            {
                LastUpdated = assemblyFile.LastWriteTime;
            }
            this.AssemblyVersion = assembly.GetName().Version.ToString();
            // CurrentDeployment is read only when IsNetworkDeployed is true, because
            // ApplicationDeployment.CurrentDeployment throws for an application that was not
            // launched through ClickOnce; otherwise the version text is "None".
            var isNetworkDeployed = System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed;
            this.Deployment = isNetworkDeployed ? "ClickOnce" : "Binary";
            this.ClickOnceVersion = isNetworkDeployed ? System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString() : "None";
            this.ServerUrl = Settings.Default.ServerUrl;
            LocalizationHelper.LocalizationChanged += this.LocalizationHelperOnLocalizationChanged;
        }

        /// <summary>
        /// Back navigation is requested before base.TryToEscape runs, so the previous page is asked
        /// for first.
        /// </summary>
        public override void TryToEscape()
        {
            MainViewModel.NavigateBack();
            base.TryToEscape();
        }

        public string AssemblyVersion
        {
            get
            {
                return this.Get(() => this.AssemblyVersion);
            }

            set
            {
                this.SetAndRaisePropertyChanged(value, () => this.AssemblyVersion);
            }
        }

        public DateTime LastUpdated
        {
            get
            {
                return this.Get(() => this.LastUpdated);
            }

            set
            {
                this.SetAndRaisePropertyChanged(value, () => this.LastUpdated);
            }
        }

        public string Deployment
        {
            get
            {
                return this.Get(() => this.Deployment);
            }

            set
            {
                this.SetAndRaisePropertyChanged(value, () => this.Deployment);
            }
        }

        public string ClickOnceVersion
        {
            get
            {
                return this.Get(() => this.ClickOnceVersion);
            }

            set
            {
                this.SetAndRaisePropertyChanged(value, () => this.ClickOnceVersion);
            }
        }

        public string ServerUrl
        {
            get
            {
                return this.Get(() => this.ServerUrl);
            }

            set
            {
                this.SetAndRaisePropertyChanged(value, () => this.ServerUrl);
            }
        }

        public FlowDocument Document
        {
            get
            {
                var retVal = new FlowDocument()
                {
                    Background = Brushes.White
                };

                var paragraph = new Paragraph();
                var run = new Run(LocalizationHelper.GetLocalizedString(() => Resources.TextCopyrights));
                paragraph.Inlines.Add(run);
                retVal.Blocks.Add(paragraph);
                return retVal;
            }
        }

        private void LocalizationHelperOnLocalizationChanged(object sender, ObjectEventArgs<System.Globalization.CultureInfo> objectEventArgs)
        {
            // Only Document is refreshed, since the version, date, deployment and server
            // properties are fixed at construction and do not depend on the language.
            this.OnPropertyChanged(() => this.Document);
        }
    }
}
