// Shared by the stand-ins (not a stand-in itself): splits an address list on ';' and ','.
using System.Linq;

static class AddressList
{
    /// <summary>The trimmed, non-empty entries of a list such as "a@x; b@y, ".</summary>
    internal static string[] Split(string list)
    {
        return (list ?? "").Split(';', ',').Select(a => a.Trim()).Where(a => a.Length > 0).ToArray();
    }
}
