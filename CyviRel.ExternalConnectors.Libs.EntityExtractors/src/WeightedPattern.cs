/*
 * Holds a pattern string together with a double weight; both are set in the constructor and can be
 * changed afterwards.
 */
namespace CyviRel.ExternalConnectors.Libs.EntityExtractors
{
    public class WeightedPattern
    {
        public WeightedPattern(string pattern, double weight)
        {
            this.Pattern = pattern;
            this.Weight = weight;
        }

        public string Pattern { get; set; }

        public double Weight { get; set; }

    } // class
}
