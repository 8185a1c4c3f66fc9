using ZALRELIN.Device;

namespace A
{
    public interface PZH
    {
        string SG { get; }
        int TB { get; }
        string OG { get; set; }
        string QG { get; set; }
        string RG { get; set; }
    }
}
