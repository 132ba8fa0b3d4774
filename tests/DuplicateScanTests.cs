/*
 * Builds small file trees in a fresh temporary folder for each test and checks several behaviours.
 * DuplicateScanner must group equal content, leave out empty and unique files, order groups by
 * size and stop on a cancelled token. DuplicateRow and DisplaySize must shorten hashes and format
 * sizes for the list.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using WelviLin.Desktop.Backend;
using WelviLin.Desktop.Common;
using WelviLin.Desktop.UI;
using Xunit;

namespace WelviLin.Desktop.Tests;

public sealed class DuplicateScanTests : IDisposable
{
    readonly string _root = Directory.CreateTempSubdirectory("welvilin").FullName;

    public void Dispose() => Directory.Delete(_root, true);

    string Put(string name, string content)
    {
        var path = Path.Combine(_root, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
        return path;
    }

    [Fact]
    public void EqualFilesBecomeOneGroupOfReviewRows()
    {
        var first = Put("a/copy.txt", "same content");
        var second = Put("b/copy.txt", "same content");
        // This file has the same 12-byte length as the copies, so it is hashed too but ends up in
        // no group.
        Put("a/other.txt", "else content");
        Put("unique.txt", "unique");
        // Empty files match each other but are dropped before grouping, since only lengths above
        // zero pass.
        Put("a/empty.txt", "");
        Put("b/empty.txt", "");

        var groups = DuplicateScanner.Scan(_root, CancellationToken.None);
        var rows = DuplicateRow.FromGroups(groups).ToList();

        Assert.Equal(
            "a636bd7cd42060a4d07fa1bfbcc010eb7794c2ba721e1e3e4c20335a15b66eaf",
            Assert.Single(groups).Sha256);
        // Order() makes the check independent of the order in which the folder is enumerated.
        Assert.Equal(new[] { first, second }, rows.Select(row => row.FullPath).Order());
        Assert.All(rows, row =>
        {
            Assert.Equal("Group 1", row.GroupLabel);
            Assert.Equal("copy.txt", row.Name);
            Assert.Equal("12 B", row.Size);
        });
    }

    [Fact]
    public void LargerContentIsNumberedFirst()
    {
        Put("a.txt", "x");
        Put("b.txt", "x");
        Put("c.txt", "larger");
        Put("d.txt", "larger");

        var rows = DuplicateRow.FromGroups(DuplicateScanner.Scan(_root, CancellationToken.None));

        // Sizes 6 and 1 sort descending, so the 6-byte pair is numbered 1.
        Assert.Equal(new[] { 1, 1, 2, 2 }, rows.Select(row => row.Group));
        Assert.Equal(new[] { 6L, 6, 1, 1 }, rows.Select(row => row.SizeBytes));
    }

    [Fact]
    public void CancelledTokenStopsTheScan()
    {
        Put("a.txt", "x");
        Put("b.txt", "x");

        Assert.Throws<OperationCanceledException>(
            () => DuplicateScanner.Scan(_root, new CancellationToken(true)));
    }

    [Fact]
    public void HashesAndSizesAreShortenedForTheList()
    {
        Assert.Equal("0123456789abcdef…", new DuplicateRow(1, "0123456789abcdef0", "x", 1).ShortHash);
        Assert.Equal("abc", new DuplicateRow(1, "abc", "x", 1).ShortHash);
        Assert.Equal("1023 B", DisplaySize.Bytes(1023));
        Assert.Equal("1.0 KB", DisplaySize.Bytes(1024));
        // 1536 × 1024 × 1024 bytes divides by 1024 three times to 1.5, which lands on GB.
        Assert.Equal("1.5 GB", DisplaySize.Bytes(1536L * 1024 * 1024));
    }
}
