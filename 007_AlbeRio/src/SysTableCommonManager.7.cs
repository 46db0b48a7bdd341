namespace AlbeRio
{
    public sealed partial class SysTableCommonManager
    {
    }
}
