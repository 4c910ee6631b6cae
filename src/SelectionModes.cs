/*
 * Two choices for whether one item or several can be selected.
 */
using System;

namespace WindowsFormsApplication13
{
    public enum SelectionModes
    {
        Single,
        Multiple
    }
}
