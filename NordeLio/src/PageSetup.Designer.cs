using System.Windows.Forms;

namespace NordeLio
{
    public partial class PageSetup
    {
    }
}
