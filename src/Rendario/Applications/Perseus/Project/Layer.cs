/*
 * Gives every project layer its shared state: a Guid made at construction and properties that
 * store through NotifyingObject.SetProperty. SetProperty raises PropertyChanged with the
 * property's name only when the value differs. New layers start visible and fully opaque at 1.0,
 * not expanded or selected, with no name and Permissions of None. Setting Opacity to its current
 * value raises nothing, so listeners see only real changes.
 */
using System;
using Rendario.Applications.Perseus.Base.Interfaces;

namespace Rendario.Applications.Perseus.Project
{
    /// <summary>
    /// The implementation of ILayer that every layer shares; each layer has its own Guid.
    /// </summary>
    public abstract class Layer : NotifyingObject, ILayer
    {
        private string displayName;
        private bool isExpanded;
        private bool isSelected;
        private double opacity = 1.0;
        private bool visible = true;
        private LayerPermission permissions;

        public Guid Guid { get; } = Guid.NewGuid();

        public string DisplayName
        {
            get { return displayName; }
            set { SetProperty(ref displayName, value); }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { SetProperty(ref isExpanded, value); }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { SetProperty(ref isSelected, value); }
        }

        public double Opacity
        {
            get { return opacity; }
            set { SetProperty(ref opacity, value); }
        }

        public bool Visible
        {
            get { return visible; }
            set { SetProperty(ref visible, value); }
        }

        public LayerPermission Permissions
        {
            get { return permissions; }
            set { SetProperty(ref permissions, value); }
        }
    }
}
