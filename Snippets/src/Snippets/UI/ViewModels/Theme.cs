/*
 * Holds a theme's key and display name plus whether it is light, exposed as the text "Light" or
 * "Dark". ToString returns the name so lists show it.
 */
namespace Snippets.UI.ViewModels
{
    public class Theme
    {
        readonly bool _isLight;

        public Theme(string key, string name, bool isLight)
        {
            _isLight = isLight;
            Key = key;
            Name = name;
        }

        public string Key { get; set; }

        public string Name { get; set; }

        public string LightOrDark
        {
            get { return _isLight ? "Light" : "Dark"; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
