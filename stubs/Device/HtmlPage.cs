// A web page as the phone's screen shows it: its text without tags, one block a line, images, links and form fields as items.
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace PhoneDevice
{
    class HtmlPage
    {
        static readonly HashSet<string> Blocks = new HashSet<string> { "br", "p", "div", "tr", "li", "ul", "ol", "table", "h1", "h2", "h3", "h4", "h5", "h6", "hr", "form", "label" };

        readonly StringBuilder line = new StringBuilder();

        public List<object> Items { get; } = new List<object>();

        public class Link
        {
            public string Href;
        }

        public class Form
        {
            public string Action;
            public string Method;
            public List<Field> Fields = new List<Field>();
        }

        public class Field
        {
            public Form Form;
            public string Type;
            public string Name;
            public string Value;
            public string Label;
        }

        public HtmlPage(string html)
        {
            // Scripts, styles and the head are dropped unread, so unlike a web view, no script on
            // the page ever runs.
            html = Regex.Replace(html, @"<!--.*?-->|<(script|style|head)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            Form form = null;
            Field button = null;
            foreach (Match m in Regex.Matches(html, @"<(/?)(\w+)([^>]*)>|([^<]+)"))
            {
                if (m.Groups[4].Success)
                {
                    line.Append(WebUtility.HtmlDecode(m.Groups[4].Value));
                    continue;
                }
                string tag = m.Groups[2].Value.ToLowerInvariant();
                bool close = m.Groups[1].Length > 0;
                string attributes = m.Groups[3].Value;
                if (Blocks.Contains(tag))
                {
                    Flush();
                }
                if (tag == "img")
                {
                    string src = Attribute(attributes, "src") ?? "";
                    line.Append("[image " + (src.Length > 40 ? src.Substring(0, 40) : src) + "]");
                }
                else if (tag == "a" && !close && Attribute(attributes, "href") != null)
                {
                    Flush();
                    Items.Add(new Link { Href = Attribute(attributes, "href") });
                }
                else if (tag == "form")
                {
                    form = close ? null : new Form { Action = Attribute(attributes, "action") ?? "", Method = (Attribute(attributes, "method") ?? "get").ToLowerInvariant() };
                }
                else if ((tag == "input" || tag == "button") && !close)
                {
                    var field = new Field
                    {
                        Form = form,
                        Type = (Attribute(attributes, "type") ?? (tag == "button" ? "submit" : "text")).ToLowerInvariant(),
                        Name = Attribute(attributes, "name"),
                        Value = Attribute(attributes, "value") ?? "",
                    };
                    field.Label = Attribute(attributes, "placeholder") ?? field.Name ?? field.Value;
                    form?.Fields.Add(field);
                    if (field.Type != "hidden")
                    {
                        Flush();
                        Items.Add(field);
                    }
                    button = tag == "button" ? field : null;
                }
                else if (tag == "button" && close && button != null)
                {
                    button.Label = TakeLine();
                    button = null;
                }
            }
            Flush();
        }

        // The text gathered since the last block, its white space collapsed as a browser shows it.
        string TakeLine()
        {
            string text = Regex.Replace(line.ToString(), @"\s+", " ").Trim();
            line.Clear();
            return text;
        }

        void Flush()
        {
            string text = TakeLine();
            if (text.Length > 0)
            {
                Items.Add(text);
            }
        }

        static string Attribute(string attributes, string name)
        {
            var m = Regex.Match(attributes, @"\b" + name + @"\s*=\s*(""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value) : null;
        }
    }
}
