namespace Fennelia.Utilities
{
    /// <summary>
    /// The answer to a popup: whether it was confirmed, and the text that came with it.
    /// </summary>
    public class AsyncResponse
    {
        public bool Success { get; }
        public string Value { get; }

        public AsyncResponse(bool wasSuccess, string value)
        {
            Success = wasSuccess;
            Value = value;
        }
    }
}
