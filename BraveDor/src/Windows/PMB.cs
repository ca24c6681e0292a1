/*
 * Declares three enumerations: PMBResult holds the answers OK, Yes, No and Cancel, PMBIcons the
 * icon kinds starting with None, and PMBButtons the button sets ending with None.
 */
using System.Windows.Threading;
using System.Windows.Forms;
using DorlaVia;
using BelroroUtils;

namespace BraveDor.Windows
{
    public enum PMBResult
    {
        OK,
        Yes,
        No,
        Cancel
    }

    public enum PMBIcons
    {
        None,
        Error,
        Warning,
        Notification,
        Information,
        Question,
    }

    public enum PMBButtons
    {
        OK,
        YesNo,
        Cancel,
        OKCancel,
        YesNoCancel,
        None,
    }
}
