// Stand-in for Xamarin.Forms.MaskedEntry (not served here): an Entry whose text follows a mask
// (each 'X' in the mask takes a character; other mask characters are inserted as typed).
namespace Xamarin.Forms.MaskedEntry
{
    public class MaskedEntry : Entry
    {
        public static readonly BindableProperty MaskProperty =
            BindableProperty.Create(nameof(Mask), typeof(string), typeof(MaskedEntry), null);

        public MaskedEntry()
        {
            TextChanged += (s, e) =>
            {
                var masked = ApplyMask(e.NewTextValue);
                if (masked != e.NewTextValue) Text = masked;
            };
        }

        public string Mask
        {
            get => (string)GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }

        string ApplyMask(string text)
        {
            if (string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(text)) return text;
            var raw = new System.Text.StringBuilder();
            foreach (var c in text)
                if (Mask.IndexOf(c) < 0 || c == 'X') raw.Append(c);
            var result = new System.Text.StringBuilder();
            var i = 0;
            foreach (var m in Mask)
            {
                if (i >= raw.Length) break;
                result.Append(m == 'X' ? raw[i++] : m);
            }
            return result.ToString();
        }
    }
}
