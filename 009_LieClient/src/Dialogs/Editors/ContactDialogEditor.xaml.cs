using System.Reactive.Subjects;
using Talsara.IoC;
using Talsara.Logging;
using Talsara.Wpf;
using Talsara.Wpf.Behaviors.Media;
using Talsara.Wpf.Dialogs;
using Talsara.Wpf.ViewModels;
using IBU.LIE.Domain.Kernel;
using Lie.Client.Domain.Base;
using Lie.Client.Dialogs.Components.Contact.ContactInformation;
using System.Windows;
using System.Windows.Controls;
using Talsara.Wpf.Extensions;
using Lie.Client.Domain.Client;
using Lie.Client.Legacy.Commands;
using Lie.Client.Legacy.LieService;
using Lie.Client.Legacy.Texts;
using MahApps.Metro;
using MahApps.Metro.Controls;

namespace Lie.Client.Dialogs.Editors
{
    /// <summary>
    /// States of the contact editor: editable, waiting on an operation, or finished with either a
    /// failure or a success.
    /// </summary>
    public enum ContactEditorMode
    {
        Edit,
        Busy,
        Faulted,
        Successful
    }
}
