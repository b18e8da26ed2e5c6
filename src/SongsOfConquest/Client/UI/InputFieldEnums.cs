/*
 * Input field content and line types with explicit values. Content types skip 5, so the values are
 * not a contiguous range and casting 5 to InputFieldContentType gives an unnamed value.
 */
namespace SongsOfConquest.Client.UI
{
    public enum InputFieldContentType
    {
        Standard = 0,
        Autocorrected = 1,
        IntegerNumber = 2,
        DecimalNumber = 3,
        Alphanumeric = 4,
        EmailAddress = 6,
        Password = 7,
        Pin = 8
    }

    public enum InputFieldLineType
    {
        SingleLine = 0,
        MultiLineSubmit = 1,
        MultiLineNewline = 2
    }
}
