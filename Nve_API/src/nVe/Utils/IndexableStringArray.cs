namespace nVe.Utils
{
    /// <summary>
    /// The 8 IP address slots of a control, read and written by index.
    /// </summary>
    public class IndexableStringArray
    {
        private readonly string[] _items = { "", "", "", "", "", "", "", "" };

        public string this[int index]
        {
            get => _items[index];
            set => _items[index] = value ?? string.Empty;
        }
    }
}
