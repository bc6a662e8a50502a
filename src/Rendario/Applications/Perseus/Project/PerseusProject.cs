/*
 * A plain project record whose Guid is made once at construction, while its other fields can be
 * set freely.
 */
using System;

namespace Rendario.Applications.Perseus.Project
{
    public class PerseusProject
    {
        public string DisplayName { get; set; }
        public Guid Guid { get; } = Guid.NewGuid();
        public string Description { get; set; }
        public string FileSystemLocation { get; set; }
    }
}
