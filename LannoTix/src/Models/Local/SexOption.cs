/*
 * Pairs a display label with a nullable IsMale value, so an option can carry true, false or no
 * value.
 */
namespace LannoTix.Models.Local
{
    public class SexOption
    {
        public SexOption(string label, bool? isMale)
        {
            Label = label;
            IsMale = isMale;
        }

        public string Label { get; set; }

        public bool? IsMale { get; set; }
    }
}
