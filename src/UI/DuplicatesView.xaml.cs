using System.IO;
using WelviLin.Desktop.Backend;
using WelviLin.Desktop.Common;

namespace WelviLin.Desktop.UI;

/// <summary>One row of the duplicate-scan review list.</summary>
public sealed record DuplicateRow(int Group, string Sha256, string FullPath, long SizeBytes)
{
    public string Name => Path.GetFileName(FullPath);
    public string Size => DisplaySize.Bytes(SizeBytes);
    public string GroupLabel => "Group " + Group;
    public string ShortHash => Sha256.Length > 16 ? Sha256[..16] + "…" : Sha256;
}
