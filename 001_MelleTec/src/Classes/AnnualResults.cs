/*
 * Holds one year's figures: the year plus a set of nullable doubles, so a figure with no value can
 * stay null instead of becoming zero.
 */
namespace MelleTec.Classes
{
    public class AnnualResults
    {
        public int Year { get; set; }
        public double? HFV { get; set; }
        public double? LFV { get; set; }
        public double? HMF { get; set; }
        public double? LMF { get; set; }
        public double? PHF { get; set; }
        public double? PLF { get; set; }
        public double? PVL { get; set; }
        public double? SFS { get; set; }
        public double? FFI { get; set; }
        public double? ZENNODOR { get; set; }
        
    }
}
