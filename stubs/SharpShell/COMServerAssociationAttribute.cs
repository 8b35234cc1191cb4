// Replaces SharpShell's COMServerAssociationAttribute: which shell items a shell extension is registered for.
using System;

namespace SharpShell.Attributes
{
    public enum AssociationType
    {
        /// <summary>Every file and every folder.</summary>
        AllFilesAndFolders,

        /// <summary>Drives.</summary>
        Drive
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class COMServerAssociationAttribute : Attribute
    {
        public COMServerAssociationAttribute(AssociationType associationType)
        {
            AssociationType = associationType;
        }

        public AssociationType AssociationType { get; }
    }
}
