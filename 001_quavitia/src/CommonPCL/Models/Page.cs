/*
 * Parsed page data; lower-case property names bind to JSON keys as written, and the "*" key
 * carries the rendered HTML.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CommonPCL.Models
{
    // The shape of MediaWiki's action=parse answer
    public class Page
    {
        public string title { get; set; }
        public PageText text { get; set; }
        public List<Section> sections { get; set; }
    }

    public class PageText
    {
        [JsonProperty("*")]
        public string HTML { get; set; }
    }
}
