/*
 * Subclasses the TX Text Control text field to carry one extra string.
 */
using TXTextControl;

namespace NordeLio
{
    public class ReportInfo : TXTextControl.TextField
    {
        public string Test = "HELLO WORLD";
    }
}
