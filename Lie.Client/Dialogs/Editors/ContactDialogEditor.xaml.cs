/*
 * Declares four contact editor states; Edit is the zero value, so an uninitialized field starts in
 * Edit, followed by Busy, Faulted and Successful.
 */
using System.Reactive.Subjects;
using Talsara.Logging;
using Talsara.Wpf;
using Talsara.Wpf.Dialogs;
using Lie.Client.Domain.Base;
using System.Windows;
using System.Windows.Controls;
using Talsara.Wpf.Extensions;
using MahApps.Metro;
using MahApps.Metro.Controls;

namespace Lie.Client.Dialogs.Editors
{
    public enum ContactEditorMode
    {
        Edit,
        Busy,
        Faulted,
        Successful
    }
}
