// Stand-in for Revit's RevitAPI.dll, namespace Autodesk.Revit.Attributes: see DB.cs.
using System;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        ReadOnly
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }

        public TransactionMode Mode { get; }
    }
}
