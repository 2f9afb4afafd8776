// Stand-in for Android.Runtime's Preserve attribute, which the Android head's services carry.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}
