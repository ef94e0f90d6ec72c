/*
 * A link: a title, an image URL and a target URL.
 */
namespace CommonPCL.Models
{
    public class Link
    {
        public string Title { get; set; }
        public string ImageURL { get; set; }
        public string LinkURL { get; set; }
    }
}
