/*
 * One section entry of a parsed page; every field is a string.
 */
namespace CommonPCL.Models
{
    public class Section
    {
        public string number { get; set; }
        public string line { get; set; }
        public string anchor { get; set; }
    }
}
