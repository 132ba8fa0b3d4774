using System.Collections.Generic;
using System.IO;
using System.Linq;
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

    /// <summary>One row per file of the scan's groups, numbered from 1 in the order given.</summary>
    public static IEnumerable<DuplicateRow> FromGroups(IEnumerable<DuplicateGroup> groups) =>
        groups.SelectMany((group, index) => group.Paths.Select(
            path => new DuplicateRow(index + 1, group.Sha256, path, group.SizeBytes)));
}
