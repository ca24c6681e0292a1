/*
 * Plain data for a checkable button: caption, icon, enabled and checked flags, and a tag.
 */
namespace DorlaVia.Source
{
    public class CheckButtonItem
    {
        public object Tag { get; set; }
        public string Caption { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsChecked { get; set; }
        public string Icon { get; set; }
    }
}
