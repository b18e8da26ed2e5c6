/*
 * Empty sealed marker attribute, hidden from designers and IntelliSense browsing.
 */
using System.ComponentModel;

namespace Microsoft.CodeAnalysis {
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class EmbeddedAttribute : System.Attribute { }
}
