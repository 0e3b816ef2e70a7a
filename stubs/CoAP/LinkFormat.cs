// Stand-in for the CoAP library the program is written against (own code, written from the
// program's call sites): RFC 6690 link-format parsing.
using System.Collections.Generic;

namespace CoAP
{
    /// <summary>
    /// Reads CoRE link-format text such as "&lt;/a/b&gt;;ct=60,&lt;/c&gt;".
    /// </summary>
    public static class LinkFormat
    {
        /// <summary>
        /// One WebLink per link, each Uri being the text between '&lt;' and '&gt;'; the ',' between
        /// links and the attributes after them (quoted values included) are skipped.
        /// </summary>
        public static IEnumerable<WebLink> Parse(string linkFormat)
        {
            List<WebLink> links = new List<WebLink>();
            int start = -1;
            bool quoted = false;
            for (int i = 0; i < linkFormat.Length; i++)
            {
                char c = linkFormat[i];
                if (c == '"' && start < 0)
                    quoted = !quoted;
                else if (c == '<' && !quoted && start < 0)
                    start = i + 1;
                else if (c == '>' && start >= 0)
                {
                    links.Add(new WebLink(linkFormat.Substring(start, i - start)));
                    start = -1;
                }
            }
            return links;
        }
    }

    /// <summary>
    /// One link of a link-format document.
    /// </summary>
    public class WebLink
    {
        internal WebLink(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; private set; }
    }
}
