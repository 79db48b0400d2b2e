// Stand-in for the platformer kit's [ReadOnly] inspector attribute: a marker with no effect here.
using System;

namespace MoreMountains.Tools
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : Attribute
    {
    }
}
