// The phone's screen as text: the shown page's title line, then each visible view a line, the ones a finger can act on numbered.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace PhoneDevice
{
    class ScreenWriter
    {
        readonly StringBuilder text = new StringBuilder();
        int width;

        public ScreenWriter(int width)
        {
            this.width = width;
        }

        public List<Func<string, string, string>> Targets { get; } = new List<Func<string, string, string>>();

        public override string ToString() => text.ToString().TrimEnd();

        public void Line(int depth, string line, Func<string, string, string> target = null)
        {
            if (target != null)
            {
                Targets.Add(target);
                line = "[" + Targets.Count + "] " + line;
            }
            foreach (var part in line.Split('\n'))
            {
                text.Append(' ', depth * 2).AppendLine(part.TrimEnd('\r'));
            }
        }

        public void App(Application app, int detailWidth)
        {
            var page = app?.MainPage;
            if (page == null)
            {
                return;
            }
            if (page is MasterDetailPage split)
            {
                Page(split.Master);
                width = detailWidth;
                Page(split.Detail);
            }
            else
            {
                Page(page);
            }
        }

        void Page(Page page)
        {
            while (page is NavigationPage navigation)
            {
                page = navigation.CurrentPage;
            }
            Line(0, "== " + page.Title + " ==  (background " + Hex(page.BackgroundColor) + ")");
            if (page is ContentPage content && content.Content != null)
            {
                View(content.Content, 0);
            }
        }

        static string Hex(Color color)
        {
            if (color.IsDefault)
            {
                return "default";
            }
            string hex = ((int)(color.R * 255)).ToString("X2") + ((int)(color.G * 255)).ToString("X2") + ((int)(color.B * 255)).ToString("X2");
            return "#" + (color.A < 1 ? ((int)(color.A * 255)).ToString("X2") : "") + hex;
        }

        internal static Func<string, string, string> Tap(Action tap)
        {
            return (verb, arg) =>
            {
                if (verb != "tap")
                {
                    return "Only tap works on that view.";
                }
                tap();
                return null;
            };
        }

        internal static Func<string, string, string> Input(string verb, Func<string, string> set)
        {
            return (v, arg) => v == "tap" ? null : v != verb ? "Use " + verb + " on that view." : set(arg);
        }

        static Action Gesture(View view)
        {
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            return tap == null ? null : () => tap.SendTapped(view);
        }

        void View(Element element, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            var tap = element is View v ? Gesture(v) : null;
            switch (element)
            {
                case Label label:
                    string labelText = LabelText(label);
                    if (label.Effects.Count > 0)
                    {
                        labelText = LabelEffects.Text(label, labelText, width - depth * 2);
                    }
                    if (labelText.Length > 0 || tap != null)
                    {
                        Line(depth, labelText, tap == null ? null : Tap(tap));
                    }
                    break;
                case Button button:
                    Line(depth, "Button \"" + button.Text + "\"" + (button.IsEnabled ? "" : " (disabled)"), Tap(() =>
                    {
                        if (button.IsEnabled)
                        {
                            button.SendClicked();
                        }
                    }));
                    break;
                case Entry entry:
                    Line(depth, EntryText(entry.Placeholder, entry.Text, entry.IsPassword),
                        Input("type", s => { entry.Text = s; return null; }));
                    break;
                case Picker picker:
                    Line(depth, "Picker \"" + picker.Title + "\": " + (picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : ""), Input("pick", s =>
                    {
                        int index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, s, StringComparison.OrdinalIgnoreCase)));
                        if (index < 0)
                        {
                            return "No item \"" + s + "\"; items: " + string.Join(", ", picker.Items);
                        }
                        picker.SelectedIndex = index;
                        return null;
                    }));
                    break;
                case DatePicker datePicker:
                    Line(depth, "DatePicker: " + datePicker.Date.ToString("yyyy-MM-dd"),
                        Input("date", s =>
                        {
                            if (!DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                            {
                                return "Dates are written YYYY-MM-DD.";
                            }
                            datePicker.Date = date;
                            return null;
                        }));
                    break;
                case Image image:
                    Line(depth, ImageText(image), tap == null ? null : Tap(tap));
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        Line(depth, "(busy)");
                    }
                    break;
                case BoxView _:
                    break;
                case ListView list:
                    Rows(list, depth);
                    break;
                case WebView web:
                    WebText(web, depth);
                    break;
                default:
                    if (tap != null)
                    {
                        Line(depth, string.Join(" | ", Texts(element)), Tap(tap));
                        break;
                    }
                    var children = ((IElementController)element).LogicalChildren;
                    int nested = children.Count(c => !(c is VisualElement child) || child.IsVisible) > 1 ? depth + 1 : depth;
                    foreach (var child in children)
                    {
                        View(child, nested);
                    }
                    break;
            }
        }

        internal static string EntryText(string label, string text, bool password)
        {
            return "Entry \"" + label + "\": " + (password ? new string('*', text?.Length ?? 0) : text);
        }

        static string LabelText(Label label)
        {
            return label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text ?? "";
        }

        static string ImageText(Image image)
        {
            return "[image " + (image.Source as FileImageSource)?.File + "]";
        }

        static IEnumerable<string> Texts(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            switch (element)
            {
                case Label label:
                    yield return LabelText(label);
                    break;
                case Button button:
                    yield return button.Text;
                    break;
                case Image image:
                    yield return ImageText(image);
                    break;
                default:
                    foreach (var text in ((IElementController)element).LogicalChildren.SelectMany(Texts))
                    {
                        yield return text;
                    }
                    break;
            }
        }

        void Rows(ListView list, int depth)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < items.Count; i++)
            {
                var cell = items[i];
                int index = i;
                var view = ((ViewCell)cell).View;
                var tap = Gesture(view) ?? (() => list.NotifyRowTapped(index, cell));
                Line(depth + 1, "Row: " + string.Join(" | ", Texts(view).Where(t => !string.IsNullOrEmpty(t))), Tap(tap));
            }
        }

        void WebText(WebView web, int depth)
        {
            var page = new HtmlPage((web.Source as HtmlWebViewSource)?.Html ?? "");
            foreach (var item in page.Items)
            {
                if (item is HtmlPage.Link link)
                {
                    Line(depth, "Link " + link.Href, Tap(() =>
                    {
                        var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, link.Href);
                        ((IWebViewController)web).SendNavigating(args);
                        // A web view goes on to the link's page unless the app cancels.
                        if (!args.Cancel)
                        {
                            web.Source = new UrlWebViewSource { Url = link.Href };
                        }
                    }));
                }
                else
                {
                    Line(depth, item.ToString());
                }
            }
        }
    }
}
