namespace Mobile.Core.Forms.Common
{
    public class FormOption
    {
        public FormOption(string value, string text)
        {
            Value = value;
            Text = text;
        }

        public string Value { get; }
        public string Text { get; }
    }
}
