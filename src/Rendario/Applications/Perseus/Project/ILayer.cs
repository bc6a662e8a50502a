/*
 * Declares the project's layer contract with change notice, and ILayerGroup, whose Layers can be
 * changed in place. The plugin ILayerGroup exposes its children only as read-only. A group can
 * hold groups, since ILayerGroup is an ILayer.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Rendario.Applications.Perseus.Base.Interfaces;

namespace Rendario.Applications.Perseus.Project
{
    /// <summary>
    /// A layer of the project.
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
    }

    /// <summary>
    /// A layer that holds other layers.
    /// </summary>
    public interface ILayerGroup : ILayer
    {
        Guid PluginGuid { get; set; }
        string MetaDataLocation { get; }
        ObservableCollection<ILayer> Layers { get; }
    }
}
