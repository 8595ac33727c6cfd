using System;
using Talsara.Wpf;
using Talsara.Logging;
using Talsara.IoC;
using Talsara.Wpf.ViewModels;
using IBU.LIE.Domain.Kernel;
using Talsara.Wpf.Behaviors.Media;
using Talsara.Wpf.Dialogs;
using System.Windows.Controls;
using DynamicData;
using DynamicData.Binding;
using Talsara.Wpf.Extensions;
using Lie.Client.Domain;
using Lie.Client.Domain.Client;
using Lie.Client.Domain.Epd;
using Lie.Client.Legacy.Epd;
using Lie.Client.Legacy.LieService;
using Lie.Client.Legacy.Texts;
using Lie.Client.Resources;
using Lie.Client.Services;
using MahApps.Metro;
using MahApps.Metro.Actions;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.Converters;
using Navigation = Talsara.Wpf.Navigation;

namespace Lie.Client.Domain
{
    /// <summary>
    /// States of a declaration upload. WaitForConfirmation comes before Progress, and Done,
    /// Conflicts and Failed are the possible outcomes.
    /// </summary>
    public enum UploadEpdStateEnum
    {
        None,

        WaitForConfirmation,

        Progress,

        Done,

        Conflicts,

        Failed
    }
}
