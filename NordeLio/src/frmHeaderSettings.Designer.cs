namespace NordeLio
{
    public partial class frmHeaderSettings
    {
    }
}
