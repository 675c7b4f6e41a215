namespace CustomWPFColorPicker
{
    public enum DialogResult
    {
        Ok,
        Cancel
    }
}
