namespace TorriVo.Droid
{
    public partial class Resource
    {
    }
}
