/*
 * Declares the common layer view for plugins: the project layer's properties plus IsDestroyed and
 * a Destroyed event, with change notice through INotifyPropertyChanged.
 */
using System;
using System.ComponentModel;
using Rendario.Applications.Perseus.Base.Interfaces;

namespace Rendario.Applications.Perseus.Plugin.Interfaces
{
    /// <summary>
    /// A layer of the project as plugins see it.
    /// </summary>
    public interface ILayer : INotifyPropertyChanged
    {
        string DisplayName { get; set; }
        Guid Guid { get; }
        bool IsExpanded { get; set; }
        bool IsSelected { get; set; }
        double Opacity { get; set; }
        bool Visible { get; set; }
        LayerPermission Permissions { get; set; }
        bool IsDestroyed { get; }
        event EventHandler Destroyed;
    }
}
