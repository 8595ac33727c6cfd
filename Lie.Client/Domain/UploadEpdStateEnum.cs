/*
 * Lists six upload states with None as the zero default; WaitForConfirmation precedes Progress,
 * which is followed by Done, Conflicts and Failed.
 */
using System;
using Talsara.Wpf;
using Talsara.Logging;
using Talsara.Wpf.Dialogs;
using System.Windows.Controls;
using DynamicData;
using DynamicData.Binding;
using Talsara.Wpf.Extensions;
using Lie.Client.Domain;
using MahApps.Metro;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace Lie.Client.Domain
{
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
