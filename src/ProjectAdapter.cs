/*
 * Gives plugins a read-only view of a PerseusProject through IProject. Display name, guid,
 * description and file system location are forwarded on each read, so changes to the project show
 * up immediately.
 */
using System;
using Rendario.Applications.Perseus.Project;
using Rendario.Applications.Perseus.Plugin.Interfaces.Services;


namespace Rendario.Applications.Perseus.Plugin.Services
{
    class ProjectAdapter : IProject
    {
        /// <summary>
        /// Set only in the constructor; the project is held strongly for the adapter's lifetime.
        /// </summary>
        private PerseusProject PerseusProject { get; set; }
        public ProjectAdapter(PerseusProject perseusProject)
        {
            PerseusProject = perseusProject;
        }

        public string DisplayName
        {
            get { return PerseusProject.DisplayName; }
        }

        public Guid Guid
        {
            get { return PerseusProject.Guid; }
        }

        public string Description
        {
            get { return PerseusProject.Description; }
        }


        public string FileSystemLocation
        {
            get 
            {
                return PerseusProject.FileSystemLocation;
            }
        }
    }
}
